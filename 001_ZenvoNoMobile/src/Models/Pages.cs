/*
 * Holds the page record and a blocking client for the pages endpoints, which lists pages (all of
 * them or filtered by an expression) or fetches one by id. Each call waits on the HTTP request
 * with GetAwaiter().GetResult(), and failures are caught and turned into fallback values.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

public class Pages
{
    public int PagesId { get; set; }
    public string PagesName { get; set; }
    public string PagesTitle { get; set; }

}
public class PagesModel
{
    HttpClient httpClient;
    /// <summary>
    /// Returned by the list Get. It keeps the last successful result, so a failed request returns
    /// that earlier list or the empty list from the constructor.
    /// </summary>
    List<Pages> objList;
    public PagesModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Pages>();
    }

    public List<Pages> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = httpClient.GetAsync("pages").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("pages/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Pages>>(responseString);
            }

        }
        catch (Exception ex)
        {

        }
        return objList;
    }


    /// <summary>
    /// Uses the pages/{id} route. If the request fails, it returns a default Pages with id 0 and
    /// null strings.
    /// </summary>
    public Pages Get(int id)
    {
        Pages paymenttype = new Pages();
        try
        {
            var response = httpClient.GetAsync("pages/" + id.ToString()).GetAwaiter().GetResult(); ;
            string responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                paymenttype = JsonConvert.DeserializeObject<Pages>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return paymenttype;
    }
}
