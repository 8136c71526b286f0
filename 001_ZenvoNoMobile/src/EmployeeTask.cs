/*
 * Defines EmployeeTask, an integer id and a name, and EmployeeTaskModel, a client for the
 * employeetask routes. Like the other model classes, it uses one shared HttpClient, one request
 * per method and Newtonsoft.Json parsing of success bodies. Reads fall back to empty or blank
 * values, writes to null and deletes to false. The list read here is an overload of Get rather
 * than a separate GetList.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
namespace ZenvoNo.Mobile;
/// <summary>
/// Newtonsoft maps JSON properties to these members by name, case-insensitively, because no
/// attributes are given.
/// </summary>
public class EmployeeTask
{
    public int EmployeeTaskId { get; set; }
    public string EmployeeTaskName { get; set; }

}
public class EmployeeTaskModel
{
    HttpClient httpClient;
    /// <summary>
    /// Set to an empty list in the constructor and replaced only on a successful list read. It
    /// therefore keeps the last good result across later failed calls on the same instance.
    /// </summary>
    List<EmployeeTask> objList;
    public EmployeeTaskModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<EmployeeTask>();
    }
    /// <summary>
    /// Get() and Get("") both fetch the full list, and any other string goes into the listwhere
    /// path. objList is not cleared first, so a failure after an earlier success returns the
    /// earlier list.
    /// </summary>
    public async Task<List<EmployeeTask>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage httpResponseMessage;
            if (expression == "")
            {
                httpResponseMessage = await httpClient.GetAsync($"employeetask");
        }
            else
            {
                httpResponseMessage = await httpClient.GetAsync($"employeetask/listwhere/{expression}");
        }
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            // A JSON null body sets objList to null, and every later failed call on this instance
            // then returns null too.
            objList = JsonConvert.DeserializeObject<List<EmployeeTask>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objList;
}
/// <summary>
/// Returns an empty dictionary on failure. Nested values in the reply stay as Newtonsoft tokens.
/// </summary>
public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
{
    Dictionary<string, object> objectList = new Dictionary<string, object>();
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeetask/listwherepagination", request);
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
/// The id is a non-nullable int, so there is no null short-cut here. A failed lookup returns a
/// blank EmployeeTask with EmployeeTaskId 0 and a null EmployeeTaskName.
/// </summary>
public async Task<EmployeeTask> Get(int id)
{
    EmployeeTask employeetask = new EmployeeTask();
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"employeetask/{id}");
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            employeetask = JsonConvert.DeserializeObject<EmployeeTask>(content);
        }
    }
    catch (Exception e)
    {
    }
    return employeetask;
}
/// <summary>
/// Null means the POST failed or threw; otherwise the argument is replaced by the deserialized
/// response.
/// </summary>
public async Task<EmployeeTask> Add(EmployeeTask item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeetask", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<EmployeeTask>(content);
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
public async Task<List<EmployeeTask>> AddList(List<EmployeeTask> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeetask/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<EmployeeTask>>(content);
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
/// PUT to the collection route. The only id sent is EmployeeTaskId inside the JSON body.
/// </summary>
public async Task<EmployeeTask> Edit(EmployeeTask item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("employeetask", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<EmployeeTask>(content);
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
public async Task<List<EmployeeTask>> EditList(List<EmployeeTask> item)
{
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PutAsync("employeetask/list", request);
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            item = JsonConvert.DeserializeObject<List<EmployeeTask>>(content);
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
/// The long id is formatted into the path, and the status code alone decides the result.
/// </summary>
public async Task<bool> Delete(long id)
{
    bool isTrue = false;
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.DeleteAsync($"employeetask/{id}");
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
/// Full objects go as JSON by POST to deletelist. True means one success status for the whole list.
/// </summary>
public async Task<bool> DeleteList(List<EmployeeTask> item)
{
    bool isTrue = false;
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("employeetask/deletelist", request);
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
