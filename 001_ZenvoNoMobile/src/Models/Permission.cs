/*
 * Defines a permission row that ties a role to a page with view, create, edit and delete flags,
 * plus a blocking client that fetches permissions as a list or by id. Requests wait on HttpClient
 * synchronously. Errors are caught, so callers receive an empty list or a default Permission.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

public class Permission
{
    public int PermissionId { get; set; }
    public int RoleId { get; set; }
    public int PagesId { get; set; }
    /// <summary>
    /// The four flags are independent of each other. A default Permission, as returned when a
    /// lookup fails, has all four set to false.
    /// </summary>
    public bool view { get; set; }
    public bool create { get; set; }
    public bool edit { get; set; }
    public bool delete { get; set; }
    
    public int CompanyId { get; set; }
    public string PagesName { get; set; }
}
public class PermissionModel
{
    HttpClient httpClient;
    List<Permission> objList;
    public PermissionModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        objList = new List<Permission>();
    }

    public List<Permission> Get(string expression = "")
    {
        try
        {
            // The field is reset before each request, so a failed call returns an empty list
            // rather than an earlier result. The other list models in these files keep the earlier
            // result instead.
            objList = new List<Permission>();
            HttpResponseMessage response;
            if (expression == "")
            {
                response = httpClient.GetAsync("permission").GetAwaiter().GetResult();
            }
            else
            {
                response = httpClient.GetAsync("permission/listwhere/" + expression).GetAwaiter().GetResult();
            }
            var responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<Permission>>(responseString);
            }

        }
        catch (Exception ex)
        {

        }
        return objList;
    }


    public Permission Get(int id)
    {
        Permission permission = new Permission();
        try
        {
            var response = httpClient.GetAsync("permission/" + id.ToString()).GetAwaiter().GetResult(); ;
            string responseString = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                permission = JsonConvert.DeserializeObject<Permission>(responseString);
            }
        }
        catch (Exception ex)
        {

        }
        return permission;
    }
}
