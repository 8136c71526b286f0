/*
 * Defines a phone record linked to a client address and a phone type, and a blocking client for
 * the phone endpoints. The client returns a full or filtered list, or one phone by id, and turns
 * failures into fallback values.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

public class Phone
{
    public int PhoneId { get; set; }
    public string PhoneNumber { get; set; }
    public string Extention { get; set; }
    public int PhoneTypeId { get; set; }
    public int ClientAddressId { get; set; }
    public string PhoneTypeName { get; set; }
}
public class PhoneModel
{
    HttpClient httpClient;
    /// <summary>
    /// Kept between calls to the list Get and returned unchanged when a request fails, so a failure
    /// after a success yields the older list.
    /// </summary>
    List<Phone> objList;
    public PhoneModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Phone>();
    }

    public List<Phone> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = httpClient.GetAsync("phone").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("phone/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Phone>>(responseString);
            }

        }
        catch (Exception ex)
        {

        }
        return objList;
    }


    /// <summary>
    /// Fetches phone/{id}. A failure gives a default Phone with id 0 and a null number and
    /// extension, not null.
    /// </summary>
    public Phone Get(int id)
    {
        Phone phonenumber = new Phone();
        try
        {
            var response = httpClient.GetAsync("phone/" + id.ToString()).GetAwaiter().GetResult(); ;
            string responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                phonenumber = JsonConvert.DeserializeObject<Phone>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return phonenumber;
    }
}
