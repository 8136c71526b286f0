/*
 * Gets the device's position for a status change. It asks for when-in-use location permission
 * first and returns either a location or a message saying why there is none.
 */
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile;

// The device's current position for geo-tagging a status change, or why there is none.
public static class LocationService
{
    public static async Task<(Microsoft.Maui.Devices.Sensors.Location Location, string ErrorMessage)> GetCurrentLocationAsync()
    {
        try
        {
            // Asks only when permission is not yet granted; a denied request returns the message
            // without reading the sensor.
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted
                && await Permissions.RequestAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                return (null, "Location permission is required.");
            var location = await SharedClass.GetCurrentLocation();
            return location == null ? (null, "Unable to get the current location.") : (location, null);
        }
        catch (Exception ex)
        {
            return (null, ex.Message);
        }
    }
}
