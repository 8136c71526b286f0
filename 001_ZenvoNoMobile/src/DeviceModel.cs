/*
 * Client for the backend's device endpoints: full or filtered lists, paged results, lookup by id,
 * single and batch add and edit, and delete by id or by list. A using alias pins the bare name
 * Device to ZenvoNo.Mobile.Devices.Device throughout. Each request method serializes with
 * Newtonsoft.Json, awaits the HTTP call, reads the body and deserializes it only on a success
 * status. Exceptions are caught inside each request method, and the failure value is a default
 * object, an empty dictionary, null or false depending on the method.
 */
using System.Net.Http;
using System.Text;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using Device = ZenvoNo.Mobile.Devices.Device;

public class DeviceModel
{
    HttpClient httpClient;
    /// <summary>
    /// Used by the string Get overload: a success replaces it, an error status leaves it as is, and
    /// an exception sets it to null. After an exception, later error statuses also return null.
    /// </summary>
    List<Device> objList;

    public DeviceModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // The token header is fixed at construction; a token changed later in SharedClass is not
        // picked up by an existing instance.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Device>();
    }

    public async Task<List<Device>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("device");
            }
            else
            {
                // The expression is appended as-is, e.g. "x" becomes device/listwhere/x.
                response = await httpClient.GetAsync("device/listwhere/" + expression);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Device>>(content);
            }
        }
        catch (Exception err)
        {
            // Here an exception yields null rather than the cached list, so callers see null as
            // well as possibly an empty list.
            objList = null;
        }

        return objList;
    }

    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            // Returns an empty dictionary when the call fails; on success, nested values are
            // untyped Newtonsoft tokens.
            HttpResponseMessage response = await httpClient.PostAsync("device/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
            }
        }
        catch (Exception err)
        {
        }
        return objectList;
    }


    public async Task<Device> Get(int id)
    {
        // Starts as a blank Device, so a failed lookup returns an object with default fields, e.g.
        // DeviceId 0, instead of null.
        Device device = new Device();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("device/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                device = JsonConvert.DeserializeObject<Device>(content);
            }
        }
        catch (Exception err)
        {
        }
        return device;
    }

    /// <summary>
    /// Returns the device as deserialized from the server reply, or null on an error status or
    /// exception. The argument object itself is not modified.
    /// </summary>
    public async Task<Device> Add(Device item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("device", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Device>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }

    /// <summary>
    /// Batch form of Add against device/list; null signals failure for the whole batch, not per
    /// item.
    /// </summary>
    public async Task<List<Device>> AddList(List<Device> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("device/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Device>>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }
    public async Task<Device> Edit(Device item)
    {
        try
        {
            // Update uses PUT on the collection root, so the record is located only by the data in
            // the body.
            HttpResponseMessage response = await httpClient.PutAsync("device", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Device>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }

    public async Task<List<Device>> EditList(List<Device> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("device/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Device>>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }
    public async Task<bool> Delete(long id)
    {
        bool returnValue = false;
        try
        {
            // The long id is formatted into the path, e.g. 42 gives device/42; only the status
            // code decides the result.
            HttpResponseMessage response = await httpClient.DeleteAsync("device/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
        }
        catch (Exception err)
        {
            returnValue = false;
        }

        return returnValue;
    }

    public async Task<bool> DeleteList(List<Device> item)
    {
        bool returnValue = false;
        try
        {
            // Batch removal posts the full Device objects to deletelist; success is judged only by
            // the status code.
            HttpResponseMessage response = await httpClient.PostAsync("device/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
        }
        catch (Exception err)
        {
            returnValue = false;
        }

        return returnValue;
    }
}
