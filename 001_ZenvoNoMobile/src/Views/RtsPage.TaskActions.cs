/*
 * Handles the button taps on the RTS page for single tasks, for task groups (bins) and for the
 * whole list: accept, reject, scan, mark failed and view. Most handlers take the tapped row from
 * the button's BindingContext and load current records through rtsModel. They then set
 * PickupDeliveryStatusId, save with Edit or EditList, remove the affected rows and refresh the
 * counters. Counters are refreshed either by GetCountAllNew or by adjusting the totals directly,
 * and in both cases UpdateCountAll follows. Scan handlers save nothing; they fill SharedClass
 * fields, push ScanPage modally and then set DoNotLoad. Handlers that act on one group first reset
 * rtsModel paging (Last, BinsId, page 1) and reload that bin's tasks with Type "Shipper".
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using Plugin.SimpleAudioPlayer;
using Enums = SharedLib.Enums;
using System;
using System.Linq;

namespace ZenvoNo.Mobile.Views
{
    public partial class RtsPage : ContentPage
    {
        /// <summary>
        /// Accepts one task. It re-fetches the record by id instead of saving the bound copy,
        /// writes status 2 and saves. The row is removed only when Edit returns non-null, but the
        /// counts are refreshed either way.
        /// </summary>
        private async void btnAcceptTask_Clicked(object sender, EventArgs e)
        {
            // The overlay stays up until the count refresh at the end has completed.
            Loading.IsVisible = true;

            // The button lives in a row template, so its BindingContext is that row's
            // PickupDelivery; this same instance is later passed to RemoveItem.
            PickupDelivery pickupDeliveryTemp = ((sender as Button).BindingContext as PickupDelivery);

            PickupDelivery pickupDeliveryTemp2 = await rtsModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            pickupDeliveryTemp2.PickupDeliveryStatusId = 2;

            pickupDeliveryTemp2 = await rtsModel.Edit(pickupDeliveryTemp2);

            if (pickupDeliveryTemp2 != null)
            {
                // Removes the bound list instance, not the fetched copy, so RemoveItem gets the
                // object the list actually holds.
                rtsModel.RemoveItem(pickupDeliveryTemp);
            }

            // Count refresh uses the selected date with pickup type and pickup category;
            // GetCountAllNew reloads the totals and UpdateCountAll shows them.
            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
            excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
            await rtsModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Same flow as single accept, except the status written is 5.
        /// </summary>
        private async void btnRejectTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            PickupDelivery pickupDeliveryTemp = ((sender as Button).BindingContext as PickupDelivery);

            PickupDelivery pickupDeliveryTemp2 = await rtsModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            pickupDeliveryTemp2.PickupDeliveryStatusId = 5;
            pickupDeliveryTemp2 = await rtsModel.Edit(pickupDeliveryTemp2);

            if (pickupDeliveryTemp2 != null)
            {
                rtsModel.RemoveItem(pickupDeliveryTemp);
            }

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
            excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
            await rtsModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Opens the scanner for one task. isbtnScanTaskClicked drops extra taps while the modal
        /// push is still awaited, and the finally clears the flag even if navigation throws.
        /// </summary>
        private async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            if (isbtnScanTaskClicked)
                return;
            try
            {
                isbtnScanTaskClicked = true;

                // Cleared before opening the scanner so a code from an earlier scan is not carried
                // into this one.
                SharedClass.ScannedCode = "";

                SelectedPickupDeliveryTemp = ((sender as Button).BindingContext as PickupDelivery);
                SharedClass.SelectedPickupDeliveryTemp = SelectedPickupDeliveryTemp;



                // Hands over a snapshot of the order ids of every row loaded now, together with
                // the selected task.
                SharedClass.OrderIdsShared = rtsModel.Items.Select(d => d.OrderId).ToList();
                // The action name follows the active tab; on any other tab ScannedAction keeps its
                // previous value.
                if (SelectedTab == "CheckOut")
                {
                    SharedClass.ScannedAction = "CheckOutRTS";
                }
                else if (SelectedTab == "CheckIn")
                {
                    SharedClass.ScannedAction = "CheckInRTS";
                }


                await Navigation.PushModalAsync(new ScanPage());
                // Set only after the modal push has completed.
                SharedClass.DoNotLoad = true;
            }
            finally
            {
                isbtnScanTaskClicked = false;
            }
        }

        /// <summary>
        /// Accepts, in one batch, every pending pickup of the current employee in Pickup or
        /// Un_Assigned category that is assigned on the selected date, by writing CheckOut.
        /// </summary>
        private async void btnAcceptAllTasks_Clicked(object sender, EventArgs e)
        {
            // The filter goes to rtsModel.Get as text. The day matches when the record's
            // AssignDateTime date, formatted as two-digit day, two-digit month and four-digit year
            // joined by dashes, starts with the selected date formatted the same way.
            var a = $"PickupDeliveryTypeId = {(int)Enums.PickupDeliveryTypes.Pickup} AND PickupDeliveryStatusId = {(int)Enums.RtsStatus.Pending} AND (PickupDeliveryCategoryId = {(int)Enums.RtsType.Pickup} OR PickupDeliveryCategoryId = {(int)Enums.RtsType.Un_Assigned} ) AND EmployeeId = {SharedClass.CurrentEmployee.EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";

            var pickupDeliveries = await rtsModel.Get(a);
            // The Select lambda changes each fetched object in place and returns it; ToList makes
            // it run before EditList is called.
            pickupDeliveries = pickupDeliveries.Select(x => { x.PickupDeliveryStatusId = (int)Enums.RtsStatus.CheckOut; return x; }).ToList();
            pickupDeliveries = await rtsModel.EditList(pickupDeliveries);
            if (pickupDeliveries != null)
            {
                // On success the whole list is cleared and paging reset (empty Last, BinsId 0,
                // page 1) so the next load starts from the beginning.
                rtsModel.RemoveAllItems();

                rtsModel.Last = "";
                rtsModel.BinsId = 0;
                rtsModel.Pagination.page = 1;


                ExcuteParameter excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
                excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
                await rtsModel.GetCountAllNew(excuteParameter);
                UpdateCountAll();
            }


        }

        /// <summary>
        /// Reject-all version of the batch above. It uses the same filter and writes Rejected, but
        /// leaves Last, BinsId and page unchanged after clearing the list.
        /// </summary>
        private async void btnRejectAllTasks_Clicked(object sender, EventArgs e)
        {
            var a = $"PickupDeliveryTypeId = {(int)Enums.PickupDeliveryTypes.Pickup} AND PickupDeliveryStatusId = {(int)Enums.RtsStatus.Pending} AND (PickupDeliveryCategoryId = {(int)Enums.RtsType.Pickup} OR PickupDeliveryCategoryId = {(int)Enums.RtsType.Un_Assigned})  AND EmployeeId = {SharedClass.CurrentEmployee.EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";
            var pickupDeliveries = await rtsModel.Get(a);
            pickupDeliveries = pickupDeliveries.Select(x => { x.PickupDeliveryStatusId = (int)Enums.RtsStatus.Rejected; return x; }).ToList();
            pickupDeliveries = await rtsModel.EditList(pickupDeliveries);
            if (pickupDeliveries != null)
            {
                rtsModel.RemoveAllItems();
                ExcuteParameter excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
                excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
                await rtsModel.GetCountAllNew(excuteParameter);
                UpdateCountAll();
            }
        }

        /// <summary>
        /// Scan for a whole group. It loads the group's tasks first so that OrderIdsShared holds
        /// that bin's orders rather than the rows shown before.
        /// </summary>
        private async void btnScanTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup SelectedPickupDeliveryGroupTemp;
            if (isbtnScanTaskGroupClicked)
                return;
            try
            {
                isbtnScanTaskGroupClicked = true;

                SharedClass.ScannedCode = "";

                SelectedPickupDeliveryGroupTemp = ((sender as Button).BindingContext as PickupDeliveryGroup);
                SharedClass.pickupDeliveryGroupShared = SelectedPickupDeliveryGroupTemp;
                rtsModel.Last = "";
                // BinsId restricts the next load to this group's bin.
                rtsModel.BinsId = SelectedPickupDeliveryGroupTemp.BinsId;
                rtsModel.Pagination.page = 1;


                ExcuteParameter excuteParameter = new ExcuteParameter();
                excuteParameter.Type = "Shipper";
                excuteParameter.Date = SharedClass.SelectedDate;
                excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
                excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;

                // Loads with Type "Shipper" and the bin and page set above, passing both flags as
                // false.
                await rtsModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);

                SharedClass.OrderIdsShared = rtsModel.Items.Select(d => d.OrderId).ToList();
                // Only a pickup group on the CheckOut tab opens the scanner; otherwise the items
                // are reloaded but no page opens.
                if (SelectedPickupDeliveryGroupTemp.PickupDeliveryTypeId == (int)SharedLib.Enums.PickupDeliveryTypes.Pickup && SelectedTab == "CheckOut")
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
        /// Opens FailurePage for every row loaded now, passing new PickupDelivery objects that
        /// carry only the id.
        /// </summary>
        private async void btnFailedAllTasks_Clicked(object sender, EventArgs e)
        {
            var SelectedPickupDeliveryGroupTemp = rtsModel.Items;

            var SelectedPickupDeliveryGroupTemp2 = SelectedPickupDeliveryGroupTemp.Select(a => new PickupDelivery { PickupDeliveryId = a.PickupDeliveryId }).ToList();


            await Navigation.PushModalAsync(new FailurePage(SelectedPickupDeliveryGroupTemp2));



        }

        /// <summary>
        /// Accepts a group. It loads the bin's tasks into objList, marks each one CheckOut and
        /// saves them together.
        /// </summary>
        private async void btnAcceptTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup SelectedPickupDeliveryGroupTemp2;

            SelectedPickupDeliveryGroupTemp2 = ((sender as Button).BindingContext as PickupDeliveryGroup);
            rtsModel.Last = "";
            rtsModel.BinsId = SelectedPickupDeliveryGroupTemp2.BinsId;
            rtsModel.Pagination.page = 1;


            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Shipper";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
            excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
            await rtsModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);


            // objList holds what the load just above fetched; each object is changed in place.
            rtsModel.objList = rtsModel.objList.Select(x => { x.PickupDeliveryStatusId = (int)Enums.RtsStatus.CheckOut; return x; }).ToList();


            var pickupDeliveries = await rtsModel.EditList(rtsModel.objList);

            // Counters are adjusted locally instead of refetched. For example, 4 saved tasks with
            // TotalPending 10 and TotalCheckOut 3 give 6 and 7. Nothing changes when the save
            // returns null or an empty list.
            if (pickupDeliveries != null && pickupDeliveries.Count > 0)
            {
                rtsModel.RemoveItemGroup(SelectedPickupDeliveryGroupTemp2);
                rtsModel.TotalPending -= pickupDeliveries.Count();
                rtsModel.TotalCheckOut += pickupDeliveries.Count();
                UpdateCountAll();
            }

        }

        /// <summary>
        /// Group reject: same steps as group accept, but it writes Rejected and moves the saved
        /// count from TotalPending into TotalRejected.
        /// </summary>
        private async void btnRejectTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup pickupDeliveryGroupTemp = ((sender as Button).BindingContext as PickupDeliveryGroup);

            rtsModel.Last = "";
            rtsModel.BinsId = pickupDeliveryGroupTemp.BinsId;
            rtsModel.Pagination.page = 1;


            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Shipper";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
            excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;
            await rtsModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);





            rtsModel.objList = rtsModel.objList.Select(x => { x.PickupDeliveryStatusId = (int)Enums.RtsStatus.Rejected; return x; }).ToList();
            var pickupDeliveries = await rtsModel.EditList(rtsModel.objList);

            if (pickupDeliveries != null && pickupDeliveries.Count > 0)
            {
                rtsModel.RemoveItemGroup(pickupDeliveryGroupTemp);
                rtsModel.TotalPending -= pickupDeliveries.Count();
                rtsModel.TotalRejected += pickupDeliveries.Count();
                UpdateCountAll();
            }
        }


        /// <summary>
        /// Switches from the group list to the item list and loads the tapped group's tasks;
        /// btnBackToListGroup becomes visible to return.
        /// </summary>
        private async void btnViewTaskGroup_Clicked(object sender, EventArgs e)
        {
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = true;



            var pickupDeliveryGroup = ((sender as Button).BindingContext as PickupDeliveryGroup);

            rtsModel.Last = "";
            rtsModel.BinsId = pickupDeliveryGroup.BinsId;
            rtsModel.Pagination.page = 1;

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Shipper";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup;
            excuteParameter.PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup;

            await rtsModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);


        }

        /// <summary>
        /// Shows the group list again; the items loaded for the viewed group stay in rtsModel.
        /// </summary>
        private void btnBackToListGroup_Clicked(object sender, EventArgs e)
        {
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = false;
        }

        /// <summary>
        /// A tap on the main grid closes the internal menu.
        /// </summary>
        private void MainGridTapped(object sender, EventArgs e)
        {
            InternalMenu.IsVisible = false;
        }

        /// <summary>
        /// Opens the bulk scanner only on the Delivery tab; on any other tab the only effect is
        /// clearing ScannedCode.
        /// </summary>
        private async void btnBulkScan_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedCode = "";

            if (SelectedTab == "Delivery")
            {
                SharedClass.ScannedAction = "Delivery";

                await Navigation.PushModalAsync(new ScanPage());
                SharedClass.DoNotLoad = true;

            }
        }

        /// <summary>
        /// Passes the tap straight to FillRejected.
        /// </summary>
        private void btnRejected_Clicked(object sender, EventArgs e)
        {
            FillRejected();
        }
    }
}
