/*
 * Fetches Translation records from the web API over HTTP, using one HttpClient per model whose
 * base address and token header are read from SharedClass in the constructor. Each method blocks
 * until the response arrives and reads the body as text. It deserializes the body with
 * Newtonsoft.Json only when the status code is a success. On any other status, or if anything in
 * the call throws, the method returns its fallback value: the last list loaded, an empty map, or a
 * blank Translation.
 */
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZenvoNo.Mobile;
using ZenvoNo.Mobile.Classes;
using static System.Net.WebRequestMethods;
using Newtonsoft.Json;

#nullable disable

public class TranslationModel
{
    HttpClient httpClient;
    /// <summary>
    /// Holds the list from the last successful Get(string) call on this instance. It starts empty
    /// and is replaced, not merged, on each success, so a failed call returns the rows of an
    /// earlier call.
    /// </summary>
    List<Translation> objList;

    //Contructor
    public TranslationModel()
    {
        var handler = new HttpClientHandler();
        httpClient = new HttpClient(handler);
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Translation>();
    }

    //Methods
    public List<Translation> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            // An empty expression asks for the whole collection. Any other value is appended as-is
            // to the listwhere path, so it must already be in the form that route expects.
            if (expression == "")
            {
                response = httpClient.GetAsync("translation").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("translation/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Translation>>(content);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Posts the pagination settings as a JSON body and returns the reply as a loose key-to-object
    /// map. The map stays empty when the call fails or throws.
    /// </summary>
    public Dictionary<string, object> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            var responsePGRST = httpClient.PostAsync(
                $"translation/listwherepagination",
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


    public Translation Get(int id)
    {
        // On failure the caller gets this default-constructed object rather than null.
        Translation objModel = new Translation();
        try
        {
            var response = httpClient.GetAsync("translation/" + id.ToString()).GetAwaiter().GetResult();
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objModel = JsonConvert.DeserializeObject<Translation>(content);
            }
        }
        catch (Exception)
        {
        }
        return objModel;
    }
}
