/*
 * Defines the CompanyLocationUsers record, which links a company, location, user and role by id,
 * and a read-only client for the companylocationusers API resource. Unlike the async models, every
 * method here blocks the calling thread by waiting on the HTTP task with GetAwaiter().GetResult().
 * The list Get caches its result in objList and returns that field, so a failed call yields the
 * last successful list. The other two methods return an empty dictionary or a new default record
 * on failure.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using static ZenvoNo.Mobile.Classes.SharedClass;
namespace ZenvoNo.Mobile.Models
{
    /// <summary>
    /// Class CompanyLocationUsers
    /// </summary>
    public class CompanyLocationUsers
    {
        /// <summary>
        /// Key of the link row; the other four ints are ids of linked records, and any of them the
        /// JSON omits stays 0 after deserialization.
        /// </summary>
        public int CompanyLocationUsersId { get; set; }
        public int CompanyId { get; set; }
        public int LocationId { get; set; }
        public int UsersId { get; set; }
        public int RoleId { get; set; }
    }

    /// <summary>
    /// Class CompanyLocationUsersModel
    /// </summary>
    public class CompanyLocationUsersModel
    {
        
        private HttpClient? httpClient;
        /// <summary>
        /// Holds the last successful list; it is set to an empty list in the constructor, so Get
        /// returns an empty list when nothing has succeeded yet.
        /// </summary>
        private List<CompanyLocationUsers>? objList;
        public CompanyLocationUsersModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
            objList = new List<CompanyLocationUsers>();
        }
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="expression">Filter linQ string</param>
        /// <returns>System.Collections.Generic.List&lt;CompanyLocationUsers&gt;.</returns>
        public List<CompanyLocationUsers> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // The call blocks until the response arrives; exceptions surface here and are
                // swallowed by the catch below.
                if (expression == "")
                    response = httpClient.GetAsync("companylocationusers").GetAwaiter().GetResult();
                else
                    response = httpClient.GetAsync("companylocationusers/listwhere/" + expression).GetAwaiter().GetResult();

                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<CompanyLocationUsers>>(result);
                }
            }
            catch (Exception)
            {
            }
            // Returns the cached field, so after a non-success status or an exception the caller
            // gets whatever the last successful call stored.
            return objList;
        }
		
		/// <summary>
        /// Get paged data from API
        /// </summary>
        /// <param name="pagination">Pagination settings</param>
        /// <returns>System.Collections.Generic.Dictionary&lt;string, object&gt;.</returns>
        public Dictionary<string, object> GetPagination(Pagination pagination)
        {
			Dictionary<string, object> objectList = new Dictionary<string, object>();
			try
			{
				// Filter and paging values go as a JSON POST body; a non-success status leaves the
				// empty dictionary created above.
				var response = httpClient.PostAsync("companylocationusers/listwherepagination",
				   new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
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
        /// <returns>CompanyLocationUsers</returns>
        public CompanyLocationUsers Get(int id)
        {
            // Returned unchanged when the request fails, so every id reads as 0 rather than the
            // record being null.
            CompanyLocationUsers companylocationusers = new CompanyLocationUsers();
            try
            {
                var response = httpClient.GetAsync("companylocationusers/" + id.ToString()).GetAwaiter().GetResult();
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    companylocationusers = JsonConvert.DeserializeObject<CompanyLocationUsers>(result);
                }
            }
            catch (Exception)
            {
            }
            return companylocationusers;
        }
    }
}
