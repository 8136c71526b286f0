/*
 * Read-only client for currency data that fetches all currencies, a filtered list, or the
 * currencies for a set of ids. It uses a token-bearing HttpClient built per instance. Exceptions
 * are rethrown with their stack trace preserved. An error status instead returns the objList field
 * as it stood, which is empty before any success.
 */
using System.Net.Http;
using System.Text;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;

public class CurrencyModel
{
    HttpClient httpClient;
    List<Currency> objList;

    public CurrencyModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Currency>();
    }

    public async Task<List<Currency>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("currency");
            }
            else
            {
                response = await httpClient.GetAsync("currency/listwhere/" + expression);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Currency>>(content);
            }
        }
        catch (Exception err)
        {
            throw;
        }

        return objList;
    }
        public async Task<List<Currency>> GetCurrencyListbyIds(List<int> CurrencyIds)
    {
        try
        {
            // The ids go as a JSON array body, e.g. [3, 7]. This method shares objList with Get,
            // so after an error status either method can return the other's last result.
            HttpResponseMessage response = await httpClient.PostAsync("currency/GetCurrencyListbyIds/", new StringContent(JsonConvert.SerializeObject(CurrencyIds), Encoding.UTF8, "application/json"));

            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Currency>>(content);
            }
        }
        catch (Exception err)
        {
            throw;
        }

        return objList;
    }


}
