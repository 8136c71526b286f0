/*
 * Defines the Zone record, which carries a name plus location and company ids, and ZoneModel, an
 * asynchronous client for the web API's zone routes. The model builds one HttpClient at
 * construction, using the base address and token header from SharedClass. Each method awaits the
 * request, reads the text body, and deserializes it only for a success status. Exceptions inside a
 * call are caught locally. Lookups then return their fallback (the last list, an empty map or a
 * blank Zone), create and update methods return null, and deletions return false.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;

#nullable disable

namespace ZenvoNo.Mobile.Models
{
	public class Zone
	{
        public Zone() { }

        public int ZoneId { get; set; }
		public string ZoneName { get; set; }
		public int LocationId { get; set; }
		public int CompanyId { get; set; }
	}

	public class ZoneModel
	{
        HttpClient httpClient;
        /// <summary>
        /// Result of the last successful Get(string). When a request fails or throws, Get(string)
        /// returns this earlier list again, and it starts empty.
        /// </summary>
        List<Zone> objList;

        //Contructor
        public ZoneModel()
        {
            var handler = new HttpClientHandler();
            httpClient = new HttpClient(handler);
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<Zone>();
        }

        //Methods
        public async Task<List<Zone>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // An empty expression lists every zone. Anything else is joined raw onto
                // zone/listwhere/, e.g. "a" requests zone/listwhere/a.
                if (expression == "")
                {
                    response = await httpClient.GetAsync("zone");
                }
                else
                {
                    response = await httpClient.GetAsync("zone/listwhere/" + expression);
                }
                // Reading through Result blocks only on content that GetAsync has already buffered
                // by default.
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Zone>>(content);
                }
            }
            catch (Exception)
            {
            }
            return objList;
        }

        /// <summary>
        /// Sends the pagination settings as JSON to zone/listwherepagination and returns the reply
        /// as a string-to-object map. The map is empty when the status is an error or the call
        /// throws.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var responsePGRST = await httpClient.PostAsync(
                    $"zone/listwherepagination",
                    new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json")
                );

                string contentObject = responsePGRST.Content.ReadAsStringAsync().Result;
                if (responsePGRST.IsSuccessStatusCode)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(contentObject);
                }
            }
            catch (Exception)
            {
            }
            return objectList;
        }


        public async Task<Zone> Get(int id)
        {
            // This default instance is what the caller receives if the request or deserialization
            // fails.
            Zone objModel = new Zone();
            try
            {
                var response = await httpClient.GetAsync("zone/" + id.ToString());
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objModel = JsonConvert.DeserializeObject<Zone>(content);
                }
            }
            catch (Exception)
            {
            }
            return objModel;
        }

        /// <summary>
        /// Posts the zone as JSON. It returns the server's deserialized zone on success and null
        /// otherwise, and the argument object is not changed.
        /// </summary>
        public async Task<Zone> Add(Zone item)
        {
            try
            {
                var response = await httpClient.PostAsync(
                    $"zone",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Zone>(contentObject);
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
        /// One POST carries the whole list to zone/list. The result is the server's list, or null
        /// for all items together if the request fails.
        /// </summary>
        public async Task<List<Zone>> AddList(List<Zone> item)
        {
            try
            {
                var response = await httpClient.PostAsync(
                    $"zone/list",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Zone>>(contentObject);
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
        /// PUT to the bare zone route, so which zone is updated depends on the serialized body. The
        /// server's copy comes back on success, null on failure.
        /// </summary>
        public async Task<Zone> Edit(Zone item)
        {
            try
            {
                var response = await httpClient.PutAsync(
                    $"zone",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Zone>(contentObject);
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
        /// Batch form of Edit through PUT zone/list. Failure yields null for the whole list, not
        /// per item.
        /// </summary>
        public async Task<List<Zone>> EditList(List<Zone> item)
        {
            try
            {
                var response = await httpClient.PutAsync(
                    $"zone/list",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Zone>>(contentObject);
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
        /// Builds the path from the id, e.g. 12 becomes DELETE zone/12. Only a success status
        /// returns true. An error status and a caught exception both return false.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool postReturn = false;
            try
            {
                var response = await httpClient.DeleteAsync("zone/" + id);

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    postReturn = true;
                }
                else
                {
                    postReturn = false;
                }
            }
            catch (Exception)
            {
                postReturn = false;
            }
            return postReturn;
        }

        /// <summary>
        /// Deletes a batch by POSTing the serialized zones to zone/deletelist rather than issuing
        /// an HTTP DELETE. One flag reports the outcome for all of them.
        /// </summary>
        public async Task<bool> DeleteList(List<Zone> item)
        {
            bool postReturn = false;
            try
            {
                var response = await httpClient.PostAsync(
                    $"zone/deletelist",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    postReturn = true;
                }
                else
                {
                    postReturn = false;
                }
            }
            catch (Exception)
            {
                postReturn = false;
            }
            return postReturn;
        }
    }
}
