/*
 * Prepares the page when it appears, runs the page model's appearing command if allowed, then
 * takes focus off the search box.
 */
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;
using System;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class RTSPage : ContentPage {
    private async void ContentPage_Appearing(object sender, EventArgs e) {
        PreparePage();
        // A null pageModel makes this comparison false, so the command is skipped.
        if (pageModel?.AppearingCommand.CanExecute(null) == true) {
            await pageModel.AppearingCommand.ExecuteAsync(null);
        }
        txtSearch.Unfocus();
    }
}
