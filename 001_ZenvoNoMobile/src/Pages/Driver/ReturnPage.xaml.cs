/*
 * Shows the pieces still held by the signed-in driver and lets the driver return one by scanning
 * its label. The page loads the list through MissingPiecesModel for the employee id kept in
 * Preferences, flattens it into Delivery rows and binds them through ListItems. Tapping a row
 * opens a modal ReturnScanPage whose OnScanned callback checks the scan against that row's label.
 * On a match it calls ReturnOrder, removes the row and closes the scanner; on a mismatch or failed
 * return it pauses scanning, alerts, then resumes, with all UI work run on the main thread.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class ReturnPage
{
    /// <summary>
    /// Bound through BindingContext; rows leave it once returned.
    /// </summary>
    public ObservableCollection<Delivery> ListItems { get; set; } = new ObservableCollection<Delivery>();
    /// <summary>
    /// Replaced on each tap so the callbacks pause and resume the scanner that is currently open.
    /// </summary>
    private ReturnScanPage _activeScanPage;
    public ReturnPage()
    {
        InitializeComponent();
        BindingContext = this;
        ShowReturnPieces();
    }

    private async Task ShowReturnPieces()
    {
        try
        {
            // Falls back to 0 when no EmployeeId is stored.
            var driverId = Preferences.Get("EmployeeId", 0);
            var deliveriesToCollect = new MissingPiecesModel();


            var withDriverPiecesList = await deliveriesToCollect.GetMissingDeliveryPeicesByDriver(driverId);
            if (withDriverPiecesList.Any())
            {
                // Each group's pieces become one row each, e.g. groups holding 2 and 1 pieces
                // yield 3 rows.
                var deliveries = withDriverPiecesList.SelectMany(x => x.WithDriverPiecesList.Select(p => new Delivery
                {
                    OrderId = p.OrderId,
                    Label = p.Label,
                    OrderTypeId = p.OrderTypeId,
                    OrderTypeName = p.OrderTypeName,
                    ConsigneeAddressCity = p.ConsigneeAddressCity,
                    DeliverySpecialInstructions = p.DeliverySpecialInstructions,
                    OrderReference = p.OrderReference,
                    ShipperName = p.ShipperName,
                    ShipperId = p.ShipperId,
                    BinsId = p.BinsId,
                    BinsName = p.BinsName
                })).ToList();

                // Cleared before refilling so a reload does not duplicate rows; an empty result
                // leaves the list as it was.
                ListItems.Clear();
                foreach (var d in deliveries)
                {
                    ListItems.Add(d);
                }
            }
        }
        catch (Exception)
        {
            await DisplayAlert("Error", "Could not load missing pieces.", "OK");
        }
    }

    private async void OnTap(object sender, TappedEventArgs e)
{
    // Other parameter types are ignored.
    if (e.Parameter is Delivery selectedDelivery)
    {
        var scanPage = new ReturnScanPage();
        _activeScanPage = scanPage;

        scanPage.OnScanned = async (scannedBarcode) =>
        {
                // Trimmed and case-insensitive, so a scan of " ab12 " matches label "AB12".
                if (scannedBarcode.Trim().Equals(selectedDelivery.Label, StringComparison.OrdinalIgnoreCase))
            {
                // Match found → auto-process
                var deliveriesToCollect = new MissingPiecesModel();
                // A null result counts as failure and the scanner stays open for another try.
                if (await deliveriesToCollect.ReturnOrder(selectedDelivery.OrderId) == null)
                {
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        _activeScanPage?.StopScanning();
                        await Shell.Current.DisplayAlert("Error", $"Order : {selectedDelivery.Label} was not returned", "Retry");
                        _activeScanPage?.ResumeScanning();
                    });
                    return;
                }

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ListItems.Remove(selectedDelivery);
                    await Shell.Current.DisplayAlert("Success", $" Order : {selectedDelivery.Label} returned ", "OK");
                    await Shell.Current.Navigation.PopModalAsync();
                });
            }
            else
            {
                // No match → show alert and resume scanning
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Scanning is paused while the alert is up and resumed once it is dismissed.
                    _activeScanPage?.StopScanning();
                    await Shell.Current.DisplayAlert("Error", $"Scanned label does not match expected label.\nExpected: {selectedDelivery.Label}\nScanned: {scannedBarcode}", "Retry");
                    _activeScanPage?.ResumeScanning();
                });
            }
        };

        await Shell.Current.Navigation.PushModalAsync(scanPage);
    }
}

    private async void CloseButton_Clicked(object sender, EventArgs e)
    {
        // Assumes this page was itself pushed modally.
        await Navigation.PopModalAsync();
    }
}
