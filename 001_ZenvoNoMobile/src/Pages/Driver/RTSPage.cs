/*
 * Driver page that builds its own page model, reloads combobox data each time it appears, and
 * takes focus away from the search box when a RemoveSearchFocus message arrives, the header is
 * tapped or search is pressed.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;
using System;

using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class RTSPage : ContentPage
{
    private readonly ModalErrorHandler _errorHandler;

    /// <summary>
    /// Yields null when BindingContext is not an RTSPageModel, which OnAppearing checks for.
    /// </summary>
    private RTSPageModel pageModel => BindingContext as RTSPageModel;

    public RTSPage(ModalErrorHandler errorHandler)
    {
        InitializeComponent();
        _errorHandler = errorHandler;
        BindingContext = new RTSPageModel(Navigation, errorHandler);

        WeakReferenceMessenger.Default.Register<RemoveSearchFocus>(this, (r, m) =>
        {
            // The message may arrive off the UI thread, so unfocusing is posted to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                txtSearch.Unfocus();
            });
        });
    }

    protected override async void OnAppearing()
    {
        if (pageModel != null)
        {
            if (pageModel.FirstTime)
            {
                pageModel.FirstTime = false;
            }
            // Runs on every appearance, not only the first, so data reloads whenever the page
            // returns.
            await pageModel.GetComboboxData();
        }
    }
    
    private void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
    {
        var searchBar = sender as SearchBar;
        searchBar?.Unfocus();
    }

    private void OnHeaderTapped(object sender, TappedEventArgs e)
    {
        txtSearch.Unfocus();
    }
}
