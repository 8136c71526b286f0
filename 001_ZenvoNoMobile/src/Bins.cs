/*
 * Reads and writes bin records through a REST service. Bins is the JSON shape, and BinsModel owns
 * one HttpClient whose base address and token header are copied from SharedClass when the model is
 * built, so later changes there do not reach an existing model. Each method sends one request
 * under the bins path, reads the body as text and deserializes it only on a success status. No
 * method lets an exception escape: failure shows up as null, false, an empty dictionary or a blank
 * Bins, depending on the method.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// JSON shape of one bin; Newtonsoft fills these properties from the reply's keys, matching
    /// names without regard to case.
    /// </summary>
    public class Bins
    {
        public int BinsId { get; set; }
        public string BinsName { get; set; }
        public int ZoneId { get; set; }
        public int CompanyId { get; set; }
    }

    public class BinsModel
    {
        HttpClient httpClient;
        /// <summary>
        /// Holds the list that Get returns; it starts as an empty list, but any failed Get
        /// overwrites it with null.
        /// </summary>
        List<Bins> objList;
        public BinsModel()
        {
            // Relative paths such as "bins" resolve against this base by standard URI rules, so a
            // base whose path lacks a trailing slash loses its last segment.
            httpClient = new()
            {
                BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "")
            };
            httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
            objList = new List<Bins>();
        }

        /// <summary>
        /// An exactly empty expression fetches every bin; anything else is interpolated into the
        /// path as given, so "abc" requests bins/listwhere/abc, and a null expression also takes
        /// this branch because null is not equal to "", requesting bins/listwhere/.
        /// </summary>
        public async Task<List<Bins>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                {
                    response = await httpClient.GetAsync("bins");
                }
                else
                {
                    response = await httpClient.GetAsync($"bins/listwhere/{expression}");
                }
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<Bins>>(content);
                }
                else
                {
                    // Unlike the City, ClientAddress and ClientContact models, this one reports
                    // failure as null rather than handing back the previous list.
                    objList = null;
                }
            }
            catch (Exception)
            {
                objList = null;
            }
            return objList;
        }

        /// <summary>
        /// Posts the Pagination object as a JSON body and parses the reply into a string-keyed
        /// dictionary; nested arrays or objects in it arrive as Newtonsoft JToken values that
        /// callers must convert. A failure leaves the dictionary empty rather than null.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(ZenvoNo.Mobile.Classes.Pagination pagination)
        {
            Dictionary<string, object> objectList = new();
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync("bins/listwherepagination", stringContent);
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

        /// <summary>
        /// Failure returns the freshly made Bins, with BinsId, ZoneId and CompanyId all 0 and a
        /// null name, so callers tell a miss by the id, not by null.
        /// </summary>
        public async Task<Bins> Get(int id)
        {
            Bins bins = new Bins();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"bins/{id}");
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    bins = JsonConvert.DeserializeObject<Bins>(content);
                }
            }
            catch (Exception)
            {
            }
            return bins;
        }

        /// <summary>
        /// Returns the server's reply parsed as a new Bins, not the argument, or null when the
        /// status fails or anything throws.
        /// </summary>
        public async Task<Bins> Add(Bins item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"bins", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Bins>(content);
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

        public async Task<List<Bins>> AddList(List<Bins> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"bins/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Bins>>(content);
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
        /// The PUT goes to the bare bins path, so the record is picked only by what the body holds,
        /// such as BinsId.
        /// </summary>
        public async Task<Bins> Edit(Bins item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PutAsync($"bins", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<Bins>(content);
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

        public async Task<List<Bins>> EditList(List<Bins> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PutAsync($"bins/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<Bins>>(content);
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
        /// Takes a long while BinsId is an int; the result is true only for a success status.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool flag = false;
            try
            {
                HttpResponseMessage response = await httpClient.DeleteAsync($"bins/{id}");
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
        /// Batch delete is a POST to bins/deletelist carrying the serialized bins, not an HTTP
        /// DELETE.
        /// </summary>
        public async Task<bool> DeleteList(List<Bins> item)
        {
            bool flag = false;
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"bins/deletelist", stringContent);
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
