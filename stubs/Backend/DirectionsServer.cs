// Stand-in for the driving-directions service of the driver's map (Google-Directions-like JSON): Kestrel on 127.0.0.1; the route is the
// straight line between the two points, its distance the great-circle distance, its duration that distance at an average speed of 40 km/h.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Builder;

namespace ZenvoNo.Backend;

public sealed class DirectionsServer : IAsyncDisposable
{
    const double EarthRadiusKm = 6371, AverageSpeedKmh = 40;
    readonly WebApplication app;

    public string BaseUrl { get; private set; }

    DirectionsServer()
    {
        app = BackendServer.LoopbackApp();
        app.MapGet("/directions", (string origin, string destination) =>
        {
            double[] from = Point(origin), to = Point(destination);
            var km = GreatCircleKm(from, to);
            var minutes = (int)Math.Round(km / AverageSpeedKmh * 60);
            var leg = new
            {
                distance = new { text = km.ToString("0.0", CultureInfo.InvariantCulture) + " km" },
                duration = new { text = $"{minutes} mins" },
                steps = new[] { new { polyline = new { points = Encode(from, to) } } },
            };
            return BackendServer.Json(new { routes = new[] { new { legs = new[] { leg } } } });
        });
    }

    public static async Task<DirectionsServer> StartAsync()
    {
        var server = new DirectionsServer();
        server.BaseUrl = await BackendServer.StartedAt(server.app) + "/directions";
        return server;
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }

    static double[] Point(string latLng) => latLng.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();

    static double GreatCircleKm(double[] from, double[] to)
    {
        double Rad(double degrees) => degrees * Math.PI / 180;
        var h = Math.Pow(Math.Sin(Rad(to[0] - from[0]) / 2), 2) + Math.Cos(Rad(from[0])) * Math.Cos(Rad(to[0])) * Math.Pow(Math.Sin(Rad(to[1] - from[1]) / 2), 2);
        return 2 * EarthRadiusKm * Math.Asin(Math.Sqrt(h));
    }

    // The points as an encoded polyline: each coordinate in 1e-5 degrees as the change from the one before, zig-zag coded, in 5-bit chunks.
    static string Encode(params double[][] points)
    {
        var sb = new StringBuilder();
        long lastLat = 0, lastLng = 0;
        void Add(long delta)
        {
            var value = delta < 0 ? ~(delta << 1) : delta << 1;
            for (; value >= 0x20; value >>= 5) sb.Append((char)((0x20 | (value & 0x1f)) + 63));
            sb.Append((char)(value + 63));
        }
        foreach (var p in points)
        {
            long lat = (long)Math.Round(p[0] * 1e5), lng = (long)Math.Round(p[1] * 1e5);
            Add(lat - lastLat);
            Add(lng - lastLng);
            (lastLat, lastLng) = (lat, lng);
        }
        return sb.ToString();
    }
}
