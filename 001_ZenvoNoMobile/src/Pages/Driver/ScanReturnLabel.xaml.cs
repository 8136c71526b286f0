/*
 * Collects a return label barcode, either from the camera view or from a text entry, depending on
 * SharedClass.ScanByCamera. Both paths pass the value to the caller's OnScanned callback. Camera
 * results are gated by a flag, so one is handled at a time with a one-second pause. Cancelling
 * after confirmation clears a stored preference and pops every modal page.
 */
using BarcodeScanning;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class ScanReturnLabel : ContentPage
{
    private bool _isScanning = false;
    private bool _isHandlingResult = false;
	public Action<string>? OnScanned { get; set; }
	TaskCompletionSource<string?> _taskCompletionSource = new TaskCompletionSource<string?>();

	public ScanReturnLabel()
	{
		InitializeComponent();
        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true);
        CameraContainer.IsVisible = SharedClass.ScanByCamera;
        BarcodeView.CameraEnabled = SharedClass.ScanByCamera;

        BarcodeView.OnDetectionFinished += BarcodeView_OnDetectionFinished;

        // Blank input and a missing callback are ignored, but the field is cleared either way so
        // the next scan starts empty.
        txtBarcode.Completed += (sender, e) =>
        {
            var value = (sender as Entry)!.Text;

            if (!string.IsNullOrWhiteSpace(value) && OnScanned != null)
            {
                OnScanned.Invoke(value);
                txtBarcode.Unfocus();
            }

            (sender as Entry)!.Text = "";
        };
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (!SharedClass.ScanByCamera)
        {
            // Waits 400 ms off the main thread, then focuses the entry on it, so typed or scanned
            // input reaches the field after the page appears.
            Task.Run(async () =>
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
            PermissionsHelper.EnsureCameraAndLocationAsync();

            BarcodeView.CameraEnabled = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // The camera stays off while the page is hidden; OnAppearing turns it back on.
        BarcodeView.CameraEnabled = false;
    }

    public void SetReturnSpecialInstructions(string text)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            Notes.Text = text;
        });
    }

    public Task<string?> ShowModalAsync()
    {
        // Each call replaces the completion source, so every caller gets a new task.
        _taskCompletionSource = new();

        return _taskCompletionSource.Task;
    }

    private async void BarcodeView_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        // Detections arriving while a result is being handled are dropped.
        if (_isHandlingResult)
            return;

        _isHandlingResult = true;

        BarcodeView.CameraEnabled = true;
        // Only the first barcode of a detection is passed on.
        var result = e.BarcodeResults?.FirstOrDefault();

        if (result != null)
        {
            var s = result.RawValue;
            OnScanned?.Invoke(s);
        }

        // Keeps the flag set for one second, so a label held in view is not reported repeatedly.
        await Task.Delay(1000);

        Dispatcher.Dispatch(() =>
        {
            // allow scanning again
            _isHandlingResult = false;
            _isScanning = false;
        });
    }

    async void OnCancelClicked(object sender, EventArgs e)
    {
        var result = await Application.Current!.MainPage!.DisplayAlert("Cancel Process", "Are you sure you want to cancel all the process and go back to the beginning?", "Yes", "No");

        if (!result)
            return;

        Preferences.Remove("COD_TRACKER");

        // Pops without animation until the modal stack is empty.
        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }
    }
}
