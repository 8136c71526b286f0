/*
 * Client-side access to pickup and delivery failure status records held by a remote HTTP API. Each
 * instance builds its own HttpClient from SharedClass's API address and token, and each method
 * turns one listing, lookup, create, update or delete into a request under the
 * pickupdeliveryfailurestatus path. Request bodies are JSON written by Newtonsoft, and replies are
 * read back the same way. Exceptions from the request and parsing are caught inside each method,
 * so failure shows up in the return value: null, false, a default-filled object, or the list last
 * held in objList. Only the constructor and Get(string) touch objList.
 */
using ZenvoNo.Models;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZenvoNo.Mobile
{
    public class PickupDeliveryFailureStatusModel
    {
        /// <summary>
        /// Set up once in the constructor and reused by every method. Each request from this
        /// instance therefore carries the address and token that SharedClass held when the object
        /// was built, even if those values change later.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Backing list for Get(string). It starts empty and is replaced only when a fetch
        /// succeeds, so a failed fetch returns the previous result, which is stale data rather than
        /// an empty list.
        /// </summary>
        private List<PickupDeliveryFailureStatus> objList;

        /// <summary>
        /// Request paths are relative and resolve against BaseAddress by standard URI rules. A base
        /// whose path ends in api/ turns pickupdeliveryfailurestatus into
        /// api/pickupdeliveryfailurestatus. A base ending in api without the slash has that last
        /// segment replaced instead.
        /// </summary>
        public PickupDeliveryFailureStatusModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<PickupDeliveryFailureStatus>();
        }

        /// <summary>
        /// An empty expression fetches the whole collection. Any other value is concatenated after
        /// listwhere/ exactly as given, and no encoding is applied here. If the reply body is JSON
        /// null, objList becomes null and later failed calls return null too.
        /// </summary>
        public async Task<List<PickupDeliveryFailureStatus>> Get(string expression = "")
        {
            try
            {
                var response = new HttpResponseMessage();
                if (expression == "")
                {
                    response = await httpClient.GetAsync("pickupdeliveryfailurestatus");
                }
                else
                {
                    response = await httpClient.GetAsync("pickupdeliveryfailurestatus/listwhere/" + expression);
                }

                // The body is read before the status is checked but is used only when the status
                // is a success.
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<PickupDeliveryFailureStatus>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objList;
        }

        /// <summary>
        /// Posts the Pagination object as the JSON body and returns the top-level reply as a
        /// string-keyed map. Because the target type is Dictionary&lt;string, object&gt;,
        /// Newtonsoft leaves nested arrays and objects as JToken types and whole numbers as long,
        /// so callers must convert values themselves. On failure the freshly created empty
        /// dictionary is returned.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var response = new HttpResponseMessage();
                response = await httpClient.PostAsync("pickupdeliveryfailurestatus/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objectList;
        }

        /// <summary>
        /// A failed lookup does not return null. It returns a newly constructed
        /// PickupDeliveryFailureStatus with whatever defaults its constructor gives, so a 404 for
        /// id 7 still hands back an object.
        /// </summary>
        public async Task<PickupDeliveryFailureStatus> Get(int id)
        {
            PickupDeliveryFailureStatus pickupdeliveryfailurestatus = new PickupDeliveryFailureStatus();
            try
            {
                var response = await httpClient.GetAsync("pickupdeliveryfailurestatus/" + id);

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    pickupdeliveryfailurestatus = JsonConvert.DeserializeObject<PickupDeliveryFailureStatus>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return pickupdeliveryfailurestatus;
        }

        /// <summary>
        /// Returns the server's copy of the created record, or null for an error status or caught
        /// exception. Only the local parameter is reassigned, so the caller's object is left as it
        /// was.
        /// </summary>
        public async Task<PickupDeliveryFailureStatus> Add(PickupDeliveryFailureStatus item)
        {
            try
            {
                var response = await httpClient.PostAsync("pickupdeliveryfailurestatus", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<PickupDeliveryFailureStatus>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception ex)
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// The whole list goes in one POST to the list route. The result is the server's list, or
        /// null if that single request fails.
        /// </summary>
        public async Task<List<PickupDeliveryFailureStatus>> AddList(List<PickupDeliveryFailureStatus> item)
        {
            try
            {
                var response = await httpClient.PostAsync("pickupdeliveryfailurestatus/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDeliveryFailureStatus>>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception ex)
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// The PUT goes to the bare collection path, so the record is identified only by what its
        /// serialized body carries. It follows the same null-on-failure contract as Add.
        /// </summary>
        public async Task<PickupDeliveryFailureStatus> Edit(PickupDeliveryFailureStatus item)
        {
            try
            {
                var response = await httpClient.PutAsync("pickupdeliveryfailurestatus", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<PickupDeliveryFailureStatus>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception ex)
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// Batch form of Edit: one PUT to the list route, returning null when the request fails.
        /// </summary>
        public async Task<List<PickupDeliveryFailureStatus>> EditList(List<PickupDeliveryFailureStatus> item)
        {
            try
            {
                var response = await httpClient.PutAsync("pickupdeliveryfailurestatus/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<PickupDeliveryFailureStatus>>(content);
                }
                else
                {
                    item = null;
                }
            }
            catch (Exception ex)
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// Takes a long id, while Get takes an int. It returns true only for a success status. An
        /// error status and a caught exception both give false, so a false does not say which
        /// happened.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool result = false;
            try
            {
                var response = await httpClient.DeleteAsync("pickupdeliveryfailurestatus/" + id);

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Several records are removed by POSTing them as a JSON body to deletelist, not through
        /// the DELETE verb. The reply body is read but only the status decides the result.
        /// </summary>
        public async Task<bool> DeleteList(List<PickupDeliveryFailureStatus> item)
        {
            bool result = false;
            try
            {
                var response = await httpClient.PostAsync("pickupdeliveryfailurestatus/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }

            return result;
        }
    }

}
