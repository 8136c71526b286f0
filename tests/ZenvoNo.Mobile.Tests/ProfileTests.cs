/*
 * Tests for the forgot-password, profile, change-password and log-out flows. Each test drives the
 * app through scripted steps passed to Run or LogIn, such as tap, type, select and answer. It then
 * checks the screen those calls report, the stored preferences, and rows in the live back end's
 * store. Some tests end and start the session again to check what survives a restart.
 */
using Maui.StandIn;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Pages;

namespace ZenvoNo.Mobile.Tests;

public class ProfileTests : AppSession
{
    [Fact]
    public void ForgotPasswordAsksForTheEmailThenConfirmsAndReturns()
    {
        Assert.Contains("Please enter your email address.", Run("tap Forgot Password?", "tap Send Reset Link"));
        Assert.Contains("The email address is not associated with any account.", Run("type EmailEntry nobody@example.com", "tap Send Reset Link"));
        // Keep the real URL so it can be put back once the unreachable-server case has been
        // checked.
        var apiUrl = SharedClass.apiUrl;
        // Listening on port 0 takes a free loopback port. Stopping the listener leaves that port
        // closed, so a request to it is refused at once.
        var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        SharedClass.apiUrl = $"http://127.0.0.1:{((System.Net.IPEndPoint)closed.LocalEndpoint).Port}/";
        closed.Stop();
        Assert.Contains("Unable to reach the server.", Run("tap Send Reset Link"));
        SharedClass.apiUrl = apiUrl;
        var screen = Run("type EmailEntry sorter@skyline.example", "tap Send Reset Link");
        Assert.Contains("A password reset link has been sent to your email.", screen);
        // Exactly one reset row must exist, and it must belong to user 5, the account whose email
        // was typed.
        Assert.Equal(5, (int)Assert.Single(Session.Live.Store.Rows("passwordreset"))["UsersId"]);
        // Dismissing the confirmation must take the app back to the login page.
        Run("answer OK");
        Assert.IsType<LoginPage>(Ui.CurrentPage);
    }

    [Fact]
    public void MyProfileShowsTheEmployeeAndSetsThemeAndScanner()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        var screen = Run("tap My Profile");
        Assert.Contains("Rami Aoun", screen);
        Assert.Contains("sorter@skyline.example", screen);
        Assert.Contains("Skyline Logistics", screen);
        Assert.Contains("Main Warehouse", screen);
        // Index 1 of the theme control selects Dark, which must be applied to the app and saved as
        // "Dark". Index 1 of the scanner control turns camera scanning on.
        Run("select ThemeSegmentedControl 1", "select ScanByCamera 1");
        Assert.Equal(AppTheme.Dark, Application.Current.UserAppTheme);
        Assert.Equal("Dark", Preferences.Get("AppTheme", ""));
        Assert.True(Preferences.Get("ScanByCamera", false));
        // With camera scanning on, the Change Address page shows a camera barcode view instead of
        // waiting for a typed code.
        Assert.Contains("[camera BarcodeView] on", Run("tap Change Address"));
    }

    [Fact]
    public void ChangePasswordRefusesAWrongCurrentPasswordAndTheNewOneLogsIn()
    {
        LogIn("driver.delivery", "Delivery#1");
        // The answers fill the prompts in order: the current password, then the new one.
        Assert.Contains("The current password is not correct.", Run("tap My Profile", "tap Change Password", "answer Wrong#1"));
        Assert.Contains("Your password has been changed.", Run("answer OK", "tap Change Password", "answer Delivery#1", "answer NewPass#2"));
        Run("answer OK", "tap Log out", "answer Yes");
        // After the change the old password must be refused, and the new one must open the
        // delivery driver's tabs.
        Assert.Contains("Invalid email or password.", LogIn("driver.delivery", "Delivery#1"));
        Assert.Contains("tabs: *Delivery* | RTS | My Profile", LogIn("driver.delivery", "NewPass#2"));
    }

    [Fact]
    public async Task LogOutAsksFirstThenEndsTheSavedLogin()
    {
        // A saved login in preferences, followed by a restart, lets the session open straight past
        // the login page.
        Preferences.Set("IsLoggedIn", "True");
        Preferences.Set("Username", "sorter@skyline.example");
        Preferences.Set("Password", "Sorter#1");
        await Session.DisposeAsync();
        await InitializeAsync();
        Assert.Contains("Are you sure you want to log out?", Run("tap My Profile", "tap Log out"));
        // Answering No must leave the user on the profile page.
        Run("answer No");
        Assert.IsType<MyProfile>(Ui.CurrentPage);
        Run("tap Log out", "answer Yes");
        Assert.IsType<AppShell>(Ui.CurrentShell);
        Assert.IsType<LoginPage>(Ui.CurrentPage);
        // A second restart must land on the login page, which shows that Yes removed the saved
        // login.
        await Session.DisposeAsync();
        await InitializeAsync();
        Assert.IsType<LoginPage>(Ui.CurrentPage);
    }
}
