/*
 * Startup page that chooses where the app opens. If an earlier login was recorded, it repeats that
 * login with the stored username and password. It then replaces the application's main page with
 * the shell that matches the employee type and goes to that shell's first route. Every other
 * outcome lands on the login route of the default shell. All of this runs in OnAppearing, with the
 * activity indicator shown while it works.
 */
using ZenvoNo.Mobile.ViewModels;
using System;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : ContentPage
    {
        private LoginViewModel loginViewModel;
        public IntroPage()
        {
            InitializeComponent();
            loginViewModel = new LoginViewModel();
        }
        /// <summary>
        /// Being async void, the awaited login and navigation finish after OnAppearing has
        /// returned, and an exception thrown here is not passed back to the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            actInd.IsVisible = true;
            actInd.IsRunning = true;

            // The flag is stored as the string "True" rather than a bool, so the test compares
            // text; a missing key yields "" and takes the login-page branch.
            if (Preferences.Get("IsLoggedIn", "") == "True")
            {
                //do log in
                LoginModel loginModel = new LoginModel();
                // The saved username and password both default to empty strings when absent, so a
                // cleared store still calls Login, with empty credentials.
                if (await loginModel.Login(Preferences.Get("Username", ""), await GetSavedPasswordAsync(), "0", "1"))
                {
                    Classes.SharedClass.ScanByCamera = Preferences.Get("ScanByCamera", false);

                    // Type 2 is routed by its driver task: each task hides the tabs it does not
                    // use on the new shell and opens its own page; a task matching none of the
                    // four strings leaves every tab visible and navigates nowhere.
                    if (Classes.SharedClass.CurrentEmployee.EmployeeTypeId == 2)
                    {
                        var appShell = new AppShell();
                        Application.Current.MainPage  =appShell;

                        var task = Classes.SharedClass.CurrentListEmployeeEmployeeTask;

                        if (Classes.SharedClass.GetDriverTask() == "Transfer")
                        {
                            //hide the other tabs
                            appShell.FindByName<ShellContent>("TabDeliveryPage").IsVisible = false;
                            appShell.FindByName<ShellContent>("TabPickupPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//TransferPage");
                        }
                        else if (Classes.SharedClass.GetDriverTask() == "Pickup")
                        {
                            //hide the other tabs
                            appShell.FindByName<ShellContent>("TabDeliveryPage").IsVisible = false;
                            appShell.FindByName<ShellContent>("TabTransferPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//PickupPage");
                        }
                        else if (Classes.SharedClass.GetDriverTask() == "Delivery")
                        {
                            //hide the other tabs
                            appShell.FindByName<ShellContent>("TabPickupPage").IsVisible = false;
                            appShell.FindByName<ShellContent>("TabTransferPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//DeliveryPage");
                        }
                        else if (Classes.SharedClass.GetDriverTask() == "PickupDelivery")
                        {
                            //hide the other tabs
                            appShell.FindByName<ShellContent>("TabTransferPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//PickupPage");
                        }

                    }
                    else if(Classes.SharedClass.CurrentEmployee.EmployeeTypeId == 3)
                    {
                        Application.Current.MainPage = new AppShellSorter();

                        await Shell.Current.GoToAsync("//SortingPage");
                    }
                    else if(Classes.SharedClass.CurrentEmployee.EmployeeTypeId == 1)
                    {
                        Application.Current.MainPage = new AppShellManager();

                        await Shell.Current.GoToAsync("//DashboardPage");
                    }
                    else
                    {
                        Application.Current.MainPage = new AppShell();
                        await Shell.Current.GoToAsync("//LoginPage");
                    }
                }
                else
                {
                    Application.Current.MainPage = new AppShell();
                    await Shell.Current.GoToAsync("//LoginPage");
                }
            }
            else
            {
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }

            actInd.IsVisible = false;
            actInd.IsRunning = false;
        }

        /// <summary>
        /// Returns the stored password, or "" when there is none. A SecureStorage read error is
        /// swallowed and treated as absent. If a value then turns up under the old Preferences key,
        /// it is copied into SecureStorage. The Preferences entry is deleted only after that write
        /// succeeds, so a failed write keeps the old copy for the next launch while its value is
        /// still returned.
        /// </summary>
        private static async Task<string> GetSavedPasswordAsync()
        {
            string saved = null;
            try
            {
                saved = await SecureStorage.GetAsync("Password");
            }
            catch (Exception)
            {
            }
            if (saved == null && Preferences.ContainsKey("Password"))
            {
                saved = Preferences.Get("Password", "");
                try
                {
                    await SecureStorage.SetAsync("Password", saved);
                    Preferences.Remove("Password");
                }
                catch (Exception)
                {
                }
            }
            return saved ?? "";
        }

    }
}
