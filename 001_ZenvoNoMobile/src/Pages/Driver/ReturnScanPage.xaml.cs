/*
 * Collects return barcodes from either the camera view or a text entry fed by a keyboard-style
 * scanner, depending on SharedClass.ScanByCamera. Each code is passed to the OnScanned callback.
 * The caller shows counts through SetScanProgress and can pause or restart the camera with
 * StopScanning and ResumeScanning, which share the _isHandlingResult gate with the detection
 * handler.
 */
using BarcodeScanning;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using ZenvoNo.Mobile.Classes;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Pages.Driver;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReturnScanPage : ContentPage
{
    bool _isScanning;
    /// <summary>
    /// While true, camera detections are ignored. StopScanning sets it so detections stay blocked
    /// until ResumeScanning clears it.
    /// </summary>
    bool _isHandlingResult;
    public Action<string> OnScanned { get; set; } = default;
    TaskCompletionSource<string> _taskCompletionSource = new();
    public ReturnScanPage()
    {
        InitializeComponent();
        On<iOS>().SetUseSafeArea(true);
        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;
        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;
        // Blank input is not forwarded, but the field is always cleared and refocused so the next
        // scan lands in an empty entry.
        txtBarcode.Completed += (sender, e) =>
        {
            var txt = ((Entry)sender).Text;
            if (!string.IsNullOrWhiteSpace(txt))
            {
                OnScanned?.Invoke(txt);
            }
            ((Entry)sender).Text = "";
            txtBarcode.Focus();
        };
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (!SharedClass.ScanByCamera)
        {
            // Focus is set after a 400 ms delay and dispatched back to the main thread because it
            // touches a UI control.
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
            _ = Helpers.PermissionsHelper.EnsureCameraAndLocationAsync();
            BarcodeView.CameraEnabled = true;
        }
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        BarcodeView.CameraEnabled = false;
    }
    /// <summary>
    /// The update is marshalled to the main thread, so callers may report from any thread. For
    /// example, (3, 10, "A") shows "Scan progress: 3 / 10".
    /// </summary>
    public void SetScanProgress(int scanned, int total, string lastLabel)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            lblScannedCode.Text = $"Last scanned: {lastLabel}";
            lblScanProgress.Text = $"Scan progress: {scanned} / {total}";
        });
    }
    public Task<string> ShowModalAsync()
    {
        _taskCompletionSource = new TaskCompletionSource<string>();
        return _taskCompletionSource.Task;
    }
    private async void BarcodeView_OnDetectionFinished(object sender, OnDetectionFinishedEventArg e)
    {
        if (_isHandlingResult) return;
        _isHandlingResult = true;
        // Only the first barcode of a detection is used, and any others in the same frame are
        // dropped.
        var first = e.BarcodeResults?.FirstOrDefault();
        if (first != null)
        {
            string result = first.RawValue;
            if (OnScanned != null)
            {
                OnScanned(result);
            }
        }
        else
        {
            _isHandlingResult = false;
            BarcodeView.CameraEnabled = true;
        }
        // The gate reopens through the dispatcher queue rather than at once, so detections
        // delivered before that queued work runs are dropped.
        Dispatcher.Dispatch(() =>
        {
            _isHandlingResult = false;
        });
    }
    public void StopScanning()
    {
        // Exceptions from the view are swallowed, so callers never see a failure from this method.
        try
        {
            BarcodeView.PauseScanning = true;
            BarcodeView.CameraEnabled = false;
            _isHandlingResult = true;
        }
        catch { }
    }
    public void ResumeScanning()
    {
        BarcodeView.PauseScanning = false;
        BarcodeView.CameraEnabled = true;
        _isHandlingResult = false;
    }
    void btnClose(object sender, EventArgs e)
    {
        Navigation.PopModalAsync();
    }
}
public class ReturnCompletedMessage
{

}
