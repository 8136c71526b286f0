/*
 * Talks to the remote API's routing resource on behalf of the mobile app. It reads and writes
 * Routing records, which carry a name plus company and location ids, through async calls that
 * serialize with Newtonsoft. Every instance owns an HttpClient configured once from SharedClass,
 * so the constructor must run before any call. Failures are caught inside each method and reported
 * through the return value instead of an exception. The objList field keeps the last good listing
 * between calls.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZenvoNo.Mobile.Routings
{
    /// <summary>
    /// Data shape of a routing as sent and received in JSON. CompanyId and LocationId are plain
    /// ids; the related records are not loaded here.
    /// </summary>
    public class Routing
    {
        public int RoutingId
        { get; set; }
        public string RoutingName
        { get; set; }
        public int CompanyId
        { get; set; }
        public int LocationId
        { get; set; }
    }

    public class RoutingModel
    {
        /// <summary>
        /// Holds the base address and token header fixed at construction, reused for every request
        /// this instance makes.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Remembers the result of the last successful Get(string). Failed calls return it
        /// unchanged, so callers may get stale data.
        /// </summary>
        private List<Routing> objList;

        public RoutingModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<Routing>();
        }

        /// <summary>
        /// An empty string asks for every routing; any other text is appended after listwhere/
        /// without encoding. A success body of JSON null leaves objList null from then on, until
        /// another success replaces it.
        /// </summary>
        public async Task<List<Routing>> Get(string expression = "")
        {
            try
            {
                var response = new HttpResponseMessage();
                if (expression == "")
                {
                    response = await httpClient.GetAsync("routing");
                }
                else
                {
                    response = await httpClient.GetAsync("routing/listwhere/" + expression);
                }

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<Routing>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objList;
        }

        /// <summary>
        /// Posts the serialized Pagination to listwherepagination and returns the reply as a loose
        /// string-to-object map. Newtonsoft stores whole numbers there as long and nested
        /// structures as JArray or JObject. Any failure returns an empty map.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var response = new HttpResponseMessage();
                response = await httpClient.PostAsync("routing/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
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
        /// Never null from a failed request: the caller then receives a new Routing with RoutingId
        /// 0, RoutingName null, CompanyId 0 and LocationId 0.
        /// </summary>
        public async Task<Routing> Get(int id)
        {
            Routing routing = new Routing();
            try
            {
                var response = await httpClient.GetAsync("routing/" + id);

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    routing = JsonConvert.DeserializeObject<Routing>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return routing;
        }

        /// <summary>
        /// On success the returned object is the server's version, which may hold values the server
        /// assigned. Otherwise the result is null.
        /// </summary>
        public async Task<Routing> Add(Routing item)
        {
            try
            {
                var response = await httpClient.PostAsync("routing", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<Routing>(content);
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
        /// Creates many routings in one POST to the list route and returns the server's list, or
        /// null if that request fails.
        /// </summary>
        public async Task<List<Routing>> AddList(List<Routing> item)
        {
            try
            {
                var response = await httpClient.PostAsync("routing/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<Routing>>(content);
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
        /// The routing is identified only by the id inside its JSON body, because the PUT targets
        /// the bare routing path. The method returns null if the server rejects it or the call
        /// throws.
        /// </summary>
        public async Task<Routing> Edit(Routing item)
        {
            try
            {
                var response = await httpClient.PutAsync("routing", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<Routing>(content);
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
        /// Updates a batch in one PUT and returns the server's list, or null on failure.
        /// </summary>
        public async Task<List<Routing>> EditList(List<Routing> item)
        {
            try
            {
                var response = await httpClient.PutAsync("routing/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<Routing>>(content);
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
        /// The outcome is true only when the server returns a success code. A refusal and a thrown
        /// exception look the same to the caller.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool result = false;
            try
            {
                var response = await httpClient.DeleteAsync("routing/" + id);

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
        /// Batch removal goes through POST to deletelist with the records as the body. The method
        /// returns true only on a success status.
        /// </summary>
        public async Task<bool> DeleteList(List<Routing> item)
        {
            bool result = false;
            try
            {
                var response = await httpClient.PostAsync("routing/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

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
