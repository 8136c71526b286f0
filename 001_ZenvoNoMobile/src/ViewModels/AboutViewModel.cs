/*
 * View model for the About page: it sets its title and busy flag, offers a command that opens a
 * fixed web address in the browser, and reports the installed app version.
 */
using System;
using System.Windows.Input;

namespace ZenvoNo.Mobile.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            IsBusy = true;

            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://www.company.example"));

            VersionNumber = VersionTracking.CurrentVersion;

        }

        public ICommand OpenWebCommand { get; }

        public string strFCMToken { get; }

        public string VersionNumber { get; }
    }
}
