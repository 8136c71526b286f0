/*
 * Holds GeoLocation, a latitude/longitude point linked to an order tracking history row, and
 * GeoLocationModel, a client for the geolocation routes built like the other models. Its single
 * and list lookups use the GetItem and GetItemList routes. SaveGeoLocationFromOrderIdAsync gets
 * the latest tracking rows for an order from OrderTrackingHistoryModel, takes one device position
 * from LocationService, then posts one GeoLocation per row. Failures there are shown as alerts on
 * Application.Current.MainPage, not returned.
 */
using ZenvoNo.Mobile.Classes;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;

namespace ZenvoNo.Mobile;
public class GeoLocation
{

    /// <summary>
    /// SaveGeoLocationFromOrderIdAsync never sets this, so new points are sent with 0.
    /// </summary>
    public int GeoLocationId { get; set; }
    public double Latitude { get; set; }  // Latitude
    public double Longitude { get; set; } // Longitude
    /// <summary>
    /// Links the point to a tracking history row. SaveGeoLocationFromOrderIdAsync fills it from
    /// each tracking entry it receives.
    /// </summary>
    public int OrderTrackingHistoryId { get; set; }


}
public class GeoLocationModel
{
    HttpClient httpClient;
    /// <summary>
    /// Replaced only by a successful Get(string) and not cleared per call, so a failure returns the
    /// last good list.
    /// </summary>
    List<GeoLocation> objList;
    public GeoLocationModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<GeoLocation>();
    }
    /// <summary>
    /// An empty expression fetches all points; any other string is placed after listwhere/ in the
    /// path.
    /// </summary>
    public async Task<List<GeoLocation>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage httpResponseMessage;
            if (expression == "")
            {
                httpResponseMessage = await httpClient.GetAsync($"geolocation");
        }
            else
            {
                httpResponseMessage = await httpClient.GetAsync($"geolocation/listwhere/{expression}");
        }
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            objList = JsonConvert.DeserializeObject<List<GeoLocation>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objList;
}
public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
{
    Dictionary<string, object> objectList = new Dictionary<string, object>();
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("geolocation/listwherepagination", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objectList;
}
/// <summary>
/// Uses the GetItem route, not the bare id route the other models use. A failed lookup returns a
/// blank GeoLocation whose coordinates are 0,0, which is a real point, so a zero GeoLocationId is
/// what marks a miss.
/// </summary>
public async Task<GeoLocation> Get(int id)
{
    GeoLocation geolocation = new GeoLocation();
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"geolocation/GetItem/{id}");
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            geolocation = JsonConvert.DeserializeObject<GeoLocation>(content);
        }
    }
    catch (Exception e)
    {
    }
    return geolocation;
}
/// <summary>
/// Fetches a list through GetItemList, and the server route decides which rows match id. Returns an
/// empty list on failure or a non-success status.
/// </summary>
public async Task<List<GeoLocation>> GetList(int id)
{
    List<GeoLocation> orderPods = new List<GeoLocation>();
    try
    {
        HttpResponseMessage response = await httpClient.GetAsync($"geolocation/GetItemList/{id}");
        var content = await response.Content.ReadAsStringAsync();
        if (response.IsSuccessStatusCode)
        {
            orderPods = JsonConvert.DeserializeObject<List<GeoLocation>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return orderPods;
}
/// <summary>
/// Returns null on failure, and SaveGeoLocationFromOrderIdAsync checks for exactly that to raise
/// its alert.
/// </summary>
public async Task<GeoLocation> Add(GeoLocation item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("geolocation", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<GeoLocation>(content);
        }
        else
        {
            item = null;
        }
    }
    catch (Exception e)
    {
        item = null;
    }
    return item;
}
public async Task<List<GeoLocation>> AddList(List<GeoLocation> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("geolocation/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<GeoLocation>>(content);
        }
        else
        {
            item = null;
        }
    }
    catch (Exception e)
    {
        item = null;
    }
    return item;
}
public async Task<GeoLocation> Edit(GeoLocation item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("geolocation", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<GeoLocation>(content);
        }
        else
        {
            item = null;
        }
    }
    catch (Exception e)
    {
        item = null;
    }
    return item;
}
public async Task<List<GeoLocation>> EditList(List<GeoLocation> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("geolocation/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<GeoLocation>>(content);
        }
        else
        {
            item = null;
        }
    }
    catch (Exception e)
    {
        item = null;
    }
    return item;
}
/// <summary>
/// The id is an int here rather than a long as in the task models. The status code alone decides
/// the result.
/// </summary>
public async Task<bool> Delete(int id)
{
    bool isTrue = false;
    try
    {
        HttpResponseMessage response = await httpClient.DeleteAsync($"geolocation/{id}");
        var content = await response.Content.ReadAsStringAsync();
        if (response.IsSuccessStatusCode)
        {
            isTrue = true;
        }
        else
        {
            isTrue = false;
        }
    }
    catch (Exception e)
    {
        isTrue = false;
    }
    return isTrue;
}
public async Task<bool> DeleteList(List<GeoLocation> item)
{
    bool isTrue = false;
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("geolocation/deletelist", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            isTrue = true;
        }
        else
        {
            isTrue = false;
        }
    }
    catch (Exception e)
    {
        isTrue = false;
    }
    return isTrue;
}

    /// <summary>
    /// numberOfOrders is passed straight to GetLatestTrackingForOrder, which decides how many rows
    /// come back, and each row gets its own GeoLocation with the same coordinates. For example,
    /// three rows produce three POSTs with identical latitude and longitude but different
    /// OrderTrackingHistoryId values.
    /// </summary>
    public async Task SaveGeoLocationFromOrderIdAsync(int orderId,int numberOfOrders)
    {
        // Step 1: Get the latest OrderTrackingHistory using orderId
        var model = new OrderTrackingHistoryModel();
        // A null or empty result stops here with an alert, before any location is requested.
        var latestTracking = await model.GetLatestTrackingForOrder(orderId, numberOfOrders);
            if (latestTracking == null || latestTracking.Count() == 0)
            {
               await  Application.Current.MainPage.DisplayAlert("Error", "No tracking history found for this order.", "OK");
                return;
            }

            // Step 2: Get current location
            var (location , errorMessage)  = await LocationService.GetCurrentLocationAsync();

            // A null location means LocationService returned no position; its errorMessage is what
            // the else branch shows.
            if (location != null)
            {
                foreach (var track in latestTracking)
                {
                    // Step 3: Create and save GeoLocation after getting the location
                    var geoLocation = new GeoLocation
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude,
                        OrderTrackingHistoryId = track.OrderTrackingHistoryId // Use the latest tracking history ID
                    };
                    // A new GeoLocationModel, and with it a new HttpClient, is created for each
                    // row instead of using this instance.
                    GeoLocationModel geoLocationModel = new GeoLocationModel();
                    var res = await geoLocationModel.Add(geoLocation);
                    // A failed save shows an alert but does not stop the loop. Later rows are
                    // still posted, and each failed row shows its own alert.
                    if (res == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Failed to save geo location.", "OK");
                    }
                
            }

        }
            else
            {
                // Reached only when no location was returned; the message text comes from
                // LocationService unchanged.
                await Application.Current.MainPage.DisplayAlert("Location Error", errorMessage, "OK");
            }
    }
}
