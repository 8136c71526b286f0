/*
 * On appearance, awaits the page model's appearing command if allowed, then unfocuses the search
 * box.
 */
using ZenvoNo.Mobile.Helpers;
using System;
using System.Runtime.ExceptionServices;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class TransferPage : ContentPage
{
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // A null page model skips the command; unfocusing still runs.
        if (pageModel?.AppearingCommand.CanExecute(null) == true)
            await pageModel.AppearingCommand.ExecuteAsync(null);

        txtSearch.Unfocus();
    }
}
