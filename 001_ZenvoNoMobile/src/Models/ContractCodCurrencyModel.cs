/*
 * Defines the ContractCodCurrency record, which links a contract id to a currency id, and an async
 * client for the contractcodcurrency API resource. The client offers list, filtered, paged and
 * single reads, plus single and bulk add, edit and delete. Each method sends its request on the
 * instance's HttpClient with bodies serialized to JSON by Newtonsoft, and turns every failure into
 * a return value instead of an exception. Reads fall back to the cached objList, an empty
 * dictionary or a new record; writes return null and deletes return false. The list Get shares
 * objList across calls, so its result depends on earlier successful fetches.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static ZenvoNo.Mobile.Classes.SharedClass;
namespace ZenvoNo.Mobile.Models
{
    /// <summary>
    /// Class ContractCodCurrency
    /// </summary>
    public class ContractCodCurrency
    {
        /// <summary>
        /// A new ContractCodCurrency has 0 in all three ids until the caller or JSON
        /// deserialization fills them.
        /// </summary>
        public int ContractCodCurrencyId { get; set; }
        public int ContractId { get; set; }
        public int CurrencyId { get; set; }
    }

    /// <summary>
    /// Class ContractCodCurrencyModel
    /// </summary>
    public class ContractCodCurrencyModel
    {
        
        /// <summary>
        /// Configured once in the constructor and reused for every request, so all calls share the
        /// same base address and token header.
        /// </summary>
        private HttpClient? httpClient;
        private List<ContractCodCurrency>? objList;
        public ContractCodCurrencyModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl ?? "");
            // The token value is copied into the default headers at construction; reassigning
            // apiToken afterwards does not reach this client.
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
            objList = new List<ContractCodCurrency>();
        }
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="expression">Filter linQ string</param>
        /// <returns>System.Collections.Generic.List&lt;ContractCodCurrency&gt;.</returns>
        public async Task<List<ContractCodCurrency>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // Only exactly "" selects the full collection; a null expression compares unequal
                // and is appended as nothing, leaving the path ending in "listwhere/".
                if (expression == "")
                    response = await httpClient.GetAsync("contractcodcurrency");
                else
                    response = await httpClient.GetAsync("contractcodcurrency/listwhere/" + expression);

                // Result does not wait on the network here, because the awaited GetAsync has
                // already buffered the body by default; a non-success body is read and dropped.
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<ContractCodCurrency>>(result);
                }
            }
            catch (Exception)
            {
            }
            // Returns whatever objList holds: the new list on success, otherwise the previous one.
            return objList;
        }
		
		/// <summary>
        /// Get paged data from API
        /// </summary>
        /// <param name="pagination">Pagination settings</param>
        /// <returns>System.Collections.Generic.Dictionary&lt;string, object&gt;.</returns>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
			Dictionary<string, object> objectList = new Dictionary<string, object>();
			try
			{
				// The Pagination object is posted as JSON, and the reply is read as a loose
				// string-to-object map rather than a typed result.
				var response = await httpClient.PostAsync("contractcodcurrency/listwherepagination",
				   new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
				var result = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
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
        /// <returns>ContractCodCurrency</returns>
        public async Task<ContractCodCurrency> Get(int id)
        {
            // Fallback for any failure, so a caller sees an all-zero record instead of null; a
            // JSON null body still yields null.
            ContractCodCurrency contractcodcurrency = new ContractCodCurrency();
            try
            {
                var response = await httpClient.GetAsync("contractcodcurrency/" + id.ToString());
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    contractcodcurrency = JsonConvert.DeserializeObject<ContractCodCurrency>(result);
                }
            }
            catch (Exception)
            {
            }
            return contractcodcurrency;
        }
        /// <summary>
        /// Add data from API
        /// </summary>
        /// <param name="item">Register model</param>
        /// <returns>ContractCodCurrency</returns>
        public async Task<ContractCodCurrency?> Add(ContractCodCurrency item)
        {
            try
            {
                // POST to the collection path creates one record; the returned value is the
                // server's version, not item itself.
                var response = await httpClient.PostAsync("contractcodcurrency",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<ContractCodCurrency>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                // null covers both an exception and a non-success status, so callers cannot tell
                // them apart from the result.
                return null;
            }
        }
        /// <summary>
        /// Add List data from API
        /// </summary>
        /// <param name="item">ContractCodCurrency</param>
        /// <returns>ContractCodCurrency</returns>
        public async Task<List<ContractCodCurrency>?> AddList(List<ContractCodCurrency> item)
        {
            try
            {
                // Bulk create posts the whole list in one request; the returned list is whatever
                // the server sends back.
                var response = await httpClient.PostAsync("contractcodcurrency/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<ContractCodCurrency>>(result);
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
        /// <returns>ContractCodCurrency</returns>
        public async Task<ContractCodCurrency?> Edit(ContractCodCurrency item)
        {
            try
            {
                // PUT carries the full item with no id in the URL; only the body identifies the
                // record.
                var response = await httpClient.PutAsync("contractcodcurrency",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<ContractCodCurrency>(result);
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
        /// <param name="item">ContractCodCurrency</param>
        /// <returns>ContractCodCurrency</returns>
        public async Task<List<ContractCodCurrency>?> EditList(List<ContractCodCurrency> item)
        {
            try
            {
                // Bulk edit uses PUT on the list path, mirroring AddList's POST to the same path.
                var response = await httpClient.PutAsync("contractcodcurrency/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<ContractCodCurrency>>(result);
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
                var response = await httpClient.DeleteAsync("contractcodcurrency/" + id.ToString());
                // Only the status code matters; the body that is read is not used.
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
            // true means a success status was received; false covers both a non-success status and
            // any exception.
            return result;
        }
        /// <summary>
        /// Delete List From API
        /// </summary>
        /// <param name="item">Register Model</param>
        /// <returns>boolean</returns>
        public async Task<bool> DeleteList(List<ContractCodCurrency> item)
        {
            bool result = false;
            try
            {
                // Bulk delete goes out as a POST with the items in the body rather than as an HTTP
                // DELETE.
                var response = await httpClient.PostAsync("contractcodcurrency/deletelist",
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
	}
}
