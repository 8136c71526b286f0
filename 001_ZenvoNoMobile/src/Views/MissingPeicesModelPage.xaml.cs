/*
 * Shows the total of missing pieces across the shared missing orders, and offers a list page or a
 * modal scan page. Both buttons close any open modal, set the shared scan action to "CheckOutAll",
 * navigate, then set the shared no-load flag.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.ViewModels;
using System;
using System.Linq;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissingPeicesModelPage : ContentPage
    {
        private int MissingCounter;
        private DeliveryModel deliveryModel = new DeliveryModel();
        public MissingPeicesModelPage()
        {
            InitializeComponent();

            // Sums MissingPieces over all shared missing orders: orders missing 3 and 2 show 5,
            // and an empty list shows 0.
            lblScanTitle.Text = SharedClass.MissingOrders.Sum(d => d.MissingPieces).ToString();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected async void btnMore_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            SharedClass.ScannedAction = "CheckOutAll";
            // Pushes onto the application's main page navigation, not this page's own stack.
            await Application.Current.MainPage.Navigation.PushAsync(new MissingPeicesPage());
            SharedClass.DoNotLoad = true;
        }

        private async void btnScan_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            SharedClass.ScannedAction = "CheckOutAll";
            // Here the scan page opens as a modal on this page's navigation.
            await Navigation.PushModalAsync(new ScanPage());
            SharedClass.DoNotLoad = true;

        }
    }
}
