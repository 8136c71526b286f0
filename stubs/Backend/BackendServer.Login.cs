// Stand-in for the ZenvoNo REST back end (replacement, in-memory): POST login, which issues the session token, and POST forgotpassword
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    void MapLogin(RouteGroupBuilder api) => api.MapPost("login", async (HttpRequest request) =>
    {
        var body = await Body(request) as JObject;
        string name = Str(body, "Username") ?? "", password = Str(body, "Password"), companyId = Str(body, "CompanyId") ?? "0";
        static int Id(JObject row, string name) => row?.Value<int?>(name) ?? 0;
        var user = Store.Rows("users").FirstOrDefault(u => (string)u["Password"] == password
            && (string.Equals((string)u["Username"], name, StringComparison.OrdinalIgnoreCase) || string.Equals((string)u["Email"], name, StringComparison.OrdinalIgnoreCase)));
        var employee = user == null ? null : Store.Rows("employee").FirstOrDefault(e => Id(e, "UsersId") == Id(user, "UsersId")
            && (companyId is "0" or "" || Id(e, "CompanyId").ToString() == companyId));
        if (employee == null) return Json(new { Message = "Invalid email or password." }, 401);
        if (user.Value<bool?>("Active") != true || employee.Value<bool?>("Active") != true) return Json(new { Message = "Your account is not active." }, 401);

        var token = Guid.NewGuid().ToString();
        var now = DateTime.Now;
        tokens[token] = now.ToUniversalTime() + tokenLifetime;
        Store.Add("userlogin", new JObject { ["UserLoginId"] = 0, ["UsersId"] = Id(user, "UsersId"), ["LoginDateTime"] = Iso(now), ["Token"] = token });

        int usersId = Id(user, "UsersId"), companyOf = Id(employee, "CompanyId"), locationId = Id(employee, "LocationId");
        var link = Store.Rows("companylocationusers").Where(c => Id(c, "UsersId") == usersId && Id(c, "CompanyId") == companyOf)
            .OrderByDescending(c => Id(c, "LocationId") == locationId).FirstOrDefault();
        int roleId = Id(link, "RoleId");
        var company = Store.Get("company", companyOf) ?? new JObject { ["CompanyId"] = companyOf };
        company["LocationId"] = locationId;
        company["LocationName"] = Store.Get("location", locationId)?["LocationName"] ?? "";
        company["RoleId"] = roleId;
        company["RoleName"] = Store.Get("role", roleId)?["RoleName"] ?? "";
        bool Can(string page) => Store.Rows("pages").Where(p => (string)p["PagesName"] == page).Any(p =>
            Store.Rows("permission").Any(r => Id(r, "RoleId") == roleId && Id(r, "PagesId") == Id(p, "PagesId") && r.Value<bool?>("view") == true));
        user["Password"] = "";
        return Json(new
        {
            Token = token,
            TokenExpiry = Iso(now + tokenLifetime),
            Users = user,
            Employee = employee,
            Company = company,
            EmployeeEmployeeTask = Store.Rows("employeeemployeetask").Where(t => Id(t, "EmployeeId") == Id(employee, "EmployeeId")).ToList(),
            CanAssignOrder = roleId != 0 && Can("AssignOrder"),
            CanChangeAddress = roleId != 0 && Can("ChangeAddress"),
        });
    });

    // A reset link for the account of the e-mail (body {Email}): the request is kept; an e-mail of no account is refused.
    void MapForgotPassword(RouteGroupBuilder api) => api.MapPost("forgotpassword", async (HttpRequest request) =>
    {
        var email = Str(await Body(request) as JObject, "Email")?.Trim();
        var user = Store.Rows("users").FirstOrDefault(u => string.Equals((string)u["Email"], email, StringComparison.OrdinalIgnoreCase));
        if (user == null) return Json(new { Message = "The email address is not associated with any account." }, 404);
        Store.Add("passwordreset", new JObject { ["PasswordResetId"] = 0, ["UsersId"] = user["UsersId"], ["Email"] = user["Email"], ["RequestDateTime"] = Iso(DateTime.Now) });
        return Json(new { Message = "Success" });
    });
}
