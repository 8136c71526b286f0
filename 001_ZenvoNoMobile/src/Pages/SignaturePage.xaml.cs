namespace ZenvoNo.Mobile.Pages;

public partial class SignaturePage : ContentPage
{
    private int _orderId;
    private bool _signed;
    private readonly Func<Task>? _onCompleted;


    public SignaturePage(int orderId, Func<Task>? onCompleted)
    {
        InitializeComponent();
        SignaturePad.DrawCompleted += (sender, e) => _signed = true;
        _orderId = orderId;
        _onCompleted = onCompleted;
    }

    private async void OnSaveClicked(object sender, EventArgs e)
    {
        try
        {
            if (!HasSignature())
            {
                await DisplayAlert("Error", "No signature to save.", "OK");
                return;
            }

            // Retrieve the signature stream
            var signatureStream = await ExportSignatureAsImage();

            if (signatureStream == null)
            {
                await DisplayAlert("Error", "Failed to export signature.", "OK");
                return;
            }

            // Convert the stream to a Base64 string
            signatureStream.Position = 0; // Reset the stream position for reading
            byte[] imageBytes = new byte[signatureStream.Length];
            await signatureStream.ReadAsync(imageBytes, 0, imageBytes.Length);
            string imageBase64 = Convert.ToBase64String(imageBytes);
            string fileAttachment = $"data:image/png;base64,{imageBase64}";

            // Create OrderPOD object with the Base64 image string
            OrderPOD orderPod = new OrderPOD
            {
                OrderId = _orderId,
                FileAttachment = fileAttachment, // File attachment will store the Base64 image
                OrderPODAttachmentName = "2"
            };

            OrderPODModel model = new OrderPODModel();
            var result = await model.Add(orderPod);
            if (result != null)  // Handle the result appropriately
            {
                await DisplayAlert("Success", "Signature sent successfully!", "OK");
                await Navigation.PopAsync(); // Close the page

                // Call the callback
                if (_onCompleted != null)
                    await _onCompleted();

            }
            else
            {
                await DisplayAlert("Error", "Failed to upload the signature.", "OK");
            }



        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Failed to save or upload signature: {ex.Message}", "OK");
        }
    }

    private bool HasSignature()
    {

        return _signed;
    }

    // Method to export the signature as an image stream
    private Task<Stream> ExportSignatureAsImage()
    {
#if ANDROID
        return ExportSignatureAsImageAndroid(); // Call the Android-specific version
#else
        return ExportSignatureAsImageStandIn();
#endif
            }

#if ANDROID
    #region Android Spscific implementation
    private Task<Stream> ExportSignatureAsImageAndroid()
    {
        // Get the native Android view behind the signature pad
        var visualElement = SignaturePad;
        var platformView = visualElement.Handler?.PlatformView as Android.Views.View;

        if (platformView == null)
        {
            return Task.FromResult<Stream>(null); // Handle error if the element is not ready
        }

        // Create a Bitmap that's the same size as the signature pad
        var bitmap = Android.Graphics.Bitmap.CreateBitmap(platformView.Width, platformView.Height, Android.Graphics.Bitmap.Config.Argb8888);

        // Draw the contents of the signature pad onto the bitmap
        var canvas = new Android.Graphics.Canvas(bitmap);
        platformView.Draw(canvas);

        // Save the bitmap as a PNG stream
        var outputStream = new System.IO.MemoryStream();
        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, outputStream);
        outputStream.Position = 0;

        return Task.FromResult<Stream>(outputStream);
    }
    #endregion 
#endif

    private void OnClearClicked(object sender, EventArgs e)
    {
        SignaturePad.Clear();
        _signed = false;
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        var isConfirmed = await Application.Current.MainPage.DisplayAlert("Cancel Process", "Are you sure you want to cancel all the process and go back to the beginning?", "Yes", "No");
        if (!isConfirmed)
            return;

        Microsoft.Maui.Storage.Preferences.Remove("COD_TRACKER");
        await Application.Current.MainPage.Navigation.PopAsync(false);

    }

}
