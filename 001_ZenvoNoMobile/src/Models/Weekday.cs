/*
 * Defines the Weekday record and WeekdayModel, an asynchronous client for the weekday routes of
 * the web API. The model covers listing, paged listing, single lookup, create, update, their batch
 * forms, and deletion. Its HttpClient gets its base address and token header from SharedClass
 * once, at construction. Each method awaits the request, then reads the body as text and
 * deserializes it only when the status code is a success. Exceptions raised inside a call are
 * caught there: reads return an empty map, a blank Weekday or the last loaded list, writes return
 * null, and deletes return false.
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
	public class Weekday
	{
        public Weekday() { }

		public int WeekdayId { get; set; }
		public string WeekdayName { get; set; }
        /// <summary>
        /// Takes the first two characters of WeekdayName, e.g. "Monday" gives "Mo". Substring
        /// throws if the name is null or shorter than two characters, so this relies on names
        /// arriving filled in.
        /// </summary>
        public string ShortName
		{
            get
			{
                return WeekdayName.Substring(0, 2);
            }
		}
    }

	public class WeekdayModel
	{
        HttpClient httpClient;
        /// <summary>
        /// Keeps the last list deserialized by Get(string). A failed request leaves it unchanged,
        /// and it is what gets returned.
        /// </summary>
        List<Weekday> objList;

        //Contructor
        public WeekdayModel()
        {
            var handler = new HttpClientHandler();
            httpClient = new HttpClient(handler);
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<Weekday>();
        }

        //Methods
        public async Task<List<Weekday>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                // An empty expression requests the full weekday collection. Any other value is
                // appended unencoded to weekday/listwhere/.
                if (expression == "")
                {
                    response = await httpClient.GetAsync("weekday");
                }
                else
                {
                    response = await httpClient.GetAsync("weekday/listwhere/" + expression);
                }
                // GetAsync buffers the body by default, so blocking on Result here reads content
                // that has already been received.
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Weekday>>(content);
                }
            }
            catch (Exception)
            {
            }
            return objList;
        }

        /// <summary>
        /// Posts the pagination object as a JSON body and returns the reply as a string-to-object
        /// map. The map stays empty on an error status or exception.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var responsePGRST = await httpClient.PostAsync(
                    $"weekday/listwherepagination",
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


        public async Task<Weekday> Get(int id)
        {
            // Stays as the result if the request fails, so the caller gets a Weekday with default
            // fields instead of null.
            Weekday objModel = new Weekday();
            try
            {
                var response = await httpClient.GetAsync("weekday/" + id.ToString());
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objModel = JsonConvert.DeserializeObject<Weekday>(content);
                }
            }
            catch (Exception)
            {
            }
            return objModel;
        }

        /// <summary>
        /// On success, returns the Weekday the server sends back rather than the argument. On an
        /// error status or exception it returns null, and the caller's object is not modified.
        /// </summary>
        public async Task<Weekday> Add(Weekday item)
        {
            try
            {
                var response = await httpClient.PostAsync(
                    $"weekday",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Weekday>(contentObject);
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
        /// Posts all items in one request to weekday/list. The caller receives the server's list on
        /// success, or null for the whole batch on any failure.
        /// </summary>
        public async Task<List<Weekday>> AddList(List<Weekday> item)
        {
            try
            {
                var response = await httpClient.PostAsync(
                    $"weekday/list",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Weekday>>(contentObject);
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
        /// Sends a PUT to the bare weekday route, so the target record is identified by the body.
        /// Returns the server's copy, or null on failure.
        /// </summary>
        public async Task<Weekday> Edit(Weekday item)
        {
            try
            {
                var response = await httpClient.PutAsync(
                    $"weekday",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Weekday>(contentObject);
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
        /// Batch update through PUT weekday/list. As with AddList, one null result covers every
        /// item when the request fails.
        /// </summary>
        public async Task<List<Weekday>> EditList(List<Weekday> item)
        {
            try
            {
                var response = await httpClient.PutAsync(
                    $"weekday/list",
                    new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                );

                string contentObject = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Weekday>>(contentObject);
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
        /// The id is appended to the path, e.g. 5 becomes DELETE weekday/5. Any success status
        /// yields true. An error status and an exception both yield false, so the flag does not say
        /// which occurred.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool postReturn = false;
            try
            {
                var response = await httpClient.DeleteAsync("weekday/" + id);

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
        /// Batch deletion is sent as a POST to weekday/deletelist with the items serialized in the
        /// body, not as an HTTP DELETE. The single flag covers the whole batch.
        /// </summary>
        public async Task<bool> DeleteList(List<Weekday> item)
        {
            bool postReturn = false;
            try
            {
                var response = await httpClient.PostAsync(
                    $"weekday/deletelist",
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
