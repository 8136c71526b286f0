using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using static ZenvoNo.Mobile.ViewModels.AppViewModel;
namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignedPage 
    {
    }
}
