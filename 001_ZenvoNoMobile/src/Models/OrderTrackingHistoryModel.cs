/*
 * Wraps the REST endpoints under "ordertrackinghistory" for listing, paging, fetching, creating,
 * updating and deleting tracking history records. Each call sends its request through the
 * instance's HttpClient and reads the body as a string. The body is deserialized with
 * Newtonsoft.Json only when the status code is a success. Exceptions are caught inside every
 * method, so callers see failure as a fallback value rather than a throw: an older or empty list,
 * an empty dictionary, a default item, null or false, depending on the method.
 */
using ZenvoNo.Mobile;
using ZenvoNo.Mobile.Classes;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

public class OrderTrackingHistoryModel
{
    /// <summary>
    /// Created once per model instance in the constructor. Every method sends through it, so the
    /// base address and token header set there apply to all requests.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Holds the result of the last successful list Get, which returns it unchanged when a request
    /// fails. A failed call after a success therefore gives back the older list rather than an
    /// empty one.
    /// </summary>
    List<OrderTrackingHistory> objList;
    public OrderTrackingHistoryModel()
    {
        httpClient = new HttpClient();
        // Relative paths below are resolved against this base, so by standard URI resolution the
        // base should end with a slash or its last path segment is replaced. The URL and token are
        // read only here, so later changes to SharedClass do not reach an existing instance.
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<OrderTrackingHistory>();
    }

    /// <summary>
    /// An empty expression lists all records. Any other value is appended as-is after the listwhere
    /// route, so "OrderId = 7" requests ordertrackinghistory/listwhere/OrderId = 7.
    /// </summary>
    public async Task<List<OrderTrackingHistory>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("ordertrackinghistory");
            }
            else
            {
                response = await httpClient.GetAsync("ordertrackinghistory/listwhere/" + expression);
            }
            // The body is read whether or not the status is a success, but it is used only on
            // success.
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<OrderTrackingHistory>>(responseString);
            }

        }catch(Exception ex)
        {
            
        }
        return objList;
    }

    /// <summary>
    /// Posts the pagination settings as JSON and returns the reply as a string-keyed dictionary.
    /// Newtonsoft gives nested objects and arrays back as JObject and JArray values, so callers
    /// must convert them. An empty dictionary comes back on any failure.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            HttpResponseMessage response;  
            var postBody = JsonConvert.SerializeObject(pagination);
            response = await httpClient.PostAsync("ordertrackinghistory/listwherepagination",new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseString);
            }

        }
        catch (Exception ex)
        {

        }
        return objectList;
    }

    /// <summary>
    /// Fetches one record through the GetItem route. On a failure status or an exception, the
    /// default instance created on the first line is returned, not null.
    /// </summary>
    public async Task<OrderTrackingHistory> Get(int id)
    {
        OrderTrackingHistory ordertrackinghistory = new OrderTrackingHistory();
        try
        {
            var response = await httpClient.GetAsync("ordertrackinghistory/GetItem/" + id.ToString()); ;
            string responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                ordertrackinghistory = JsonConvert.DeserializeObject<OrderTrackingHistory>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return ordertrackinghistory;
    }

    /// <summary>
    /// Uses the GetItemList route with the id. A fresh empty list comes back on failure, unlike the
    /// string Get, which returns the shared field.
    /// </summary>
    public async Task<List<OrderTrackingHistory>> GetList(int id)
    {
        List<OrderTrackingHistory> ordertrackinghistory = new List<OrderTrackingHistory>();
        try
        {
            var response = await httpClient.GetAsync($"ordertrackinghistory/GetItemList/{id}"); ;
            string responseString = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                ordertrackinghistory = JsonConvert.DeserializeObject<List<OrderTrackingHistory>>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return ordertrackinghistory;
    }

    /// <summary>
    /// Posts the item and returns the server's deserialized copy in its place. The result is null
    /// on a failure status or an exception, so callers must check for null before using it.
    /// </summary>
    public async Task<OrderTrackingHistory> Add(OrderTrackingHistory item)
    {
        try
        {
            var postBody = JsonConvert.SerializeObject(item);
            var response = await httpClient.PostAsync("ordertrackinghistory", new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderTrackingHistory>(responseString);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception ex)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Same pattern as Add, for a list sent to the list route. The whole result becomes null if the
    /// request fails, with no per-item outcome.
    /// </summary>
    public async Task<List<OrderTrackingHistory>> AddList(List<OrderTrackingHistory> item)
    {
        try
        {
            var postBody = JsonConvert.SerializeObject(item);
            var response = await httpClient.PostAsync("ordertrackinghistory/list", new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderTrackingHistory>>(responseString);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception ex)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Sends a PUT to the same route that Add posts to, and returns the server's copy or null on
    /// failure.
    /// </summary>
    public async Task<OrderTrackingHistory> Edit(OrderTrackingHistory item)
    {
        try
        {
            var postBody = JsonConvert.SerializeObject(item);
            var response = await httpClient.PutAsync("ordertrackinghistory", new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderTrackingHistory>(responseString);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception ex)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Bulk form of Edit through the list route. It returns null on failure.
    /// </summary>
    public async Task<List<OrderTrackingHistory>> EditList(List<OrderTrackingHistory> item)
    {
        try
        {
            var postBody = JsonConvert.SerializeObject(item);
            var response = await httpClient.PutAsync("ordertrackinghistory/list", new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderTrackingHistory>>(responseString);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception ex)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Returns true only when the DELETE gets a success status; error statuses and exceptions both
    /// give false.
    /// </summary>
    public async Task<bool> Delete(int id)
    {
        bool result = false;
        try
        {
            var response = await httpClient.DeleteAsync($"ordertrackinghistory/{id}");
            string responseString = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Deleting a list uses a POST to the deletelist route, with the items as the JSON body, not a
    /// DELETE. It returns true only on a success status.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderTrackingHistory> item)
    {
        bool result = false;
        try
        {
            var postBody = JsonConvert.SerializeObject(item);
            var response = await httpClient.PostAsync("ordertrackinghistory/deletelist", new StringContent(postBody, Encoding.UTF8, "application/json"));
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }
        catch (Exception ex)
        {
            result = false;
        }
        return result;
    }
    //tracking
    public async Task<List<OrderTrackingHistory>> GetLatestTrackingForOrder(int orderId , int numberOfOrders)
    {
        try
        {
            // Puts a filter expression and the count into the path, so orderId 42 and
            // numberOfOrders 3 request GetLastOrderTrackingHistory/OrderId = 42/3. Unlike the list
            // Get, this method returns null on a failure status or an exception.
            string exp = $"OrderId = {orderId}";
            var response = await httpClient.GetAsync($"ordertrackinghistory/GetLastOrderTrackingHistory/{exp}/{numberOfOrders}");
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<List<OrderTrackingHistory>>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return null;
    }
}
