/*
 * Forwards the pickup page's quick-scan tap and search submit to its PickupPageModel; any other
 * binding context makes both handlers do nothing.
 */
using ZenvoNo.Mobile.Pages.Controls;
using ZenvoNo.Mobile.PageModels;
using CommunityToolkit.Maui.Alerts;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class PickupPage : ContentPage
{
    protected override bool OnBackButtonPressed()
    {
        // False leaves the back press unhandled, so default back navigation still runs.
        return false;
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
}
