/*
 * Page code-behind that builds its page model from the page's navigation and error handler, then
 * clears focus from the search box on a header tap or a RemoveSearchFocus message.
 */
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using AppPageModel = ZenvoNo.Mobile.PageModels.PickupPageModel;

using ZenvoNo.Mobile;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.Pages.Driver;


public partial class PickupPage : ContentPage
{
    #region Constructors
    private readonly ModalErrorHandler _errorHandler;
    /// <summary>
    /// Casts the binding context on each read, so it yields null if BindingContext is set to
    /// another type.
    /// </summary>
    private AppPageModel pageModel => BindingContext as AppPageModel;
    public PickupPage(ModalErrorHandler errorHandler)
    {
        InitializeComponent();
        _errorHandler = errorHandler;

        // Initialize PageModel
        BindingContext = new AppPageModel(Navigation, errorHandler);

        // Register for messages
        WeakReferenceMessenger.Default.Register<RemoveSearchFocus>(this, (r, m) =>
        {
            // The message may be sent from a background thread, so the unfocus runs on the UI
            // thread.
            MainThread.BeginInvokeOnMainThread(() => 
            {
                txtSearch.Unfocus();
            });
        });

    }


    #endregion

    #region Event Handlers

    private async void ScanBarcode(object sender, EventArgs e)
    {
        
    }

    private void OnHeaderTapped(object sender, TappedEventArgs e)
    {
        txtSearch.Unfocus();
    }
    #endregion

}
