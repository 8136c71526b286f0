/*
 * Wraps the remote API's routingcity resource, the links between routings and cities, behind async
 * methods. These build relative request paths, send JSON written by Newtonsoft and read the JSON
 * replies back into RoutingCity objects. The constructor fixes the base address and token header
 * once for this instance. Errors inside each method are caught, and the return value signals
 * failure: null for record-returning writes, false for deletes, a default-filled object or a stale
 * list for reads.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// Links one routing to one city by their ids. When reading, Newtonsoft matches incoming JSON
    /// keys to these property names without regard to case. When writing, it uses these exact
    /// names.
    /// </summary>
    public class RoutingCity
    {
        public int RoutingCityId
        { get; set; }
        public int RoutingId
        { get; set; }
        public int CityId
        { get; set; }
    }

    public class RoutingCityModel
    {
        /// <summary>
        /// Configured in the constructor and shared by every call. The token header is the value
        /// SharedClass held when this object was built.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Cache behind Get(string). A failed lookup returns whatever the last successful one
        /// stored, which is an empty list until then.
        /// </summary>
        private List<RoutingCity> objList;

        public RoutingCityModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<RoutingCity>();
        }

        /// <summary>
        /// With no expression the whole routingcity collection is requested; otherwise the
        /// expression goes after listwhere/ exactly as passed. For example, if a first call
        /// succeeds and a second gets an error status, both return the first call's list.
        /// </summary>
        public async Task<List<RoutingCity>> Get(string expression = "")
        {
            try
            {
                var response = new HttpResponseMessage();
                if (expression == "")
                {
                    response = await httpClient.GetAsync("routingcity");
                }
                else
                {
                    response = await httpClient.GetAsync("routingcity/listwhere/" + expression);
                }

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<RoutingCity>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objList;
        }

        /// <summary>
        /// Sends the pagination object as the POST body to listwherepagination and returns the
        /// decoded top-level JSON object. Nested values stay as Newtonsoft JToken types and
        /// integers arrive as long, so read them with conversions. Failure yields the empty
        /// dictionary created at the start.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var response = new HttpResponseMessage();
                response = await httpClient.PostAsync("routingcity/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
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
        /// A failed lookup still returns an object: a new RoutingCity with RoutingCityId, RoutingId
        /// and CityId all 0. Test the id rather than checking for null.
        /// </summary>
        public async Task<RoutingCity> Get(int id)
        {
            RoutingCity routingcity = new RoutingCity();
            try
            {
                var response = await httpClient.GetAsync("routingcity/" + id);

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    routingcity = JsonConvert.DeserializeObject<RoutingCity>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return routingcity;
        }

        /// <summary>
        /// Returns the record as the server sends it back after creation, or null on an error
        /// status or caught exception. The argument object itself is not modified here.
        /// </summary>
        public async Task<RoutingCity> Add(RoutingCity item)
        {
            try
            {
                var response = await httpClient.PostAsync("routingcity", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<RoutingCity>(content);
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
        /// One request carries the whole list. Null means the batch as a whole got no success
        /// status; it is not a partial result.
        /// </summary>
        public async Task<List<RoutingCity>> AddList(List<RoutingCity> item)
        {
            try
            {
                var response = await httpClient.PostAsync("routingcity/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<RoutingCity>>(content);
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
        /// The PUT path is the bare collection route, so the record's id travels only inside the
        /// JSON body. The method returns null when the update is not accepted or the call throws.
        /// </summary>
        public async Task<RoutingCity> Edit(RoutingCity item)
        {
            try
            {
                var response = await httpClient.PutAsync("routingcity", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<RoutingCity>(content);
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
        /// Batch counterpart of Edit, with the same null-on-failure result.
        /// </summary>
        public async Task<List<RoutingCity>> EditList(List<RoutingCity> item)
        {
            try
            {
                var response = await httpClient.PutAsync("routingcity/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<RoutingCity>>(content);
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
        /// A success status maps to true; a non-success status and a caught exception both give
        /// false.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool result = false;
            try
            {
                var response = await httpClient.DeleteAsync("routingcity/" + id);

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
        /// The links to remove travel as a JSON body in a POST to deletelist. The reply body is
        /// read, but only the status code decides the result.
        /// </summary>
        public async Task<bool> DeleteList(List<RoutingCity> item)
        {
            bool result = false;
            try
            {
                var response = await httpClient.PostAsync("routingcity/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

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
