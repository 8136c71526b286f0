/*
 * Defines Label, a named key tied to a controller name and an optional PagesId, and LabelModel, a
 * read-only client for the label routes. Unlike the other models, its methods are synchronous:
 * each starts the HttpClient call and blocks on GetAwaiter().GetResult() before parsing the JSON.
 * Failures return the previous or an empty list, an empty dictionary, or a blank Label.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
namespace ZenvoNo.Mobile.Labels;
public class Label
{
    public int LabelId { get; set; }
    public string LabelName { get; set; }
    public string LabelKey { get; set; }
    public string ControllerName { get; set; }
    /// <summary>
    /// Nullable, so a label need not belong to a page. A blank Label from a failed lookup has it
    /// null.
    /// </summary>
    public int? PagesId { get; set; }

}
public class LabelModel
{
    HttpClient httpClient;
    /// <summary>
    /// Not cleared per call, so Get returns the last successful list after a failure on the same
    /// instance.
    /// </summary>
    List<Label> objList;
    public LabelModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Label>();
    }
    /// <summary>
    /// Blocks the calling thread for the whole round trip. When called from the UI thread, that
    /// thread is held until the response arrives.
    /// </summary>
    public List<Label> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage httpResponseMessage;
            if (expression == "")
            {
                httpResponseMessage = httpClient.GetAsync($"label").GetAwaiter().GetResult();
        }
            else
            {
                httpResponseMessage = httpClient.GetAsync($"label/listwhere/{expression}").GetAwaiter().GetResult();
        }
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            objList = JsonConvert.DeserializeObject<List<Label>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objList;
}
/// <summary>
/// Synchronous counterpart of the pagination call in the other models. It returns an empty
/// dictionary on failure.
/// </summary>
public Dictionary<string, object> GetPagination(Pagination pagination)
{
    Dictionary<string, object> objectList = new Dictionary<string, object>();
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = httpClient.PostAsync("label/listwherepagination", request).GetAwaiter().GetResult();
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
/// A failed lookup yields a Label with LabelId 0, null strings and a null PagesId.
/// </summary>
public Label Get(int id)
{
    Label label = new Label();
    try
    {
        HttpResponseMessage httpResponseMessage = httpClient.GetAsync($"label/{id}").GetAwaiter().GetResult();
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            label = JsonConvert.DeserializeObject<Label>(content);
        }
    }
    catch (Exception e)
    {
    }
    return label;
}
}
