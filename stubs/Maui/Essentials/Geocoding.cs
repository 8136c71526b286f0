// Stands in for MAUI Essentials Geocoding and the Maps Geocoder: an address resolves to the places of Maui.StandIn.DeviceState.Places that it names.
using Maui.StandIn;

namespace Microsoft.Maui.Devices.Sensors
{
    public static class Geocoding
    {
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            lock (DeviceState.Places)
                return Task.FromResult<IEnumerable<Location>>(DeviceState.Places.Where(p => address?.Contains(p.Key, StringComparison.OrdinalIgnoreCase) == true)
                    .OrderByDescending(p => p.Key.Length).Select(p => new Location(p.Value)).ToList());
        }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Devices.Sensors;

    public class Geocoder
    {
        public Task<IEnumerable<Location>> GetPositionsForAddressAsync(string address) => Geocoding.GetLocationsAsync(address);
    }
}
