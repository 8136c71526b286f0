/*
 * Client for the orderpod REST endpoints: each method builds a path under "orderpod", exchanges
 * JSON through one HttpClient set up in the constructor, and maps the reply to OrderPOD objects, a
 * paging dictionary or a success flag. Single items are read through orderpod/GetItem/{id} and
 * groups through orderpod/GetItemList/{id}, while writes go to the collection path or its list and
 * deletelist sub-paths. Each request is wrapped in a try block whose catch leads to a fallback:
 * null for adds and edits, false for deletes, and an empty or earlier value for reads.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile;
public class OrderPODModel
{
    /// <summary>
    /// Shared by all requests of this instance; its base address and token header come from the
    /// constructor.
    /// </summary>
    HttpClient httpClient;
    /// <summary>
    /// Last list parsed by Get(string); a later call that fails hands back this same list.
    /// </summary>
    List<OrderPOD> objList;
    public OrderPODModel()
    {
        httpClient=new HttpClient();
        // The API URL is read once here; relative paths like "orderpod" resolve against it under
        // standard URI rules, so it should end with a slash to keep its last segment.
        httpClient.BaseAddress =new System.Uri(SharedClass.apiUrl ?? "") ;
        // Copies the current token into the default headers; later changes to SharedClass.apiToken
        // are not seen by this instance.
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<OrderPOD>();
    }

    /// <summary>
    /// An empty expression lists everything at orderpod; any other string, null included, is placed
    /// unchanged after orderpod/listwhere/.
    /// </summary>
    public async Task<List<OrderPOD>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("orderpod");
            }
            else
            {
                response = await httpClient.GetAsync("orderpod" + "/listwhere" + "/" +  expression);
            }

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            // Only a success status replaces objList; otherwise the previous list, initially
            // empty, is returned.
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<OrderPOD>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return objList;
    }

    /// <summary>
    /// Returns the paging reply as a dictionary whose nested objects arrive as Newtonsoft JToken
    /// types; a failed request or parse gives an empty dictionary.
    /// </summary>
    public async Task<Dictionary<string, object>?> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            HttpResponseMessage response;

            response = await httpClient.PostAsync("orderpod" + "/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));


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
    /// Uses the GetItem route, e.g. orderpod/GetItem/5; if the request or parsing fails, a new
    /// OrderPOD with zero ids and null strings is returned instead of null.
    /// </summary>
    public async Task<OrderPOD?> Get(int id)
    {
        
        OrderPOD oOrderPOD = new OrderPOD();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("orderpod" + "/" + "GetItem" + "/" + id);

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                oOrderPOD = JsonConvert.DeserializeObject<OrderPOD>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return oOrderPOD;
    }
    /// <summary>
    /// Fetches a list through orderpod/GetItemList/{id}, passing the id through unchanged; a failed
    /// status or exception leaves the empty list as the result.
    /// </summary>
    public async Task<List<OrderPOD>?> GetList(int id)
    {
        List<OrderPOD> oOrderPODs = new List<OrderPOD>();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("orderpod" + "/" + "GetItemList" + "/" + id);

            var jsonstring = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                oOrderPODs = JsonConvert.DeserializeObject<List<OrderPOD>>(jsonstring);
            }
        }
        catch (Exception)
        {
        }
        return oOrderPODs;
    }
    /// <summary>
    /// Returns the item parsed from the server's reply, not the one passed in; null for a
    /// non-success status or an exception.
    /// </summary>
    public async Task<OrderPOD?> Add(OrderPOD item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpod", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderPOD>(jsonstring);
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
    /// Sends all items in one POST to orderpod/list; failure sets the result to null despite the
    /// non-nullable return type.
    /// </summary>
    public async Task<List<OrderPOD>> AddList(List<OrderPOD> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpod/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderPOD>>(jsonstring);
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
    /// The PUT goes to the bare orderpod path, so only the JSON body identifies which item is
    /// meant; null on any failure.
    /// </summary>
    public async Task<OrderPOD?> Edit(OrderPOD item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderpod", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<OrderPOD>(jsonstring);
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
    /// List form of Edit against orderpod/list; returns the server's list or null.
    /// </summary>
    public async Task<List<OrderPOD>?> EditList(List<OrderPOD> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PutAsync("orderpod" + "/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

            var jsonstring = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<OrderPOD>>(jsonstring);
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
    /// Sends DELETE orderpod/{id}, e.g. orderpod/9; true exactly when the status code is in the
    /// success range, and any exception gives false.
    /// </summary>
    public async Task<bool> Delete(int id)
    {
        bool blnReturn=false;
        try
        {
            HttpResponseMessage response = await httpClient.DeleteAsync("orderpod" + "/" + id);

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
    /// Deletes several items by POSTing them as JSON to orderpod/deletelist, since the items travel
    /// in the body; the result reflects only the status code.
    /// </summary>
    public async Task<bool> DeleteList(List<OrderPOD> item)
    {
        bool blnReturn = false;
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("orderpod" + "/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));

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
