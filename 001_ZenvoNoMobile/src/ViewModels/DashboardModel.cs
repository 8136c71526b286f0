/*
 * Fetches dashboard report rows from the HTTP API for delivered orders, collected COD and
 * invoices, each as a plain list, a list for a route that takes an expression, and a per-client
 * variant of that route. DashboardModel builds one HttpClient in its constructor, pointed at the
 * shared API base URL with a token header, and every fetch method reuses it. Each fetch issues a
 * GET, reads the body, and deserializes it into a list of ReportData only when the status is a
 * success. On a failed status or any exception, the caller gets the empty list created at the
 * start of the call. UserPermission and ReportTypeId are plain data declared alongside and are not
 * touched by the fetch methods.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Permission record for one role and page: the view, create, edit and delete flags, plus the user,
/// token and company they belong to.
/// </summary>
public class UserPermission
{
    public int UserId { get; set; }
    public string Token { get; set; }
    public string RoleName { get; set; }
    public string PagesName { get; set; }
    public bool view { get; set; }
    public bool create { get; set; }
    public bool edit { get; set; }
    public bool delete { get; set; }
    public int CompanyId { get; set; }
}

/// <summary>
/// Integer identifiers for the three dashboard report kinds, kept as constants so callers can
/// compare plain ints against them.
/// </summary>
public class ReportTypeId
{
    public const int Delivery = 1;
    public const int COD = 2;
    public const int Invoice = 3;
}

/// <summary>
/// One dashboard row: a record count (NbrOfRecords) and a Total amount for a year and month, scoped
/// by company, client and currency, with display names and the currency code.
/// </summary>
public class ReportData
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int CompanyId { get; set; }
    public int ClientId { get; set; }
    public int CurrencyId { get; set; }
    public string CompanyName { get; set; }
    public string ClientName { get; set; }
    public int NbrOfRecords { get; set; }
    public double Total { get; set; }
    public string CurrencyCode { get; set; }
}

public class DashboardModel
{
    /// <summary>
    /// Created once per model and shared by all fetch methods, so the base address and token header
    /// set in the constructor apply to every request.
    /// </summary>
    private HttpClient httpClient;
    /// <summary>
    /// The base URL and token are read from SharedClass at construction time, so changing them
    /// later does not affect a model that already exists.
    /// </summary>
    public DashboardModel()
    {
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(ZenvoNo.Mobile.Classes.SharedClass.apiUrl);
        httpClient.DefaultRequestHeaders.Add("token", ZenvoNo.Mobile.Classes.SharedClass.apiToken);
    }
    /// <summary>
    /// Relative paths like "Dashboard/..." are resolved against the base address, so the base URL
    /// must end with a slash or its last segment is replaced.
    /// </summary>
    public async Task<List<ReportData>> GetDeliveredOrders()
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetDeliveredOrders");
            // The body is read before the status is checked, so error bodies are read and then
            // dropped; GetAsync buffers the body by default, so .Result waits on content already
            // received.
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                // Only a success status replaces the empty list; a body that is the JSON literal
                // null would make this null.
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        // Exceptions above are caught with no action, so failures reach the caller only as an
        // empty list.
        return objList;
    }
    /// <summary>
    /// The expression is concatenated unescaped as the final path segment, so characters such as
    /// "/" or "?" in it change the requested route.
    /// </summary>
    public async Task<List<ReportData>> GetDeliveredOrdersByMonth(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetDeliveredOrdersByMonth/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// Same request pattern against the ByMonthClient route, with the expression appended as the
    /// last path segment.
    /// </summary>
    public async Task<List<ReportData>> GetDeliveredOrdersByMonthClient(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetDeliveredOrdersByMonthClient/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// Collected COD rows with no filter; same request and empty-list fallback as the
    /// delivered-orders fetch.
    /// </summary>
    public async Task<List<ReportData>> GetCollectedCOD()
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetCollectedCOD");
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// COD rows for the route that takes an expression; the same unescaped path-segment rule
    /// applies.
    /// </summary>
    public async Task<List<ReportData>> GetCollectedCODByMonth(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetCollectedCODByMonth/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// COD variant for the ByMonthClient route, with the expression appended as the last path
    /// segment.
    /// </summary>
    public async Task<List<ReportData>> GetCollectedCODByMonthClient(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetCollectedCODByMonthClient/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// Invoice rows with no filter; this uses the same client, header and fallback as the other
    /// calls.
    /// </summary>
    public async Task<List<ReportData>> GetInvoices()
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetInvoices");
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// Invoice variant taking an expression; an empty expression leaves the route ending in a
    /// slash.
    /// </summary>
    public async Task<List<ReportData>> GetInvoicesByMonth(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetInvoicesByMonth/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
    /// <summary>
    /// Like every fetch here, this returns a new list on each call and keeps no state between
    /// calls.
    /// </summary>
    public async Task<List<ReportData>> GetInvoicesByMonthClient(string expression)
    {
        List<ReportData> objList = new List<ReportData>();
        try
        {
            var response = await httpClient.GetAsync("Dashboard/GetInvoicesByMonthClient/" + expression);
            var content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                objList = JsonConvert.DeserializeObject<List<ReportData>>(content);
            }
        }
        catch (Exception ex)
        {

        }
        return objList;
    }
}
