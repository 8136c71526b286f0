/*
 * Client for the orderpof REST endpoints: each method builds a path under "orderpof", sends or
 * receives JSON through one HttpClient configured in the constructor, and returns OrderPOF
 * objects, a paging dictionary or a success flag. Single items come from orderpof/GetItem/{id} and
 * lists from orderpof/GetItemList/{id}; writes use the collection path or its list and deletelist
 * sub-paths. Each request sits in a try block, and its catch leads to a fallback value: null for
 * adds and edits, false for deletes, and an empty or earlier result for reads.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile;
public class OrderPOFModel
{
    /// <summary>
    /// Created once per model and reused by every request, with base address and token header fixed
    /// in the constructor.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Keeps the list from the last successful Get(string); a failed call returns it again instead
    /// of an empty list.
    /// </summary>
    List<OrderPOF> objList;
    public OrderPOFModel()
    {
        httpClient=new HttpClient();
        // Relative request paths resolve against this URL by standard URI rules, so without a
        // trailing slash its final segment would be replaced by "orderpof".
        httpClient.BaseAddress =new System.Uri(SharedClass.apiUrl ?? "") ;
        // The token value is captured now; assigning SharedClass.apiToken later has no effect on
        // this instance's requests.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<OrderPOF>();
    }

    /// <summary>
    /// Exactly "" requests orderpof; any other value, null included, is appended unchanged to
    /// orderpof/listwhere/, e.g. "x" gives orderpof/listwhere/x.
    /// </summary>
    public async Task<List<OrderPOF>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("orderpof");
            }
            else
            {
                response = await httpClient.GetAsync("orderpof" + "/listwhere" + "/" +  expression);
            }

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            // A failed status skips parsing, so objList keeps whatever the previous call stored,
            // or the initial empty list.
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<OrderPOF>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Posts the Pagination settings as JSON; the reply's values are Newtonsoft primitives or
    /// JToken objects, and any failure returns an empty dictionary.
    /// </summary>
    public async Task<Dictionary<string, object>?> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            HttpResponseMessage response;

            response = await httpClient.PostAsync("orderpof" + "/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));


            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objectList = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return objectList;
    }

    /// <summary>
    /// Reads one item via orderpof/GetItem/{id}, e.g. orderpof/GetItem/3; a failed call returns a
    /// new OrderPOF with default values instead of null.
    /// </summary>
    public async Task<OrderPOF?> Get(int id)
    {
        
        OrderPOF oOrderPOF = new OrderPOF();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("orderpof" + "/" + "GetItem" + "/" + id);

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                oOrderPOF = JsonConvert.DeserializeObject<OrderPOF>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return oOrderPOF;
    }
    /// <summary>
    /// Reads a list via orderpof/GetItemList/{id}; on a failed status or exception the result stays
    /// an empty list.
    /// </summary>
    public async Task<List<OrderPOF>?> GetList(int id)
    {
        List<OrderPOF> oOrderPOFs = new List<OrderPOF>();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("orderpof" + "/" + "GetItemList" + "/" + id);

            var jsonstring = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                oOrderPOFs = JsonConvert.DeserializeObject<List<OrderPOF>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return oOrderPOFs;
    }
    /// <summary>
    /// Returns the server's parsed copy of the item on success; a non-success status or exception
    /// replaces it with null.
    /// </summary>
    public async Task<OrderPOF?> Add(OrderPOF item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpof", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderPOF>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// One POST to orderpof/list carries the whole list; failure returns null although the return
    /// type is not nullable.
    /// </summary>
    public async Task<List<OrderPOF>> AddList(List<OrderPOF> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpof/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderPOF>>(jsonstring);
            }
            else
            {
                item=null;  
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// PUT to the plain orderpof path; the item is identified only by its JSON body, and the result
    /// is the parsed reply or null.
    /// </summary>
    public async Task<OrderPOF?> Edit(OrderPOF item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderpof", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderPOF>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// Sends the list as a PUT to orderpof/list and returns the parsed reply, or null on any
    /// failure.
    /// </summary>
    public async Task<List<OrderPOF>?> EditList(List<OrderPOF> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderpof" + "/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderPOF>>(jsonstring);
            }
            else
            {
                item=null;
            }
        }
        catch (Exception)
        {
            item=null;
        }
        return item;
    }

    /// <summary>
    /// Sends DELETE orderpof/{id}, e.g. orderpof/4; true for a success status, false for any other
    /// status or an exception.
    /// </summary>
    public async Task<bool> Delete(int id)
    {
        bool blnReturn=false;
        try
        {
            HttpResponseMessage response = await httpClient.DeleteAsync("orderpof" + "/" + id);

            var jsonstring = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                blnReturn=true;
            }
            else
            {
                blnReturn=false;
            }
        }
        catch (Exception)
        {
            blnReturn=false;  
        }
        return blnReturn;
    }
    /// <summary>
    /// Removes several items by POSTing them to orderpof/deletelist as JSON; the outcome depends
    /// only on the status code.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderPOF> item)
    {
        bool blnReturn = false;
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpof" + "/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                blnReturn = true;
            }
            else
            {
                blnReturn = false;
            }
        }
        catch (Exception)
        {
            blnReturn=false;
        }
        return blnReturn;
    }
}
