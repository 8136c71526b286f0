/*
 * Client for the backend's employee endpoints, with full, filtered and paged lists, lookup by id,
 * single and batch add and edit, and delete by id or by list. All requests share one HttpClient
 * created per instance with the API base address and a token header. Responses are deserialized
 * with Newtonsoft.Json only on a success status. Otherwise a method returns null, false, an empty
 * dictionary or a blank Employee, and no request method lets an exception escape.
 */
using System.Net.Http;
using System.Text;
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;

public class EmployeeModel
{
    HttpClient httpClient;
    /// <summary>
    /// Get sets this to null on any failure, so a failed call never returns a list left from an
    /// earlier call.
    /// </summary>
    List<Employee> objList;

    public EmployeeModel()
    {
        httpClient = new HttpClient();
        // Paths such as "employee" are resolved against this base address; a null apiUrl is
        // replaced by an empty string first.
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Employee>();
    }

    public async Task<List<Employee>> Get(string expression = "")
    {
        try
        {
            HttpResponseMessage response;
            if (expression == "")
            {
                response = await httpClient.GetAsync("employee");
            }
            else
            {
                // The expression text becomes the last path segment without escaping, e.g. "5"
                // requests employee/listwhere/5.
                response = await httpClient.GetAsync("employee/listwhere/" + expression);
            }
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Employee>>(content);
            }
            else
            {
                // An error status clears the list, so null means an error status or an exception,
                // while an empty list means the server returned no rows.
                objList = null;
            }
        }
        catch (Exception err)
        {
            objList = null;
        }

        return objList;
    }

    public async Task<Dictionary<string, object>> GetPagination(Pagination pagination)
    {
        Dictionary<string, object> objectList = new Dictionary<string, object>();
        try
        {
            // The Pagination object is sent as the JSON body; the reply is kept as loose key/value
            // pairs, empty when the request fails.
            HttpResponseMessage response = await httpClient.PostAsync("employee/listwherepagination", new StringContent(JsonConvert.SerializeObject(pagination), Encoding.UTF8, "application/json"));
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


    public async Task<Employee> Get(int id)
    {
        // A blank Employee is the fallback result, so a failed fetch returns EmployeeId 0 and
        // Active false rather than null.
        Employee employee = new Employee();
        try
        {
            HttpResponseMessage response = await httpClient.GetAsync("employee/" + id.ToString());
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                employee = JsonConvert.DeserializeObject<Employee>(content);
            }
        }
        catch (Exception err)
        {
        }
        return employee;
    }

    /// <summary>
    /// Success returns a new object deserialized from the server reply, not the passed-in one; any
    /// failure returns null.
    /// </summary>
    public async Task<Employee> Add(Employee item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("employee", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Employee>(content);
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
    /// One request for the whole list; null covers any failure, so no partial result is reported.
    /// </summary>
    public async Task<List<Employee>> AddList(List<Employee> item)
    {
        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("employee/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Employee>>(content);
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
    public async Task<Employee> Edit(Employee item)
    {
        try
        {
            // Edits go by PUT to the bare resource path; the serialized body alone identifies
            // which employee changes.
            HttpResponseMessage response = await httpClient.PutAsync("employee", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<Employee>(content);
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

    public async Task<List<Employee>> EditList(List<Employee> item)
    {
        try
        {
            // Batch edit via PUT to employee/list, returning the server's list or null.
            HttpResponseMessage response = await httpClient.PutAsync("employee/list", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                item = JsonConvert.DeserializeObject<List<Employee>>(content);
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
    /// Reports only whether the DELETE status was a success; the body's content is not inspected.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        bool returnValue = false;
        try
        {
            HttpResponseMessage response = await httpClient.DeleteAsync("employee/" + id.ToString());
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

    public async Task<bool> DeleteList(List<Employee> item)
    {
        bool returnValue = false;
        try
        {
            // Deletes a batch by POSTing whole Employee objects to employee/deletelist; false
            // means an error status or an exception.
            HttpResponseMessage response = await httpClient.PostAsync("employee/deletelist", new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json"));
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
