/*
 * Read-only access to roles from the remote API: RoleModel sends GET requests under the role path
 * and maps the JSON onto Role. Both methods block the calling thread with GetAwaiter().GetResult()
 * until the response arrives, unlike the async methods of the other models.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace ZenvoNo.Mobile
{
    public class Role
    {
        public int RoleId
        { get; set; }
        public string RoleName
        { get; set; }
        public int CompanyId
        { get; set; }
    }

    public class RoleModel
    {
        private HttpClient httpClient;
        private List<Role> objList;

        public RoleModel()
        {
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            objList = new List<Role>();
        }

        /// <summary>
        /// Returns objList, which is replaced only on a success status. A failed call returns the
        /// last loaded list, or the constructor's empty list if none has loaded yet.
        /// </summary>
        public List<Role> Get(string expression = "")
        {
            try
            {
                var response = new HttpResponseMessage();
                if (expression == "")
                {
                    response = httpClient.GetAsync("role").GetAwaiter().GetResult();
                }
                else
                {
                    response = httpClient.GetAsync("role/listwhere/" + expression).GetAwaiter().GetResult();
                }

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    objList = JsonConvert.DeserializeObject<List<Role>>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return objList;
        }

        /// <summary>
        /// On failure it returns a new Role with RoleId 0, RoleName null and CompanyId 0, not null.
        /// </summary>
        public Role Get(int id)
        {
            Role role = new Role();
            try
            {
                var response = httpClient.GetAsync("role/" + id).GetAwaiter().GetResult();

                var content = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode == true)
                {
                    role = JsonConvert.DeserializeObject<Role>(content);
                }
            }
            catch (Exception ex)
            {
            }

            return role;
        }
    }

}
