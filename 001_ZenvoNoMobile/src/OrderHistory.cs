/*
 * Wraps the order history REST endpoints for the mobile client: each method builds a relative path
 * under "orderhistory", exchanges JSON serialized with Newtonsoft.Json through one HttpClient set
 * up in the constructor, and turns the reply into OrderHistory objects, a paging dictionary or a
 * success flag. Inside each request method, every exception is caught and a fallback is returned
 * instead: null for the add and edit calls, false for deletes, and an earlier or empty value for
 * reads. The constructor fixes the base address and token header that every later request relies
 * on.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile;
public class OrderHistoryModel
{
    /// <summary>
    /// One client per model instance; its BaseAddress and token header are set once in the
    /// constructor and reused by every request.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Holds the last list Get(string) parsed; when a later call fails, this earlier list is
    /// returned again, so results can carry over between calls.
    /// </summary>
    List<OrderHistory> objList;
    public OrderHistoryModel()
    {
        httpClient = new HttpClient();
        // Relative paths such as "orderhistory" resolve against this address by standard URI
        // rules, so the configured API URL needs a trailing slash or its last segment is replaced.
        httpClient.BaseAddress = new System.Uri(SharedClass.apiUrl ?? "");
        // The token is copied into the default headers here, so a value assigned to
        // SharedClass.apiToken after construction does not reach this instance.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList=new List<OrderHistory>();
    }

    /// <summary>
    /// Only the exact empty string selects the unfiltered route; any other value, null included,
    /// goes to the listwhere route.
    /// </summary>
    public async Task<List<OrderHistory>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("orderhistory");
            }
            else
            {
                // The expression is appended as it stands, so "status=1" becomes
                // orderhistory/listwhere/status=1; a null expression concatenates as empty and
                // yields orderhistory/listwhere/.
                response = await httpClient.GetAsync("orderhistory" + "/listwhere" + "/" + expression);
            }

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            // The body is read before the status check but parsed only on success; a failed status
            // leaves objList at its previous contents, initially an empty list.
            if (response.IsSuccessStatusCode)
            {
                // JsonConvert returns null for a body that is the JSON literal null, and that null
                // would then be stored in objList and returned.
                objList = JsonConvert.DeserializeObject<List<OrderHistory>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Posts the Pagination object as JSON and returns the server's reply as a loose dictionary;
    /// any failure yields the empty dictionary created here rather than null.
    /// </summary>
    public async Task<Dictionary<string, object>?> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            HttpResponseMessage response;

            response = await httpClient.PostAsync("orderhistory" + "/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));


            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // When the target type is object, Newtonsoft produces primitive values or JToken
                // types such as JObject and JArray, so callers must convert nested items
                // themselves.
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return objectList;
    }

    /// <summary>
    /// Requests orderhistory/{id}, e.g. orderhistory/42; on failure the caller gets a new, empty
    /// OrderHistory rather than null, so a record that was not found looks like a default object.
    /// </summary>
    public async Task<OrderHistory?> Get(int id)
    {
        OrderHistory oOrderHistory= new OrderHistory();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("orderhistory" + "/" + id);

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                oOrderHistory = JsonConvert.DeserializeObject<OrderHistory>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return oOrderHistory;
    }

    /// <summary>
    /// On success, returns the object parsed from the response rather than the one passed in; a
    /// non-success status or any exception gives null.
    /// </summary>
    public async Task<OrderHistory?> Add(OrderHistory item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderhistory", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderHistory>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// Sends the whole list to orderhistory/list in one POST; on failure the result is null even
    /// though the return type is not marked nullable, so callers should check for it.
    /// </summary>
    public async Task<List<OrderHistory>> AddList(List<OrderHistory> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderhistory/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderHistory>>(jsonstring);
            }
            else
            {
                item=null;  
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// The PUT goes to the bare collection path with no id in it, so only the JSON body identifies
    /// the item being edited.
    /// </summary>
    public async Task<OrderHistory?> Edit(OrderHistory item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderhistory", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderHistory>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// List form of Edit, sent to orderhistory/list; returns the server's list, or null on any
    /// failure.
    /// </summary>
    public async Task<List<OrderHistory>?> EditList(List<OrderHistory> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderhistory" + "/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderHistory>>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// Sends DELETE orderhistory/{id}, e.g. orderhistory/7; only the status code decides the
    /// result, and an exception gives false.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool blnReturn=false;
        try
        {
            HttpResponseMessage response = await httpClient.DeleteAsync("orderhistory" + "/" + id);

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                blnReturn=true;
            }
            else
            {
                blnReturn=false;
            }
        }
        catch (Exception)
        {
            blnReturn=false;  
        }
        return blnReturn;
    }
    /// <summary>
    /// Removes several items by POSTing them as JSON to orderhistory/deletelist, since the items
    /// travel in the request body; true only for a success status.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderHistory> item)
    {
        bool blnReturn = false;
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderhistory" + "/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                blnReturn = true;
            }
            else
            {
                blnReturn = false;
            }
        }
        catch (Exception)
        {
            blnReturn=false;
        }
        return blnReturn;
    }
}
