/*
 * A driver page that collects photos for an order and keeps them in step with the server. On
 * construction it fetches the saved records for _parentId, turns each attachment into a local file
 * path and shows the first one. Camera or gallery photos are resized with SkiaSharp to JPEG,
 * written to the cache directory, appended to the shared _imageItems list and shown, then uploaded
 * as a base64 data URI. When the server answers, the upload fills in the item's record id.
 * Previous and Next move _currentIndex through the list; Delete removes the current item locally
 * and by its record id on the server, and Done or Cancel leaves the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Application = Microsoft.Maui.Controls.Application;
using Label = Microsoft.Maui.Controls.Label;
using Button = Microsoft.Maui.Controls.Button;
using Entry = Microsoft.Maui.Controls.Entry;
using Image = Microsoft.Maui.Controls.Image;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using SkiaSharp;
using Microsoft.Maui.Storage;
using System.Linq;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PoFPage : ContentPage
{
    private int _orderId;
    /// <summary>
    /// _parentId, not _orderId, is the value used to list saved records and is sent as OrderId on
    /// every upload.
    /// </summary>
    private int _parentId;
    public PoFPage(int orderId, int parentId, Func<Task> onCompleted)
    {
        // _imageItems is created before LoadSavedImages runs because that method adds to it; being
        // async void, it returns at its first await, so the constructor finishes before any images
        // arrive.
        InitializeComponent();
        _onCompleted = onCompleted;
        _orderId = orderId;
        _parentId = parentId;
        _imageItems = new List<ImageItem>();
        LoadSavedImages();
    }
    /// <summary>
    /// Pairs a local file with its server record; OrderPofId is null for a new photo until its
    /// upload returns a record, and is set from the fetched record for saved images.
    /// </summary>
    public class ImageItem
    {
        public string FilePath { get; set; }
        public int? OrderPofId { get; set; } // ID del registro
    }
    private List<ImageItem> _imageItems;
    /// <summary>
    /// Index of the image shown in CapturedImage; it starts at 0 even on an empty list and is set
    /// to -1 once the last image is deleted.
    /// </summary>
    private int _currentIndex = 0;
    private async void LoadSavedImages()
    {

        try
        {
            OrderPOFModel _orderPofModel = new OrderPOFModel();
            var DataOrderPof = await _orderPofModel.GetList(_parentId);
            if (DataOrderPof != null && DataOrderPof.Any())
            {
                // Task.WhenAll runs all LoadFile calls at once but returns results in source
                // order, so item 0 matches the first record with a non-empty attachment; each call
                // builds its own GenericController and HttpClient.
                var imageItems = await Task.WhenAll(
                  DataOrderPof
                      .Where(orderPof => !string.IsNullOrEmpty(orderPof.FileAttachment))
                      .Select(async orderPof =>
                      {
                          string FileAttachment = orderPof.FileAttachment;
                          GenericController _genericController = new GenericController(new HttpClient());
                          string filePath = await _genericController.LoadFile(FileAttachment, "");

                          return new ImageItem
                          {
                              FilePath = filePath,
                              OrderPofId = orderPof.OrderPOFId
                          };
                      })
                      .ToList()
              );
                // Filtrar los resultados y agregarlos a la colección
                foreach (var item in imageItems)
                {
                    // Records whose LoadFile call gave a null or empty path are dropped, so list
                    // indices only count images that have a local file.
                    if (!string.IsNullOrEmpty(item.FilePath))
                    {
                        _imageItems.Add(item);
                    }
                }
                if (_imageItems.Any())
                {
                    // Shows item 0, matching the initial _currentIndex of 0.
                    CapturedImage.Source = ImageSource.FromFile(_imageItems[0].FilePath);
                }
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Failed to load saved images: " + ex.Message, "OK");
        }

    }
    private void OnPreviousClicked(object sender, EventArgs e)
    {
        // At the first image this is a no-op, so the index never drops below 0.
        if (_currentIndex > 0)
        {
            _currentIndex--;
            CapturedImage.Source = ImageSource.FromFile(_imageItems[_currentIndex].FilePath);
        }
    }

    private void OnNextClicked(object sender, EventArgs e)
    {
        // At the last image, or on an empty list where Count - 1 is -1, nothing changes.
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
            var options = new MediaPickerOptions
            {
                Title = "Take a photo of the payment"
            };

            // A null result, as when no photo is taken, ends the handler with no change.
            var photo = await MediaPicker.CapturePhotoAsync(options);
            if (photo != null)
            {
                using var stream = await photo.OpenReadAsync();
                // Example: a 4000x3000 photo scales by min(0.25, 0.2667) = 0.25 to 1000x750 before
                // JPEG encoding.
                var resizedImageBytes = await ResizeImage(stream, maxWidth: 1000, maxHeight: 800);

                string localPath = await SaveImageLocally(resizedImageBytes);

                if (!string.IsNullOrEmpty(localPath))
                {
                    // Agregar a la lista
                    var imageItem = new ImageItem
                    {
                        FilePath = localPath,
                        OrderPofId = null
                    };
                    // The item is listed and shown before the upload starts, so the user sees it
                    // at once while its OrderPofId is still null.
                    _imageItems.Add(imageItem);

                    // Actualizar el control visual
                    _currentIndex = _imageItems.Count - 1;
                    CapturedImage.Source = ImageSource.FromFile(localPath);

                    // Encoding and the Add call run off the UI thread, and alerts are marshalled
                    // back through MainThread. imageItem is the same object held in the list, so
                    // setting OrderPofId here updates that entry. Until this finishes,
                    // GetCurrentOrderPofId throws for the item.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            string base64 = Convert.ToBase64String(resizedImageBytes);
                            // The data URI declares JPEG, which matches what ResizeImage encodes.
                            string ImageBase64 = $"data:image/jpeg;base64,{base64}";
                            OrderPOF _orderPOF = new OrderPOF
                            {
                                OrderId = _parentId,
                                FileAttachment = ImageBase64
                            };

                            OrderPOFModel _orderPofModel = new OrderPOFModel();
                            OrderPOF result_orderPof = await _orderPofModel.Add(_orderPOF);
                            // A null result leaves OrderPofId null and keeps the local image in
                            // the list, so that item can't be deleted through the server call.
                            if (result_orderPof != null)
                            {
                                int OrderPofId = result_orderPof.OrderPOFId;

                                imageItem.OrderPofId = OrderPofId;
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
            // FeatureNotSupportedException and PermissionException get their own messages; any
            // other failure, including a failed decode in ResizeImage, falls through to the
            // general catch.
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
    /// <summary>
    /// Same save, show and upload flow as OnCapturePhotoClicked; only the image source and alert
    /// texts differ.
    /// </summary>
    private async void OnPickFromGalleryClicked(object sender, EventArgs e)
    {

        try
        {
            var options = new MediaPickerOptions
            {
                Title = "Select a Proof of Failure image"
            };

            // A null result here also ends the handler without changes.
            var result = await MediaPicker.PickPhotoAsync(options);
            if (result != null)
            {
                using var stream = await result.OpenReadAsync();
                var resizedImageBytes = await ResizeImage(stream, maxWidth: 1000, maxHeight: 800);

                string localPath = await SaveImageLocally(resizedImageBytes);

                if (!string.IsNullOrEmpty(localPath))
                {
                    // Agregar a la lista
                    var imageItem = new ImageItem
                    {
                        FilePath = localPath,
                        OrderPofId = null
                    };
                    _imageItems.Add(imageItem);

                    // Actualizar el control visual
                    _currentIndex = _imageItems.Count - 1;
                    CapturedImage.Source = ImageSource.FromFile(localPath);

                    await Task.Run(async () =>
                    {
                        try
                        {
                            string base64 = Convert.ToBase64String(resizedImageBytes);
                            string ImageBase64 = $"data:image/jpeg;base64,{base64}";
                            OrderPOF _orderPOF = new OrderPOF
                            {
                                OrderId = _parentId,
                                FileAttachment = ImageBase64
                            };

                            OrderPOFModel _orderPofModel = new OrderPOFModel();
                            OrderPOF result_orderPof = await _orderPofModel.Add(_orderPOF);
                            if (result_orderPof != null)
                            {
                                int OrderPofId = result_orderPof.OrderPOFId;

                                imageItem.OrderPofId = OrderPofId;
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
            await DisplayAlert("Error", "Photo gallery not supported on this device.", "OK");
        }
        catch (PermissionException)
        {
            await DisplayAlert("Permission Denied", "Gallery permission is required.", "OK");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", $"Unexpected error: {ex.Message}", "OK");
        }

    }
    /// <summary>
    /// A GUID file name keeps files from overwriting each other in the cache directory; any
    /// exception returns null, and callers skip images with no path.
    /// </summary>
    private async Task<string> SaveImageLocally(byte[] imageBytes)
    {
        try
        {
            // Generar un nombre único para la imagen
            string fileName = $"image_{Guid.NewGuid()}.jpg";

            // Ruta local para guardar la imagen
            string localPath = Path.Combine(FileSystem.CacheDirectory, fileName);

            // Escribir el arreglo de bytes directamente en el archivo
            using var fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write);
            await fileStream.WriteAsync(imageBytes, 0, imageBytes.Length);

            return localPath; // Retornar la ruta completa para almacenarla o usarla
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// Runs synchronously despite being async, since nothing inside is awaited. The image is scaled
    /// to fit inside maxWidth x maxHeight with its aspect ratio kept, and small images are
    /// enlarged: 500x400 gives min(2, 2) = 2, so 1000x800. Sizes are truncated by the int casts,
    /// and the output is JPEG at quality 80.
    /// </summary>
    private async Task<byte[]> ResizeImage(Stream imageStream, int maxWidth, int maxHeight)
    {
        using var original = SKBitmap.Decode(imageStream);
        // A stream that isn't a decodable image throws here, and the calling handler's general
        // catch reports it.
        if (original == null) throw new Exception("Failed to decode image.");

        float ratio = Math.Min((float)maxWidth / original.Width, (float)maxHeight / original.Height);
        int newWidth = (int)(original.Width * ratio);
        int newHeight = (int)(original.Height * ratio);

        using var resized = original.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.High);
        if (resized == null) throw new Exception("Failed to resize image.");

        using var image = SKImage.FromBitmap(resized);
        using var data = image.Encode(SKEncodedImageFormat.Jpeg, 80);
        return data.ToArray();
    }

    /// <summary>
    /// Order matters here: the record id is read before anything is removed, so an image whose
    /// upload hasn't returned an id throws first, and the list and file are left untouched. After
    /// that, the list entry and local file are removed before the server call. A failed server
    /// delete only shows an alert; the local removal is not undone.
    /// </summary>
    private async void OnDeleteClicked(object sender, EventArgs e)
    {
        try
        {
            if (_imageItems == null || _imageItems.Count == 0)
                return;

            bool confirm = await DisplayAlert("Confirm", "Are you sure you want to delete this image?", "Yes", "No");
            if (!confirm)
                return;

            // Throws InvalidOperationException when the current item has no OrderPofId; the catch
            // below shows its message.
            var id = GetCurrentOrderPofId();
            var filePath = _imageItems[_currentIndex].FilePath;

            // Eliminar de la lista en memoria
            _imageItems.RemoveAt(_currentIndex);

            // Eliminar archivo local si existe
            if (File.Exists(filePath))
            {
                // Saved images use whatever path LoadFile returned, so this deletes that file too.
                File.Delete(filePath);
            }

            // Eliminar en servidor
            OrderPOFModel _orderPofModel = new OrderPOFModel();
            // Delete's boolean result is only used to decide whether to warn.
            bool result = await _orderPofModel.Delete(id);
            if (!result)
            {
                await DisplayAlert("Error", "Failed to delete  image", "OK");
            }

            // Ajustar la selección
            if (_imageItems.Count == 0)
            {
                // No hay más imágenes
                CapturedImage.Source = null;
                CapturedImage.BackgroundColor = Colors.LightGray;
                // The -1 index is reset to Count - 1 by the next capture or pick.
                _currentIndex = -1;
            }
            else
            {
                // Ajustar índice si se eliminó el último elemento
                if (_currentIndex >= _imageItems.Count)
                    _currentIndex = _imageItems.Count - 1;

                // Mostrar la nueva imagen actual
                CapturedImage.Source = ImageSource.FromFile(_imageItems[_currentIndex].FilePath);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Failed to delete image: " + ex.Message, "OK");
        }
    }
    /// <summary>
    /// Requires at least one listed image, uploaded or not. The button is disabled and the overlay
    /// shown while the callback and navigation run, which blocks a second tap; finally restores
    /// both even if either throws.
    /// </summary>
    private async void OnDoneClicked(object sender, EventArgs e)
    {
        if (_imageItems == null || !_imageItems.Any())
        {
            await DisplayAlert("Warning", "Please capture at least one image before finishing.", "OK");
            return;
        }

        var btn = (Button)sender;
        btn.IsEnabled = false;
        LoadingOverlay.IsVisible = true;

        try
        {
            if (_onCompleted != null)
            {
                await _onCompleted();
            }

            // Pops from the main page's navigation stack, not the modal stack used by
            // OnCancelClicked.
            await Application.Current.MainPage.Navigation.PopAsync(); 
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", ex.Message, "OK");
        }
        finally
        {
            LoadingOverlay.IsVisible = false;
            btn.IsEnabled = true;
        }
    }
    /// <summary>
    /// Supplied by the caller and may be null, which OnDoneClicked checks before invoking.
    /// </summary>
    private readonly Func<Task> _onCompleted;
    /// <summary>
    /// Used only by delete; throws for an empty list or for an item still without a server id.
    /// </summary>
    private int GetCurrentOrderPofId()
    {
        if (_imageItems == null || _imageItems.Count == 0)
            throw new InvalidOperationException("No images available.");

        var currentItem = _imageItems[_currentIndex];

        if (currentItem.OrderPofId == null)
            throw new InvalidOperationException("The current image has not been assigned an OrderPofId yet.");

        return currentItem.OrderPofId.Value;
    }

    /// <summary>
    /// After confirmation this pops every modal page without animation until the modal stack is
    /// empty; records already uploaded stay on the server.
    /// </summary>
    private async void OnCancelClicked(object sender, EventArgs e)
    {
        bool result = await Application.Current.MainPage.DisplayAlert("Cancel Process", $"Are you sure you want to cancel?", "Yes", "No");
        if (!result)
        {
            return;
        }

        while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
        }
    }
}
