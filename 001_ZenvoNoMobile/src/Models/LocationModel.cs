/*
 * Wraps the server's "location" REST resource for the mobile app. Each method sends one HTTP
 * request through an HttpClient built in the constructor, serialises request bodies with
 * Newtonsoft.Json, and deserialises the response only when the status code is a success. The base
 * address and "token" header are read from SharedClass once, at construction, so later changes
 * there are not seen by an existing instance. No exception leaves these methods: read methods fall
 * back to an empty list, an empty dictionary or a new Location, write methods return null, and
 * delete methods return false.
 */
using Newtonsoft.Json;
using Location = ZenvoNo.Mobile.Locations.Location;
using System;
using System.Collections.Generic;
using ZenvoNo.Mobile.Classes;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography;

public class LocationModel
    {
        /// <summary>
        /// One client per instance, reused by every call; relative paths such as "location" are
        /// resolved against its BaseAddress.
        /// </summary>
        HttpClient httpClient;
        /// <summary>
        /// Reset at the start of each list Get, so it only ever holds the result of the latest
        /// call.
        /// </summary>
        List<Location> objList;
        public LocationModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "");
            // Every request from this instance carries the token value that SharedClass held when
            // the constructor ran.
            httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
            objList = new List<Location>();

        }



        /// <summary>
        /// An empty expression requests all locations; any other value is appended to the path as
        /// is, e.g. "abc" becomes GET location/listwhere/abc. On a non-success status or any
        /// exception the fresh empty list is returned.
        /// </summary>
        public async Task<List<Location>> Get(string expression = "")
        {
            objList = new List<Location>();
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                {
                    response = await httpClient.GetAsync("location");
                }
                else
                {
                    response = await httpClient.GetAsync("location/listwhere/" + expression);
                }
                // The body is read before the status is checked, so it is also fetched for error
                // responses, where it is then discarded.
                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<Location>>(responseBody);
                }
            }
            catch (Exception ex)
            {
            }
            return objList;
        }


        /// <summary>
        /// The Pagination object goes as the JSON body, and the reply is parsed into a string-keyed
        /// dictionary. Its values stay as Newtonsoft's untyped results (nested arrays become
        /// JArray, whole numbers become long), so callers must convert them. On failure the empty
        /// dictionary is returned.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PostAsync("location/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseBody);
                }
            }
            catch (Exception ex)
            {
            }
            return objectList;
        }
        //get item by id
        public async Task<Location> Get(int id)
        {
            // On failure the caller gets a newly constructed Location, not null, so a missing
            // record shows only as default field values.
            Location location = new Location();
            try
            {
                HttpResponseMessage response;


                // The id is appended to the path, e.g. id 7 gives GET location/7.
                response = await httpClient.GetAsync("location/" + id);

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    location = JsonConvert.DeserializeObject<Location>(responseBody);
                }
            }
            catch (Exception ex)
            {
            }
            return location;
        }

        /// <summary>
        /// Returns the object deserialised from the server's reply, not the instance passed in, so
        /// the caller's object is not updated. A non-success status or an exception yields null.
        /// </summary>
        public async Task<Location> Add(Location item)
        {
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PostAsync("location", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<Location>(responseBody);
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
        /// Batch form of Add on location/list: one failed request yields null for the whole batch,
        /// with no partial result.
        /// </summary>
        public async Task<List<Location>> AddList(List<Location> item)
        {
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PostAsync("location/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<Location>>(responseBody);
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
        /// The PUT goes to plain "location" with no id in the path, so the server can identify the
        /// record only from what the serialised item carries.
        /// </summary>
        public async Task<Location> Edit(Location item)
        {
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PutAsync("location", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<Location>(responseBody);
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
        /// Batch form of Edit via PUT location/list; as with AddList, any failure returns null for
        /// the whole list.
        /// </summary>
        public async Task<List<Location>> EditList(List<Location> item)
        {
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PutAsync("location/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {

                    item = JsonConvert.DeserializeObject<List<Location>>(responseBody);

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

        //delete item by id
        public async Task<bool> Delete(long id)
        {
            // Stays false unless a success status comes back; the response body is read but not
            // looked at.
            bool del = false;
            try
            {
                HttpResponseMessage response;


                response = await httpClient.DeleteAsync("location/" + id);

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    del = true;
                }
                else
                {
                    del = false;
                }
            }
            catch (Exception ex)
            {
                del = false;
            }

            return del;
        }
        //delete item by list of items
        public async Task<bool> DeleteList(List<Location> item)
        {
            // The whole serialised list is sent by POST to location/deletelist rather than by
            // DELETE. The result reflects only the status code, not how many records the server
            // removed.
            bool del = false;
            try
            {
                HttpResponseMessage response;


                response = await httpClient.PostAsync("location/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                string responseBody = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    del = true;
                }
                else
                {
                    del = false;
                }
            }
            catch (Exception ex)
            {
                del = false;
            }

            return del;
        }
    }
