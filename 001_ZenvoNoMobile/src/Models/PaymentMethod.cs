/*
 * Defines the payment method record and an async client that lists payment methods from the
 * paymentmethod endpoint. It returns either all of them or those matching an expression appended
 * after the listwhere route.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public class PaymentMethod
{
    public int PaymentMethodId { get; set; }
    public string PaymentMethodName { get; set; }
}
public class PaymentMethodModel
{
    HttpClient httpClient;
    /// <summary>
    /// Returned by Get. It holds the last successful list, so a failed call returns the earlier
    /// list, or the empty one from the constructor, instead of throwing.
    /// </summary>
    List<PaymentMethod> objList;
    public PaymentMethodModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<PaymentMethod>();
    }

    public async Task<List<PaymentMethod>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("paymentmethod");
            }
            else
            {
                response = await httpClient.GetAsync("paymentmethod/listwhere/" + expression);
            }
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<PaymentMethod>>(responseString);
            }

        }
        catch (Exception ex)
        {

        }
        return objList;
    }

}
