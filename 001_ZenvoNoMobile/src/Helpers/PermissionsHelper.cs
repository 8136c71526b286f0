using Microsoft.Maui.ApplicationModel;

namespace ZenvoNo.Mobile.Helpers;

/// <summary>
/// Helper class for requesting required permissions (Camera + Location) in the app.
/// </summary>
public static class PermissionsHelper
{
    /// <summary>
    /// Ensures Camera and Location permissions are granted.
    /// If not granted, requests them from the user.
    /// If request fails, the method returns false.
    /// </summary>
    public static async Task<bool> EnsureCameraAndLocationAsync()
    {
        try
        {
            // 🔹 1. Check current permission statuses
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var locationStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            // 🔹 2. If not granted, request camera
            if (cameraStatus != PermissionStatus.Granted)
            {
                cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
            }

            // 🔹 3. If not granted, request location
            if (locationStatus != PermissionStatus.Granted)
            {
                locationStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            // 🔹 4. If still not granted, ask user to go to settings
            if (cameraStatus != PermissionStatus.Granted || locationStatus != PermissionStatus.Granted)
            {
                bool goToSettings = await Application.Current.MainPage.DisplayAlert(
                    "Permissions Required",
                    "Camera and Location permissions are required. Please enable them in settings.",
                    "Open Settings",
                    "Enable Later"
                );

                if (goToSettings)
                {
                    AppInfo.ShowSettingsUI(); // Redirect user to app settings
                }

                return false; // Return false because required permissions are not granted
            }

            return true; // All required permissions are granted

        }
        catch (Exception)
        {
            return false; // Return false in case of errors
        }
    }
}
