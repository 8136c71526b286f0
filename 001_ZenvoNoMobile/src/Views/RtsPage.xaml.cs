using ZenvoNo.Mobile.ViewModels;
using ZenvoNo.Utilities.Messages;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RtsPage : ContentPage
    {
    }
}
