/*
 * Asks the backend to convert an amount between two currencies for a company and returns the
 * converted number. Unlike the CRUD models, failures surface as exceptions.
 */
using System.Globalization;
using System.Net.Http;
using System.Text;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;

/// <summary>API client for currency conversion endpoints.</summary>
public class CurrencyRateModel
{
    private readonly HttpClient _httpClient;

    public CurrencyRateModel()
    {
        _httpClient = new HttpClient();
        // There is no fallback here: a null apiUrl makes the Uri constructor throw when the model
        // is created.
        _httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        _httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
    }

    /// <summary>Converts amount via backend.</summary>
    public async Task<double> ConvertAmountAsync(double amount, int fromCurrencyId, int toCurrencyId, int companyId)
    {
        // ClientId is not set, so it is serialized as 0.
        var request = new ConvertAmountRequest
        {
            Amount = amount,
            FromCurrencyId = fromCurrencyId,
            ToCurrencyId = toCurrencyId,
            CompanyId = companyId
        };

        var json = JsonConvert.SerializeObject(request);
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        var response = await _httpClient.PostAsync("currencyrate/convertamount", content);
        var result = await response.Content.ReadAsStringAsync();

        if (!response.IsSuccessStatusCode)
        {
            throw new Exception("Currency conversion failed: " + result);
        }

        // The body must be a bare number; invariant culture means "12.5" parses the same whatever
        // the device locale.
        return double.Parse(result, CultureInfo.InvariantCulture);
    }
}
