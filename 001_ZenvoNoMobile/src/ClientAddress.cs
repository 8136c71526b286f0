/*
 * Holds the client address shape and an HTTP client for its REST endpoints under clientaddress.
 * The client is set up like the other models, with a base URL and token header copied from
 * SharedClass when it is constructed. Besides the shared read, paging, add, edit and delete calls,
 * it adds a full-details lookup by id and a city search under the mobileapp path that yields City
 * objects. Reads swallow errors: Get returns the last held list, GetFullDetails and CityFullSearch
 * return an empty list, and Get(int) returns a blank address.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// JSON shape of one address; it holds CityName beside CityId, and FullAddress reads the name,
    /// not the id.
    /// </summary>
    public class ClientAddress
    {
        public int ClientAddressId { get; set; }
        public string ClientAddressStreet { get; set; }
        public string Building { get; set; }
        public string Floor { get; set; }
        public string POBox { get; set; }
        public string ZipCode { get; set; }
        public int CityId { get; set; }
        public int ClientId { get; set; }
        public string Email { get; set; }
        public string GEOLocation { get; set; }
        public string LandMark { get; set; }
        public string CityName { get; set; }

        /// <summary>
        /// Joins four parts with ", " and turns nulls into empty text, so CityName "North", street
        /// "Main St", Building "B2" and a null Floor give "North, Main St, B2, " with a trailing
        /// separator. Newtonsoft also writes this read-only value whenever the object is
        /// serialized.
        /// </summary>
        public string FullAddress => $"{CityName}, {ClientAddressStreet}, {Building}, {Floor}";
    }

    public class ClientAddressModel
    {
        HttpClient httpClient;
        /// <summary>
        /// Kept between Get calls and returned as is when a call fails.
        /// </summary>
        List<ClientAddress> objList;
        public ClientAddressModel()
        {
            httpClient = new()
            {
                BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "")
            };
            // The token value is copied now, so a token changed in SharedClass later is not sent
            // by this instance.
            httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
            objList = new List<ClientAddress>();
        }

        /// <summary>
        /// An exact "" lists every address; any other text, including null, goes into
        /// clientaddress/listwhere/{expression} unchanged, and on failure the previous list is
        /// returned.
        /// </summary>
        public async Task<List<ClientAddress>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                {
                    response = await httpClient.GetAsync("clientaddress");
                }
                else
                {
                    response = await httpClient.GetAsync($"clientaddress/listwhere/{expression}");
                }
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<ClientAddress>>(content);
                }
            }
            catch (Exception)
            {
            }
            return objList;
        }

        public async Task<Dictionary<string, object>> GetPagination(ZenvoNo.Mobile.Classes.Pagination pagination)
        {
            // Starts empty, so a failed or thrown call still returns a usable, empty dictionary.
            Dictionary<string, object> objectList = new();
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync("clientaddress/listwherepagination", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                }
            }
            catch (Exception)
            {
            }

            return objectList;
        }

        public async Task<ClientAddress> Get(int id)
        {
            // Returned untouched on failure, so a ClientAddressId of 0 and a FullAddress of ", , ,
            // " mark a failed lookup.
            ClientAddress clientaddress = new ClientAddress();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"clientaddress/{id}");
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    clientaddress = JsonConvert.DeserializeObject<ClientAddress>(content);
                }
            }
            catch (Exception)
            {
            }
            return clientaddress;
        }

        /// <summary>
        /// The reply, parsed anew, replaces item; null means a failed status or a thrown exception.
        /// </summary>
        public async Task<ClientAddress> Add(ClientAddress item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"clientaddress", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<ClientAddress>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        public async Task<List<ClientAddress>> AddList(List<ClientAddress> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"clientaddress/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<ClientAddress>>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        public async Task<ClientAddress> Edit(ClientAddress item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // PUT to the bare path: the address is identified by the ids in the body.
                HttpResponseMessage response = await httpClient.PutAsync($"clientaddress", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<ClientAddress>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        public async Task<List<ClientAddress>> EditList(List<ClientAddress> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PutAsync($"clientaddress/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<ClientAddress>>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception)
            {
                item = null;
            }
            return item;
        }

        /// <summary>
        /// Reports only the status; the long id is placed into clientaddress/{id}.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool flag = false;
            try
            {
                HttpResponseMessage response = await httpClient.DeleteAsync($"clientaddress/{id}");
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        public async Task<bool> DeleteList(List<ClientAddress> item)
        {
            bool flag = false;
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // Batch delete posts the serialized list to clientaddress/deletelist.
                HttpResponseMessage response = await httpClient.PostAsync($"clientaddress/deletelist", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Fetches a list of addresses for one id from GetConsigneeAddressFullDetails. Unlike Get,
        /// it answers any failure with a new empty list, never with a stored one.
        /// </summary>
        public async Task<List<ClientAddress>> GetFullDetails(int id)
        {
            // This local hides the objList field, so the stored list used by Get is neither read
            // nor changed here.
            List<ClientAddress> objList = null;
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"clientaddress/GetConsigneeAddressFullDetails/{id}");
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<ClientAddress>>(content);
                }
                else
                    objList = new List<ClientAddress>();
            }
            catch (Exception)
            {
                objList = new List<ClientAddress>();
            }
            return objList;
        }

        /// <summary>
        /// Searches cities through mobileapp/CityFullSearchMobile and returns City objects. The
        /// search text is appended to the query as given, so a null search sends search= with no
        /// value, and any failure gives an empty list.
        /// </summary>
        public async Task<List<City>> CityFullSearch(string search)
        {
            List<City> objList = new List<City>();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"mobileapp/CityFullSearchMobile?search="+search);
                var content = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<City>>(content);
                }
                else
                    objList = new List<City>();
            }
            catch (Exception)
            {
                objList = new List<City>();
            }
            return objList;
        }
    }
}
