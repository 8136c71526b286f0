/*
 * Collects barcodes either from a camera view or from a text entry, depending on
 * SharedClass.ScanByCamera. Both paths end in the entry's Completed handler, which passes
 * non-blank text to the OnScanned callback and clears the entry; camera reads are written into the
 * entry, which then raises Completed. _isHandlingResult lets only one camera detection be
 * processed at a time, and StopScanning and ResumeScanning set it alongside pausing the camera.
 * The caller reports progress back through SetScanProgress and SetReturnReference, which update
 * labels on the main thread.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BarcodeScanning;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;

namespace ZenvoNo.Mobile.Pages.Driver
{
    public partial class ScanPage : ContentPage
    {
        private bool _isScanning;
        private readonly bool _showMissingPieces;
        public Action<string> OnScanned { get; set; }
        private readonly IForceKeyboardDismissalService _keyboardService;
        private TaskCompletionSource<string> _taskCompletionSource = new();
        /// <summary>
        /// True while a camera detection is being processed or after StopScanning; detections
        /// arriving then are dropped.
        /// </summary>
        private bool _isHandlingResult;

        public ScanPage(bool showMissingPieces = false)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            _showMissingPieces = showMissingPieces;
            _keyboardService = ServiceHelper.GetService<IForceKeyboardDismissalService>();

            // With camera scanning off, the camera stays hidden and disabled and only the entry
            // takes input.
            CameraContainer.IsVisible = SharedClass.ScanByCamera;
            BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
            BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;

            txtBarcode.Completed += (s, e) =>
            {
                var barcode = txtBarcode.Text;

                _keyboardService.DismissKeyboard();

                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    OnScanned?.Invoke(barcode);
                    txtBarcode.Text = "";
                }

                // Unfocusing and refocusing keeps the entry ready for the next typed or scanner
                // input, and the final dismissal hides the soft keyboard that Focus can raise.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(150);
                    txtBarcode.Unfocus();
                    await Task.Delay(50);
                    txtBarcode.Focus();
                    await Task.Delay(50);
                    _keyboardService.DismissKeyboard();
                });
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MissingPiecesFrame.IsVisible = _showMissingPieces;

            if (!SharedClass.ScanByCamera)
            {
                // Only in entry mode does a display change (such as rotation) refocus the entry;
                // OnDisappearing removes this handler.
                DeviceDisplay.MainDisplayInfoChanged += OnDisplayChanged;

                // Waits 400 ms off the UI thread, then focuses the entry on the main thread.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(400);
                    MainThread.BeginInvokeOnMainThread(() => txtBarcode.Focus());
                });
            }
            else
            {
                // The permission request is not awaited, so the camera is enabled before it
                // finishes.
                _ = PermissionsHelper.EnsureCameraAndLocationAsync();
                BarcodeView.CameraEnabled = true;
            }
        }

        private void OnDisplayChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() => { txtBarcode.Focus(); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            BarcodeView.CameraEnabled = false;
            DeviceDisplay.MainDisplayInfoChanged -= OnDisplayChanged;
        }

        public void SetScanProgress(int scanned, int total, string lastLabel)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                lblBarcodeCount.Text = $"Scanned Barcodes: {scanned}";

                // Clamped at zero, so with total 10 and scanned 12 the label shows 0 rather than
                // -2.
                var missing = Math.Max(0, total - scanned);
                lblMissingPieces.Text = $"Missing pieces: {missing}";
            });
        }

        public Task<string> ShowModalAsync()
        {
            // Each call creates a new source, so a task returned earlier is not tied to later
            // calls.
            _taskCompletionSource = new TaskCompletionSource<string>();
            return _taskCompletionSource.Task;
        }

        public void SetReturnReference(string text)
        {
            MainThread.BeginInvokeOnMainThread(() => lblReference.Text = text);
        }

        private async void BarcodeView_OnDetectionFinished(
            object sender,
            OnDetectionFinishedEventArg e)
        {
            if (_isHandlingResult)
                return;

            _isHandlingResult = true;

            try
            {
                var barcode = e.BarcodeResults?.FirstOrDefault();

                // An empty detection releases the guard and re-enables the camera so scanning
                // continues.
                if (barcode is null)
                {
                    // If scanning finished with no barcode, exit early
                    _isHandlingResult = false;
                    BarcodeView.CameraEnabled = true; // restart camera scanning
                    return;
                }

                var label = barcode.RawValue;

                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    txtBarcode.Text = label;
                    _keyboardService?.DismissKeyboard();
                    // Raising Completed sends camera reads through the same handler as typed
                    // input, which invokes OnScanned and clears the entry.
                    txtBarcode.SendCompleted();
                });

                // Small extra delay to prevent double-trigger if device continuously detects
                await Task.Delay(1000);
            }
            finally
            {
                // Always reset the scanning state
                base.Dispatcher.Dispatch(() =>
                {
                    _isScanning = false;
                });
            }
            _isHandlingResult = false;
        }

        public void StopScanning()
        {
            try
            {
                BarcodeView.PauseScanning = true;
                BarcodeView.CameraEnabled = false;
                // Setting the guard makes any detection that still arrives return at once.
                _isHandlingResult = true;
            }
            catch
            {
                // ignored
            }
        }

        public void ResumeScanning()
        {
            BarcodeView.PauseScanning = false;
            BarcodeView.CameraEnabled = true;
            // Clearing the guard lets the next detection be handled.
            _isHandlingResult = false;
        }

        private void btnClose(object sender, EventArgs e)
        {
            // The modal pop is started but not awaited.
            Navigation.PopModalAsync();
        }
    }
}
