/*
 * Dashboard view model that only sets its title and has a token property whose getter always
 * returns null.
 */
namespace ZenvoNo.Mobile.ViewModels
{
    class DashboardViewModel : BaseViewModel
    {
        public string strFCMToken
        {
            get
            {
                return null;
            }
        }
        public DashboardViewModel()
        {
            Title = "Dashboard ";

        }
    }
}
