/*
 * Shows the signed-in user's profile and lets the user switch theme and scan mode, change the
 * password and log out. Each time the page appears it reads JSON for the user, employee and
 * company from Preferences and binds an anonymous object to the view. The setting handlers write
 * choices back to Preferences so they persist. Logout clears the login flag and token, then
 * replaces the window's page with a new AppShell.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile.Pages;

public partial class MyProfile : ContentPage
{
	public MyProfile()
	{
		InitializeComponent();

		BindingContext = new Binding();
	}

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        AppTheme appTheme = Application.Current.UserAppTheme;

        // Only Light maps to index 0, so Dark or an unspecified theme selects index 1.
        ThemeSegmentedControl.SelectedIndex = appTheme == AppTheme.Light ? 0 : 1;
        // The index mapping (true to 1) matches ScanByCameraChanged, so the control shows the
        // stored choice.
        ScanByCamera.SelectedIndex = Preferences.Get("ScanByCamera", false) ? 1 : 0;
        // The stream factory decodes the Base64 from "UserImage" only when the image is loaded.
        ImageSource userImage = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(Preferences.Get("UserImage", ""))));

        Users currentUser = new();
        Employee currentEmployee = new();
        Company currentCompany = new();

        // Errors are swallowed, so any object not yet deserialized keeps its empty default.
        try
        {
            currentUser = JsonConvert.DeserializeObject<Users>(Preferences.Get("UserData", ""));
            currentEmployee = JsonConvert.DeserializeObject<Employee>(Preferences.Get("EmployeeData", ""));
            currentCompany = JsonConvert.DeserializeObject<Company>(Preferences.Get("CompanyData", ""));
        }
        catch (Exception)
        {

        }

        // Replaces the constructor's BindingContext on every appearance. Null-conditional access
        // covers objects that deserialized to null. The mobile number is read from SharedClass,
        // not from the stored employee.
        BindingContext = new
        {
            PageTitle = "My Profile",
            VersionNumber = VersionTracking.CurrentVersion,
            UserFullName = currentEmployee?.EmployeeName,
            Email = currentEmployee?.Email,
            MobileNumber = SharedClass.CurrentEmployee?.MobileNumber,
            CompanyName = currentCompany?.CompanyName,
            LocationName = currentCompany?.LocationName,
            UserImage = userImage,
        };
    }

    private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.Maui.Toolkit.SegmentedControl.SelectionChangedEventArgs e)
    {
        // Index 0 is Light and 1 is Dark, the same mapping OnAppearing uses.
        Application.Current.UserAppTheme = e.NewIndex == 0 ? AppTheme.Light : AppTheme.Dark;
        Preferences.Set("AppTheme", e.NewIndex == 0 ? "Light" : "Dark");
    }

    async void OnLogoutClicked(object sender, EventArgs e)
    {
        string answer = await DisplayActionSheet("Log Out", "No", "Yes", "Are you sure you want to log out?");
        // Dismissing the sheet or choosing "No" leaves the session intact.
        if (answer == "Yes")
        {
            Preferences.Set("IsLoggedIn", "False");
            await SecureStorage.SetAsync("token", "");
            Preferences.Set("tokenExpiry", "");
            Application.Current.Windows[0].Page = new AppShell();
        }
    }

    private void ScanByCameraChanged(object sender, Syncfusion.Maui.Toolkit.SegmentedControl.SelectionChangedEventArgs e)
    {
        Preferences.Set("ScanByCamera", e.NewIndex == 1);
    }

    async void OnChangePasswordClicked(object sender, EventArgs e)
    {
        string current = await DisplayPromptAsync("Change Password", "Enter your current password.");
        // A cancelled prompt returns null and ends the flow.
        if (current == null) return;
        if (current != await SecureStorage.GetAsync("Password"))
        {
            await DisplayAlert("Change Password", "The current password is not correct.", "OK");
            return;
        }
        string password = await DisplayPromptAsync("Change Password", "Enter your new password.");
        if (string.IsNullOrEmpty(password)) return;

        var user = JsonConvert.DeserializeObject<Users>(Preferences.Get("UserData", ""));
        user.Password = password;
        if (new UsersModel().Edit(user) == null)
        {
            await DisplayAlert("Change Password", "The password could not be changed.", "OK");
            return;
        }
        // The stored password changes only after Edit succeeds.
        await SecureStorage.SetAsync("Password", password);
        await DisplayAlert("Change Password", "Your password has been changed.", "OK");
    }
}
