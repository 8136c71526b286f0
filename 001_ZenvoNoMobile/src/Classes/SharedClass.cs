/*
 * Holds the app-wide state of the signed-in session and the helpers that pages share. Login fills
 * the token, employee, company and task list, and the page models read these when they build their
 * clients. CheckToken runs before each request so that an expired token is renewed with the saved
 * credentials. The scan, order and task fields carry values from one page to the next. The
 * remaining members wrap the device's location, route lines on the map and the beep sounds.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace ZenvoNo.Mobile.Classes;

public static class SharedClass
{
    // The back end's address is a setting: ZENVONO_API_URL (live) and ZENVONO_API_URL_TEST (test), each ending in "/".
    public static string apiUrl { get; set; } = ApiUrlSetting(Preferences.Get("isDev", "") == "True");
    /// <summary>
    /// A successful login sets this; DriverPageModel copies it into its client's "token" header
    /// when built, so a later renewal reaches only the client passed to CheckToken.
    /// </summary>
    public static string apiToken { get; set; } = "";
    public static string ErrorMessage { get; set; } = "";
    public static Employee CurrentEmployee { get; set; }
    public static ZenvoNo.Mobile.Models.Company CurrentCompany { get; set; }
    /// <summary>
    /// Stays non-null, since Login replaces a missing task list in the reply with an empty one.
    /// </summary>
    public static List<EmployeeEmployeeTask> CurrentListEmployeeEmployeeTask { get; set; } = new();
    public static string FcmToken { get; set; } = "";

    // My Profile's camera choice, kept in the preference "ScanByCamera".
    public static bool ScanByCamera { get => Preferences.Get("ScanByCamera", false); set => Preferences.Set("ScanByCamera", value); }
    public static string ScannedAction { get; set; } = "";
    public static string ScannedCode { get; set; } = "";
    public static string ScannedCodeFormat { get; set; } = "";
    public static bool DoNotLoad { get; set; }
    /// <summary>
    /// The day whose tasks the driver lists load and count; it defaults to the moment the class is
    /// first used.
    /// </summary>
    public static DateTime SelectedDate { get; set; } = DateTime.Now;
    public static List<int> OrderIdsShared { get; set; } = new();
    public static int OrderToReturnId { get; set; }
    public static int AddToBarcode { get; set; }
    public static Order OrderToReturn { get; set; }
    public static List<MissingPiecesObj> MissingOrders { get; set; } = new();
    public static PickupDelivery SelectedPickupDeliveryTemp { get; set; }
    public static PickupDeliveryGroup pickupDeliveryGroupShared { get; set; }

    // PickupDeliveryStatusId of a task, as the earlier generation's map names them.
    public enum PickupDeliveryStatus { Pending = 1, InProgress = 3, OnMyWay = 7 }

    /// <summary>
    /// Reads the test variable when isDev is true, else the live one.
    /// </summary>
    static string ApiUrlSetting(bool isDev) => Environment.GetEnvironmentVariable(isDev ? "ZENVONO_API_URL_TEST" : "ZENVONO_API_URL");

    /// <summary>
    /// Only clients built after this call take the new address; existing clients keep the
    /// BaseAddress they copied at construction.
    /// </summary>
    public static void ChangeMasterConnection(bool isDev)
    {
        apiUrl = ApiUrlSetting(isDev);
    }

    // Logs in again with the saved credentials when the session token has expired, and puts the new token on the client.
    public static async Task CheckToken(HttpClient httpClient)
    {
        // A missing or unparsable expiry counts as expired, so the session logs in again;
        // RoundtripKind reads back the "o" format that Login saves.
        if (DateTime.TryParse(Preferences.Get("tokenExpiry", ""), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var expiry) && expiry > DateTime.Now)
            return;
        // On success Login has set apiToken; on failure the client keeps its old header and
        // ErrorMessage holds the reason.
        if (await new LoginModel().Login(await SecureStorage.GetAsync("Username"), await SecureStorage.GetAsync("Password")))
        {
            // The old value is removed first because Add appends, and the header would otherwise
            // carry two tokens.
            httpClient.DefaultRequestHeaders.Remove("token");
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
        }
    }

    public static string GetDriverTask()
    {
        // Gives the name of the first task id, so 2 gives "Delivery"; with no tasks FirstOrDefault
        // gives 0, which has no name and prints as "0".
        return ((ECustomShellTypes)CurrentListEmployeeEmployeeTask.Select(t => t.EmployeeTaskId).FirstOrDefault()).ToString();
    }

    public static Task<Microsoft.Maui.Devices.Sensors.Location> GetCurrentLocation()
    {
        // Uses medium accuracy and gives up after 10 seconds; the result can be null, which
        // LocationService checks.
        return Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
    }

    // The route from one point to another on the map, with the directions service's path.
    public static async Task DrawPolyline(Microsoft.Maui.Controls.Maps.Map map, Location from, Location to)
    {
        // A null reply, or one with no route, leg or steps, adds no points, and an empty line is
        // still put on the map.
        var path = JsonConvert.DeserializeObject<Geo.GeoPathRes>(await (await new Geo.GeoService().GetGeoPath(from, to)).Content.ReadAsStringAsync());
        var line = new Microsoft.Maui.Controls.Maps.Polyline { StrokeColor = Colors.Blue, StrokeWidth = 12 };
        foreach (var step in path?.routes.FirstOrDefault()?.legs.FirstOrDefault()?.steps ?? new())
            foreach (var point in Geo.GeoPathRes.DecodePolyline(step.polyline.points)) line.Geopath.Add(point);
        map.MapElements.Add(line);
    }

    public static void PlayBeep() => Play("beep.mp3");

    public static void PlayBeepError() => Play("beep_error.mp3");

    /// <summary>
    /// Creates a new player for each sound and plays the packaged file by its name.
    /// </summary>
    static void Play(string file)
    {
        var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        player.Load(file);
        player.Play();
    }
}
