/*
 * Builds the driver delivery page around its own page model and takes focus off the search box
 * when a RemoveSearchFocus message arrives or the header is tapped.
 */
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
            // The page model gets this page's Navigation and the same error handler.
            BindingContext = new DeliveryPageModel(Navigation, errorHandler);

            // Register for focus removal messages - MUST USE WeakReferenceMessenger
            WeakReferenceMessenger.Default.Register<RemoveSearchFocus>(this, (r, m) =>
            {
                // Unfocus touches the UI, so it is posted to the main thread whichever thread sent
                // the message.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    txtSearch.Unfocus();
                });
            });
        }

        // Handle header tap to dismiss keyboard
        private void OnHeaderTapped(object sender, TappedEventArgs e)
        {
            // Tap handlers already run on the UI thread, so no dispatch is needed here.
            txtSearch.Unfocus();
        }    }
}
