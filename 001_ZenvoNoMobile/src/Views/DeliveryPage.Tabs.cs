/*
 * Tab and row handlers for the driver's delivery list. Each Fill method switches the page to one
 * tab: it shows the flat list, clears both item collections, restyles the tab buttons, resets the
 * shared model's paging and bin filter, sets a status id, then loads items for one delivery type
 * and category on SharedClass.SelectedDate. FillData reruns the current tab by its SelectedTab
 * name. Row handlers take the task or group from the tapped button's BindingContext, then either
 * edit it through the model or hand it to the scan, failure or map pages through SharedClass
 * fields, and refresh the counts afterwards.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Views
{
    public partial class DeliveryPage : ContentPage
    {
        /// <summary>
        /// Opens the Delivery tab with status 3, type 2 and category 1. Counts are fetched and
        /// applied before the items load; afterwards the bulk buttons are set from the row total.
        /// </summary>
        async void FillDelivery()
        {
            lblTitle.Text = "Delivery - Delivery";
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            AcceptRejectAll.IsVisible = false;
            btnBulkScan.IsVisible = false;
            // Both collections are emptied first, so rows from the previous tab or group view do
            // not stay on screen while the request runs.
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            SelectedTab = "Delivery";
            InternalMenu.IsVisible = false;
            // Only the selected tab's button gets the filled Primary background with white text
            // and icon; the other two get white with Primary text.
            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];
            btnDelivery.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnDelivery.TextColor = Colors.White;
            iconDelivery.Color = Colors.White;
            // Clearing Last and setting page 1 and BinsId 0 restarts paging and drops any bin
            // filter left by a group scan, which sets BinsId from the tapped group.
            deliveryModel.Last = "";
            deliveryModel.StatusId = 3;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;
            // "Reload" is the request Type used by the Delivery, Returned and Check In tabs; COD
            // passes "COD", single-row and bulk edits pass "", and group scans pass "Shipper".
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            // The two flags after the parameter differ by tab: Delivery passes true, false; Check
            // In passes false, true; Returned and COD pass false, false.
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, true, false);
            // TotalRows is read after the load has been awaited, so it reflects this tab's query;
            // with no rows all four bulk buttons stay hidden.
            if (deliveryModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                // When rows exist, drop-off-all is the only bulk action offered here; accept-all,
                // reject-all and failed-all stay hidden.
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = true;
                btnFailedAllTasks.IsVisible = false;
            }
        }
        /// <summary>
        /// Opens the Returned tab with status 4, type 1 and category 2, where the delivery tabs use
        /// type 2 and category 1. No GetCountAllNew call comes before UpdateCountAll here, so it
        /// works on the counts the model already holds.
        /// </summary>
        async void FillReturned()
        {
            lblTitle.Text = "Delivery - Returned";
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            SelectedTab = "Returned";
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnDropOffAll.IsVisible = false;
            btnFailedAllTasks.IsVisible = false;
            // None of the New, Check Out or Delivery buttons is highlighted on this tab; all three
            // get the white, unselected look.
            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];
            btnDelivery.BackgroundColor = Colors.White;
            btnDelivery.TextColor = (Color)Application.Current.Resources["Primary"];
            iconDelivery.Color = (Color)Application.Current.Resources["Primary"];
            deliveryModel.Last = "";
            deliveryModel.StatusId = 4;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 1;
            excuteParameter.PickupDeliveryCategoryId = 2;
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
            UpdateCountAll();
        }
        /// <summary>
        /// Opens the Check In tab: the same status 3 as Delivery, but type 1 and category 2. It is
        /// the only tab here that shows the bulk scan button.
        /// </summary>
        async void FillCheckIn()
        {
            lblTitle.Text = "Delivery - Check In";
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            SelectedTab = "CheckIn";
            btnBulkScan.IsVisible = true;
            InternalMenu.IsVisible = false;
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnDropOffAll.IsVisible = false;
            btnFailedAllTasks.IsVisible = false;
            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];
            btnDelivery.BackgroundColor = Colors.White;
            btnDelivery.TextColor = (Color)Application.Current.Resources["Primary"];
            iconDelivery.Color = (Color)Application.Current.Resources["Primary"];
            deliveryModel.Last = "";
            deliveryModel.StatusId = 3;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 1;
            excuteParameter.PickupDeliveryCategoryId = 2;
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, true);
            UpdateCountAll();
        }
        /// <summary>
        /// Opens the C.O.D. tab with status 4, type 2 and category 1, and sends the request Type
        /// "COD" instead of "Reload".
        /// </summary>
        async void FillCOD()
        {
            lblTitle.Text = "Delivery - C.O.D.";
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            SelectedTab = "COD";
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnDropOffAll.IsVisible = false;
            btnFailedAllTasks.IsVisible = false;
            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];
            btnDelivery.BackgroundColor = Colors.White;
            btnDelivery.TextColor = (Color)Application.Current.Resources["Primary"];
            iconDelivery.Color = (Color)Application.Current.Resources["Primary"];
            deliveryModel.Last = "";
            deliveryModel.StatusId = 4;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "COD";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
            // Once the load finishes, the title set above is replaced by the model's COD total in
            // the current culture's n0 format. For example, 1234 shows as "Orders: (1,234)" in an
            // English culture, and a fractional total is rounded to a whole number.
            lblTitle.Text = "Orders: (" + deliveryModel.TotalCOD.ToString("n0") + ")";
            UpdateCountAll();
        }
        /// <summary>
        /// Reloads whichever tab SelectedTab names; an unknown or empty name loads nothing. The
        /// Fill methods are async void, so FillData returns while their loads are still running.
        /// </summary>
        void FillData()
        {
            if (SelectedTab == "New")
            {
                FillNew();
            }
            else if (SelectedTab == "CheckOut")
            {
                FillCheckOut();
            }
            else if (SelectedTab == "Delivery")
            {
                FillDelivery();
            }
            else if (SelectedTab == "Done")
            {
                FillDone();
            }
            else if (SelectedTab == "Rejected")
            {
                FillRejected();
            }
            else if (SelectedTab == "Failed")
            {
                FillFailed();
            }
            else if (SelectedTab == "CheckIn")
            {
                FillCheckIn();
            }
            else if (SelectedTab == "Returned")
            {
                FillReturned();
            }
            else if (SelectedTab == "COD")
            {
                FillCOD();
            }
        }
        void btnNew_Clicked(object sender, EventArgs e)
        {
            FillNew();
        }
        void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            FillCheckOut();
        }
        /// <summary>
        /// Toggles the internal menu. When it is hidden, it is shown and grows from its top-left
        /// corner (anchors 0, 0), going from half size and 0.2 opacity to full size and opacity.
        /// </summary>
        private async void btnMore_Clicked(object sender, EventArgs e)
        {
            if (InternalMenu.IsVisible == false)
            {
                InternalMenu.IsVisible = !InternalMenu.IsVisible;
                InternalMenu.AnchorX = 0;
                InternalMenu.AnchorY = 0;
                var scaleAnimation = new Animation(f => InternalMenu.Scale = f, 0.5, 1, Easing.SinInOut);
                var fadeAnimation = new Animation(f => InternalMenu.Opacity = f, 0.2, 1, Easing.SinInOut);
                // Commit's third and fourth arguments are the frame rate and the length, both 250
                // ms here.
                scaleAnimation.Commit(InternalMenu, "popupScaleAnimation", 250, 250);
                fadeAnimation.Commit(InternalMenu, "popupFadeAnimation", 250, 250);
                return;
            }
            // Hiding fades opacity to 0 over 200 ms before visibility is turned off. The next open
            // restarts the fade at 0.2, so the zero opacity left behind does not keep the menu
            // invisible.
            await Task.WhenAny(InternalMenu.FadeTo(0, 200, Easing.SinInOut));
            InternalMenu.IsVisible = !InternalMenu.IsVisible;
        }
        void btnDone_Clicked(object sender, EventArgs e)
        {
            FillDone();
        }
        void btnDelivery_Clicked(object sender, EventArgs e)
        {
            FillDelivery();
        }
        void btnRejected_Clicked(object sender, EventArgs e)
        {
            FillRejected();
        }
        void btnFailed_Clicked(object sender, EventArgs e)
        {
            FillFailed();
        }
        void btnReturned_Clicked(object sender, EventArgs e)
        {
            FillReturned();
        }
        void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            FillCheckIn();
        }
        void btnCOD_Clicked(object sender, EventArgs e)
        {
            FillCOD();
        }
        /// <summary>
        /// Sets the shared scan action to "CheckOutAll" before pushing the missing-pieces page onto
        /// the main page's navigation stack rather than as a modal.
        /// </summary>
        private async void btnMissingPieces_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedAction = "CheckOutAll";
            await Application.Current.MainPage.Navigation.PushAsync(new MissingPeicesPage());
            // DoNotLoad is raised only after the push has completed.
            SharedClass.DoNotLoad = true;
        }
        /// <summary>
        /// Accepts one task. The row's item is used only for its id: a fresh copy is fetched and
        /// saved with status 2, and the row is removed only when Edit returns a result.
        /// </summary>
        private async void btnAcceptTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
            var pickupDelivery = await deliveryModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            pickupDelivery.PickupDeliveryStatusId = 2;
            pickupDelivery = await deliveryModel.Edit(pickupDelivery);
            if (pickupDelivery != null)
            {
                // The bound row object is the one removed, since the fetched copy is a separate
                // instance.
                deliveryModel.RemoveItem(pickupDeliveryTemp);
            }
            // Counts are refreshed for type 2, category 1 whether or not the edit succeeded, and
            // the loading overlay is hidden afterwards.
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            Loading.IsVisible = false;
        }
        /// <summary>
        /// Rejects one task in the same way as accept, saving status 5 instead.
        /// </summary>
        private async void btnRejectTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
            var pickupDelivery = await deliveryModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            pickupDelivery.PickupDeliveryStatusId = 5;
            pickupDelivery = await deliveryModel.Edit(pickupDelivery);
            if (pickupDelivery != null)
            {
                deliveryModel.RemoveItem(pickupDeliveryTemp);
            }
            var excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            Loading.IsVisible = false;
        }
        /// <summary>
        /// Opens the scan page for one task. The flag makes a second tap return at once while the
        /// first is still awaiting the push.
        /// </summary>
        private async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            if (isbtnScanTaskClicked == true)
            {
                return;
            }
            try
            {
                isbtnScanTaskClicked = true;
                // The shared scanned code is cleared so a code from an earlier scan is not carried
                // into this one. The tapped task and the order ids of every row in Items are
                // published through SharedClass.
                SharedClass.ScannedCode = "";
                SelectedPickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
                SharedClass.SelectedPickupDeliveryTemp = SelectedPickupDeliveryTemp;
                SharedClass.OrderIdsShared = deliveryModel.Items.Select(d => d.OrderId).ToList();
                // The scan action follows the tab: "CheckOut", "Delivery", or
                // "CheckInNotDelivered" for Check In. On any other tab, the action left from the
                // previous scan stays.
                if (SelectedTab == "CheckOut")
                {
                    SharedClass.ScannedAction = "CheckOut";
                }
                else if (SelectedTab == "Delivery")
                {
                    SharedClass.ScannedAction = "Delivery";
                }
                else if (SelectedTab == "CheckIn")
                {
                    SharedClass.ScannedAction = "CheckInNotDelivered";
                }
                await Navigation.PushModalAsync(new ScanPage());
                SharedClass.DoNotLoad = true;
            }
            finally
            {
                // Resetting in finally keeps the button usable even if the push throws.
                isbtnScanTaskClicked = false;
            }
        }
        /// <summary>
        /// Opens the failure page for one task. That page takes a list, so the tapped task is
        /// wrapped as a one-item list; the guard flag blocks repeat taps while the push is awaited.
        /// </summary>
        private async void btnFailedTask_Clicked(object sender, EventArgs e)
        {
            if (isbtnFailedTaskClicked == true)
            {
                return;
            }
            try
            {
                isbtnFailedTaskClicked = true;
                Loading.IsVisible = true;
                var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
                var pickupDelivery = new List<PickupDelivery>();
                pickupDelivery.Add(pickupDeliveryTemp);
                await Navigation.PushModalAsync(new FailurePage(pickupDelivery));
                Loading.IsVisible = false;
            }
            finally
            {
                isbtnFailedTaskClicked = false;
            }
        }
        /// <summary>
        /// Shows a task on the map. Type 1 targets the shipper and type 2 the consignee, each as
        /// "city, street, building" with a "name: contact" label; any other type leaves both unset.
        /// </summary>
        private async void btnGeoLocation_Clicked(object sender, EventArgs e)
        {
            // DoNotLoad is raised before this push, whereas the scan handlers raise it after
            // theirs.
            SharedClass.DoNotLoad = true;
            var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;

            var mapPage = new MapPage();
            mapPage.PickupDelivery = pickupDeliveryTemp;
            if (pickupDeliveryTemp.PickupDeliveryTypeId == 1)
            {
                mapPage.DestinationAddress = pickupDeliveryTemp.ShipperAddressCity + ", " + pickupDeliveryTemp.ShipperAddressStreet + ", " + pickupDeliveryTemp.ShipperAddressBuilding;
                mapPage.DestinationName = pickupDeliveryTemp.ShipperName + ": " + pickupDeliveryTemp.ShipperContactName;
            }
            else if (pickupDeliveryTemp.PickupDeliveryTypeId == 2)
            {
                mapPage.DestinationAddress = pickupDeliveryTemp.ConsigneeAddressCity + ", " + pickupDeliveryTemp.ConsigneeAddressStreet + ", " + pickupDeliveryTemp.ConsigneeAddressBuilding;
                mapPage.DestinationName = pickupDeliveryTemp.ConsigneeName + ": " + pickupDeliveryTemp.ConsigneeContactName;
            }
            await Navigation.PushModalAsync(mapPage);

            // PushModalAsync completes once the map page is shown, so the current tab reloads
            // while the map is open, not after it closes.
            FillData();
        }
        /// <summary>
        /// The phone number comes from the button's ClassId, as it does for the chat button below.
        /// </summary>
        private void btnCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                PhoneDialer.Open((((Button)sender).ClassId));
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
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
        [Obsolete]
        private void btnChat_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new System.Uri("whatsapp://send?phone=" + (((Button)sender).ClassId)));
            }
            catch (ArgumentNullException anEx)
            {
                //nothing to do
            }
        }
        /// <summary>
        /// Accepts every new task of the day at once. The query selects type 2, status 1, category
        /// 1 tasks of the current employee whose assign date, written as dd-MM-yyyy, starts with
        /// the selected date in the same format, which matches exactly that day.
        /// </summary>
        private async void btnAcceptAllTasks_Clicked(object sender, EventArgs e)
        {
            var query = string.Format("PickupDeliveryTypeId = {0} AND PickupDeliveryStatusId = {1} AND PickupDeliveryCategoryId = {2} AND EmployeeId = {3} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ", 2, 1, 1, ZenvoNo.Mobile.Classes.SharedClass.CurrentEmployee.EmployeeId.ToString());
            var pickupDelivery = await deliveryModel.Get(query);
            // The Select sets status 2 on each fetched object in place and returns those same
            // objects for EditList.
            pickupDelivery = pickupDelivery.Select(x => { x.PickupDeliveryStatusId = 2; return x; }).ToList();
            pickupDelivery = await deliveryModel.EditList(pickupDelivery);
            // Only when EditList returns a result are the list emptied, paging and bin filter
            // reset and counts refreshed; no items are reloaded here.
            if (pickupDelivery != null)
            {
                deliveryModel.RemoveAllItems();
                deliveryModel.Last = "";
                deliveryModel.BinsId = 0;
                deliveryModel.Pagination.page = 1;
                var excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = 2;
                excuteParameter.PickupDeliveryCategoryId = 1;

                await deliveryModel.GetCountAllNew(excuteParameter);
                UpdateCountAll();
            }
        }
        /// <summary>
        /// Rejects every new task of the day with status 5, using the same query as accept-all. On
        /// success this path empties the list and refreshes counts, but leaves Last, BinsId and the
        /// page as they were.
        /// </summary>
        private async void btnRejectAllTasks_Clicked(object sender, EventArgs e)
        {
            var query = string.Format("PickupDeliveryTypeId = {0} AND PickupDeliveryStatusId = {1} AND PickupDeliveryCategoryId = {2} AND EmployeeId = {3} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ", 2, 1, 1, ZenvoNo.Mobile.Classes.SharedClass.CurrentEmployee.EmployeeId.ToString());
            var pickupDelivery = await deliveryModel.Get(query);
            pickupDelivery = pickupDelivery.Select(x => { x.PickupDeliveryStatusId = 5; return x; }).ToList();
            pickupDelivery = await deliveryModel.EditList(pickupDelivery);
            if (pickupDelivery != null)
            {
                deliveryModel.RemoveAllItems();
                var excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = 2;
                excuteParameter.PickupDeliveryCategoryId = 1;

                await deliveryModel.GetCountAllNew(excuteParameter);
                UpdateCountAll();
            }
        }
        /// <summary>
        /// Scans a whole group. The group goes to SharedClass, its BinsId becomes the model's bin
        /// filter, and the group's items load with request Type "Shipper".
        /// </summary>
        private async void btnScanTaskGroup_Clicked(object sender, EventArgs e)
        {
            if (isbtnScanTaskGroupClicked == true)
            {
                return;
            }
            try
            {
                isbtnScanTaskGroupClicked = true;
                SharedClass.ScannedCode = "";
                var pickupDeliveryGroupTemp = (PickupDeliveryGroup)((Button)sender).BindingContext;
                SharedClass.pickupDeliveryGroupShared = pickupDeliveryGroupTemp;
                deliveryModel.Last = "";
                deliveryModel.BinsId = pickupDeliveryGroupTemp.BinsId;
                deliveryModel.Pagination.page = 1;
                var excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "Shipper";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = 2;
                excuteParameter.PickupDeliveryCategoryId = 1;
                await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
                // The order ids are taken from the items just loaded, so they belong to the tapped
                // group.
                SharedClass.OrderIdsShared = deliveryModel.Items.Select(d => d.OrderId).ToList();
                // The scan page opens only for a type 2 group on the CheckOut tab, with action
                // "CheckOutAll"; otherwise the tap only loads the group's items.
                if (pickupDeliveryGroupTemp.PickupDeliveryTypeId == 2 && SelectedTab == "CheckOut")
                {
                    SharedClass.ScannedAction = "CheckOutAll";
                    await Navigation.PushModalAsync(new ScanPage());
                    SharedClass.DoNotLoad = true;
                }
            }
            finally
            {
                isbtnScanTaskGroupClicked = false;
            }
        }
        /// <summary>
        /// Switches grouping to the checked radio button's value, 0, 1 or 2, which is copied into
        /// the model's TypeId before the groups reload for type 2, category 1; any other value does
        /// nothing.
        /// </summary>
        private async void PickupDeliveryType_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var radioButton = (RadioButton)sender;
            // CheckedChanged also fires for the button being unchecked; this test lets only the
            // newly checked one trigger a reload.
            if (radioButton.IsChecked)
            {
                if (radioButton.Value.ToString() == "0")
                {
                    deliveryModel.Last = "";
                    deliveryModel.TypeId = 0;
                    deliveryModel.BinsId = 0;
                    deliveryModel.Pagination.page = 1;
                    var excuteParameter = new ExcuteParameter();
                    excuteParameter.Type = "";
                    excuteParameter.Date = SharedClass.SelectedDate;
                    excuteParameter.PickupDeliveryTypeId = 2;
                    excuteParameter.PickupDeliveryCategoryId = 1;

                    // The list is emptied before the group load, so old rows do not mix with the
                    // new groups.
                    deliveryModel.RemoveAllItems();
                    await deliveryModel.ExecuteLoadItemsGroupCommandNew(excuteParameter);
                }
                else if (radioButton.Value.ToString() == "1")
                {
                    deliveryModel.Last = "";
                    deliveryModel.TypeId = 1;
                    deliveryModel.BinsId = 0;
                    deliveryModel.Pagination.page = 1;
                    var excuteParameter = new ExcuteParameter();
                    excuteParameter.Type = "";
                    excuteParameter.Date = SharedClass.SelectedDate;
                    excuteParameter.PickupDeliveryTypeId = 2;
                    excuteParameter.PickupDeliveryCategoryId = 1;

                    deliveryModel.RemoveAllItems();
                    await deliveryModel.ExecuteLoadItemsGroupCommandNew(excuteParameter);
                }
                else if (radioButton.Value.ToString() == "2")
                {
                    deliveryModel.Last = "";
                    deliveryModel.TypeId = 2;
                    deliveryModel.BinsId = 0;
                    deliveryModel.Pagination.page = 1;
                    var excuteParameter = new ExcuteParameter();
                    excuteParameter.Type = "";
                    excuteParameter.Date = SharedClass.SelectedDate;
                    excuteParameter.PickupDeliveryTypeId = 2;
                    excuteParameter.PickupDeliveryCategoryId = 1;

                    deliveryModel.RemoveAllItems();
                    await deliveryModel.ExecuteLoadItemsGroupCommandNew(excuteParameter);
                }
            }
        }
    }
}
