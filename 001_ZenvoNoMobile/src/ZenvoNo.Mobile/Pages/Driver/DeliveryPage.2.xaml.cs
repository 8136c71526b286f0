using ZenvoNo.Mobile.Models.Common.Requests;
using ZenvoNo.Mobile.Models.Driver;
using ZenvoNo.Mobile.Models.Driver.Request;
using ZenvoNo.Mobile.Models.Driver.Response;
using ZenvoNo.Mobile.Services.Driver;
using ZenvoNo.Mobile.Helpers;
using ZenvoNo.Mobile.ViewModels.Driver;
using SkiaSharp;
using Syncfusion.Maui.SignaturePad;
using ZXing.Net.Maui;
using Microsoft.Maui.ApplicationModel;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Plugin.Maui.Audio;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage, IQueryAttributable
{
	public DeliveryPage()
	{
		InitializeComponent();

        //Masquer header de la page
        Shell.SetNavBarIsVisible(this, false);
    }

	public async void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		var viewModel = new DeliveryViewModel(query);
		await viewModel.LoadItemsCommand.ExecuteAsync(viewModel.CachedItems);
        await viewModel.EditFormAsyncCommand.ExecuteAsync(viewModel.Tour);
        BindingContext = viewModel;
	}
}
