/*
 * Runs the page model's appearing command when it can execute, then removes focus from the search
 * box; a handler sends a fixed code through the update-record command.
 */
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
        // Runs only after the awaited appearing command completes.
        txtSearch.Unfocus();
    }

    private async void TestAuto(object sender, EventArgs e)
    {
        txtSearch.Unfocus();
        var code = "971-8-4-321365";
        if (pageModel?.UpdateRecordCommand.CanExecute(code) ?? false)
        {
            await pageModel.UpdateRecordCommand.ExecuteAsync(code);
        }
    }
}
