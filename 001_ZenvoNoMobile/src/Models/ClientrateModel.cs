/*
 * Wraps the clientrate resource of the shared API. Each method builds a request on one HttpClient
 * whose base address and token header are fixed at construction, sends JSON bodies serialized with
 * Newtonsoft, and maps the response back to ClientRate objects. The CRUD methods swallow failures
 * and report them only through the return value: the cached list, an empty dictionary, a new
 * ClientRate, null or false. The list Get writes each successful result into the shared objList
 * field, so a later failed call hands back the previous successful list. ConvertAmountAsync alone
 * lets errors escape, throwing on a non-success status.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static ZenvoNo.Mobile.Classes.SharedClass;
namespace ZenvoNo.Mobile.Models
{
    /// <summary>
    /// Class ClientRateModel
    /// </summary>
    public class ClientRateModel
    {
        
        /// <summary>
        /// Created once per instance in the constructor; the base address and token header set
        /// there apply to every request this instance sends.
        /// </summary>
        private HttpClient? httpClient;
        /// <summary>
        /// Cache of the last successfully fetched list; it starts as an empty list, so Get returns
        /// an empty list rather than null before any request succeeds, unless the server itself
        /// answers with a JSON null.
        /// </summary>
        private List<ClientRate>? objList;
        public ClientRateModel()
        {
            httpClient = new HttpClient();
            // apiUrl and apiToken are read from SharedClass only here, so changing them later does
            // not affect instances already created; relative paths such as "clientrate/5" are
            // resolved against this base address.
            httpClient.BaseAddress = new Uri(apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
            objList = new List<ClientRate>();
        }
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="expression">Filter linQ string</param>
        /// <returns>System.Collections.Generic.List&lt;ClientRate&gt;.</returns>
        public async Task<List<ClientRate>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // An empty expression fetches the whole collection; any other value is appended
                // directly to the listwhere path, so it must already be usable as part of a URL
                // path.
                if (expression == "")
                    response = await httpClient.GetAsync("clientrate");
                else
                    response = await httpClient.GetAsync("clientrate/listwhere/" + expression);

                // The body is read before the status check; on a non-success status it is dropped
                // and objList keeps its previous contents, e.g. a first call that gets 500 returns
                // the empty list made in the constructor.
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<ClientRate>>(result);
                }
            }
            catch (Exception)
            {
            }
            // Returns the field itself rather than a copy, so a caller that mutates the returned
            // list also changes what a later failed Get returns.
            return objList;
        }
		
		/// <summary>
        /// Get paged data from API
        /// </summary>
        /// <param name="pagination">Pagination settings</param>
        /// <returns>System.Collections.Generic.Dictionary&lt;string, object&gt;.</returns>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
			// Starts empty so a failed or non-success request yields an empty dictionary rather
			// than null.
			Dictionary<string, object> objectList = new Dictionary<string, object>();
			try
			{
				// Paging settings travel as a JSON POST body instead of in the URL.
				var response = await httpClient.PostAsync("clientrate/listwherepagination",
				   new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
				var result = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					// Newtonsoft fills the object values with JSON primitives or JObject/JArray
					// instances, so callers must convert nested entries themselves.
					objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
				}
			}
			catch (Exception)
			{
			}
			return objectList;
		}
		
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="id">Register Identity</param>
        /// <returns>ClientRate</returns>
        public async Task<ClientRate> Get(int id)
        {
            // Default instance returned when the request throws or the status is not success, so a
            // missing id and a failed call both give a fresh ClientRate instead of null.
            ClientRate clientrate = new ClientRate();
            try
            {
                var response = await httpClient.GetAsync("clientrate/" + id.ToString());
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    clientrate = JsonConvert.DeserializeObject<ClientRate>(result);
                }
            }
            catch (Exception)
            {
            }
            return clientrate;
        }
        /// <summary>
        /// Add data from API
        /// </summary>
        /// <param name="item">Register model</param>
        /// <returns>ClientRate</returns>
        public async Task<ClientRate?> Add(ClientRate item)
        {
            try
            {
                // The returned value is the server's reply deserialized, not the item passed in,
                // so any values the server fills in come from the reply.
                var response = await httpClient.PostAsync("clientrate",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<ClientRate>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                // Any exception, including network or JSON errors, collapses to null, the same
                // value a non-success status gives.
                return null;
            }
        }
        /// <summary>
        /// Add List data from API
        /// </summary>
        /// <param name="item">ClientRate</param>
        /// <returns>ClientRate</returns>
        public async Task<List<ClientRate>?> AddList(List<ClientRate> item)
        {
            try
            {
                // Bulk create sends the whole list in one request; null means the entire call
                // failed, with no per-item result.
                var response = await httpClient.PostAsync("clientrate/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<ClientRate>>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Edit data from API
        /// </summary>
        /// <param name="item">Register model</param>
        /// <returns>ClientRate</returns>
        public async Task<ClientRate?> Edit(ClientRate item)
        {
            try
            {
                // Update is a PUT to the collection path with no id in the URL; only the
                // serialized item identifies the record.
                var response = await httpClient.PutAsync("clientrate",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<ClientRate>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Edit List data from API
        /// </summary>
        /// <param name="item">ClientRate</param>
        /// <returns>ClientRate</returns>
        public async Task<List<ClientRate>?> EditList(List<ClientRate> item)
        {
            try
            {
                var response = await httpClient.PutAsync("clientrate/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<ClientRate>>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

		/// <summary>
        /// Delete From API
        /// </summary>
        /// <param name="id">Identity register</param>
        /// <returns>boolean</returns>
        public async Task<bool> Delete(long id)
        {
            bool result = false;
            try
            {
                var response = await httpClient.DeleteAsync("clientrate/" + id.ToString());
                // The body is read but never inspected; only the status code decides the returned
                // flag.
                var resultData = response.Content.ReadAsStringAsync().Result;  
                if (response.IsSuccessStatusCode)
                {
                    result = true;
                }
                else result = false;
            }
            catch (Exception e)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Delete List From API
        /// </summary>
        /// <param name="item">Register Model</param>
        /// <returns>boolean</returns>
        public async Task<bool> DeleteList(List<ClientRate> item)
        {
            bool result = false;
            try
            {
                // Bulk delete is a POST to the deletelist path carrying the full items as JSON,
                // unlike the single Delete, which uses HTTP DELETE with an id.
                var response = await httpClient.PostAsync("clientrate/deletelist",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var resultData = response.Content.ReadAsStringAsync().Result;  
                if (response.IsSuccessStatusCode)
                {
                    result = true;
                }
                else result = false;
            }
            catch (Exception e)
            {
                result = false;
            }
            return result;
        }

        #region Currency Conversion Methods

        /// <summary>
        /// Converts an amount from one currency to another for a client through the API.
        /// Throws when the API reports a failure.
        /// </summary>
        /// <param name="amount">The amount to convert</param>
        /// <param name="fromCurrencyId">Source currency ID</param>
        /// <param name="toCurrencyId">Target currency ID</param>
        /// <param name="clientId">Client ID for which to retrieve exchange rates</param>
        /// <returns>Converted amount</returns>
        public async Task<double> ConvertAmountAsync(double amount, int fromCurrencyId, int toCurrencyId, int clientId)
        {
            // The four arguments travel together as one JSON body rather than as URL parameters.
            var request = new ConvertAmountRequest
            {
                Amount = amount,
                FromCurrencyId = fromCurrencyId,
                ToCurrencyId = toCurrencyId,
                ClientId = clientId
            };

            // Not wrapped in try/catch: network failures propagate to the caller as
            // HttpRequestException, and timeouts as task cancellation exceptions.
            var response = await httpClient.PostAsync("clientrate/convertamount",
                new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

            // The body must be a bare number; it is parsed with the invariant culture, so "1234.5"
            // gives 1234.5 even on a device whose culture uses a comma decimal separator, while a
            // quoted or empty body makes double.Parse throw FormatException.
            var result = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                // The message embeds the raw response body so the server's reason reaches the
                // caller.
                throw new Exception($"Currency conversion failed: {result}");
            }

            // Direct deserialization to double
            return double.Parse(result, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
