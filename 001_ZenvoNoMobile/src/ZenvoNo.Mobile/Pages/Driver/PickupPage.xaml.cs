using ZenvoNo.Mobile.PageModels;
using Syncfusion.Maui.Popup;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PickupPage : ContentPage
{
	protected override void OnAppearing()
	{
		base.OnAppearing();
	}
}
