/*
 * Collects barcodes in a modal page, either from camera detections or from a text entry, and on
 * close sends them to assign orders to the selected employee. Both input paths add to the same
 * deduplicated `_scannedBarcodes` list and bump `CountNumber` with it. A caller is expected to
 * call `ShowModalAsync` before presenting the page. That call marks a new session, so the next
 * `OnAppearing` clears earlier scans. `btnClose` later completes the returned task with a copy of
 * the list and pops the modal.
 */
using System.Collections.Generic;
using BarcodeScanning;
using Microsoft.Maui.ApplicationModel;
using ZenvoNo.Mobile.Classes;
using System.Linq;
using ZenvoNo.Mobile.Helpers;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class AssignOrderScanPage : ContentPage
{
    private bool _isScanning = false;
    /// <summary>
    /// Set when a camera detection starts being handled and reset after a 1000 ms hold or on
    /// `OnAppearing`, so repeated detections are dropped meanwhile.
    /// </summary>
    private bool _isHandlingResult = false;
    private readonly IForceKeyboardDismissalService _keyboardService;

    public int EmployeeId { get; set; }
    public string EmployeeName { get; set; }

    public event Action<string> BarcodeScanned;
    public int CountNumber { get; private set; } = 0;
    
    public List<string> OrderIds { get; set; } = new List<string>();

    /// <summary>
    /// Order of first scan is kept, and `Contains` rejects repeats, so `CountNumber` stays equal to
    /// its count.
    /// </summary>
    private List<string> _scannedBarcodes = new List<string>();

    private HashSet<int> _scannedOrderIds = new HashSet<int>();

    /// <summary>
    /// Replaced on each `ShowModalAsync` and completed only by `btnClose`.
    /// </summary>
    private TaskCompletionSource<List<string>> _taskCompletionSource = new TaskCompletionSource<List<string>>();

    /// <summary>
    /// True at construction and after `ShowModalAsync`, so only the first appearance of a session
    /// wipes state; later appearances keep the scans.
    /// </summary>
    private bool _isNewSession = true;

    public AssignOrderScanPage()
    {
        InitializeComponent();

        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true);

        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;

        if (!SharedClass.ScanByCamera)
        {
            // Resolved only in entry mode, matching the only call site, which is under the same
            // check.
            _keyboardService = ServiceHelper.GetService<IForceKeyboardDismissalService>();
        }

        txtBarcode.Completed += async (sender, e) =>
        {

            Dispatcher.Dispatch(() =>
            {
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
                txtBarcode.IsEnabled = false;
            });


            // Trimming comes before the duplicate check, so "A1" and " A1 " count once; clearing
            // the entry readies it for the next input.
            string barcodeText = (sender as Entry)?.Text?.Trim();
            (sender as Entry).Text = "";

            // Entering "A1", "A1", "B2" adds two barcodes and shows a count of 2.
            if (!string.IsNullOrWhiteSpace(barcodeText) && !_scannedBarcodes.Contains(barcodeText))
            {
                _scannedBarcodes.Add(barcodeText);
                CountNumber++;
                lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";
            }


            Dispatcher.Dispatch(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicator.IsRunning = false;
                txtBarcode.IsEnabled = true;
            });

            if (!SharedClass.ScanByCamera)
            {
                // Unfocus then Focus keeps the entry ready for the next input, and the service
                // hides the on-screen keyboard.
                txtBarcode.Unfocus();
                txtBarcode.Focus();
                _keyboardService.DismissKeyboard();
            }
        };

        lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Clears a gate that may have been left set when the page disappeared during the detection
        // hold.
        _isHandlingResult = false; 

        if (_isNewSession)
        {
            CountNumber = 0;
            _scannedBarcodes.Clear();     
            _scannedOrderIds.Clear();     
            _isNewSession = false;        
        }

        lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";

        if (SharedClass.ScanByCamera)
        {
            PermissionsHelper.EnsureCameraAndLocationAsync();
            BarcodeView.CameraEnabled = true;
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(100);
                txtBarcode.Focus();
            });
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Camera stays off while hidden; `OnAppearing` turns it back on in camera mode.
        BarcodeView.CameraEnabled = false;
    }

    private async void BarcodeView_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult)
            return;

        _isHandlingResult = true;

        // Only the first barcode of a detection is taken.
        var barcode = e.BarcodeResults?.FirstOrDefault();

        if (barcode is not null)
        {
            string barcodeText = barcode.RawValue.Trim();

            if (!_scannedBarcodes.Contains(barcodeText))
            {
                _scannedBarcodes.Add(barcodeText);
                CountNumber++;
            }

            // Beeps for repeats too, giving feedback even when the count does not change.
            SharedClass.PlayBeep();

            Dispatcher.Dispatch(() =>
            {
                lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
                txtBarcode.IsEnabled = false;
                txtBarcode.Text = barcodeText;
            });

            Dispatcher.Dispatch(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicator.IsRunning = false;
                txtBarcode.IsEnabled = true;
            });


        }

        // Holds the gate for one second before the next detection is accepted.
        await Task.Delay(1000);

        _isHandlingResult = false;
    }

    private async void btnClose(object sender, EventArgs e)
    {

        // On upload failure the method returns without completing the task or closing, so the user
        // can retry; without barcodes or an employee it still closes.
        if (_scannedBarcodes.Count > 0 && EmployeeId > 0)
        {
            OrderModel orderModel = new OrderModel();
            bool success = await orderModel.AssignBarcodesToOrders(EmployeeId, _scannedBarcodes);

            if (success)
            {
                await DisplayAlert("Success", " Orders assigned to " + EmployeeName, "OK");
            }
            else
            {
                await DisplayAlert("Error", "Failed to assign barcodes. Try again.", "OK");
                return;
            }
        }
        else
        {
            await DisplayAlert("Error", "No barcodes scanned or employee not selected.", "OK");
        }

        // A copy is handed out so the caller's list is unaffected when the next session clears
        // `_scannedBarcodes`.
        _taskCompletionSource.TrySetResult(new List<string>(_scannedBarcodes));
        await Navigation.PopModalAsync();
    }

    public Task<List<string>> ShowModalAsync()
    {

        _isNewSession = true;

        _taskCompletionSource = new TaskCompletionSource<List<string>>();
        return _taskCompletionSource.Task;
    }
}
