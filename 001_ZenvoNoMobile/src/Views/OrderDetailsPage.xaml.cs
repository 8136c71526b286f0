/*
 * Shows one pickup or delivery job in a modal page and offers actions on it. The constructor
 * stores the job, and OnAppearing clears the shared scan state, binds the job and reveals the
 * buttons that fit its status. Each button handler reads the job back from the button's
 * BindingContext. It then opens the phone dialer, a WhatsApp link, a map page or a scan page, or
 * it fetches a fresh copy through PickupDeliveryModel, changes its status id, saves it with Edit
 * and closes the page when the save returns a record.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using System;
using System.Collections.Generic;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailsPage : ContentPage
    {
        /// <summary>
        /// Used by the status handlers to load a job by id and save the changed copy.
        /// </summary>
        private PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
        private PickupDelivery _pickupDeliveryList = new PickupDelivery();
        private List<string> _options = new List<string>();

        /// <summary>
        /// The caller's job replaces the empty instance the field initializer created, so
        /// OnAppearing binds the caller's job.
        /// </summary>
        public OrderDetailsPage(PickupDelivery pickupDelivery, List<string> options)
        {
            InitializeComponent();

            _pickupDeliveryList = pickupDelivery;
            _options = options;
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, including a return from a page pushed from here, so scan
            // values from an earlier visit are cleared each time.
            SharedClass.ScannedCode = "";
            SharedClass.ScannedAction = "";
            this.BindingContext = _pickupDeliveryList;

            // Status 2 reveals only the on-the-way button; status 7, the value the on-the-way
            // handler saves, reveals scan and failed instead. This code only ever sets IsVisible
            // to true.
            if (_pickupDeliveryList.PickupDeliveryStatusId == 2)
            {
                btnOnTheWayTask.IsVisible = true;
            }
            else if (_pickupDeliveryList.PickupDeliveryStatusId == 7)
            {
                btnScanTask.IsVisible = true;
                btnFailedTask.IsVisible = true;
            }
        }

        private async void btnClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void btnCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's ClassId carries the phone number. Every exception is caught and
                // ignored, so a missing number or a device without a dialer makes the tap do
                // nothing.
                PhoneDialer.Open(((Button)sender).ClassId);
            }
            // To handle ArgumentNullException if no number is provided    
            catch (ArgumentNullException)
            {
                // Number was null or white space    
            }
            // To handle FeatureNotSupportedException if the device doesn't support calling    
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.    
            }
            // Other error has occurred.    
            catch (Exception)
            {
                // Other error has occurred.    
            }
        }

        // To Open Whatsapp
        [Obsolete]
        private void btnChat_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri(@"whatsapp://send?phone=" + ((Button)sender).ClassId));
            }
            catch (ArgumentNullException)
            {
                // NumberisEmpty.    
            }
        }

        private async void btnGeoLocation_Clicked(object sender, EventArgs e)
        {
            SharedClass.DoNotLoad = true;
            PickupDelivery pickupDelivery = (PickupDelivery) ((Button)sender).BindingContext;

            MapPage mapPage = new MapPage();
            mapPage.PickupDelivery = pickupDelivery;

            // Type 1 targets the shipper and type 2 the consignee; for example, city "A", street
            // "B" and building "C" give "A, B, C". Any other type leaves the destination unset.
            if (pickupDelivery.PickupDeliveryTypeId == 1)
            {
                mapPage.DestinationAddress = pickupDelivery.ShipperAddressCity + ", " + pickupDelivery.ShipperAddressStreet +
                                        ", " +pickupDelivery.ShipperAddressBuilding;
                mapPage.DestinationName = pickupDelivery.ShipperName + ": " + pickupDelivery.ShipperContactName;
            }
            else if (pickupDelivery.PickupDeliveryTypeId == 2)
            {
                mapPage.DestinationAddress = pickupDelivery.ConsigneeAddressCity + ", " + pickupDelivery.ConsigneeAddressStreet +
                                        ", " + pickupDelivery.ConsigneeAddressBuilding;
                mapPage.DestinationName = pickupDelivery.ConsigneeName + ": " + pickupDelivery.ConsigneeContactName;
            }

            await Navigation.PushModalAsync(mapPage);
        }

        private async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedCode = "";

            PickupDelivery pickupDelivery = (PickupDelivery)((Button)sender).BindingContext;

            // Type 1 maps to "Pickup" and type 2 to "DropOff". Any other type keeps the earlier
            // ScannedAction, which OnAppearing last cleared.
            if (pickupDelivery.PickupDeliveryTypeId == 1)
            {
                SharedClass.ScannedAction = "Pickup";
            }
            else if (pickupDelivery.PickupDeliveryTypeId == 2)
            {
                SharedClass.ScannedAction = "DropOff";
            }

            ScanPage scanPage = new ScanPage();
            await Navigation.PushModalAsync(scanPage);
        }

        private async void btnFailedTask_Clicked(object sender, EventArgs e)
        {
            PickupDelivery pickupDelivery = (PickupDelivery)((Button)sender).BindingContext;

            // Edits a freshly loaded record, not the bound object, and sets status 6. When Edit
            // returns null, the page stays open.
            var pickupDelete = await pickupDeliveryModel.Get(pickupDelivery.PickupDeliveryId);
            pickupDelete.PickupDeliveryStatusId = 6; // failed

            // Edit
            pickupDelete = await pickupDeliveryModel.Edit(pickupDelete);

            if (pickupDelete != null)
            {
                await Navigation.PopModalAsync();
            }
        }

        private void btnDoneTask_Clicked(object sender, EventArgs e)
        {

        }

        private async void btnOnTheWayTask_Clicked(object sender, EventArgs e)
        {
            PickupDelivery pickupDelivery = (PickupDelivery)((Button)sender).BindingContext;

            var pickupDelete = await pickupDeliveryModel.Get(pickupDelivery.PickupDeliveryId);
            // Same load, change and save steps as the failed handler, but sets status 7, which
            // OnAppearing then treats as started.
            pickupDelete.PickupDeliveryStatusId = 7; // started

            // Edit
            pickupDelete = await pickupDeliveryModel.Edit(pickupDelete);

            if (pickupDelete != null)
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
