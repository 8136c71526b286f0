/*
 * Loads the missing pieces for the order ids held in SharedClass and stores the result back in
 * SharedClass.MissingOrders. This load runs each time the page appears. The scan buttons set
 * SharedClass.ScannedAction before opening ScanPage modally, then set DoNotLoad.
 */
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissingPeicesPage : ContentPage
    {
        MissingPiecesModel missingPiecesModel = new MissingPiecesModel();
        List<MissingPiecesObj> MissingOrders = new List<MissingPiecesObj>();
        public MissingPeicesPage()
        {
            InitializeComponent();
            // The XAML binds to missingPiecesModel, so changes to its Items show in the view.
            BindingContext = missingPiecesModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FillData();

        }
        private async void FillData()
        {
            // With no shared order ids, nothing is reloaded and the earlier list stays.
            if (SharedClass.OrderIdsShared != null && SharedClass.OrderIdsShared.Count > 0)
            {
                // Clearing first empties the bound list while the fetch is awaited.
                missingPiecesModel.Items.Clear();
                MissingOrders = await missingPiecesModel.GetMissingPeices(SharedClass.OrderIdsShared);
                SharedClass.MissingOrders = MissingOrders;
            }
        }
        private async void btnScanTaskGroup_Clicked(object sender, EventArgs e)
        {
            var item = (MissingPiecesObj)((Button)sender).BindingContext;
            SharedClass.ScannedAction = "ReturnDelivered";
            await Navigation.PushModalAsync(new ScanPage());
            // This runs only once the modal push has been awaited.
            SharedClass.DoNotLoad = true;
        }
        private async void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            var item = (MissingPiecesObj)((Button)sender).BindingContext;
            SharedClass.ScannedAction = "CheckOutAll";
            await Navigation.PushModalAsync(new ScanPage());
            SharedClass.DoNotLoad = true;
        }
        private async void btnViewTaskGroup_Clicked(object sender, EventArgs e)
        {
            var item = ((Button)sender).BindingContext;
            if (SharedClass.OrderIdsShared != null && SharedClass.OrderIdsShared.Count > 0)
            {
                // Unlike FillData, this reload leaves Items uncleared.
                MissingOrders = await missingPiecesModel.GetMissingPeices(SharedClass.OrderIdsShared);
                SharedClass.MissingOrders = MissingOrders;
            }
        }
        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            // The count check keeps PopModalAsync from running on an empty modal stack.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
