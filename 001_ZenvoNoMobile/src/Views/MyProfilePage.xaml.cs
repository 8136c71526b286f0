/*
 * Fills the profile page from saved preferences and shared session values, and keeps the
 * camera-scan switch in shared state and saved preferences.
 */
using System;
using System.IO;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfilePage : ContentPage
    {
        public MyProfilePage()
        {
            this.InitializeComponent();
            // The base64 "UserImage" preference is decoded only when the image source opens its
            // stream, so a malformed value fails then rather than in the constructor.
            var img = ImageSource.FromStream(
                      () => new MemoryStream(Convert.FromBase64String(Preferences.Get("UserImage", ""))));
            // The XAML bindings look up these anonymous property names. ScanByCamera is false
            // until a value is saved.
            this.BindingContext = new
            {
                Title = "My Profile",
                VersionNumber = VersionTracking.CurrentVersion,
                IdDeviceToken = SharedClass.FcmToken,
                UserFullName = SharedClass.CurrentEmployee.EmployeeName,
                CompanyName = SharedClass.CurrentCompany.CompanyName,
                LocationName = SharedClass.CurrentCompany.LocationName,
                UserImage = img,
                ScanByCamera=Preferences.Get("ScanByCamera",false)
                
            };
            
        }

        private void ScanByCamera_Toggled(object sender, ToggledEventArgs e)
        {
            // Updating both keeps the running session in step with the saved value that the
            // constructor reads next time.
            SharedClass.ScanByCamera = e.Value;
            Preferences.Set("ScanByCamera", e.Value);
        }
    }
}
