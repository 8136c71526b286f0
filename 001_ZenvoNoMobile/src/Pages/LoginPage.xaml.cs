/*
 * Login screen logic. A login tap checks Internet access and that both fields are filled, then
 * awaits LoginModel.Login. On success it asks for camera and location permissions and replaces the
 * window's root page: drivers get a driver shell with tabs trimmed to their task, and sorters get
 * the sorter shell. When the page appears it fills in saved credentials from SecureStorage and
 * shows or hides the environment label from a stored preference. Ten taps on the logo toggle that
 * preference and call SharedClass.ChangeMasterConnection.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Helpers;

namespace ZenvoNo.Mobile.Pages;

public partial class LoginPage : ContentPage
{
    /// <summary>
    /// Counts logo taps. Logo_Clicked acts on the tenth tap and then sets it back to zero.
    /// </summary>
    int NumberOfClicks;
    /// <summary>
    /// Read fresh each time it is used, so each login tap checks the current network state. Only
    /// full Internet access counts.
    /// </summary>
    bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
    public LoginPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
    }

    private async void OnLoginClicked(object sender, EventArgs e)
    {
        if (IsConnected)
        {
            // Disabling the page blocks repeat taps while the login is awaited. It is enabled
            // again at the end of this branch, whatever the login outcome.
            this.IsEnabled = false;

            ErrorLabel.Text = "";
            ErrorLabel.IsVisible = false;

            Loader.IsRunning = true;
            Loader.IsVisible = true;
            string email = txtUsername.Text;
            string password = txtPassword.Text;

            // A null or empty field stops here without calling LoginModel, and the spinner just
            // shown is hidden again.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                ErrorLabel.Text = "Please enter both email and password.";
                ErrorLabel.IsVisible = true;

                Loader.IsRunning = false;
                Loader.IsVisible = false;
            }
            else
            {
                if (await AuthenticateUser(email, password))
                {
                    ErrorLabel.Text = "";
                    ErrorLabel.IsVisible = false;

                    Loader.IsRunning = false;
                    Loader.IsVisible = false;

                    // Permissions are awaited before the root page is replaced.
                    await PermissionsHelper.EnsureCameraAndLocationAsync();

                    if (SharedClass.CurrentEmployee.EmployeeTypeId == 2) //Driver
                    {
                        // This swaps the whole navigation root. The tab lookups below go through
                        // Shell.Current, so they must follow this assignment.
                        Application.Current.Windows[0].Page = new AppShellDriver();
                        // The driver task string is compared with enum names. For example,
                        // "Pickup" leaves only the pickup tab visible, "PickupDelivery" hides only
                        // the transfer tab, and any other value keeps all three tabs.
                        if (SharedClass.GetDriverTask() == ECustomShellTypes.Transfer.ToString())
                        {
                            ((ShellContent)Shell.Current.FindByName("TabPickupPage")).IsVisible = false;
                            ((ShellContent)Shell.Current.FindByName("TabDeliveryPage")).IsVisible = false;
                        }
                        else if (SharedClass.GetDriverTask() == ECustomShellTypes.Pickup.ToString())
                        {
                            ((ShellContent)Shell.Current.FindByName("TabTransferPage")).IsVisible = false;
                            ((ShellContent)Shell.Current.FindByName("TabDeliveryPage")).IsVisible = false;
                        }
                        else if (SharedClass.GetDriverTask() == ECustomShellTypes.Delivery.ToString())
                        {
                            ((ShellContent)Shell.Current.FindByName("TabPickupPage")).IsVisible = false;
                            ((ShellContent)Shell.Current.FindByName("TabTransferPage")).IsVisible = false;
                        }
                        else if (SharedClass.GetDriverTask() == ECustomShellTypes.PickupDelivery.ToString())
                        {
                            ((ShellContent)Shell.Current.FindByName("TabTransferPage")).IsVisible = false;
                        }
                    }
                    else if (SharedClass.CurrentEmployee.EmployeeTypeId == 3) // Sorter
                    {
                        Application.Current.Windows[0].Page = new AppShellSorter();
                    }
                    else
                    {
                        // Any type other than 2 or 3 stays on this page with this message. The
                        // loader was already hidden above.
                        ErrorLabel.Text = "Your account does not have access to this application. Contact your administrator for assistance";
                        ErrorLabel.IsVisible = true;
                    }
                }
                else
                {
                    Loader.IsRunning = false;
                    Loader.IsVisible = false;

                    // Shows whatever SharedClass.ErrorMessage holds after the failed login.
                    ErrorLabel.Text = SharedClass.ErrorMessage;
                    ErrorLabel.IsVisible = true;
                }
            }
            this.IsEnabled = true;
        }
        else
        {
            // When offline, the page stays enabled and the loader is never started.
            ErrorLabel.Text = "No Internet Connection!";
            ErrorLabel.IsVisible = true;
        }
    }

    /// <summary>
    /// Saved values are read on each appearance, and only non-empty ones overwrite the entry boxes.
    /// </summary>
    protected override async void OnAppearing()
    {
        // Check if the username and password are already stored
        string strUsername = await SecureStorage.GetAsync("Username");
        string strPassword = await SecureStorage.GetAsync("Password");

        if (!string.IsNullOrEmpty(strUsername))
        {
            // If username is already saved, set the text in the username entry box
            txtUsername.Text = strUsername;
        }

        if (!string.IsNullOrEmpty(strPassword))
        {
            // If password is already saved, set the text in the password entry box
            txtPassword.Text = strPassword;
        }

        // Masks the password again on every appearance, whatever state the eye toggle left it in.
        txtPassword.IsPassword = true;

		// The preference is stored as the string "True" or "False". A missing key returns "" and
		// hides the label.
		if (Preferences.Get("isDev", "") == "True")
		{
			EnvironmentLabel.IsVisible = true;
		}
		else
		{
			EnvironmentLabel.IsVisible = false;
		}
    }

    private async Task<bool> AuthenticateUser(string email, string password)
    {

        LoginModel lm = new LoginModel();

        // Reads the entry boxes directly. These match the arguments, because OnLoginClicked took
        // them from the same boxes just before.
        return await lm.Login(txtUsername.Text, txtPassword.Text);
    }

    private async void OnForgotPasswordTapped(object sender, EventArgs e)
    {

        // Navigate to a page where the user can initiate the password reset process
        await Navigation.PushAsync(new ForgotPasswordPage());
    }

    private void OnEyeIconTapped(object sender, TappedEventArgs e)
    {
        // Each tap flips masking, and the icon follows: a closed eye when masked, an open eye when
        // visible.
        txtPassword.IsPassword = !txtPassword.IsPassword;

        // Update the EyeIcon source based on the password visibility state
        if (txtPassword.IsPassword)
        {
            EyeIcon.Source = "eye_closed.png";
        }
        else
        {
            EyeIcon.Source = "eye_open.png";
        }
    }

    void Logo_Clicked(System.Object sender, System.EventArgs e)
    {
        NumberOfClicks = NumberOfClicks + 1;
        // Only the tenth tap acts. The label's current visibility, not the stored preference,
        // decides which way the environment flips.
        if (NumberOfClicks == 10)
        {
            if (EnvironmentLabel.IsVisible)
            {
                Preferences.Set("isDev", "False");
                SharedClass.ChangeMasterConnection(false);
                EnvironmentLabel.IsVisible = false;
			}
			else
            {
                Preferences.Set("isDev", "True");
                SharedClass.ChangeMasterConnection(true);
                EnvironmentLabel.IsVisible = true;
            }

            NumberOfClicks = 0;
        }
    }
}
