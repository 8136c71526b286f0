/*
 * Lets a driver look up an order by barcode, taken either from camera detection or from text
 * submitted in an entry, and opens that order's detail page. SharedClass.ScanByCamera decides
 * which input is active, both when the page is built and each time it appears. Both paths
 * lowercase the text, query the order for the current company location, reject a missing order or
 * an id of 0, and stop orders flagged as not sorted before pushing OrderDetailPage on the main
 * thread. ShowLoading and HideLoading toggle the overlay and the entry's enabled state around each
 * lookup.
 */
using BarcodeScanning;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class QuickScan : ContentPage
{
    public Action<string> OnScanned { get; set; }
    private bool _isScanning;
    private bool _navigatingToOrder;
    private bool _isProcessingBarcode;
    private TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();
    /// <summary>
    /// Guards the camera handler so only one detection is processed at a time, and is reset in
    /// OnAppearing so scanning can resume whenever the page comes back.
    /// </summary>
    private bool _isHandlingResult;

    public QuickScan()
    {
        InitializeComponent();

        On<iOS>().SetUseSafeArea(true);
        // The camera container and preview only run when camera scanning is on; otherwise the text
        // entry is the only input.
        CameraContainer.IsVisible = SharedClass.ScanByCamera;

        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;

        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;

        // Runs when the entry is submitted; blank or whitespace text skips the lookup and only
        // clears and refocuses the entry.
        txtBarcode.Completed += async (sender, e) =>
        {
            var barcodeText = ((Entry)sender).Text;
            if (!string.IsNullOrWhiteSpace(barcodeText))
            {
                ShowLoading();
                var scan = barcodeText.ToLower();
                OrderModel orderModel = new();
                var orderInfo = await orderModel.GetOrderInfo(scan, SharedClass.CurrentCompany.LocationId);
                // An order id of 0 is treated the same as no order at all.
                if (orderInfo == null || orderInfo.Order == null || orderInfo.Order.OrderId == 0)
                {
                    await DisplayAlert("Error", "No order found for the scanned barcode", "OK");
                    HideLoading();
                }
                else
                {
                    var notSorted = false;
                    // The not-sorted block needs all three checks: type 2, status 1 or 2, and
                    // either no history or an in/out status of 2. For example, type 2 with status
                    // 1 and null history shows the alert, while type 2 with status 3 navigates
                    // whatever the history holds.
                    if (orderInfo.PickupDelivery.PickupDeliveryTypeId == 2)
                    {
                        if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 2 ||
                            orderInfo.PickupDelivery.PickupDeliveryStatusId == 1)
                        {
                            if (orderInfo.OrderHistory == null || orderInfo.OrderHistory.InOutStatusId == 2)
                            {
                                await DisplayAlert("Error", @"Order Not Sorted Yet", @"OK");
                                HideLoading();
                                notSorted = true;
                            }
                        }
                    }
                    if (!notSorted)
                    {
                        // The finally block hides the loading overlay even when PushAsync throws,
                        // so the entry is never left disabled by a failed push.
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            try
                            {
                                if (orderInfo.Order.OrderId > 0)
                                {
                                    await Navigation.PushAsync(new OrderDetailPage(Navigation, orderInfo.Order.OrderId, orderInfo.Order.ParentId, true));
                                }
                                else
                                {
                                    await DisplayAlert("Error", "No order found for the scanned barcode", "OK");
                                }
                            }
                            finally
                            {
                                HideLoading();

                            }
                        });

                    }

                }
            }
            ((Entry)sender).Text = "";
            // The entry is cleared and refocused after every submit, whether it found an order or
            // not, so the next code can be entered at once.
            txtBarcode.Focus();
        };
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();
        _isHandlingResult = false;
        if (SharedClass.ScanByCamera)
        {
            PermissionsHelper.EnsureCameraAndLocationAsync(); // doesn't block UI

            BarcodeView.CameraEnabled = true; // show video
        }
        else
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Focus is requested 100 ms after appearing rather than immediately.
                await Task.Delay(100);
                txtBarcode.Focus();
            });
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // The camera stops while the page is hidden, for example under a pushed detail page;
        // OnAppearing turns it back on.
        BarcodeView.CameraEnabled = false;
    }

    private async void BarcodeView_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult) return;      // <— vigtig
        _isHandlingResult = true;           // <— lås straks
        // Only the first barcode of a detection is used; any others in the same frame are ignored.
        if (e.BarcodeResults?.FirstOrDefault() is not { } result)
        {
            // fail-safe: hvis ingen result, unlock for at kunne scanne igen hurtigst
            _isHandlingResult = false;
            BarcodeView.CameraEnabled = true;
            return;
        }

        var scan = result.RawValue;
        // The overlay is set directly rather than through ShowLoading, so the hidden entry's
        // enabled state stays unchanged here.
        Loading.IsVisible = true;

        OrderModel orderModel = new();
        var orderInfo = await orderModel.GetOrderInfo(scan.ToLower(), SharedClass.CurrentCompany.LocationId);
        Loading.IsVisible = false;
        if (orderInfo == null || orderInfo.Order == null || orderInfo.Order.OrderId == 0)
        {
            await DisplayAlert("Error", "No order found for the scanned barcode", "OK");
            HideLoading();
        }
        else
        {
            var notSorted = false;
            if (orderInfo.PickupDelivery.PickupDeliveryTypeId == 2)
            {
                if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 2 ||
                    orderInfo.PickupDelivery.PickupDeliveryStatusId == 1)
                {
                    if (orderInfo.OrderHistory == null || orderInfo.OrderHistory.InOutStatusId == 2)
                    {
                        await DisplayAlert("Error", @"Order Not Sorted Yet", @"OK");
                        HideLoading();
                        notSorted = true;
                    }
                }
            }
            if (!notSorted)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        if (orderInfo.Order.OrderId > 0)
                        {
                            await Navigation.PushAsync(new OrderDetailPage(Navigation, orderInfo.Order.OrderId, orderInfo.Order.ParentId, true));
                        }
                        else
                        {
                            await DisplayAlert("Error", "No order found for the scanned barcode", "OK");

                        }
                    }
                    finally
                    {
                        HideLoading();

                    }
                });

            }

        }
        // The lock is released only after the alert is dismissed or the push completes, so
        // detections arriving in the meantime are dropped.
        _isHandlingResult = false;
    }

    private void ShowLoading()
    {
        Loading.IsVisible = true;
        // Disabling the entry stops a second submit from starting another lookup while one is in
        // progress.
        txtBarcode.IsEnabled = false;
    }

    private void HideLoading()
    {
        Loading.IsVisible = false;
        txtBarcode.IsEnabled = true;
    }
}
