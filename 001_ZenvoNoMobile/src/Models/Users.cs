/*
 * Defines the Users record and UsersModel, which reads, creates and updates users through the web
 * API's users routes. The HttpClient is built once per model with the base address and token
 * header taken from SharedClass, so those values must be set before the model is constructed. When
 * a call fails, reads fall back to an empty map, a blank Users object or the last loaded list.
 * Write methods return null on any failure and otherwise return the object the server sends back.
 * Every call waits synchronously on the HTTP response, including Add, despite its async signature.
 */
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZenvoNo.Mobile.Classes;
using static System.Net.WebRequestMethods;
using Newtonsoft.Json;

#nullable disable

public class Users
{
    public Users() { }

	public int UsersId { get; set; }
	public string UsersName { get; set; }
	public string Email { get; set; }
	public string Username { get; set; }
	public string Password { get; set; }
	public bool Active { get; set; }
	public string ImagePath { get; set; }
	public int LanguageId { get; set; }
	public int MasterId { get; set; }
}
public class UsersModel
{
    HttpClient httpClient;
    /// <summary>
    /// Cache of the last list loaded by Get(string). It is returned as-is when a later request
    /// fails or throws.
    /// </summary>
    List<Users> objList;

    //Contructor
    public UsersModel()
    {
        var handler = new HttpClientHandler();
        httpClient = new HttpClient(handler);
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Users>();
    }

    //Methods
    public List<Users> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            // An empty expression fetches every user. Any other text is appended raw to
            // users/listwhere/, e.g. "x" requests users/listwhere/x.
            if (expression == "")
            {
                response = httpClient.GetAsync("users").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("users/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Users>>(content);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Posts the pagination settings as JSON and returns the server reply as a string-to-object
    /// map. The map is empty if the call fails.
    /// </summary>
    public Dictionary<string, object> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            var responsePGRST = httpClient.PostAsync(
                $"users/listwherepagination",
                new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json")
            ).GetAwaiter().GetResult();

            string contentObject = responsePGRST.Content.ReadAsStringAsync().Result;
            if (responsePGRST.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(contentObject);
            }
        }
        catch (Exception)
        {
        }
        return objectList;
    }


    public Users Get(int id)
    {
        // A default Users instance is the result whenever the request fails, so null never comes
        // back from this method.
        Users objModel = new Users();
        try
        {
            var response = httpClient.GetAsync("users/" + id.ToString()).GetAwaiter().GetResult();
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objModel = JsonConvert.DeserializeObject<Users>(content);
            }
        }
        catch (Exception)
        {
        }
        return objModel;
    }

    /// <summary>
    /// Contains no await, so the whole request finishes before the already-completed task is
    /// returned. On success the local reference is replaced with the server's deserialized user,
    /// leaving the caller's object untouched. Null signals an error status or exception.
    /// </summary>
    public async Task<Users> Add(Users item)
    {
        try
        {
            var response = httpClient.PostAsync(
                $"users",
                new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
            ).GetAwaiter().GetResult();

            string contentObject = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Users>(contentObject);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Sends the whole list in one POST to users/list and returns the server's list in its place.
    /// Null means the batch failed or threw, and there is no per-item result.
    /// </summary>
    public List<Users> AddList(List<Users> item)
    {
        try
        {
            var response = httpClient.PostAsync(
                $"users/list",
                new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
            ).GetAwaiter().GetResult();

            string contentObject = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Users>>(contentObject);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception)
        {
            item = null;
        }
        return item;
    }

    /// <summary>
    /// Uses PUT on the bare users route, so the record to update is identified only by what the
    /// serialized body carries. Null signals failure; otherwise the server's version is returned.
    /// </summary>
    public Users Edit(Users item)
    {
        try
        {
            var response = httpClient.PutAsync(
                $"users",
                new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
            ).GetAwaiter().GetResult();

            string contentObject = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Users>(contentObject);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception)
        {
            item = null;
        }
        return item;
    }
}
