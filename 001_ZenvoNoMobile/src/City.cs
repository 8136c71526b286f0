/*
 * Reads and writes city records at the city endpoints. City is the JSON shape, and CityModel is a
 * client built like the other models: one HttpClient per instance, with the base URL and token
 * header taken from SharedClass at construction. Reads hide failures by returning stored or
 * placeholder values: Get falls back on whatever objList last held, and Get(int) on a blank City.
 * Writes return the server's parsed reply or null, deletes return a success flag, and paging
 * returns an empty dictionary on failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// Three-field JSON shape for a city; ClientAddressModel.CityFullSearch deserializes its search
    /// results into this type too.
    /// </summary>
    public class City
    {
        public int CityId { get; set; }
        public string CityName { get; set; }
        public int DistrictId { get; set; }
    }

    public class CityModel
    {
        HttpClient httpClient;
        /// <summary>
        /// Lives across Get calls: it starts empty and is replaced only when a Get call gets a
        /// success status.
        /// </summary>
        List<City> objList;
        public CityModel()
        {
            httpClient = new()
            {
                BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "")
            };
            httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
            objList = new List<City>();
        }

        /// <summary>
        /// Nothing is assigned on a failed status or a caught exception, so the stored list comes
        /// back unchanged. It is empty before any success and otherwise holds the last good result;
        /// for example, a filtered call that fails after an earlier call fetched 5 cities still
        /// returns those 5.
        /// </summary>
        public async Task<List<City>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // Only the exact empty string means no filter; null goes to the else branch and
                // interpolates to city/listwhere/.
                if (expression == "")
                {
                    response = await httpClient.GetAsync("city");
                }
                else
                {
                    response = await httpClient.GetAsync($"city/listwhere/{expression}");
                }
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<City>>(content);
                }
            }
            catch (Exception)
            {
            }
            return objList;
        }

        public async Task<Dictionary<string, object>> GetPagination(ZenvoNo.Mobile.Classes.Pagination pagination)
        {
            Dictionary<string, object> objectList = new();
            try
            {
                // The Pagination object travels as the JSON body of a POST, not as query
                // parameters.
                StringContent stringContent = new(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync("city/listwherepagination", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    // Values typed object here hold Newtonsoft tokens for nested JSON, and plain
                    // numbers, strings or booleans for scalars.
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                }
            }
            catch (Exception)
            {
            }

            return objectList;
        }

        public async Task<City> Get(int id)
        {
            // This placeholder is what a failed lookup returns, so a CityId of 0 and a null
            // CityName mark the miss.
            City city = new City();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"city/{id}");
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    city = JsonConvert.DeserializeObject<City>(content);
                }
            }
            catch (Exception)
            {
            }
            return city;
        }

        /// <summary>
        /// The result is the server's reply, which replaces the argument; it is null on failure.
        /// </summary>
        public async Task<City> Add(City item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"city", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<City>(content);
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

        public async Task<List<City>> AddList(List<City> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // One POST to city/list carries the whole batch, and the reply list or null comes
                // back.
                HttpResponseMessage response = await httpClient.PostAsync($"city/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<City>>(content);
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

        public async Task<City> Edit(City item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // Updates use PUT on the bare path, so the body alone identifies the city.
                HttpResponseMessage response = await httpClient.PutAsync($"city", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<City>(content);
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

        public async Task<List<City>> EditList(List<City> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PutAsync($"city/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<City>>(content);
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
        /// The long id is formatted into city/{id}; only the status decides the result.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool flag = false;
            try
            {
                HttpResponseMessage response = await httpClient.DeleteAsync($"city/{id}");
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

        public async Task<bool> DeleteList(List<City> item)
        {
            bool flag = false;
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // Batch delete is a POST to city/deletelist, not an HTTP DELETE.
                HttpResponseMessage response = await httpClient.PostAsync($"city/deletelist", stringContent);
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
    }
}
