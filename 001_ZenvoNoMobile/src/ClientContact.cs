/*
 * Reads and writes client contacts at the clientcontact endpoints, with ClientContact as the JSON
 * shape and ClientContactModel as the client. The model builds one HttpClient from SharedClass's
 * URL and token when created and reuses it for every call. Reads never throw: list reads return
 * the stored list, single reads a blank contact, and paging an empty dictionary. Writes return the
 * reply parsed anew or null, and deletes return true only for a success status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile
{
    /// <summary>
    /// JSON shape of a contact; its id fields are plain ints, so 0 is what an unset one serializes
    /// as.
    /// </summary>
    public class ClientContact
    {
        public int ClientContactId { get; set; }
        public string ClientContactName { get; set; }
        public string MobileNumber { get; set; }
        public int ClientId { get; set; }
        public string Email { get; set; }
        public int ClientOccupationId { get; set; }
        public int ClientAddressId { get; set; }
    }

    public class ClientContactModel
    {
        HttpClient httpClient;
        /// <summary>
        /// Shared result for Get: it is set only on success, so it survives failures and is handed
        /// back again.
        /// </summary>
        List<ClientContact> objList;
        public ClientContactModel()
        {
            httpClient = new()
            {
                BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl ?? "")
            };
            httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
            objList = new List<ClientContact>();
        }

        /// <summary>
        /// Without an expression, GET clientcontact lists every contact; with one, the text goes
        /// into clientcontact/listwhere/{expression} unchanged. A failed status or an exception
        /// leaves objList as it was, so an earlier result or the initial empty list is returned.
        /// </summary>
        public async Task<List<ClientContact>> Get(string expression = "")
        {
            try
            {
                HttpResponseMessage response;
                if (expression == "")
                {
                    response = await httpClient.GetAsync("clientcontact");
                }
                else
                {
                    response = await httpClient.GetAsync($"clientcontact/listwhere/{expression}");
                }
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    objList = JsonConvert.DeserializeObject<List<ClientContact>>(content);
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
                StringContent stringContent = new(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json");
                // Paging criteria are posted as JSON; the reply's top-level keys become the
                // dictionary's keys.
                HttpResponseMessage response = await httpClient.PostAsync("clientcontact/listwherepagination", stringContent);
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
        /// A miss returns the new ClientContact with ClientContactId 0 and a null name and number,
        /// never null.
        /// </summary>
        public async Task<ClientContact> Get(int id)
        {
            ClientContact clientcontact = new ClientContact();
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync($"clientcontact/{id}");
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    clientcontact = JsonConvert.DeserializeObject<ClientContact>(content);
                }
            }
            catch (Exception)
            {
            }
            return clientcontact;
        }

        public async Task<ClientContact> Add(ClientContact item)
        {
            try
            {
                // Serialized with Newtonsoft defaults, so every property, including zero ids, is
                // sent.
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"clientcontact", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    // The server's reply replaces item, so the caller receives what the server
                    // sent, not its own object.
                    item = JsonConvert.DeserializeObject<ClientContact>(content);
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
        /// Batch add in one POST to clientcontact/list; the result is null on any failure.
        /// </summary>
        public async Task<List<ClientContact>> AddList(List<ClientContact> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"clientcontact/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<ClientContact>>(content);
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

        public async Task<ClientContact> Edit(ClientContact item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                // PUT to the bare clientcontact path; the ids in the body pick the record.
                HttpResponseMessage response = await httpClient.PutAsync($"clientcontact", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<ClientContact>(content);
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
        /// Batch edit via PUT clientcontact/list; returns the reply list or null.
        /// </summary>
        public async Task<List<ClientContact>> EditList(List<ClientContact> item)
        {
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PutAsync($"clientcontact/list", stringContent);
                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    item = JsonConvert.DeserializeObject<List<ClientContact>>(content);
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
        /// The long id goes into clientcontact/{id}; only the status decides the flag.
        /// </summary>
        public async Task<bool> Delete(long id)
        {
            bool flag = false;
            try
            {
                HttpResponseMessage response = await httpClient.DeleteAsync($"clientcontact/{id}");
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
        /// Batch delete is a POST to clientcontact/deletelist carrying the whole list.
        /// </summary>
        public async Task<bool> DeleteList(List<ClientContact> item)
        {
            bool flag = false;
            try
            {
                StringContent stringContent = new(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync($"clientcontact/deletelist", stringContent);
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
