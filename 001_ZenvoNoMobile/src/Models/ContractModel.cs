/*
 * Defines the Contract record and an async client for the contract API resource, covering list,
 * filtered, paged and single reads plus single and bulk add, edit and delete. Every method sends
 * its request through the instance's HttpClient, whose base address and token header are set once
 * in the constructor. Failures become return values: the cached list, an empty dictionary, a new
 * Contract, null or false. Get and GetReturnOrder both write their results into the same objList
 * field, so whichever succeeded last decides what a later failed call returns.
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
    /// Class Contract
    /// </summary>
    public class Contract
    {
        public int ContractId { get; set; }
        /// <summary>
        /// Reference and AccountingNumber stay null when the JSON omits them, since the class has
        /// no initialisers.
        /// </summary>
        public string Reference { get; set; }
        public int ClientId { get; set; }
        public int ServiceId { get; set; }
        /// <summary>
        /// StartDate is non-nullable, so a missing value deserializes to DateTime.MinValue, while
        /// EndDate is nullable and stays null when absent.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int ContractStatusId { get; set; }
        public int CompanyId { get; set; }
        public int PaymentTermsId { get; set; }
        /// <summary>
        /// Frequencies, tariff values and FreeDeliveryAttempt are doubles, so fractional JSON
        /// numbers such as 1.5 are stored as given.
        /// </summary>
        public double CODFrequency { get; set; }
        public double InvoicingFrequency { get; set; }
        public bool RTSTariffSameValue { get; set; }
        public double RTSTariffFlatValue { get; set; }
        public double RTSTariffPercent { get; set; }
        public int CurrencyId { get; set; }
        public int LVCurrencyId { get; set; }
        public bool FreeTariffIfRTS { get; set; }
        public int LocationId { get; set; }
        public string AccountingNumber { get; set; }
        public double FreeDeliveryAttempt { get; set; }
        public int CODPaymentPeriod { get; set; }
        public int MAWBBillingConditionId { get; set; }
        public int HAWBBillingConditionId { get; set; }
        public int BillingPeriod { get; set; }
        public int PaymentFacility { get; set; }
        public bool UseActualWeight { get; set; }
        public bool OccasionalTariff { get; set; }
        public double RTSTariffShipmentFlatValue { get; set; }
        /// <summary>
        /// Year and No are plain ints; nothing in this file combines or reads them.
        /// </summary>
        public int Year { get; set; }
        public int No { get; set; }
        public bool HoldOnDiscrepancy { get; set; }
    }

    /// <summary>
    /// Class ContractModel
    /// </summary>
    public class ContractModel
    {
        
        private HttpClient? httpClient;
        /// <summary>
        /// Shared by Get and GetReturnOrder; it starts as an empty list, so neither returns null
        /// before a success unless the body is a JSON null.
        /// </summary>
        private List<Contract>? objList;
        public ContractModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl ?? "");
            // The token is copied into the default headers once; each ContractModel owns its own
            // HttpClient.
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
            objList = new List<Contract>();
        }
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="expression">Filter linQ string</param>
        /// <returns>System.Collections.Generic.List&lt;Contract&gt;.</returns>
        public async Task<List<Contract>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // Only the exact empty string fetches all contracts; otherwise the expression is
                // concatenated into the listwhere path.
                if (expression == "")
                    response = await httpClient.GetAsync("contract");
                else
                    response = await httpClient.GetAsync("contract/listwhere/" + expression);

                // A non-success response leaves objList untouched, e.g. a 404 after a successful
                // call returns the earlier list again.
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Contract>>(result);
                }
            }
            catch (Exception)
            {
            }
            return objList;
        }
		
		/// <summary>
		/// Sends exactly the same requests as Get and stores into the same objList, so when its own
		/// request fails it can return the list from a previous Get.
		/// </summary>
		public async Task<List<Contract>> GetReturnOrder(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                    response = await httpClient.GetAsync("contract");
                else
                    response = await httpClient.GetAsync("contract/listwhere/" + expression);

                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Contract>>(result);
                }
            }
            catch (Exception)
            {
            }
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
				// Pagination is serialized into the POST body; on failure the method keeps the
				// empty dictionary built above.
				var response = await httpClient.PostAsync("contract/listwherepagination",
				   new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
				var result = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					// Values are untyped: Newtonsoft yields primitives or JObject and JArray
					// instances, which callers must convert themselves.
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
        /// <returns>Contract</returns>
        public async Task<Contract> Get(int id)
        {
            // Returned when the request fails, so callers get a Contract with ContractId 0 and
            // StartDate at DateTime.MinValue instead of null.
            Contract contract = new Contract();
            try
            {
                var response = await httpClient.GetAsync("contract/" + id.ToString());
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    contract = JsonConvert.DeserializeObject<Contract>(result);
                }
            }
            catch (Exception)
            {
            }
            return contract;
        }
        /// <summary>
        /// Add data from API
        /// </summary>
        /// <param name="item">Register model</param>
        /// <returns>Contract</returns>
        public async Task<Contract?> Add(Contract item)
        {
            try
            {
                // Creates one contract and returns the server's reply deserialized, not the item
                // passed in; null on any failure.
                var response = await httpClient.PostAsync("contract",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<Contract>(result);
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Add List data from API
        /// </summary>
        /// <param name="item">Contract</param>
        /// <returns>Contract</returns>
        public async Task<List<Contract>?> AddList(List<Contract> item)
        {
            try
            {
                // Bulk create in one POST; null means the whole call failed, with no per-item
                // result.
                var response = await httpClient.PostAsync("contract/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<Contract>>(result);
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
        /// <returns>Contract</returns>
        public async Task<Contract?> Edit(Contract item)
        {
            try
            {
                // Update is a PUT of the whole item to the collection path; the body alone
                // identifies the contract.
                var response = await httpClient.PutAsync("contract",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<Contract>(result);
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
        /// <param name="item">Contract</param>
        /// <returns>Contract</returns>
        public async Task<List<Contract>?> EditList(List<Contract> item)
        {
            try
            {
                // Bulk update via PUT to the list path; the reply list is only returned and is not
                // stored in objList.
                var response = await httpClient.PutAsync("contract/list",
                   new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<List<Contract>>(result);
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
                // Single delete uses HTTP DELETE with the id in the path; here the id is a long,
                // while Get takes an int.
                var response = await httpClient.DeleteAsync("contract/" + id.ToString());
                // The body is read but unused; the status code alone sets the result.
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
        public async Task<bool> DeleteList(List<Contract> item)
        {
            bool result = false;
            try
            {
                // Bulk delete posts the full contracts as JSON to deletelist rather than sending
                // ids with HTTP DELETE.
                var response = await httpClient.PostAsync("contract/deletelist",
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
            // false when the server returns a non-success status or the request throws; the two
            // cases are not distinguished.
            return result;
        }
	}
}
