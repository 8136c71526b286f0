/*
 * Backs the login screen. Username is prefilled from Preferences and Password is loaded in the
 * background from SecureStorage. LoginCommand checks for internet access and calls
 * LoginModel.Login. On success it saves the credentials and a logged-in flag, then replaces the
 * main page with the shell for the employee type. Failures show through TxtError, as either a
 * fixed message or SharedClass.ErrorMessage. SharedClass.CurrentEmployee is read only after a
 * successful login.
 */
using ZenvoNo.Mobile.Classes;
using System;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {

        string username = string.Empty;

        string password = string.Empty;

        /// <summary>
        /// Only full internet access counts; any other NetworkAccess value makes the login command
        /// show the no-connection message.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                return Connectivity.NetworkAccess == NetworkAccess.Internet;
            }
        }
        string txtError = string.Empty;

        string userImage = string.Empty;

        public Command LoginCommand { get; }

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                SetProperty(ref username, value);
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                SetProperty(ref password, value);
            }
        }

        public string TxtError
        {
            get
            {
                return txtError;
            }
            set
            {
                SetProperty(ref txtError, value);
            }
        }

        public string UserImage
        {
            get
            {
                return userImage;
            }
            set
            {
                SetProperty(ref userImage, value);
            }
        }
        public LoginViewModel()
        {
            IsBusy = false;
            LoginCommand = new Command(OnLoginClickedAsync);
            Username = Preferences.Get("Username", "");
            // Started without awaiting and its Task discarded, so the constructor returns before
            // the password has loaded.
            _ = LoadSavedPasswordAsync();
        }

        /// <summary>
        /// Does the same lookup and Preferences-to-SecureStorage move as the startup page, but
        /// assigns the result only if Password is still empty, so anything the user typed before
        /// the load finished is kept.
        /// </summary>
        private async Task LoadSavedPasswordAsync()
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
            if (string.IsNullOrEmpty(Password))
            {
                Password = saved ?? "";
            }
        }

        private async void OnLoginClickedAsync(object obj)
        {
            if (IsConnected)
            {
                TxtError = "";
                IsBusy = true;
                LoginModel loginModel = new LoginModel();
                // Task.Run moves the login call off the UI thread; IsBusy is set around it so
                // bound controls can show progress, and it is cleared before the result is
                // checked.
                var isSuccess = await Task.Run(() => loginModel.Login(Username, Password, "0", "1"));
                IsBusy = false;
                if (isSuccess)
                {
                    Preferences.Set("Username", Username);
                    try
                    {
                        // The password is written to SecureStorage, and the old Preferences copy
                        // is removed only if that write succeeds; a failure is ignored and the
                        // login carries on.
                        await SecureStorage.SetAsync("Password", Password);
                        Preferences.Remove("Password");
                    }
                    catch (Exception)
                    {
                    }
                    Preferences.Set("UserImage", SharedClass.CurrentEmployee.ImagePath);
                    // Stored as the string "True", which is the value the startup page compares
                    // against to repeat this login on the next launch.
                    Preferences.Set("IsLoggedIn", "True");


                    if (SharedClass.CurrentEmployee.EmployeeTypeId == 2)
                    {
                        // Once MainPage is set to the new shell, Shell.Current refers to it, so
                        // the tab lookups below act on this shell.
                        Application.Current.MainPage = new AppShell();

                        if (SharedClass.GetDriverTask() == "Transfer")
                        {
                            //hide the other tabs
                            Shell.Current.FindByName<ShellContent>("TabDeliveryPage").IsVisible = false;
                            Shell.Current.FindByName<ShellContent>("TabPickupPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//TransferPage");
                        }
                        else if (SharedClass.GetDriverTask() == "Pickup")
                        {
                            //hide the other tabs
                            Shell.Current.FindByName<ShellContent>("TabTransferPage").IsVisible = false;
                            Shell.Current.FindByName<ShellContent>("TabDeliveryPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//PickupPage");
                        }
                        else if (SharedClass.GetDriverTask() == "Delivery")
                        {
                            //hide the other tabs
                            Shell.Current.FindByName<ShellContent>("TabTransferPage").IsVisible = false;
                            Shell.Current.FindByName<ShellContent>("TabPickupPage").IsVisible = false;
                            await Shell.Current.GoToAsync("//DeliveryPage");
                        }
                        else if (SharedClass.GetDriverTask() == "PickupDelivery")
                        {
                            await Shell.Current.GoToAsync("//PickupPage");
                        }

                    }
                    else if (SharedClass.CurrentEmployee.EmployeeTypeId == 3)
                    {
                        Application.Current.MainPage = new AppShellSorter();

                        await Shell.Current.GoToAsync("//SortingPage");
                    }
                    else if (SharedClass.CurrentEmployee.EmployeeTypeId == 1)
                    {
                        Application.Current.MainPage = new AppShellManager();

                        await Shell.Current.GoToAsync("//DashboardPage");
                    }
                    else
                    {
                        // Any employee type other than 1, 2 or 3 stays on this page with this
                        // message.
                        TxtError = "Your account does not have access to this application. Contact your administrator for assistance";
                    }

                }
                else
                {
                    TxtError = SharedClass.ErrorMessage;
                    // Cleared after copying, so a later failure that sets no message of its own
                    // does not repeat this one.
                    SharedClass.ErrorMessage = "";
                }
            }
            else
            {
                TxtError = "No Internet Connection!";
            }
        }
    }
}
