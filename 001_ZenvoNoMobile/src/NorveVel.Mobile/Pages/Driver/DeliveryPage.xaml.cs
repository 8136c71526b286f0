using CommunityToolkit.Mvvm.Messaging;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.Pages.Driver
{
    public partial class DeliveryPage : ContentPage
    {
        private readonly ModalErrorHandler _errorHandler;

        private DeliveryPageModel pageModel => BindingContext as DeliveryPageModel;

        public DeliveryPage(ModalErrorHandler errorHandler)
        {
            InitializeComponent();
            _errorHandler = errorHandler;
            BindingContext = new DeliveryPageModel(Navigation, errorHandler);

            // Register for focus removal messages - MUST USE WeakReferenceMessenger
            WeakReferenceMessenger.Default.Register<RemoveSearchFocus>(this, (r, m) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtSearch.Unfocus();
                });
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (pageModel != null)
            {
                await pageModel.LoadDataAsync(DriverFilterType.Today);
            }
        }

        // Handle SearchBar button click (magnifying glass)
        private void OnSearchBarSearchButtonPressed(object sender, EventArgs e)
        {
            // Hide keyboard
            if (sender is SearchBar searchBar)
            {
                searchBar.Unfocus();
            }
        }

        // Handle header tap to dismiss keyboard
        private void OnHeaderTapped(object sender, TappedEventArgs e)
        {
            txtSearch.Unfocus();
        }

        private async void OnQuickScanClicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new QuickScan());
        }
    }
}
