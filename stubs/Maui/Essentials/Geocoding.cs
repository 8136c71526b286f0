// Stands in for MAUI Essentials Geocoding (and reverse geocoding to Placemarks) and the Maps Geocoder: an address resolves to the places of Maui.StandIn.DeviceState.Places that it names.
using Maui.StandIn;

namespace Microsoft.Maui.Devices.Sensors
{
    public static class Geocoding
    {
        /// <summary>
        /// Uses no geocoding service: only names from DeviceState.Places found inside the address
        /// count, case-insensitively, longest name first, so a null or unknown address gives an
        /// empty list.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            lock (DeviceState.Places)
                return Task.FromResult<IEnumerable<Location>>(DeviceState.Places.Where(p => address?.Contains(p.Key, StringComparison.OrdinalIgnoreCase) == true)
                    .OrderByDescending(p => p.Key.Length).Select(p => new Location(p.Value)).ToList());
        }

        // Reverse: the known places within 1 km of the point, nearest first.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            double D(Location l) => Location.CalculateDistance(latitude, longitude, l.Latitude, l.Longitude, DistanceUnits.Kilometers);
            lock (DeviceState.Places)
                return Task.FromResult<IEnumerable<Placemark>>(DeviceState.Places.Where(p => D(p.Value) <= 1).OrderBy(p => D(p.Value))
                    .Select(p => new Placemark { Location = new Location(p.Value), FeatureName = p.Key, Locality = p.Key }).ToList());
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string AdminArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string SubAdminArea { get; set; }
        public string SubLocality { get; set; }
        public string SubThoroughfare { get; set; }
        public string Thoroughfare { get; set; }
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
