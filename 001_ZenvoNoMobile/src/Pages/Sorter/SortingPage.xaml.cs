/*
 * Runs a sorting screen where a worker scans an order label, sees its zone and bin, then scans a
 * bin barcode to record the put-away or pick. Codes arrive either from a text entry (keyboard or
 * hardware scanner, confirmed with Completed) or from the camera barcode view, and both routes
 * lead to GetOrderHistory or UpdateOrder depending on IsScanningBin. GetOrderHistory must run
 * first: it fills the shared orderHistory record, and the Pick or Put Away buttons then switch to
 * bin mode. UpdateOrder checks the bin barcode against that record and saves it. StopScanning and
 * ResumeScanning pause the camera and gate the detection handler through _isHandlingResult.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using BarcodeScanning;
using static Microsoft.Maui.ApplicationModel.Permissions;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Dispatching;
using ZenvoNo.Mobile.Classes;
using Location = ZenvoNo.Mobile.Locations.Location;
namespace ZenvoNo.Mobile.Pages.Sorter;

public partial class SortingPage : ContentPage
{
    /// <summary>
    /// Selects the mode. False means the next code is an order label looked up by GetOrderHistory,
    /// and true means it is a bin barcode checked by UpdateOrder.
    /// </summary>
    bool IsScanningBin = false;
    /// <summary>
    /// One-shot source that the detection handler completes with the first camera code while it is
    /// still pending.
    /// </summary>
    private TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();
    /// <summary>
    /// Record prepared by GetOrderHistory and later stamped and saved by UpdateOrder; its BinsId is
    /// the bin the worker must scan.
    /// </summary>
    OrderHistory orderHistory = new OrderHistory();
    PickupDelivery pickupDelivery = new PickupDelivery();
    bool _isScanning;
    /// <summary>
    /// Set while a camera result is being handled, and by StopScanning, so that further detections
    /// are dropped until it is cleared.
    /// </summary>
    bool _isHandlingResult = false;

    public SortingPage()
    {
        InitializeComponent();

        this.On<iOS>().SetUseSafeArea(true);

        // Completed fires when the entry is confirmed. The text goes to Scanned before the entry
        // is cleared, so Scanned can still read txtBarcode.Text.
        txtBarcode.Completed += (sender, e) =>
        {
            Scanned(((Entry)sender).Text);
            ((Entry)sender).Text = "";
            if (!SharedClass.ScanByCamera)
            {
                txtBarcode.Focus();
            }


        };

        // The camera container's visibility is set only here, from the mode known when the page is
        // built.
        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reloads the camera preference on every appearance, defaulting to keyboard entry when
        // nothing is stored.
        SharedClass.ScanByCamera = Microsoft.Maui.Storage.Preferences.Get("ScanByCamera", false);


        if (!SharedClass.ScanByCamera)
        {
            // Focus is requested after a 400 ms delay on a pool thread, so the Focus call is
            // marshalled back to the main thread.
            _ = Task.Run(async () =>
            {
                await Task.Delay(400);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtBarcode.Focus();
                });
            });
        }
        else
        {
            Helpers.PermissionsHelper.EnsureCameraAndLocationAsync();
            BarcodeView.CameraEnabled = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Turns the camera off whenever the page leaves the screen; OnAppearing turns it back on
        // in camera mode.
        BarcodeView.CameraEnabled = false;
    }
    /// <summary>
    /// Handles camera detections one at a time. It sets the flag and pauses the view, acts only on
    /// the first barcode in the batch, and clears both after 1.5 seconds. If StopScanning runs
    /// meanwhile, ResumeScanning or this delay clears the flag, whichever comes first.
    /// </summary>
    private async void BarcodeView_OnDetectionFinished(object sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult)
        {
            return;
        }
        _isHandlingResult = true;

        BarcodeView.PauseScanning = true;

        // An empty or null result list skips the handling, but the same 1.5 s pause still applies.
        if (e.BarcodeResults?.FirstOrDefault() is BarcodeResult barcode)
        {
            var scannedCode = barcode.RawValue;

            if (_taskCompletionSource != null && !_taskCompletionSource.Task.IsCompleted)
            {
                _taskCompletionSource.SetResult(scannedCode);
            }

            await Dispatcher.DispatchAsync(async () =>
            {
                txtBarcode.Text = scannedCode;
                Loading.IsVisible = true;
                info.IsVisible = false;
                // In bin mode the code is checked as a bin. Otherwise it is looked up as an order
                // label, and only that branch beeps here, because UpdateOrder beeps on its own
                // after a successful save.
                if (IsScanningBin)
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await UpdateOrder(scannedCode);
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await GetOrderHistory(scannedCode);
                    });

                    SharedClass.PlayBeep();


                }
                Loading.IsVisible = false;
                info.IsVisible = true;
            });
        }
        await Task.Delay(1500);

        BarcodeView.PauseScanning = false;
        _isHandlingResult = false;
    }

    /// <summary>
    /// Leaves bin mode and goes back to scanning order labels, without clearing the prepared
    /// orderHistory.
    /// </summary>
    private void btnBack_Clicked(object sender, EventArgs e)
    {
        IsScanningBin = false;
        info.IsVisible = true;
        lblTitle.Text = "Scan Barcode";
        btnBack.IsVisible = false;
        if (!SharedClass.ScanByCamera)
        {
            txtBarcode.Focus();

            if (!SharedClass.ScanByCamera)
            {
                txtBarcode.Focus();
            }
        }
    }

    /// <summary>
    /// Enters bin mode for a put-away. The title shows the bin name that GetOrderHistory stored, so
    /// the worker knows which bin to scan.
    /// </summary>
    private void btnPutAway_Clicked(object sender, EventArgs e)
    {
        IsScanningBin = true;
        info.IsVisible = false;
        btnBack.IsVisible = true;
        lblTitle.Text = "Scan Bin: " + orderHistory.BinName;
        if (!SharedClass.ScanByCamera)
        {
            txtBarcode.Focus();

            if (!SharedClass.ScanByCamera)
            {
                txtBarcode.Focus();
            }
        }
    }

    /// <summary>
    /// Enters bin mode for a pick. It sets the same state as Put Away; which action is recorded
    /// depends on the InOutStatusId that GetOrderHistory already set.
    /// </summary>
    private void btnPick_Clicked(object sender, EventArgs e)
    {
        IsScanningBin = true;
        info.IsVisible = false;
        btnBack.IsVisible = true;
        lblTitle.Text = "Scan Bin: " + orderHistory.BinName;
        if (!SharedClass.ScanByCamera)
        {
            txtBarcode.Focus();

            if (!SharedClass.ScanByCamera)
            {
                txtBarcode.Focus();
            }
        }
    }



    /// <summary>
    /// Looks up an order label at the current company location and prepares orderHistory for the
    /// next bin scan. An empty code skips the lookup but still waits 2 seconds and resumes
    /// scanning. The result is true on every completed path.
    /// </summary>
    private async Task<bool> GetOrderHistory(string ScannedCode)
    {
        Loading.IsVisible = true;
        btnPutAway.IsVisible = false;
        btnPick.IsVisible = false;



        if (ScannedCode != "")
        {

            lblTransferName.Text = "";
            OrderModel orderModel = new OrderModel();

            OrderZoneBin orderZoneBin = await orderModel.GetOrderZoneBin(ScannedCode, SharedClass.CurrentCompany.LocationId);
            if (orderZoneBin != null && orderZoneBin.Order != null && orderZoneBin.Order.OrderId > 0)
            {

                // The zone label is built only when city, routing and service type all have
                // positive ids. Otherwise the first missing one, checked in that order, is
                // reported.
                if (orderZoneBin.City != null && orderZoneBin.City.CityId > 0 && orderZoneBin.Routing != null && orderZoneBin.Routing.RoutingId > 0 && orderZoneBin.ServiceType != null && orderZoneBin.ServiceType.ServiceTypeId > 0)
                {
                    lblZoneName.Text = orderZoneBin.City.CityName + " - " + orderZoneBin.Routing.RoutingName + " - " + orderZoneBin.ServiceType.ServiceTypeName;
                }
                else if (orderZoneBin.City == null || orderZoneBin.City.CityId == 0)
                {
                    lblZoneName.Text = "Missing City!";
                }
                else if (orderZoneBin.Routing == null || orderZoneBin.Routing.RoutingId == 0)
                {
                    lblZoneName.Text = "Missing Routing!";
                }
                else if (orderZoneBin.ServiceType == null || orderZoneBin.ServiceType.ServiceTypeId == 0)
                {
                    lblZoneName.Text = "Missing Service Type!";
                }

                if (orderZoneBin.OrderHistory == null)
                {
                    orderHistory = new OrderHistory();

                }
                else
                {
                    orderHistory = orderZoneBin.OrderHistory;
                }

                // Delivery type 3 is shown as a transfer, with the delivery location's name
                // fetched separately.
                if (orderZoneBin.PickupDelivery != null && orderZoneBin.PickupDelivery.PickupDeliveryTypeId == 3)
                {
                    orderHistory.ZoneName = "Transfer";
                    LocationModel locationModel = new LocationModel();
                    Location location = await locationModel.Get(orderZoneBin.PickupDelivery.DeliveryLocationId);
                    lblTransferName.Text = "Transfer to: " + location.LocationName;
                }

                orderHistory.ZoneName = "";
                orderHistory.BinName = "";
                if (orderZoneBin.Bins != null && orderZoneBin.Bins.BinsId > 0)
                {
                    string warehouse = SharedClass.CurrentCompany.LocationName;


                    // A stored history with a positive id means the order has been handled before.
                    // Status 1 offers Pick and flips the record to 2, shows the warehouse name
                    // from the record's location, and keeps that location. Any other status offers
                    // Put Away and flips the record to 1 with the order's current bin.
                    if (orderHistory != null && orderHistory.OrderHistoryId > 0)
                    {
                        StopScanning();
                        if (orderHistory.InOutStatusId == 1)
                        {
                            // Out
                            btnPick.IsVisible = true;

                            LocationModel locationModel = new LocationModel();
                            Location location = await locationModel.Get(orderHistory.LocationId);
                            warehouse = location.LocationName;
                            orderHistory.InOutStatusId = 2;
                            orderHistory.LocationId = orderHistory.LocationId;

                        }
                        else
                        {
                            // In
                            btnPutAway.IsVisible = true;
                            orderHistory.BinsId = orderZoneBin.Bins.BinsId;
                            orderHistory.InOutStatusId = 1;
                        }
                    }
                    else
                    {
                        // No stored history: a new record starts with status 1 (put away) for this
                        // order and bin, and OrderStatusId is 0.
                        btnPutAway.IsVisible = true;
                        orderHistory = new OrderHistory();
                        orderHistory.OrderId = orderZoneBin.Order.OrderId;
                        orderHistory.BinsId = orderZoneBin.Bins.BinsId;
                        orderHistory.OrderStatusId = 0;
                        orderHistory.InOutStatusId = 1;
                    }


                    orderHistory.ZoneName = orderZoneBin.Zone?.ZoneName ?? "";
                    // BinName set here becomes the "Scan Bin:" title when Pick or Put Away is
                    // pressed.
                    orderHistory.BinName = orderZoneBin.Bins.BinsName;
                    lblLabelCode.Text = ScannedCode;
                    lblBinName.Text = warehouse + ": " + orderZoneBin.Zone?.ZoneName + " - " + orderZoneBin.Bins.BinsName;
                    lblBinName.TextColor = Colors.Green;
                    lblEmployeeName.Text = "Driver: " + orderZoneBin.Employee?.EmployeeName;
                    lblDate.Text = "Delivery: " + orderZoneBin.Order.DeliveryDate.ToString("dd-MM-yyyy");

                }
                else
                {
                    lblLabelCode.Text = ScannedCode;
                    lblBinName.Text = "Missing Zone & Bin";
                    lblBinName.TextColor = Colors.Red;
                }

            }
            else
            {
                lblLabelCode.Text = ScannedCode;
                lblZoneName.Text = "";
                lblBinName.Text = "Order not found!";
                lblBinName.TextColor = Colors.Red;
            }
        }
        Loading.IsVisible = false;
        await Task.Delay(2000);
        _isScanning = false;
        ResumeScanning();
        return true;
    }



    /// <summary>
    /// Checks a scanned bin code against the bin in orderHistory and, on a match, saves the record
    /// stamped with the current time, employee, location and company. The result is true on every
    /// completed path.
    /// </summary>
    private async Task<bool> UpdateOrder(string ScannedCode)
    {
        Loading.IsVisible = true;

        if (ScannedCode != "")
        {

            lblTransferName.Text = "";
            int binId = 0;
            try
            {
                // Non-numeric or out-of-range text ends up as 0, which fails the match below
                // unless AddToBarcode plus BinsId is also 0.
                binId = Convert.ToInt32(ScannedCode);
            }
            catch (Exception)
            {
                binId = 0;
            }
            // Bin barcodes carry an offset. For example, with AddToBarcode 1000 and BinsId 42,
            // only the code "1042" matches.
            if (SharedClass.AddToBarcode + orderHistory.BinsId == binId)
            {
                Loading.IsVisible = true;
                OrderHistoryModel orderHistoryModel = new OrderHistoryModel();
                orderHistory.Datetime = DateTime.Now;
                orderHistory.EmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                orderHistory.LocationId = SharedClass.CurrentCompany.LocationId;
                orderHistory.CompanyId = SharedClass.CurrentCompany.CompanyId;
                OrderHistory result = await orderHistoryModel.Add(orderHistory);
                // A save counts as successful only when the server returns a record with a
                // positive id. The page then returns to order-label mode and clears the bin-mode
                // buttons.
                if (result != null && result.OrderHistoryId > 0)
                {

                    IsScanningBin = false;
                    if (!SharedClass.ScanByCamera)
                    {
                        BarcodeView.CameraEnabled = false;
                    }
                    else
                    {
                        BarcodeView.CameraEnabled = true;
                    }
                    info.IsVisible = true;
                    lblTitle.Text = "Scan Barcode";
                    lblTitle.TextColor = Colors.Black;
                    lblLabelCode.Text = ScannedCode;
                    lblBinName.Text = "Done, you can continue scanning.";
                    lblZoneName.Text = "";
                    btnPick.IsVisible = false;
                    btnPutAway.IsVisible = false;
                    btnBack.IsVisible = false;

                    Loading.IsVisible = false;
                    SharedClass.PlayBeep();

                    await Task.Delay(2000);
                    // Waits 2 seconds before clearing _isScanning, so the "Done" message stays
                    // visible that long.
                    _isScanning = false;


                }
                else
                {
                    // Both failure branches pause the camera while the alert is open and resume
                    // once it is dismissed.
                    StopScanning();
                    await DisplayAlert("Error", "Saving failed!", "OK");
                    ResumeScanning();
                }
            }
            else
            {
                StopScanning();
                await DisplayAlert("Wrong Bin", "Please scan the correct Bin", "OK");
                ResumeScanning();
            }
        }
        Loading.IsVisible = false;
        return true;
    }

    /// <summary>
    /// Routes a typed or scanned code. Bin mode and the "Pickup" or "DropOff" actions go to
    /// UpdateOrder, and everything else goes to GetOrderHistory. The code is also stored in
    /// SharedClass.ScannedCode.
    /// </summary>
    public async void Scanned(string Code)
    {
        SharedClass.ScannedCode = Code;
        if (IsScanningBin)
        {
            await UpdateOrder(Code);
        }
        else if (SharedClass.ScannedAction == "Pickup" || SharedClass.ScannedAction == "DropOff")
        {
            await UpdateOrder(txtBarcode.Text);
        }
        else
        {
            await GetOrderHistory(Code);
        }
    }
    private void StopScanning()
    {
        // Any exception from the barcode view is swallowed, so a failure here does not stop the
        // caller.
        try
        {

            BarcodeView.PauseScanning = true;
            BarcodeView.CameraEnabled = false;
            // Setting the flag makes the detection handler ignore results until ResumeScanning
            // clears it.
            _isHandlingResult = true;
        }
        catch { }
    }

    /// <summary>
    /// Reverses StopScanning: it unpauses and enables the camera and lets detections through again.
    /// </summary>
    private void ResumeScanning()
    {
        BarcodeView.PauseScanning = false;
        BarcodeView.CameraEnabled = true;
        _isHandlingResult = false;
    }
}
