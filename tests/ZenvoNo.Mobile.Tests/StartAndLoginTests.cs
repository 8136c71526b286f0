/*
 * Tests for app start and login. They check the start screen, which shell each role opens, refused
 * logins, remembered credentials, the hidden switch to the test back end, and asking for
 * permissions after login. Restarting the session checks what is restored on the next start.
 */
using Maui.StandIn;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Pages;

namespace ZenvoNo.Mobile.Tests;

public class StartAndLoginTests : AppSession
{
    [Fact]
    public void StartShowsTheLoginScreenWhenNoLoginIsSaved()
    {
        // With no saved login, the app starts in the default shell on the login page.
        Assert.IsType<AppShell>(Ui.CurrentShell);
        Assert.IsType<LoginPage>(Ui.CurrentPage);
        Assert.Contains("[button] LOG IN", Session.Show());
    }

    [Fact]
    public void DriverOpensTheDriverShellWithTheTabsOfTheTask()
    {
        LogIn("driver.pickup@skyline.example", "Pickup#1");
        // A pickup driver gets the driver shell with only the pickup tab visible. The employee id
        // 1 is saved in preferences.
        var shell = Assert.IsType<AppShellDriver>(Ui.CurrentShell);
        Assert.False(shell.FindByName<ShellContent>("TabTransferPage").IsVisible);
        Assert.False(shell.FindByName<ShellContent>("TabDeliveryPage").IsVisible);
        Assert.True(shell.FindByName<ShellContent>("TabPickupPage").IsVisible);
        Assert.Equal(1, Preferences.Get("EmployeeId", 0));
    }

    [Fact]
    public void ManagerIsToldTheAccountHasNoAccess()
    {
        var screen = LogIn("manager@skyline.example", "Manager#1");
        Assert.Contains("Your account does not have access to this application.", screen);
        // A refused role must stay on the login page.
        Assert.IsType<LoginPage>(Ui.CurrentPage);
    }

    [Fact]
    public void WrongPasswordShowsTheBackEndsMessage()
    {
        // The back end's own refusal text is shown: one message for a wrong password and another
        // for an inactive account.
        Assert.Contains("Invalid email or password.", LogIn("sorter@skyline.example", "wrong"));
        Assert.Contains("Your account is not active.", LogIn("driver.inactive@skyline.example", "Inactive#1"));
    }

    [Fact]
    public void EmptyFieldsAndNoNetworkAreRefused()
    {
        Assert.Contains("Please enter both email and password.", Run("tap LOG IN"));
        // With the network off, the login is refused even though both fields are filled in.
        Assert.Contains("No Internet Connection!", Run("network off", "type txtUsername sorter", "type txtPassword Sorter#1", "tap LOG IN"));
        Assert.IsType<LoginPage>(Ui.CurrentPage);
    }

    [Fact]
    public async Task CredentialsAreFilledInOnTheNextStart()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        // The restart shows the saved username and the saved password, masked.
        await Session.DisposeAsync();
        await InitializeAsync();
        var screen = Session.Show();
        Assert.Contains("[entry txtUsername] sorter@skyline.example", screen);
        Assert.Contains("[entry txtPassword] ********", screen);
    }

    [Fact]
    public void EyeIconShowsAndHidesThePassword()
    {
        // The eye icon switches the password between plain text and masked.
        Assert.Contains("[entry txtPassword] Sorter#1", Run("type txtPassword Sorter#1", "tap EyeIcon"));
        Assert.Contains("[entry txtPassword] ********", Run("tap EyeIcon"));
    }

    [Fact]
    public void TenTapsOnTheLogoSwitchBetweenLiveAndTestBackEnds()
    {
        // Ten logo taps switch to the test back end and show a warning. Ten more taps switch back,
        // and apiUrl follows each switch.
        var screen = Run(Enumerable.Repeat("tap logo.png", 10).ToArray());
        Assert.Contains("Attention! Your working on Testing Environment.", screen);
        Assert.Equal(Session.Test.BaseUrl, SharedClass.apiUrl);
        Assert.DoesNotContain("Testing Environment", Run(Enumerable.Repeat("tap logo.png", 10).ToArray()));
        Assert.Equal(Session.Live.BaseUrl, SharedClass.apiUrl);
    }

    [Fact]
    public void DeniedPermissionsAreAskedForAfterLogin()
    {
        // Permissions are denied before login, so a dialog asks for them after login. Choosing
        // Open Settings keeps the sorter shell and leaves a settings entry in the device log.
        Run("permission denied");
        var screen = LogIn("sorter@skyline.example", "Sorter#1");
        Assert.Contains("Permissions Required", screen);
        Run("answer Open Settings");
        Assert.IsType<AppShellSorter>(Ui.CurrentShell);
        Assert.Contains(DeviceState.Log, l => l.Contains("settings", StringComparison.OrdinalIgnoreCase));
    }
}
