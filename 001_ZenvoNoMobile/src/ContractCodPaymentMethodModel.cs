/*
 * Wraps the backend's contract COD payment method endpoints in async calls over one HttpClient per
 * instance. The calls cover list, paged, single-record, add, edit and delete. Each call serializes
 * its input with Newtonsoft.Json, awaits the request and reads the body as text. It deserializes
 * the body only when the status code is a success. Each request method catches its own exceptions:
 * reads fall back to a default value, writes return null and deletes return false.
 */
using ZenvoNo.Mobile.Models;
using System.Net.Http;
using System.Text;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;

public class ContractCodPaymentMethodModel
{
    /// <summary>
    /// Created per instance in the constructor; every request path below is relative and resolved
    /// against its BaseAddress.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Holds the last list Get deserialized and starts empty. A failed first call therefore returns
    /// an empty list, and a failed later call returns the previous result.
    /// </summary>
    List<ContractCodPaymentMethod> objList;

    public ContractCodPaymentMethodModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        // Added once as a default header, so requests carry the value apiToken had when this
        // instance was constructed.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<ContractCodPaymentMethod>();
    }

    /// <summary>
    /// Called with no argument this resolves to the string overload, not Get(int), and fetches the
    /// whole collection.
    /// </summary>
    public async Task<List<ContractCodPaymentMethod>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("contractcodpaymentmethod");
            }
            else
            {
                // The expression is concatenated unescaped as the last path segment, e.g. "abc"
                // requests contractcodpaymentmethod/listwhere/abc.
                response = await httpClient.GetAsync("contractcodpaymentmethod/listwhere/" + expression);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // Only a success status replaces objList; on an error status the method returns
                // whatever the field already held.
                objList = JsonConvert.DeserializeObject<List<ContractCodPaymentMethod>>(content);
            }
        }
        catch (Exception err)
        {
        }

        return objList;
    }

    /// <summary>
    /// Posts the Pagination object as a JSON body and returns the reply as a dictionary of
    /// top-level keys, or an empty dictionary on failure. Newtonsoft leaves nested values as
    /// JObject or JArray rather than typed lists.
    /// </summary>
    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("contractcodpaymentmethod/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
            }
        }
        catch (Exception err)
        {
        }
        return objectList;
    }


    /// <summary>
    /// On an error status or exception this returns a newly constructed, unpopulated instance,
    /// never null.
    /// </summary>
    public async Task<ContractCodPaymentMethod> Get(int id)
    {
        ContractCodPaymentMethod contractcodpaymentmethod = new ContractCodPaymentMethod();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("contractcodpaymentmethod/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                contractcodpaymentmethod = JsonConvert.DeserializeObject<ContractCodPaymentMethod>(content);
            }
        }
        catch (Exception err)
        {
        }
        return contractcodpaymentmethod;
    }

    /// <summary>
    /// Returns a new object deserialized from the server reply, or null on an error status or
    /// exception. Only the local parameter is reassigned, so the caller's item is not updated.
    /// </summary>
    public async Task<ContractCodPaymentMethod> Add(ContractCodPaymentMethod item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("contractcodpaymentmethod", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<ContractCodPaymentMethod>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }

    /// <summary>
    /// Same contract as Add for a batch: one POST to contractcodpaymentmethod/list, the returned
    /// list on success, null otherwise.
    /// </summary>
    public async Task<List<ContractCodPaymentMethod>> AddList(List<ContractCodPaymentMethod> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("contractcodpaymentmethod/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<ContractCodPaymentMethod>>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }
    public async Task<ContractCodPaymentMethod> Edit(ContractCodPaymentMethod item)
    {
        try
        {
            // PUT goes to the collection root with no id in the path, so the record to update is
            // identified only by the fields in the JSON body.
            HttpResponseMessage response = await httpClient.PutAsync("contractcodpaymentmethod", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<ContractCodPaymentMethod>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }

    public async Task<List<ContractCodPaymentMethod>> EditList(List<ContractCodPaymentMethod> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("contractcodpaymentmethod/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<ContractCodPaymentMethod>>(content);
            }
            else
            {
                item = null;
            }
        }
        catch (Exception err)
        {
            item = null;
        }

        return item;
    }
    public async Task<bool> Delete(long id)
    {
        bool returnValue = false;
        try
        {
            HttpResponseMessage response = await httpClient.DeleteAsync("contractcodpaymentmethod/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
        }
        catch (Exception err)
        {
            returnValue = false;
        }

        return returnValue;
    }

    public async Task<bool> DeleteList(List<ContractCodPaymentMethod> item)
    {
        bool returnValue = false;
        try
        {
            // Batch delete POSTs the full serialized objects to deletelist instead of sending an
            // HTTP DELETE per id.
            HttpResponseMessage response = await httpClient.PostAsync("contractcodpaymentmethod/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
        }
        catch (Exception err)
        {
            returnValue = false;
        }

        return returnValue;
    }
}
