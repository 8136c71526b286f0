using Maui.StandIn;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.Pages;

namespace ZenvoNo.Mobile.Tests;

public class ProfileTests : AppSession
{
    [Fact]
    public void ForgotPasswordAsksForTheEmailThenConfirmsAndReturns()
    {
        Assert.Contains("Please enter your email address.", Run("tap Forgot Password?", "tap Send Reset Link"));
        var screen = Run("type EmailEntry sorter@skyline.example", "tap Send Reset Link");
        Assert.Contains("A password reset link has been sent to your email.", screen);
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
        Run("select ThemeSegmentedControl 1", "select ScanByCamera 1");
        Assert.Equal(AppTheme.Dark, Application.Current.UserAppTheme);
        Assert.Equal("Dark", Preferences.Get("AppTheme", ""));
        Assert.True(Preferences.Get("ScanByCamera", false));
    }

    [Fact]
    public async Task LogOutAsksFirstThenReturnsToTheLoginScreen()
    {
        LogIn("sorter@skyline.example", "Sorter#1");
        Assert.Contains("Are you sure you want to log out?", Run("tap My Profile", "tap Log out"));
        Run("answer No");
        Assert.IsType<MyProfile>(Ui.CurrentPage);
        Run("tap Log out", "answer Yes");
        Assert.IsType<AppShell>(Ui.CurrentShell);
        Assert.IsType<LoginPage>(Ui.CurrentPage);
        Assert.Equal("False", await SecureStorage.GetAsync("IsLoggedIn"));
    }
}
