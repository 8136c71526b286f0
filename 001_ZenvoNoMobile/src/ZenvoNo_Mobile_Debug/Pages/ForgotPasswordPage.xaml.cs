namespace ZenvoNo.Mobile.Pages;

public partial class ForgotPasswordPage : ContentPage
{
    public ForgotPasswordPage()
    {
        InitializeComponent();
    }

    private async void OnSendResetLinkClicked(object sender, EventArgs e)
    {
        // Disable the page and clear any previous error messages
        IsEnabled = false;
        ErrorLabel.Text = "";
        ErrorLabel.IsVisible = false;
        Loader.IsRunning = true;
        Loader.IsVisible = true;

        string email = EmailEntry.Text;

        if (string.IsNullOrEmpty(email))
        {
            ErrorLabel.Text = "Please enter your email address.";
            ErrorLabel.IsVisible = true;
        }
        else
        {
            bool isEmailValid = await SendPasswordResetEmail(email);


            await Task.Delay(3000);

            if (isEmailValid)
            {
                await DisplayAlert("Success", "A password reset link has been sent to your email.", "OK");

                await Navigation.PopAsync();

            }
            else
            {
                ErrorLabel.Text = "The email address is not associated with any account.";
                ErrorLabel.IsVisible = true;
            }
        }

        Loader.IsRunning = false;
        Loader.IsVisible = false;

        // Re-enable the page
        IsEnabled = true;
    }

    private Task<bool> SendPasswordResetEmail(string email)
    {
        // For now, assume all emails are valid.
        return Task.FromResult(true);
    }
}
