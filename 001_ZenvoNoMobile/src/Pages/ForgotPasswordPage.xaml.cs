/*
 * Handles a password-reset request: the click handler locks the page, shows a loader, checks the
 * entered e-mail, posts it to the back end, then confirms and returns to the previous page or
 * shows an error. A thrown HTTP failure is told apart from an unsuccessful status, so the message
 * can point to the connection instead of the address.
 */
using System.Text;
using Newtonsoft.Json;
using ZenvoNo.Mobile.Classes;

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
            bool isEmailValid = false;
            bool serverReached = true;
            try
            {
                isEmailValid = await SendPasswordResetEmail(email);
            }
            catch (HttpRequestException)
            {
                serverReached = false;
            }


            // The three-second wait runs after each request attempt, whether it succeeded or
            // failed, before any result appears.
            await Task.Delay(3000);

            if (isEmailValid)
            {
                await DisplayAlert("Success", "A password reset link has been sent to your email.", "OK");

                await Navigation.PopAsync();

            }
            else
            {
                // A non-success status counts as an unknown address. Only an HttpRequestException
                // gives the connection message.
                ErrorLabel.Text = serverReached ? "The email address is not associated with any account." : "Unable to reach the server. Please check your connection and try again.";
                ErrorLabel.IsVisible = true;
            }
        }

        Loader.IsRunning = false;
        Loader.IsVisible = false;

        // Re-enable the page
        IsEnabled = true;
    }

    // The back end sends the reset link when an account has this e-mail.
    private async Task<bool> SendPasswordResetEmail(string email)
    {
        using var httpClient = new HttpClient() { BaseAddress = new Uri(SharedClass.apiUrl ?? "") };
        // The body is a JSON object with one Email property, and the relative path is resolved
        // against BaseAddress.
        var response = await httpClient.PostAsync("forgotpassword", new StringContent(JsonConvert.SerializeObject(new { Email = email }), Encoding.UTF8, "application/json"));
        return response.IsSuccessStatusCode;
    }
}
