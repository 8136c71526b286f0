using ZenvoNo.Mobile.Pages.Controls;
using ZenvoNo.Mobile.PageModels;
using CommunityToolkit.Maui.Alerts;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PickupPage : ContentPage
{
    public PickupPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        NavigationPage.SetHasNavigationBar(this, false);
        PageTitle.Text = "Pickup";
    }

    protected override bool OnBackButtonPressed()
    {
        return false;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        if (BindingContext is BaseViewModel viewModel)
        {
            viewModel.OnNavigatedTo();
        }
    }

    private async void OnQuickScanClicked(object sender, EventArgs e)
    {
        if (BindingContext is PickupPageModel viewModel)
        {
            await viewModel.OpenCameraAsync();
        }
    }

    private async void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
    {
        if (BindingContext is PickupPageModel viewModel)
        {
            viewModel.SearchButtonPressedCommand.Execute(null);
        }
    }

    protected override async void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        await Shell.Current.Navigation.PopModalAsync();
    }
}
