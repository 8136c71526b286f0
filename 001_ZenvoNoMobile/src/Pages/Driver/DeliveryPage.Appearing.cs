/*
 * On appearing, runs the page model's appearing command when it can execute, then drops focus from
 * the search box.
 */
using System.Text.Json;
using ZenvoNo.Mobile.ViewModels;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class DeliveryPage : ContentPage
{
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // A null page model makes this false, so the command is skipped.
        if (pageModel?.AppearingCommand.CanExecute(null) == true)
        {
            await pageModel.AppearingCommand.ExecuteAsync(null);
        }

        txtSearch.Unfocus();
    }
}
