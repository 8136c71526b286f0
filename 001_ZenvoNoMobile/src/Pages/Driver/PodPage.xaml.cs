/*
 * Shows, captures, uploads and deletes proof-of-delivery photos for one order, and keeps a local
 * list of image files and the index of the one on screen. The constructor loads the order's saved
 * images from the server into that list. Capturing a photo resizes it, writes it to the cache
 * directory, shows it at once and then uploads it, and the returned server id is stored on the
 * item afterwards. Delete and the previous and next buttons move through the same list and index.
 * Done closes the page and runs the caller's callback, while cancel clears a stored preference and
 * closes every modal page.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SkiaSharp;
using Image = Microsoft.Maui.Controls.Image;
using MediaPickerOptions = Microsoft.Maui.Media.MediaPickerOptions;
using Microsoft.Maui.ApplicationModel;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PoDPage : ContentPage
{
    /// <summary>
    /// Identifies the order whose images are loaded, uploaded and tied to each new record.
    /// </summary>
    private int _orderId;
    /// <summary>
    /// Each entry pairs a local file path with its server id; a null id marks a photo whose upload
    /// has not yet returned an id.
    /// </summary>
    private List<ImageItem> _imageItems;
    /// <summary>
    /// Index into _imageItems of the image on screen; it starts at 0 and is set to -1 once the last
    /// image is deleted.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// Run by OnDoneClicked after this page is popped; when it is null, Done does nothing past its
    /// image check.
    /// </summary>
    private readonly Func<Task> _onCompleted;

    public class ImageItem
    {
        public string FilePath { get; set; }
        public int? OrderPodId { get; set; }
    }

    public PoDPage(int orderId, Func<Task> onCompleted)
    {
        InitializeComponent();
        _onCompleted = onCompleted;
        _orderId = orderId;
        _imageItems = new List<ImageItem>();
        // The method is async void, so the constructor returns before the images arrive and the
        // list fills in later.
        LoadSavedImages();
    }

    private async void LoadSavedImages()
    {
        try
        {
            var orderPODModel = new OrderPODModel();
            var orderPODs = await orderPODModel.GetList(_orderId);

            if (orderPODs != null && orderPODs.Any())
            {
                // Task.WhenAll runs the LoadFile calls at the same time; each gets its own
                // GenericController, and records with an empty attachment are skipped before any
                // call is made.
                var imageItems = (await Task.WhenAll(orderPODs
                        .Where(orderPod => !string.IsNullOrEmpty(orderPod.FileAttachment))
                        .Select(async orderPod =>
                        {
                            var base64Data = orderPod.FileAttachment;
                            var tempController = new GenericController(new HttpClient());
                            var filePath = await tempController.LoadFile(base64Data, "");

                            return new ImageItem
                            {
                                FilePath = filePath,
                                OrderPodId = orderPod.OrderPODId
                            };
                        })))
                    .ToList();

                // Items whose LoadFile result is null or empty are dropped, so the list can hold
                // fewer entries than the server returned.
                foreach (var imageItem in imageItems)
                {
                    if (!string.IsNullOrEmpty(imageItem.FilePath))
                    {
                        _imageItems.Add(imageItem);
                    }
                }

                if (_imageItems.Any())
                {
                    // _currentIndex is still 0 here, which matches the first image shown.
                    CapturedImage.Source = ImageSource.FromFile(_imageItems[0].FilePath);
                }
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Failed to load saved images: {ex.Message}", "OK");
        }
    }

    private void OnPreviousClicked(object sender, EventArgs e)
    {
        // The guard also keeps an index of -1, after every image is deleted, from going lower.
        if (_currentIndex > 0)
        {
            _currentIndex--;
            CapturedImage.Source = ImageSource.FromFile(_imageItems[_currentIndex].FilePath);
        }
    }

    private void OnNextClicked(object sender, EventArgs e)
    {
        // With an empty list the bound is -1, so neither 0 nor -1 moves forward.
        if (_currentIndex < _imageItems.Count - 1)
        {
            _currentIndex++;
            CapturedImage.Source = ImageSource.FromFile(_imageItems[_currentIndex].FilePath);
        }
    }

    private async void OnCapturePhotoClicked(object sender, EventArgs e)
    {
        try
        {
            var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
            {
                Title = "Take a photo of the payment"
            });

            if (photo != null)
            {
                await using var stream = await photo.OpenReadAsync();
                
                // Scales the photo to fit inside 1000 by 800 and re-encodes it as JPEG before it
                // is saved or uploaded.
                var resizedImageBytes = await ResizeImage(stream, 1000, 800);

                var localFilePath = await SaveImageLocally(resizedImageBytes);

                // A null path means the local save failed, and in that case the photo is neither
                // shown nor uploaded.
                if (!string.IsNullOrEmpty(localFilePath))
                {
                    var newItem = new ImageItem {
                        FilePath = localFilePath,
                        OrderPodId = null
                    };
                    
                    _imageItems.Add(newItem);
                    // Moves the view to the new photo, which is the last one in the list.
                    _currentIndex = _imageItems.Count - 1;
                    CapturedImage.Source = ImageSource.FromFile(localFilePath);

                    // The upload is awaited, so this handler waits until it ends; the failure
                    // alerts are sent to the main thread because this code runs on a worker
                    // thread.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            var base64String = Convert.ToBase64String(resizedImageBytes);
                            // The data URI prefix names JPEG, which matches the encoding used by
                            // ResizeImage.
                            var completeBase64String = $"data:image/jpeg;base64,{base64String}";

                            var orderPOD = new OrderPOD
                            {
                                OrderId = _orderId,
                                FileAttachment = completeBase64String,
                                OrderPODAttachmentName = "1"
                            };

                            var orderPODModel = new OrderPODModel();
                            var response = await orderPODModel.Add(orderPOD);

                            if (response != null)
                            {
                                var serverId = response.OrderPODId;
                                // Until this assignment runs, deleting this image throws in
                                // GetCurrentOrderPodId.
                                newItem.OrderPodId = serverId;
                            }
                            else
                            {
                                await MainThread.InvokeOnMainThreadAsync(() =>
                                    DisplayAlert("Error", "Failed to upload image", "OK"));
                            }
                        }
                        catch (Exception ex)
                        {
                            await MainThread.InvokeOnMainThreadAsync(() =>
                                DisplayAlert("Error", $"Failed to upload image: {ex.Message}", "OK"));
                        }
                    });
                }
            }
        }
        catch (FeatureNotSupportedException)
        {
            await DisplayAlert("Error", "Camera not supported on this device.", "OK");
        }
        catch (PermissionException)
        {
            await DisplayAlert("Permission Denied", "Camera permission is required.", "OK");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Unexpected error: {ex.Message}", "OK");
        }
    }
    
    private async Task<string> SaveImageLocally(byte[] imageBytes)
    {
        try
        {
            // A new Guid in each name keeps every capture from overwriting an earlier file in the
            // cache directory.
            var fileName = $"image_{Guid.NewGuid()}.jpg";
            var localPath = Path.Combine(FileSystem.CacheDirectory, fileName);

            await using var fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write);
            await fileStream.WriteAsync(imageBytes, 0, imageBytes.Length);

            return localPath;
        }
        catch (Exception)
        {
            // Any write error becomes null, which OnCapturePhotoClicked takes as a sign to skip
            // the photo.
            return null;
        }
    }

    private async Task<byte[]> ResizeImage(Stream imageStream, int maxWidth, int maxHeight)
    {
        using var bitmap = SKBitmap.Decode(imageStream);

        if (bitmap == null)
            throw new Exception("Failed to decode image.");

        var ratioX = (float)maxWidth / bitmap.Width;
        var ratioY = (float)maxHeight / bitmap.Height;
        // The smaller ratio keeps the aspect and fits both bounds: 4000 by 3000 gives ratios 0.25
        // and 0.267, so scale 0.25 and 1000 by 750; 500 by 400 gives scale 2 and 1000 by 800, so
        // small photos are enlarged.
        var scale = Math.Min(ratioX, ratioY);

        int newWidth = (int)(bitmap.Width * scale);
        int newHeight = (int)(bitmap.Height * scale);

        using var resized = bitmap.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.High);

        if (resized == null)
            throw new Exception("Failed to resize image.");

        using var img = SKImage.FromBitmap(resized);

        // The JPEG quality is 80 out of 100.
        using var data = img.Encode(SKEncodedImageFormat.Jpeg, 80);

        return data.ToArray();
    }

    private async void OnDeleteClicked(object sender, EventArgs e)
    {
        try
        {
            if (_imageItems == null || _imageItems.Count == 0)
            {
                return;
            }

            var confirm = await DisplayAlert("Confirm", 
                "Are you sure you want to delete this image?", 
                "Yes", "No");

            if (!confirm)
            {
                return;
            }

            // This runs before the item is removed, so an image with no server id yet throws here,
            // and the catch below shows the error with the list left unchanged.
            var currentOrderPodId = GetCurrentOrderPodId();
            var filePath = _imageItems[_currentIndex].FilePath;
            _imageItems.RemoveAt(_currentIndex);

            // The local file and the list entry are gone before the server call, so they stay
            // removed even when the server delete fails.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            
            var orderPODModel = new OrderPODModel();
            var success = await orderPODModel.Delete(currentOrderPodId);
            
            if (!success)
            {
                await DisplayAlert("Error", "Failed to delete  image", "OK");
            }

            if (_imageItems.Count == 0)
            {
                CapturedImage.Source = null; 
                CapturedImage.BackgroundColor = Colors.LightGray; 
                // Set to -1 so the previous and next handlers do nothing until a new capture
                // resets the index.
                _currentIndex = -1;
            }
            else
            {
                // Clamping handles deleting the last entry: with three images at index 2, two
                // remain and the index moves to 1; in every other case the next image moves up
                // into the same index.
                if (_currentIndex >= _imageItems.Count)
                    _currentIndex = _imageItems.Count - 1;

                CapturedImage.Source = ImageSource.FromFile(_imageItems[_currentIndex].FilePath);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Failed to delete image: {ex.Message}", "OK");
        }
    }

    private async void OnDoneClicked(object sender, EventArgs e)
    {
        if (_imageItems == null || !_imageItems.Any())
        {
            await DisplayAlert("Warning", "Please capture at least one image before finishing.", "OK");
            return;
        }
        if (_onCompleted != null)
        {
            // The page is popped before the callback runs, so the callback runs after this page
            // has left the modal stack.
            await Navigation.PopModalAsync();
            await _onCompleted();
        }
    }
    
    private int GetCurrentOrderPodId()
    {
        // With at least one image, _currentIndex is a valid index, because capture, load and
        // delete keep it in range.
        if (_imageItems == null || _imageItems.Count == 0)
            throw new InvalidOperationException("No images available.");

        var pod = _imageItems[_currentIndex].OrderPodId;
        if (pod == null)
            throw new InvalidOperationException("The current image has not been assigned an OrderPodId yet.");

        return pod.Value;
    }

    private async void OnCancelClicked(object sender, EventArgs e)
    {
        // The prompt is shown on the application's main page and not on this page.
        var confirmation = await Application.Current.MainPage.DisplayAlert(
            "Cancel Process",
            "Are you sure you want to cancel all the process and go back to the beginning?",
            "Yes", "No");

        if (!confirmation)
        {
            return;
        }

        Preferences.Remove("COD_TRACKER");

        // Pops every modal page without animation until the modal stack is empty, this page
        // included.
        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }
    }
}
