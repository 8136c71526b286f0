/*
 * Wraps the REST routes under employeeemployeetask in a client-side model. The constructor builds
 * one HttpClient from SharedClass.apiUrl and the token header, and each method sends at most one
 * request through it. On a success status the method parses the JSON body with Newtonsoft.Json;
 * otherwise it falls back to a default. Reads fall back to an empty list, dictionary or object,
 * writes to null and deletes to false, so a failed write can be told apart from an empty read.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZenvoNo.Mobile;
public class EmployeeEmployeeTaskModel
{
    /// <summary>
    /// Created once per model instance with the base address and token header already set, so every
    /// relative route below resolves against that base address.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Holds the result of the last GetList call and is replaced at the start of each call, so a
    /// failed call returns an empty list, not the previous result.
    /// </summary>
    List<EmployeeEmployeeTask> objList;
    public EmployeeEmployeeTaskModel()
    {
        httpClient = new HttpClient();
        // SharedClass.apiUrl must hold an absolute address before construction. A null value falls
        // back to an empty string, which the Uri constructor rejects with an exception.
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // The token is copied into the default headers once, so a token changed in SharedClass
        // later is not seen by an instance that already exists.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<EmployeeEmployeeTask>();
    }
    /// <summary>
    /// An empty expression fetches the whole collection. Any other value is placed into the path
    /// segment after listwhere/, so the server decides how to read it.
    /// </summary>
    public async Task<List<EmployeeEmployeeTask>> GetList(string expression = "")
    {
        objList = new List<EmployeeEmployeeTask>();
        try
        {
            HttpResponseMessage httpResponseMessage;
            if (expression == "")
            {
                httpResponseMessage = await httpClient.GetAsync($"employeeemployeetask");
        }
            else
            {
                httpResponseMessage = await httpClient.GetAsync($"employeeemployeetask/listwhere/{expression}");
        }
        // The body is read before the status check, so on an error status it is read and then
        // discarded.
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            // A response body of JSON null makes DeserializeObject return null, so the result can
            // be null even on a success status.
            objList = JsonConvert.DeserializeObject<List<EmployeeEmployeeTask>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objList;
}
/// <summary>
/// Posts the Pagination object as JSON and returns the reply as a loosely typed dictionary whose
/// nested values are Newtonsoft JToken objects, not typed items. An empty dictionary means the
/// request failed, threw, or got a non-success status.
/// </summary>
public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
{
    Dictionary<string, object> objectList = new Dictionary<string, object>();
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeeemployeetask/listwherepagination", request);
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
/// A null id returns a blank EmployeeEmployeeTask without sending any request. The same kind of
/// blank object comes back on a failed request, so the result alone does not tell a missing id from
/// a failed lookup.
/// </summary>
public async Task<EmployeeEmployeeTask> Get(int? id)
{
    EmployeeEmployeeTask employeeemployeetask = new EmployeeEmployeeTask();
    if (id == null) return employeeemployeetask;
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"employeeemployeetask/{id}");
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            employeeemployeetask = JsonConvert.DeserializeObject<EmployeeEmployeeTask>(content);
        }
    }
    catch (Exception e)
    {
    }
    return employeeemployeetask;
}
/// <summary>
/// Fetches a single item through the where route. As with the id overload, failure yields a new
/// blank object rather than null.
/// </summary>
public async Task<EmployeeEmployeeTask> Get(string expression)
{
    EmployeeEmployeeTask employeeemployeetask = new EmployeeEmployeeTask();
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"employeeemployeetask/where/{expression}");
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            employeeemployeetask = JsonConvert.DeserializeObject<EmployeeEmployeeTask>(content);
        }
    }
    catch (Exception e)
    {
    }
    return employeeemployeetask;
}
/// <summary>
/// On success the argument is replaced by the object parsed from the response, so callers get the
/// server's copy. Null means a non-success status or an exception.
/// </summary>
public async Task<EmployeeEmployeeTask> Add(EmployeeEmployeeTask item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeeemployeetask", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<EmployeeEmployeeTask>(content);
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
/// Sends the whole list in one POST, so null signals failure for the batch as a whole; on success
/// the returned list is the server's.
/// </summary>
public async Task<List<EmployeeEmployeeTask>> AddList(List<EmployeeEmployeeTask> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeeemployeetask/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<EmployeeEmployeeTask>>(content);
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
/// Updates by PUT to the collection route. The URL carries no id, so the only id sent is the one
/// inside the JSON body.
/// </summary>
public async Task<EmployeeEmployeeTask> Edit(EmployeeEmployeeTask item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("employeeemployeetask", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<EmployeeEmployeeTask>(content);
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
/// Batch form of Edit: one PUT to the list route, with null for the whole batch on failure.
/// </summary>
public async Task<List<EmployeeEmployeeTask>> EditList(List<EmployeeEmployeeTask> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("employeeemployeetask/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<EmployeeEmployeeTask>>(content);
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
/// The status code alone decides the result; the response body is read but never inspected.
/// </summary>
public async Task<bool> Delete(long id)
{
    bool isTrue = false;
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.DeleteAsync($"employeeemployeetask/{id}");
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
/// Sends the full objects as JSON by POST to deletelist rather than using DELETE. True means one
/// success status for the whole batch.
/// </summary>
public async Task<bool> DeleteList(List<EmployeeEmployeeTask> item)
{
    bool isTrue = false;
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeeemployeetask/deletelist", request);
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
}
