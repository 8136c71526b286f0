/*
 * Tests start the earlier-generation manager shell from a saved manager login, which
 * InitializeAsync writes before the base startup. They cover the dashboard pie, the per-company
 * report lists and their monthly charts, logout, and the login page's routing, errors and backend
 * switch. The profile's camera-scan switch and the About page are covered too. OpenChart and At
 * work as a pair: the first selects a list row by company and currency, the second reads a Y value
 * from the chart that row opens.
 */
using Maui.StandIn;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Syncfusion.SfChart.XForms;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Views;
using ZenvoNo.Mobile.Views.Manager;
using DashboardPage = ZenvoNo.Mobile.Views.Manager.DashboardPage;

namespace ZenvoNo.Mobile.Tests;

// The earlier generation's manager shell and its pages, started from a manager's saved login of that version.
public class ManagerTests : AppSession
{
    /// <summary>
    /// The current month, used as the X of the chart point each test reads.
    /// </summary>
    static readonly int Month = DateTime.Today.Month;

    public override Task InitializeAsync()
    {
        // The preferences are written before base.InitializeAsync, so the app starts already
        // logged in as the manager.
        Environment.SetEnvironmentVariable("ZENVONO_APPDATA", AppData);
        Preferences.Set("IsLoggedIn", "True");
        Preferences.Set("Username", "manager@skyline.example");
        Preferences.Set("Password", "Manager#1");
        return base.InitializeAsync();
    }

    // Opens the tab's list (this year's rows per company and currency) and taps the row of the company and currency.
    string OpenChart(string tab, string company, string currency)
    {
        Run($"tap {tab}");
        var rows = Ui.CurrentPage.FindByName<ListView>("ListViewItems").ItemsSource.Cast<ReportData>().ToList();
        Assert.True(rows.Count > 1);
        Assert.All(rows, r => Assert.Equal(DateTime.Today.Year, r.Year));
        // The selected index is the position of the first row matching both company and currency.
        return Run($"select ListViewItems {rows.FindIndex(r => r.CompanyName == company && r.CurrencyCode == currency)}");
    }

    // A point of the monthly chart: series 0 is this year, 1 last year.
    static double At(int series, int month) =>
        ((SfChart)((ContentPage)Ui.CurrentPage).Content).Series[series].Points.Single(p => (int)p.X == month).Y;

    [Fact]
    public void SavedLoginOpensTheDashboardOfDeliveredOrdersPerCompany()
    {
        Assert.IsType<AppShellManager>(Ui.CurrentShell);
        var pie = ((SfChart)((ContentPage)Ui.CurrentPage).Content).Series[0].Points;
        // The pie's first series has one point per company, with company names as X; Cedar
        // Express's point has Y 1.
        Assert.Equal(new object[] { "Cedar Express", "Skyline Logistics" }, pie.Select(p => p.X));
        Assert.Equal(1, pie[0].Y);
    }

    [Fact]
    public void DeliveredOrdersRowOpensTheMonthlyChartOfThisYearAgainstLastYear()
    {
        Assert.Contains("Monthly Overview", OpenChart("Delivery", "Cedar Express", "USD"));
        // For this month, Cedar Express in USD shows 55 this year against 40 last year.
        Assert.Equal(55, At(0, Month));
        Assert.Equal(40, At(1, Month));
    }

    [Fact]
    public void CollectedCodRowOpensItsMonthlyChart()
    {
        OpenChart("C.O.D", "Skyline Logistics", "USD");
        Assert.Equal(75, At(0, Month));
        Assert.Equal(80, At(1, Month));
    }

    [Fact]
    public void InvoicesRowOpensItsMonthlyChart()
    {
        OpenChart("Invoices", "Skyline Logistics", "USD");
        Assert.Equal(350, At(0, Month));
        Assert.Equal(300, At(1, Month));
    }

    [Fact]
    public void LogOutAsksFirstThenShowsTheLoginPage()
    {
        Assert.Contains("Are you sure you want to log out?", Run("tap Log out"));
        // Answering No keeps the dashboard open.
        Run("answer No");
        Assert.IsType<DashboardPage>(Ui.CurrentPage);
        Run("tap Log out", "answer Yes");
        Assert.IsType<LoginPage>(Ui.CurrentPage);
        // Confirming logout opens LoginPage and stores IsLoggedIn as the string "False".
        Assert.Equal("False", Preferences.Get("IsLoggedIn", ""));
    }

    [Fact]
    public void LoginPageRoutesEachRoleAndSavesTheLogin()
    {
        // Signing in with the fields as logout left them reaches the manager shell again.
        Run("tap Log out", "answer Yes", "tap SignIn");
        Assert.IsType<AppShellManager>(Ui.CurrentShell);
        Run("tap Log out", "answer Yes", "type txtUsername sorter", "type txtPassword Sorter#1", "tap SignIn");
        Assert.IsType<AppShellSorter>(Ui.CurrentShell);
        Assert.Equal("True", Preferences.Get("IsLoggedIn", ""));
        // The sorter's username is saved exactly as typed, with no domain added.
        Assert.Equal("sorter", Preferences.Get("Username", ""));
    }

    [Fact]
    public void LoginPageOpensForgotPassword()
    {
        Run("tap Log out", "answer Yes", "tap Forgot Password");
        Assert.IsType<ZenvoNo.Mobile.Pages.ForgotPasswordPage>(Ui.CurrentPage);
    }

    [Fact]
    public void LoginPageShowsWrongPasswordAndNoNetwork()
    {
        Run("tap Log out", "answer Yes");
        Assert.Contains("Invalid email or password.", Run("type txtPassword wrong", "tap SignIn"));
        // With the network off, the right password still leaves the login page up, showing only
        // the connection message.
        Assert.Contains("No Internet Connection!", Run("network off", "type txtPassword Manager#1", "tap SignIn"));
        Assert.IsType<LoginPage>(Ui.CurrentPage);
    }

    [Fact]
    public void LoginPageLogoSwitchesToTheTestBackEndAndTheEyeShowsThePassword()
    {
        Run("tap Log out", "answer Yes");
        // Ten taps on the logo switch SharedClass.apiUrl to the test backend's base URL and show a
        // warning.
        Assert.Contains("Attention! you are working on Testing Environment.", Run(Enumerable.Repeat("tap logo.png", 10).ToArray()));
        Assert.Equal(Session.Test.BaseUrl, SharedClass.apiUrl);
        // The eye icon reveals the password text in its entry.
        Assert.Contains("[entry txtPassword] Manager#1", Run("tap eye.png"));
    }

    [Fact]
    public void MyProfileShowsTheManagerAndTurnsOnCameraScanning()
    {
        var screen = Run("tap My Profile");
        Assert.Contains("Sami Azar", screen);
        Assert.Contains("Main Warehouse", screen);
        // Turning the switch on sets both the stored preference and the SharedClass static.
        Assert.Contains("[switch ScanbyCamera] on", Run("toggle ScanbyCamera on"));
        Assert.True(Preferences.Get("ScanByCamera", false));
        Assert.True(SharedClass.ScanByCamera);
    }

    [Fact]
    public void AboutShowsTheCompanyAndOpensItsWebsite()
    {
        Assert.Contains("Skyline Logistics started in 1994", Run("tap About"));
        Run("tap Learn more");
        // Learn more opens the browser, and the call is recorded in DeviceState.Log.
        Assert.Contains("Browser: https://www.company.example/", DeviceState.Log);
    }
}
