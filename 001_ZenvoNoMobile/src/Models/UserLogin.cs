/*
 * Defines the UserLogin record, which pairs a user id with a login time and a token string, and
 * UserLoginModel, which reads those records from the web API's userlogin routes. The model builds
 * its HttpClient once, taking the base address and token header from SharedClass, so both must be
 * set before it is constructed. Each read blocks until the response arrives and deserializes the
 * body only on a success status. On any failure or exception, a read falls back to an empty map, a
 * blank UserLogin, or the last list loaded.
 */
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZenvoNo.Mobile.Classes;
using static System.Net.WebRequestMethods;
using Newtonsoft.Json;

#nullable disable

public class UserLogin
{
    public UserLogin() { }

	public int UserLoginId { get; set; }
	public int UsersId { get; set; }
	public DateTime LoginDateTime { get; set; }
	public string Token { get; set; }
}
public class UserLoginModel
{
    HttpClient httpClient;
    /// <summary>
    /// Last list a successful Get(string) produced. Get(string) returns it unchanged when a request
    /// fails, so repeated calls on one instance can hand back rows from an earlier call.
    /// </summary>
    List<UserLogin> objList;

    //Contructor
    public UserLoginModel()
    {
        var handler = new HttpClientHandler();
        httpClient = new HttpClient(handler);
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<UserLogin>();
    }

    //Methods
    public List<UserLogin> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            // An empty string selects the plain userlogin route. Otherwise the expression is
            // concatenated onto userlogin/listwhere/ without encoding, e.g. "abc" requests
            // userlogin/listwhere/abc.
            if (expression == "")
            {
                response = httpClient.GetAsync("userlogin").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("userlogin/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<UserLogin>>(content);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Sends the pagination object as JSON in a POST body. The reply is kept as a string-to-object
    /// map, and the map is empty whenever the status is not a success.
    /// </summary>
    public Dictionary<string, object> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            var responsePGRST = httpClient.PostAsync(
                $"userlogin/listwherepagination",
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


    public UserLogin Get(int id)
    {
        // Returned unchanged when the lookup fails, so callers receive a UserLogin with default
        // values rather than null.
        UserLogin objModel = new UserLogin();
        try
        {
            var response = httpClient.GetAsync("userlogin/" + id.ToString()).GetAwaiter().GetResult();
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objModel = JsonConvert.DeserializeObject<UserLogin>(content);
            }
        }
        catch (Exception)
        {
        }
        return objModel;
    }
}
