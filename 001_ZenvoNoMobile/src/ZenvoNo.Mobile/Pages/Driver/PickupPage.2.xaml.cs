using CommunityToolkit.Maui.Extensions;
using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PickupPage : ContentPage
{
    public PickupPage()
    {
        InitializeComponent();
        while ((pageModel?.IsLoading ?? false)) { }
    }

    protected override async void OnAppearing()
    { 
        base.OnAppearing();
        if (pageModel?.AppearingCommand.CanExecute(null) ?? false)
        {
            await pageModel.AppearingCommand.ExecuteAsync(null);
        }
        txtSearch.Unfocus();
    }
}
