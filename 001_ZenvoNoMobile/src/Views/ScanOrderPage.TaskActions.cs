/*
 * Click handlers for a scan-order page's task buttons: dialing or messaging a number held in the
 * button's ClassId, opening a map or failure page for a bound pickup/delivery, and updating the
 * scanned order. They share the page's ScannedOrder, pickupDeliveryTemp and Loading state.
 */
using System;
using System.Collections.Generic;
using ZenvoNo.Mobile.ViewModels;
using ZenvoNo.Mobile.Services;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace ZenvoNo.Mobile.Views
{
    public partial class ScanOrderPage : ContentPage
    {
        void btnCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's ClassId carries the phone number to dial.
                PhoneDialer.Open(((Button)sender).ClassId);
            }
            catch (ArgumentNullException ex)
            {

            }
            catch (FeatureNotSupportedException ex)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        void btnChat_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only ArgumentNullException is caught here.
                Device.OpenUri(new Uri("whatsapp://send?phone=" + ((Button)sender).ClassId));

            }
            catch (ArgumentNullException ex)
            {

            }
        }

        async void btnGeoLocation_Clicked(object sender, EventArgs e)
        {
            // The button's BindingContext must be a PickupDelivery or the cast throws.
            var item = (PickupDelivery)((Button)sender).BindingContext;

            MapPage page = new MapPage();
            page.PickupDelivery = item;
            // Parts are joined city first, for example "City, Street, 12".
            page.DestinationAddress = item.ConsigneeAddressCity + ", " + item.ConsigneeAddressStreet + ", " + item.ConsigneeAddressBuilding;
            page.DestinationName = item.ConsigneeName + ": " + item.ConsigneeContactName;
            await Navigation.PushModalAsync(page);
        }

        async void btnScanTask_Clicked(object sender, EventArgs e)
        {

            // With no scanned order the click does nothing.
            if (ScannedOrder != null)
            {

                await UpdateOrder(ScannedOrder);
            }
        }

        async void btnFailedTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            // A task with an id of zero or less opens no page; only the loading indicator
            // flickers.
            if (pickupDeliveryTemp != null && pickupDeliveryTemp.PickupDeliveryId > 0)
            {

                // FailurePage takes a list, so the single task is wrapped in one.
                List<PickupDelivery> list = new List<PickupDelivery>();
                list.Add(pickupDeliveryTemp);
                await Navigation.PushModalAsync(new FailurePage(list));
            }
            Loading.IsVisible = false;
        }
    }
}
