using ZenvoNo.Mobile.ViewModels;
using Syncfusion.SfChart.XForms;

namespace ZenvoNo.Mobile.Views
{
    public partial class RtsPage : ContentPage
    {
    }
}
