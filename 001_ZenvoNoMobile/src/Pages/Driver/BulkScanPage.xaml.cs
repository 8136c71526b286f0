/*
 * Runs a bulk scan screen where each barcode, read by camera or entered in a text field, is
 * matched against the pickup, delivery, RTS or transfer lists given to the constructor. Both input
 * paths lead into HandleBarcode. It picks a list and page model by type id, posts the status
 * update, saves a geolocation in a fire-and-forget task, and on success records the barcode and
 * raises the counter. ShowModalAsync marks a new session so the next OnAppearing clears the
 * counts, and returns a task that btnClose completes with the scanned barcodes. For deliveries, a
 * missing pieces total is refreshed after each success and can be tapped to open a detail page.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.PageModels;
using BarcodeScanning;
using CommunityToolkit.Mvvm.Messaging;
using static ZenvoNo.Mobile.Pages.OrderDetailPage;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class BulkScanPage : ContentPage
{
    /// <summary>
    /// Barcodes accepted in this session. They are used to reject repeats and are returned to the
    /// caller on close. The repeat check is an exact, case-sensitive Contains on the trimmed text,
    /// unlike the list matching, which uses EqualsIgnoreCase.
    /// </summary>
    private List<string> _scannedBarcodes = [];
    /// <summary>
    /// Order ids of successful deliveries, added inside the background task of the type 2 branch
    /// and cleared only when a new session starts.
    /// </summary>
    private HashSet<int> _scannedOrderIds = new();


    /// <summary>
    /// Number of successful updates shown in lblBarcodeCount. It is reset only when OnAppearing
    /// sees a new session.
    /// </summary>
    public int CountNumber { get; private set; }
    public event Action<string> BarcodeScanned;

    /// <summary>
    /// Completed by btnClose with a copy of the scanned barcodes. ShowModalAsync replaces it once
    /// completed, so a reused page hands out a fresh task.
    /// </summary>
    private TaskCompletionSource<List<string>> _taskCompletionSource = new();
    /// <summary>
    /// Starts true, so the first OnAppearing resets state. Later appearances, such as coming back
    /// from the missing pieces modal, keep the counts unless ShowModalAsync set this again.
    /// </summary>
    private bool _isNewSession = true;

    private bool _isScanning = false;
    private int _pickupDeliveryStatusId;
    private int _pickupDeliveryTypeId;
    private int _pickupDeliveryCategory;
    List<Delivery> _deliveryList;
    List<Pickup> _pickupList;
    List<RTS> _rtsList;
    List<Transfer> _transferList;
    private readonly IForceKeyboardDismissalService _keyboardService;
    TaskCompletionSource<bool> _errorClosedTcs;
    /// <summary>
    /// Lets the camera callback handle one detection at a time. Detections that arrive while a
    /// barcode is being handled are dropped.
    /// </summary>
    private bool _isHandlingResult;
    bool _updateScheduled = false;
    /// <summary>
    /// The lists are kept by reference, and matched entries are removed from them on success, so
    /// the caller's own lists shrink as scans succeed.
    /// </summary>
    public BulkScanPage(int pickupDeliveryStatusId, int pickupDeliveryTypeId, int pickupDeliveryCategory = 0, List<Delivery> deliveryList = null, List<Pickup> pickupList = null, List<RTS> rtsList = null, List<Transfer> transferList = null)
    {
        InitializeComponent();


        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
        if (!SharedClass.ScanByCamera)
        {
            // The keyboard service is only fetched when scanning without the camera, and every use
            // of it below sits behind the same ScanByCamera check.
            _keyboardService = ServiceHelper.GetService<IForceKeyboardDismissalService>();

        }

        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;
        this._deliveryList = deliveryList;
        this._pickupList = pickupList;
        this._rtsList = rtsList;

        this._transferList = transferList;
        this._pickupDeliveryStatusId = pickupDeliveryStatusId;
        this._pickupDeliveryTypeId = pickupDeliveryTypeId;
        this._pickupDeliveryCategory = pickupDeliveryCategory;
        // Path for hardware scanners or typed input. The text is read and trimmed, and the entry
        // is cleared right away, before any await, so the next scan starts empty.
        txtBarcode.Completed += async (sender, e) =>
        {
            var barcodeText = (sender as Entry)?.Text?.Trim();
            (sender as Entry).Text = "";

            if (!SharedClass.ScanByCamera)
            {
                _keyboardService.DismissKeyboard();
            }
            if (!string.IsNullOrWhiteSpace(barcodeText))
            {
                Dispatcher.Dispatch(() =>
                {
                    LoadingIndicator.IsVisible = true;
                    LoadingIndicator.IsRunning = true;
                    // Disabling the entry while HandleBarcode runs stops another Completed event
                    // from starting a second update at the same time.
                    txtBarcode.IsEnabled = false;
                });
                await HandleBarcode(barcodeText);
                Dispatcher.Dispatch(() =>
                {
                    LoadingIndicator.IsVisible = false;
                    LoadingIndicator.IsRunning = false;
                    txtBarcode.IsEnabled = true;
                });
            }
            if (!SharedClass.ScanByCamera)
            {

                // Unfocus then Focus puts the cursor back in the entry for the next scan, and the
                // soft keyboard is hidden again while focus stays.
                txtBarcode.Unfocus();
                txtBarcode.Focus();
                _keyboardService.DismissKeyboard();
            }
        };
        lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";
        // The category check also hides the frame for type 2 when the category is 3. For example,
        // type 2 with category 0 shows it, and type 2 with category 3 hides it.
        MissingPiecesFrame.IsVisible = _pickupDeliveryTypeId == 2 && !(_pickupDeliveryCategory == 3);// show only for typeId == 2
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_isNewSession)
        {
            CountNumber = 0;
            _scannedBarcodes.Clear();
            _scannedOrderIds.Clear();
            _isNewSession = false;
        }
        lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";

        if (!SharedClass.ScanByCamera)
        {
            // Waits 400 ms after appearing before moving focus to BorderScanBarcode and off the
            // entry.
            await Task.Delay(400);
            BorderScanBarcode.Focus();
            txtBarcode.Unfocus();
        }
        else
        {
            // The camera is switched on only after the permission request returns. OnDisappearing
            // switches it off, so opening the missing pieces modal stops it and returning starts
            // it again.
            await PermissionsHelper.EnsureCameraAndLocationAsync();
            BarcodeView.CameraEnabled = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        BarcodeView.CameraEnabled = false;
    }

    private async void BarcodeView_OnDetectionFinished(object sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult)
        {
            return;
        }
        _isHandlingResult = true;
        // Waits 150 ms, and only the first result of a detection batch is used; any other codes in
        // the same batch are ignored.
        await Task.Delay(150);
        var first = e.BarcodeResults?.FirstOrDefault();
        if (first is null)
        {
            // On an empty batch the guard is released and the camera re-enabled, so detection
            // keeps going.
            _isHandlingResult = false;
            BarcodeView.CameraEnabled = true;
            return;
        }
        if (first != null)

        {
            Dispatcher.Dispatch(() =>
            {
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
                txtBarcode.IsEnabled = false;
                txtBarcode.Text = first.RawValue;
            });
            // The finally block restores the indicator and the entry even if HandleBarcode throws.
            try
            {
                await HandleBarcode(first.RawValue);
            }
            finally
            {
                Dispatcher.Dispatch(() =>
                {
                    LoadingIndicator.IsVisible = false;
                    LoadingIndicator.IsRunning = false;
                    txtBarcode.IsEnabled = true;
                    _isScanning = false;
                });
            }
        }
        else
        {
            Dispatcher.Dispatch(() => _isScanning = false);
        }
        _isHandlingResult = false;

    }

    /// <summary>
    /// Rejects blank and repeated text, then searches by Label, OrderReference or ShipperReference
    /// and calls the matching page model's Update with the scanned text. Success means the returned
    /// PickupDeliveryId is above 0. A null result gives null through the ?. operator, and null &gt;
    /// 0 is false, so it counts as a failure.
    /// </summary>
    private async Task HandleBarcode(string barcodeText)
    {

        if (string.IsNullOrWhiteSpace(barcodeText))
        {
            SharedClass.PlayBeepError();
            await DisplayAlert("Error", " This barcode was not found  : " + barcodeText, "OK");
            return;
        }

        if (_scannedBarcodes.Contains(barcodeText))
        {
            await Dispatcher.DispatchAsync(async () =>
            {
                SharedClass.PlayBeepError();
                await DisplayAlert("Error", " This barcode was already scanned : " + barcodeText, "OK");

            });
            return;
        }
        GeoLocationModel geoLocationModelModel = new GeoLocationModel();
        PickupPageModel pickupPageModelModel = new PickupPageModel();
        int employeeId = Preferences.Get("EmployeeId", 0);
        bool updated = false;
        if (_pickupDeliveryTypeId == 1)// 1 is pickup and 2 is delivery and 3 is transfer
        {


            // For pickups the pickup list is searched first. Only when nothing matches is the
            // delivery list tried, and that fallback still updates through PickupPageModel.
            var matchedPickup = _pickupList?.FirstOrDefault(p =>
           EqualsIgnoreCase(p.Label, barcodeText) ||
           EqualsIgnoreCase(p.OrderReference, barcodeText) ||
           EqualsIgnoreCase(p.ShipperReference, barcodeText));
            if (matchedPickup == null)
            {
                var matchedDelivery = _deliveryList?.FirstOrDefault(p =>
         EqualsIgnoreCase(p.Label, barcodeText) ||
         EqualsIgnoreCase(p.OrderReference, barcodeText) ||
         EqualsIgnoreCase(p.ShipperReference, barcodeText));
                if (matchedDelivery == null)
                {
                    await Dispatcher.DispatchAsync(async () =>
                    {
                        SharedClass.PlayBeepError();

                        await DisplayAlert("Error", " PickUp barcode not found " + barcodeText, "OK");
                    });
                    return;
                }
                // In this fallback the matched delivery is not removed from _deliveryList, and its
                // geolocation is saved with second argument 1.
                updated = (await pickupPageModelModel.Update(barcodeText, employeeId, _pickupDeliveryStatusId))?.PickupDeliveryId > 0;
                if (updated)
                {
                            _ = Task.Run(async () =>
                            {
                                try
                                {
                                    await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedDelivery!.OrderId, 1);

                                }
                                catch (Exception ex)
                                {

                                }
                            });
                }
            }
            else
            {
                updated = (await pickupPageModelModel.Update(barcodeText, employeeId, _pickupDeliveryStatusId))?.PickupDeliveryId > 0;
                if (updated)
                {
                            _ = Task.Run(async () =>
                            {
                                try
                                {
                                    // Status 3 saves the pickup geolocation with second argument
                                    // 2, and any other status with 1.
                                    if (_pickupDeliveryStatusId == 3)
                                    await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedPickup!.OrderId, 2);
                                else
                                    await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedPickup!.OrderId, 1);

                                }
                                catch (Exception ex)
                                {

                                }
                            });
                    // After removal, a later scan with different text that matches the same pickup
                    // finds no pickup and falls through to the delivery list. Exactly the same
                    // text is stopped earlier by _scannedBarcodes.
                    _pickupList.Remove(matchedPickup);
                }
            }


        }
        else if (_pickupDeliveryTypeId == 2)
        {

            var matchedDelivery = _deliveryList?.FirstOrDefault(p =>
            EqualsIgnoreCase(p.Label, barcodeText) ||
            EqualsIgnoreCase(p.OrderReference, barcodeText) ||
            EqualsIgnoreCase(p.ShipperReference, barcodeText));

            if (matchedDelivery != null)
            {
                DeliveryPageModel deliveryPageModelModel = new DeliveryPageModel();
                updated = (await deliveryPageModelModel.Update(barcodeText, employeeId, _pickupDeliveryStatusId))?.PickupDeliveryId > 0;
                if (updated)
                {
                            // Recording the order id, refreshing missing pieces, saving
                            // geolocation and removing from _deliveryList all run in this task, so
                            // they finish after HandleBarcode has already counted the scan. If the
                            // geolocation save throws, the removal is skipped.
                            _ = Task.Run(async () =>
                            {
                                try
                                {
                                    int orderId = 0;
                                    orderId = matchedDelivery?.OrderId ?? 0;
                                    // The type is always 2 inside this branch, so in practice only
                                    // an order id of 0 skips the refresh.
                                    if (_pickupDeliveryTypeId == 2 && orderId > 0)
                                    {
                                        _scannedOrderIds.Add(orderId);
                                        await UpdateMissingPiecesAsync();
                                    }
                                    await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedDelivery!.OrderId, 1);
                                    _deliveryList.Remove(matchedDelivery);
                                }
                                catch (Exception ex)
                                {

                                }
                            });
                }
            }
            else
            {
                // When no delivery matches, the RTS list is tried through RTSPageModel before
                // reporting not found.
                var matchedRTS = _rtsList?.FirstOrDefault(p =>
                        EqualsIgnoreCase(p.Label, barcodeText) ||
                        EqualsIgnoreCase(p.OrderReference, barcodeText) ||
                        EqualsIgnoreCase(p.ShipperReference, barcodeText));
                if (matchedRTS != null)
                {
                    RTSPageModel rtsPageModelModel = new RTSPageModel();
                    updated = (await rtsPageModelModel.Update(barcodeText, employeeId, _pickupDeliveryStatusId))?.PickupDeliveryId > 0;
                    if (updated)
                    {
                                _ = Task.Run(async () =>
                                {
                                    try
                                    {
                                        await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedRTS!.OrderId, 1);
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                });
                        _rtsList.Remove(matchedRTS);
                    }
                }
                else
                {
                    await Dispatcher.DispatchAsync(async () =>
                    {
                        SharedClass.PlayBeepError();

                        await DisplayAlert("Error", " Delivery barcode not found " + barcodeText, "OK");
                    });
                    return;
                }
            }
        }
        else if (_pickupDeliveryTypeId == 3)
        {

            // Transfers use only _transferList. A miss shows a status message rather than the
            // barcode text.
            var matchedTransfer = _transferList?.FirstOrDefault(p =>
            EqualsIgnoreCase(p.Label, barcodeText) ||
            EqualsIgnoreCase(p.OrderReference, barcodeText) ||
            EqualsIgnoreCase(p.ShipperReference, barcodeText));
            if (matchedTransfer != null)
            {
                TransferPageModel transferPageModelModel = new TransferPageModel();
                updated = (await transferPageModelModel.Update(barcodeText, employeeId, _pickupDeliveryStatusId))?.PickupDeliveryId > 0;
                if (updated)
                {
                            _ = Task.Run(async () =>
                            {
                                try
                                {
                                    await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(matchedTransfer!.OrderId, 1);
                                }
                                catch (Exception ex)
                                {

                                }
                            });
                    _transferList.Remove(matchedTransfer);
                }
            }
            else
            {
                await Dispatcher.DispatchAsync(async () =>
                {
                    SharedClass.PlayBeepError();

                    await DisplayAlert("Error", " Wrong item status ", "OK");
                });

                return;
            }
        }


        // Only successful updates are recorded, with the UI changes dispatched to the main thread.
        // After a failed update the barcode is not added, so the same text can be scanned again.
        if (updated)
        {
            await Dispatcher.DispatchAsync(() =>
            {
                _scannedBarcodes.Add(barcodeText);
                CountNumber++;
                lblBarcodeCount.Text = $"Scanned Barcodes: {CountNumber}";
                lblLastScannedBarcode.Text = "Last Scanned Barcode: " + barcodeText;
            });

            SharedClass.PlayBeep();
        }
        else
        {
            SharedClass.PlayBeepError();
            await DisplayAlert("Error", " Update failed for this barcode : " + barcodeText, "OK");
        }

        // Camera scanning pauses for one second after any update attempt. The blank, duplicate and
        // not-found returns above end before this pause.
        BarcodeView.PauseScanning = true;
        await Task.Delay(1000);
        BarcodeView.PauseScanning = false;
    }

    /// <summary>
    /// Marks the next OnAppearing as a new session and returns the pending close task, creating a
    /// new one only if the previous one has already completed.
    /// </summary>
    public Task<List<string>> ShowModalAsync()
    {
        _isNewSession = true;
        if (_taskCompletionSource.Task.IsCompleted)
            _taskCompletionSource = new();
        return _taskCompletionSource.Task;
    }
    private void ShowLoadingState()
    {
        LoadingIndicator.IsVisible = true;
        LoadingIndicator.IsRunning = true;
        txtBarcode.IsEnabled = false;
    }

    private void HideLoadingState()
    {
        LoadingIndicator.IsVisible = false;
        LoadingIndicator.IsRunning = false;
        txtBarcode.IsEnabled = true;
    }
    /// <summary>
    /// Blank text on either side never matches, so an entry with an empty ShipperReference can
    /// still match on Label. Both sides are trimmed and lowercased with the invariant culture, so "
    /// AB12 " equals "ab12".
    /// </summary>
    private bool EqualsIgnoreCase(string a, string b)
    {
        return !string.IsNullOrWhiteSpace(a) &&
               !string.IsNullOrWhiteSpace(b) &&
               a.Trim().ToLowerInvariant() == b.Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Fetches missing pieces for the driver id stored under EmployeeId, which defaults to 0 when
    /// unset, and sums MissingPieces. For example, records with 2 and 3 show "Missing pieces: 5".
    /// An empty or null result shows 0 and sends no messages.
    /// </summary>
    private async Task UpdateMissingPiecesAsync()
    {

        try
        {
            int driverId = Preferences.Get("EmployeeId", 0);
            MissingPiecesModel missingPiecesModel = new MissingPiecesModel();

            var result = await missingPiecesModel.GetMissingDeliveryPeicesByDriver(driverId);
            if (result == null || result.Count == 0)
            {
                await Dispatcher.DispatchAsync(() =>
                {
                    lblMissingPieces.Text = $"Missing pieces: 0";
                });
                return;
            }

            int totalMissing = result.Sum(x => x.MissingPieces);
            // Sends one OrderUpdatedMessage with value 6 per returned record, so an order id that
            // appears twice is sent twice.
            foreach (var orderId in result.Select(x => x.OrderId).ToList())
            {
                WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(orderId, 6));
            }

            await Dispatcher.DispatchAsync(() =>
            {
                lblMissingPieces.Text = $"Missing pieces: {totalMissing}";
            });
        }
        catch (Exception ex)
        {
      
            await DisplayAlert("Error", $"Failed to check missing pieces.", "OK");

        }

    }

    private async void OnMissingPiecesTapped(object sender, EventArgs e)
    {
        // Tapping does nothing unless the type is 2, even if the frame were visible.
        if (_pickupDeliveryTypeId != 2)
            return;
        try
        {
            int driverId = Preferences.Get("EmployeeId", 0);
            MissingPiecesModel missingPiecesModel = new MissingPiecesModel();

            var missingPieces = await missingPiecesModel.GetMissingDeliveryPeicesByDriver(driverId);
            if (missingPieces == null || missingPieces.Count == 0)
            {
                await Dispatcher.DispatchAsync(() =>
                {
                    lblMissingPieces.Text = $"Missing pieces: 0";
                });
                return;
            }

            // Pushing this modal triggers OnDisappearing, which stops the camera until the page
            // appears again.
            await Navigation.PushModalAsync(new MissingPiecesPage(missingPieces));
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Something went wrong loading missing pieces.", "OK");
        }
    }
   



    /// <summary>
    /// TrySetResult with a ToList copy means a second close does not throw and later changes to
    /// _scannedBarcodes do not reach the caller. BulkScanCompleted is sent only when at least one
    /// barcode succeeded.
    /// </summary>
    private async void btnClose(object sender, EventArgs e)
    {

        _taskCompletionSource.TrySetResult(_scannedBarcodes.ToList());
        if (_scannedBarcodes.Count > 0)
            MessagingCenter.Send(this, "BulkScanCompleted");

        await Navigation.PopModalAsync();
    }
}
