/*
 * Driver transfer screen that binds a new TransferPageModel, given the page's navigation and error
 * handler, and takes focus off the search box on a RemoveSearchFocus message, a search-button
 * press or a header tap.
 */
using CommunityToolkit.Mvvm.Messaging;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.Pages.Driver;

public partial class TransferPage : ContentPage
{
    #region variables

    private readonly ModalErrorHandler _errorHandler;
    /// <summary>
    /// Is null whenever the binding context is not a TransferPageModel.
    /// </summary>
    TransferPageModel pageModel => BindingContext as TransferPageModel;

    #endregion variables

    #region Constructeur

    public TransferPage(ModalErrorHandler errorHandler)
    {
        InitializeComponent();
        _errorHandler = errorHandler;
        BindingContext = new TransferPageModel(Navigation, errorHandler);

        WeakReferenceMessenger.Default.Register<RemoveSearchFocus>(this, (r, m) =>
        {
            // A message may be sent from any thread, so the unfocus is posted to the main thread,
            // where controls may be changed.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                txtSearch.Unfocus();
            });
        });
    }
    #endregion Constructeur
    #region Événements

    private void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
    {
        if (sender is SearchBar searchBar)
        {
            searchBar.Unfocus();
        }
    }

    private void OnHeaderTapped(object sender, TappedEventArgs e)
    {
        txtSearch.Unfocus();
    }
    #endregion Événements
}
