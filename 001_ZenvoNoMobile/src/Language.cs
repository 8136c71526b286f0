/*
 * Defines Language, a name with a Direction string and an image path, and LanguageModel, a
 * read-only client for the language routes. The list read Get(string) blocks on its request, while
 * GetPagination and Get(int) are asynchronous. The two Get overloads therefore differ in return
 * type as well as argument: Get("x") yields a List directly and Get(5) yields a Task.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
namespace ZenvoNo.Mobile;
public class Language
{
    public int LanguageId { get; set; }
    public string LanguageName { get; set; }
    public string Direction { get; set; }
    public string ImagePath { get; set; }

}
public class LanguageModel
{
    HttpClient httpClient;
    /// <summary>
    /// Starts empty and is replaced only on a successful list read, so it holds the last good
    /// result.
    /// </summary>
    List<Language> objList;
    public LanguageModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Language>();
    }
    /// <summary>
    /// An empty expression lists every language, and other text goes into the listwhere path. On
    /// failure the stored list is returned, which is empty until a read has succeeded.
    /// </summary>
    public List<Language> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage httpResponseMessage;
            if (expression == "")
            {
                httpResponseMessage = httpClient.GetAsync($"language").GetAwaiter().GetResult();
        }
            else
            {
                httpResponseMessage = httpClient.GetAsync($"language/listwhere/{expression}").GetAwaiter().GetResult();
        }
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            objList = JsonConvert.DeserializeObject<List<Language>>(content);
        }
    }
    catch (Exception e)
    {
    }
    return objList;
}
/// <summary>
/// Returns an empty dictionary on failure. Nested JSON values stay as Newtonsoft tokens.
/// </summary>
public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
{
    Dictionary<string, object> objectList = new Dictionary<string, object>();
    try
    {
        var request = new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
        HttpResponseMessage httpResponseMessage = await httpClient.PostAsync("language/listwherepagination", request);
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
/// A failed lookup returns a blank Language with LanguageId 0 and null name, Direction and
/// ImagePath.
/// </summary>
public async Task<Language> Get(int id)
{
    Language language = new Language();
    try
    {
        HttpResponseMessage httpResponseMessage = await httpClient.GetAsync($"language/{id}");
        var content = httpResponseMessage.Content.ReadAsStringAsync().Result;
        if (httpResponseMessage.IsSuccessStatusCode)
        {
            language = JsonConvert.DeserializeObject<Language>(content);
        }
    }
    catch (Exception e)
    {
    }
    return language;
}
}
