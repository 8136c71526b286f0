/*
 * Defines the Company record and a read-only client that fetches companies from the company API
 * resource: the whole list, a listwhere filter, or one record by id. Calls block on the HTTP task,
 * and all errors are swallowed. The list Get falls back to the last list it cached, and Get by id
 * falls back to a new empty Company.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ZenvoNo.Mobile.Classes;
using static ZenvoNo.Mobile.Classes.SharedClass;
namespace ZenvoNo.Mobile.Models
{
    /// <summary>
    /// Class Company
    /// </summary>
    public class Company
    {
        public int CompanyId { get; set; }
        /// <summary>
        /// String properties stay null when the JSON omits them, since the class sets no defaults.
        /// </summary>
        public string CompanyName { get; set; }
        public int CompanyTypeId { get; set; }
        public int CountryId { get; set; }
        public int GroupId { get; set; }
        public bool Active { get; set; }
        public int CurrencyId { get; set; }
        public string ImagePath { get; set; }
        public string Code { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        /// <summary>
        /// The Import flags and ImportCompanyId are plain data here; nothing in this class reads
        /// them.
        /// </summary>
        public bool ImportData { get; set; }
        public int ImportCompanyId { get; set; }
        public bool ImportDepartment { get; set; }
        public bool ImportPosition { get; set; }
        public bool ImportRolePermission { get; set; }
        public int RoleId { get; set; }
        public string RoleName { get; set; }
    }

    /// <summary>
    /// Class CompanyModel
    /// </summary>
    public class CompanyModel
    {
        
        private HttpClient? httpClient;
        private List<Company>? objList;
        public CompanyModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", apiToken);
            objList = new List<Company>();
        }
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="expression">Filter linQ string</param>
        /// <returns>System.Collections.Generic.List&lt;Company&gt;.</returns>
        public List<Company> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // Only the exact empty string selects the full list; any other expression is
                // concatenated into the listwhere path unencoded.
                if (expression == "")
                    response = httpClient.GetAsync("company").GetAwaiter().GetResult();
                else
                    response = httpClient.GetAsync("company/listwhere/" + expression).GetAwaiter().GetResult();

                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Company>>(result);
                }
            }
            catch (Exception)
            {
            }
            // Returns the cached field, so after one success a later failure returns the earlier
            // list.
            return objList;
        }
		
        /// <summary>
        /// Get data from API
        /// </summary>
        /// <param name="id">Register Identity</param>
        /// <returns>Company</returns>
        public Company Get(int id)
        {
            Company company = new Company();
            try
            {
                var response = httpClient.GetAsync("company/" + id.ToString()).GetAwaiter().GetResult();
                var result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    company = JsonConvert.DeserializeObject<Company>(result);
                }
            }
            catch (Exception)
            {
            }
            // On failure this is the default Company: ids 0, flags false, strings null.
            return company;
        }
    }
}
