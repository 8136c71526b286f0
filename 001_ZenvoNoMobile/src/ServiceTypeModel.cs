/*
 * Client for the remote API's servicetype resource, mapping each operation onto an HTTP request
 * under that path and moving ServiceType data as Newtonsoft JSON. The HttpClient, base address and
 * token header are set up once per instance in the constructor. Each method catches its own errors
 * and returns a fallback instead: null from writes that return records, false from deletes, a
 * default ServiceType from lookup by id, and the last good list from Get(string). That last list
 * lives in objList.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// JSON shape of a service type. ServiceId and SubDivisionId are plain ids to related records,
    /// and Value is a double, so JSON numbers with fractions survive the round trip.
    /// </summary>
    public class ServiceType
    {
        public int ServiceTypeId
        { get; set; }
        public string ServiceTypeName
        { get; set; }
        public int ServiceId
        { get; set; }
        public int SubDivisionId
        { get; set; }
        public double Value
        { get; set; }
    }

    public class ServiceTypeModel
    {
        /// <summary>
        /// Built once per instance; the token header it sends is the value SharedClass had at
        /// construction.
        /// </summary>
        private HttpClient httpClient;
        /// <summary>
        /// Result cache for Get(string). It is the constructor's empty list until a fetch succeeds,
        /// and is left untouched by failed fetches.
        /// </summary>
        private List<ServiceType> objList;

        public ServiceTypeModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<ServiceType>();
        }

        /// <summary>
        /// Without an expression the full list is fetched; with one, the text is placed after
        /// listwhere/ just as supplied. If a call succeeds with three items and the next fails, the
        /// second call also returns those three.
        /// </summary>
        public async Task<List<ServiceType>> Get(string expression = "")
        {
            try
            {
                var response = new HttpResponseMessage();
                if (expression == "")
                {
                    response = await httpClient.GetAsync("servicetype");
                }
                else
                {
                    response = await httpClient.GetAsync("servicetype/listwhere/" + expression);
                }

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<ServiceType>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objList;
        }

        /// <summary>
        /// Sends the Pagination object as a JSON POST body and returns the raw reply map. Values
        /// arrive as Newtonsoft's generic types (long, double, string, JArray, JObject), so callers
        /// convert them. An error leaves the method returning an empty dictionary.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
        {
            Dictionary<string, object> objectList = new Dictionary<string, object>();
            try
            {
                var response = new HttpResponseMessage();
                response = await httpClient.PostAsync("servicetype/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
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
        /// A failed request returns a new ServiceType whose ids are 0, whose name is null and whose
        /// Value is 0.0, so an id of 0 signals nothing was found.
        /// </summary>
        public async Task<ServiceType> Get(int id)
        {
            ServiceType servicetype = new ServiceType();
            try
            {
                var response = await httpClient.GetAsync("servicetype/" + id);

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    servicetype = JsonConvert.DeserializeObject<ServiceType>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return servicetype;
        }

        /// <summary>
        /// On success it returns the created record as the server reports it; on an error status or
        /// exception it returns null. The caller's instance is not altered.
        /// </summary>
        public async Task<ServiceType> Add(ServiceType item)
        {
            try
            {
                var response = await httpClient.PostAsync("servicetype", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<ServiceType>(content);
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
        /// Sends the list in a single POST. The result is the server's list, or null when the batch
        /// is not accepted.
        /// </summary>
        public async Task<List<ServiceType>> AddList(List<ServiceType> item)
        {
            try
            {
                var response = await httpClient.PostAsync("servicetype/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<ServiceType>>(content);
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
        /// The PUT has no id in its path, so the body's ServiceTypeId selects the record. Failure
        /// returns null.
        /// </summary>
        public async Task<ServiceType> Edit(ServiceType item)
        {
            try
            {
                var response = await httpClient.PutAsync("servicetype", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<ServiceType>(content);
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
        /// List version of Edit in one PUT, returning the server's list or null.
        /// </summary>
        public async Task<List<ServiceType>> EditList(List<ServiceType> item)
        {
            try
            {
                var response = await httpClient.PutAsync("servicetype/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    item = JsonConvert.DeserializeObject<List<ServiceType>>(content);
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
        /// True only for a success status. Any other status or a caught exception returns false,
        /// without detail.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool result = false;
            try
            {
                var response = await httpClient.DeleteAsync("servicetype/" + id);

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
        /// Removes several service types by POSTing them to deletelist. Only the status code is
        /// used to form the result.
        /// </summary>
        public async Task<bool> DeleteList(List<ServiceType> item)
        {
            bool result = false;
            try
            {
                var response = await httpClient.PostAsync("servicetype/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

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
