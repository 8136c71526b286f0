/*
 * Turns a tab switch to the login tab into a logout flow: a signed-in employee must confirm,
 * anyone else has stored credentials cleared, and both paths mark the app logged out and then
 * select the login tab.
 */
using ZenvoNo.Mobile.Classes;
using System;

namespace ZenvoNo.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellManager : Shell
    {
        public AppShellManager()
        {
            InitializeComponent();
        }

        protected async override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            if (args.Current != null && args.Source == ShellNavigationSource.ShellSectionChanged && args.Target.Location.OriginalString == "//LoginPage")
            {
                // Cancelled first, so the tab only changes through the CurrentItem assignments
                // below.
                args.Cancel();

                if (SharedClass.CurrentEmployee != null && SharedClass.CurrentEmployee.EmployeeId > 0)
                {
                    string result = await DisplayActionSheet("Log Out", "No", "Yes", "Are you sure you want to log out?");

                    // The action sheet returns the tapped button's text, so "No" or dismissing it
                    // keeps the current page.
                    if (result == "Yes")
                    {
                        Preferences.Set("IsLoggedIn", "False");
                        Shell.Current.CurrentItem = TabLoginPage;
                    }
                }
                else
                {
                    Preferences.Set("Username", "");
                    Preferences.Set("Password", "");
                    Preferences.Set("IsLoggedIn", "False");
                    Shell.Current.CurrentItem = TabLoginPage;
                }
            }
        }
    }
}
