using System.Globalization;

namespace ZenvoNo.Mobile.Geo;

// The driving route between two points from a directions service (Google Directions JSON); its address is the setting ZENVONO_DIRECTIONS_URL.
public class GeoService
{
    /// <summary>
    /// The invariant culture keeps '.' as the decimal point, giving 52.1 rather than 52,1. A comma
    /// would break the comma-separated coordinate pair. If the setting is unset, the URL starts
    /// with "?origin=" and, having no base address, the request fails.
    /// </summary>
    public Task<HttpResponseMessage> GetGeoPath(Location from, Location to) => new HttpClient().GetAsync(string.Format(CultureInfo.InvariantCulture,
        "{0}?origin={1},{2}&destination={3},{4}", Environment.GetEnvironmentVariable("ZENVONO_DIRECTIONS_URL"), from.Latitude, from.Longitude, to.Latitude, to.Longitude));
}

// The directions reply: routes, their legs (distance, duration) and the steps' encoded polylines.
public class GeoPathRes
{
    public List<Route> routes { get; set; } = new();

    public class Route { public List<Leg> legs { get; set; } = new(); }
    public class Leg { public Text distance { get; set; } public Text duration { get; set; } public List<Step> steps { get; set; } = new(); }
    public class Text { public string text { get; set; } }
    public class Step { public Points polyline { get; set; } }
    public class Points { public string points { get; set; } }

    // The points of an encoded polyline (5-bit chunks of zig-zag coded deltas, 1e-5 degrees).
    public static IEnumerable<Location> DecodePolyline(string encoded)
    {
        // lat and lng hold running sums, because each encoded value is a delta from the previous
        // point.
        int i = 0, lat = 0, lng = 0;
        int Next()
        {
            int result = 0, shift = 0, b;
            // Each character minus 63 gives 6 bits. The low 5 bits are appended, least significant
            // first, and 0x20 means another chunk follows.
            do { b = encoded[i++] - 63; result |= (b & 0x1f) << shift; shift += 5; } while (b >= 0x20);
            // Zig-zag decoding: an odd value is negative. For example, 3 gives -2 and 4 gives 2.
            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }
        // Values are read in lat/lng pairs, so a string cut off mid-value or mid-pair throws
        // IndexOutOfRangeException.
        while (i < encoded.Length)
        {
            lat += Next();
            lng += Next();
            // Scaling is by 1e-5 degrees, so 3850000 becomes 38.5.
            yield return new Location(lat / 1e5, lng / 1e5);
        }
    }
}
