/*
 * Shows the signed-in employee's profile from shared session state and stored preferences, and
 * saves the camera-scanning toggle. The constructor binds a snapshot object to the page, and the
 * toggle handler updates both memory and preferences.
 */
using System.IO;

namespace ZenvoNo.Mobile.Views.Sorter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfilePage : ContentPage
    {
        public MyProfilePage()
        {
            InitializeComponent();

            // The anonymous object raises no change notifications, so values captured here never
            // refresh while the page is open.
            var myProfile = new
            {
                Title = "My Profile",
                VersionNumber = VersionTracking.CurrentVersion,
                FcmToken = Classes.SharedClass.FcmToken,
                UserFullName = Classes.SharedClass.CurrentEmployee.EmployeeName,
                UserImage = ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(Preferences.Get("UserImage", "")))),
                CompanyName = Classes.SharedClass.CurrentCompany.CompanyName,
                LocationName = Classes.SharedClass.CurrentCompany.LocationName,
                ScanByCamera = Preferences.Get("ScanByCamera", false)
            };

            BindingContext = myProfile;
        }

        private void ScanByCamera_Toggled(object sender, ToggledEventArgs e)
        {
            Classes.SharedClass.ScanByCamera = e.Value;
            // Persisting the value means the next constructed page reads it back as its initial
            // ScanByCamera state.
            Preferences.Set("ScanByCamera", e.Value);

        }
    }
}
