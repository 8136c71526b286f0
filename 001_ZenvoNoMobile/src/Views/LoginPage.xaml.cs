
/*
 * Login screen code-behind that binds a LoginViewModel, toggles password masking and opens the
 * forgot-password page. Ten logo taps flip a stored "isDev" preference, the master connection and
 * a testing label, which OnAppearing restores from that preference.
 */
namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
	{
		/// <summary>
		/// Logo taps since the last toggle; it is reset at ten.
		/// </summary>
		private int NumberOfClicks = 0;
		public LoginPage()
		{
			InitializeComponent();
			this.BindingContext = new ViewModels.LoginViewModel();
		}

		protected override void OnAppearing()
		{
			txtPassword.IsPassword = true;
			// A missing key returns "", so the label stays hidden.
			if (Preferences.Get("isDev", "") == "True")
			{
				lblTesting.IsVisible = true;
			}
			else
			{
				lblTesting.IsVisible = false;
			}
		}

		private void ShowPassword(object sender, System.EventArgs e)
		{
			if (txtPassword.IsPassword)
			{
				txtPassword.IsPassword = false;
			}
			else
			{
				txtPassword.IsPassword = true;
			}
		}

		private async void ForgotPassword_Clicked(object sender, System.EventArgs e)
		{
			await Navigation.PushAsync(new Pages.ForgotPasswordPage());
		}

		private void Logo_Clicked(object sender, System.EventArgs e)
		{
			NumberOfClicks++;
			if (NumberOfClicks == 10)
			{
				// The label's visibility serves as the current mode, so each tenth tap switches
				// it.
				if (lblTesting.IsVisible)
				{
					Preferences.Set("isDev", "False");
					ZenvoNo.Mobile.Classes.SharedClass.ChangeMasterConnection(false);
					lblTesting.IsVisible = false;
				}
				else
				{
					Preferences.Set("isDev", "True");
					ZenvoNo.Mobile.Classes.SharedClass.ChangeMasterConnection(true);
					lblTesting.IsVisible = true;
				}
				NumberOfClicks = 0;
			}
		}
	}
}
