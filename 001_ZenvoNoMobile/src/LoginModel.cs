/*
 * Signs the employee in through the back end's login route and keeps what the session needs. A
 * successful reply fills SharedClass's token, employee, company and task list for the page models.
 * It also saves the user, the permissions and the token expiry in preferences, and the credentials
 * and token in secure storage. CheckToken uses these to sign in again once the expiry passes.
 */
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile;

public class LoginModel
{
    HttpClient httpClient;

    public LoginModel()
    {
        httpClient = new HttpClient();
        // The address is read once here, so a call to ChangeMasterConnection takes effect only for
        // LoginModel objects created after it.
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
    }

    // Logs in on the back end; on success fills SharedClass and the saved login, on failure SharedClass.ErrorMessage.
    public async Task<bool> Login(string username, string password, string companyId = "0", string isMobile = "1")
    {
        try
        {
            var body = new { Username = username, Password = password, CompanyId = companyId, IsMobile = isMobile };
            // Failures to reach the server or to read the reply go to the catch block, which
            // returns false with the exception's message.
            var response = await httpClient.PostAsync("login", new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            var reply = JsonConvert.DeserializeObject<LoginReply>(await response.Content.ReadAsStringAsync());
            if (!response.IsSuccessStatusCode)
            {
                // Uses the reply's Message when the body carries one, else the HTTP reason phrase.
                SharedClass.ErrorMessage = reply?.Message ?? response.ReasonPhrase;
                return false;
            }

            SharedClass.apiToken = reply.Token;
            SharedClass.CurrentEmployee = reply.Employee;
            SharedClass.CurrentCompany = reply.Company;
            // Keeps the list non-null for GetDriverTask and the pages.
            SharedClass.CurrentListEmployeeEmployeeTask = reply.EmployeeEmployeeTask ?? new();

            Preferences.Set("EmployeeId", reply.Employee.EmployeeId);
            Preferences.Set("CanAssignOrder", reply.CanAssignOrder);
            Preferences.Set("CanChangeAddress", reply.CanChangeAddress);
            Preferences.Set("UserData", JsonConvert.SerializeObject(reply.Users));
            Preferences.Set("EmployeeData", JsonConvert.SerializeObject(reply.Employee));
            Preferences.Set("CompanyData", JsonConvert.SerializeObject(reply.Company));
            Preferences.Set("UserImage", reply.Employee.ImagePath ?? "");
            // Saved in round-trip form so that CheckToken can parse it back with RoundtripKind.
            Preferences.Set("tokenExpiry", reply.TokenExpiry.ToString("o", CultureInfo.InvariantCulture));
            await SecureStorage.SetAsync("token", reply.Token);
            await SecureStorage.SetAsync("Username", username);
            await SecureStorage.SetAsync("Password", password);
            return true;
        }
        catch (Exception ex)
        {
            SharedClass.ErrorMessage = ex.Message;
            return false;
        }
    }

    class LoginReply
    {
        public string Message { get; set; }
        public string Token { get; set; }
        public DateTime TokenExpiry { get; set; }
        public Users Users { get; set; }
        public Employee Employee { get; set; }
        public Company Company { get; set; }
        public List<EmployeeEmployeeTask> EmployeeEmployeeTask { get; set; }
        public bool CanAssignOrder { get; set; }
        public bool CanChangeAddress { get; set; }
    }
}
