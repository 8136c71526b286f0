/*
 * Handles the transfer page's task buttons. They open the scanner for one task, a task group or a
 * bulk check-in, accept or reject every pending task or one group, send the loaded tasks to the
 * failure page, and switch between the group list and the item list. Inputs for ScanPage travel
 * through static SharedClass fields (ScannedCode, ScannedAction, OrderIdsShared and the selected
 * task or group), which are set just before the modal is pushed; DoNotLoad is raised afterwards.
 * Group actions first reload transferModel for the group's bin from page 1, then edit
 * transferModel.objList and adjust the counters before calling UpdateCountAll.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Views;
using System;
using System.Linq;
using ZXing.Net.Mobile.Forms;

namespace ZenvoNo.Mobile.Views
{
    public partial class TransferPage : ContentPage
    {
        private async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            // This is a re-entry guard: a second tap while the first is still awaiting the modal
            // push returns at once. The finally block clears the flag even when the cast or
            // navigation throws, so the button does not stay locked.
            if (isbtnScanTaskClicked == true) { return; }
            try
            {
                isbtnScanTaskClicked = true;
                SharedClass.ScannedCode = "";
                // The tapped button's BindingContext is the task of its list row; the cast throws
                // if the sender or its context is anything else.
                var Obj = (PickupDelivery)((Button)sender).BindingContext;
                SelectedPickupDeliveryTemp = Obj;
                // ScanPage is built without arguments, so the selected task and the order ids
                // below reach it only through SharedClass.
                SharedClass.SelectedPickupDeliveryTemp = SelectedPickupDeliveryTemp;

                // These are the order ids of every item currently loaded in transferModel, not
                // just the tapped task.
                SharedClass.OrderIdsShared = transferModel.Items.Select(d => d.OrderId).ToList();

                // Any tab other than CheckOut or CheckIn leaves ScannedAction with whatever value
                // an earlier action set.
                if (SelectedTab == "CheckOut")
                    SharedClass.ScannedAction = "CheckOutTransfer";
                else if (SelectedTab == "CheckIn")
                    SharedClass.ScannedAction = "CheckInTransfer";

                await this.Navigation.PushModalAsync(new ScanPage());
                // DoNotLoad is raised only after the push completes; if PushModalAsync throws, it
                // stays unchanged.
                SharedClass.DoNotLoad = true;
            }
            finally
            {
                isbtnScanTaskClicked = false;
            }
        }

        private async void btnAcceptAllTasks_Clicked(object sender, EventArgs e)
        {
            // This builds the filter text for transferModel.Get: tasks of type 3 in status 1 for
            // the signed-in employee, assigned on the selected date. The date is compared as
            // dd-MM-yyyy text, so the time of day plays no part.
            string MyWhereClause = "PickupDeliveryTypeId = " + 3.ToString() + " AND PickupDeliveryStatusId = " + 1.ToString() + " AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId;
            MyWhereClause += " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";

            var Items = await transferModel.Get(MyWhereClause);
            // The lambda sets status 2 on each row in place and returns the same object, so Items
            // holds the fetched rows with only the status changed.
            Items = Items.Select(x => { x.PickupDeliveryStatusId = 2; return x; }).ToList();
            Items = await transferModel.EditList(Items);
            // A null reply from EditList leaves the list and the counters as they were.
            if (Items != null)
            {
                // This clears the loaded items and rewinds paging (Last, bin filter, page 1)
                // before the counts are fetched again for the selected date, type 3 and category
                // 1.
                transferModel.RemoveAllItems();
                transferModel.Last = "";
                transferModel.BinsId = 0;
                transferModel.Pagination.page = 1;
                ExcuteParameter ExcuteParameter = new ExcuteParameter();
                ExcuteParameter.Type = "";
                ExcuteParameter.Date = SharedClass.SelectedDate;
                ExcuteParameter.PickupDeliveryTypeId = 3;
                ExcuteParameter.PickupDeliveryCategoryId = 1;
                await transferModel.GetCountAllNew(ExcuteParameter);
                UpdateCountAll();
            }
        }

        private async void btnRejectAllTasks_Clicked(object sender, EventArgs e)
        {
            string MyWhereClause = "PickupDeliveryTypeId = " + 3.ToString() + " AND PickupDeliveryStatusId = " + 1.ToString() + " AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId;
            MyWhereClause += " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";

            var Items = await transferModel.Get(MyWhereClause);
            // This is the same query as accept-all, but status 5 is written instead of 2.
            Items = Items.Select(x => { x.PickupDeliveryStatusId = 5; return x; }).ToList();
            Items = await transferModel.EditList(Items);
            if (Items != null)
            {
                // Unlike accept-all, Last, BinsId and the page number keep their current values
                // here.
                transferModel.RemoveAllItems();
                ExcuteParameter ExcuteParameter = new ExcuteParameter();
                ExcuteParameter.Type = "";
                ExcuteParameter.Date = SharedClass.SelectedDate;
                ExcuteParameter.PickupDeliveryTypeId = 3;
                ExcuteParameter.PickupDeliveryCategoryId = 1;
                await transferModel.GetCountAllNew(ExcuteParameter);
                UpdateCountAll();
            }
        }
        private async void btnScanTaskGroup_Clicked(object sender, EventArgs e)
        {
            // This is the same re-entry guard as the single-task scan, with its own flag, which is
            // cleared in finally.
            if (isbtnScanTaskGroupClicked == true) { return; }
            try
            {
                isbtnScanTaskGroupClicked = true;
                SharedClass.ScannedCode = "";
                var Obj = (PickupDeliveryGroup)((Button)sender).BindingContext;
                SharedClass.pickupDeliveryGroupShared = Obj;
                transferModel.Last = "";
                // The load is filtered to this group's bin and starts again at page 1 with no Last
                // marker.
                transferModel.BinsId = Obj.BinsId;
                transferModel.Pagination.page = 1;
                ExcuteParameter ExcuteParameter = new ExcuteParameter();
                ExcuteParameter.Type = "Shipper";
                ExcuteParameter.Date = SharedClass.SelectedDate;
                ExcuteParameter.PickupDeliveryTypeId = 3;
                ExcuteParameter.PickupDeliveryCategoryId = 1;
                // This must finish before OrderIdsShared is built below, because that list is read
                // from transferModel.Items as this load leaves it.
                await transferModel.ExecuteLoadItemsCommandNew(ExcuteParameter, false, false);
                SharedClass.OrderIdsShared = transferModel.Items.Select(d => d.OrderId).ToList();
                // The scanner opens only for a group of type 3 on the CheckOut tab. In every other
                // case the group's items are still loaded and the shared group and order ids are
                // set, but no page opens.
                if (Obj.PickupDeliveryTypeId == 3)
                {
                    if (SelectedTab == "CheckOut")
                    {
                        SharedClass.ScannedAction = "CheckOutAllTransfer";
                        await this.Navigation.PushModalAsync(new ScanPage());
                        SharedClass.DoNotLoad = true;
                    }
                }
            }
            finally
            {
                isbtnScanTaskGroupClicked = false;
            }
        }
        private async void btnFailedAllTasks_Clicked(object sender, EventArgs e)
        {
            // FailurePage gets fresh PickupDelivery objects that hold only PickupDeliveryId, one
            // for each loaded item; their other fields stay at their defaults.
            var PickupDeliveries = transferModel.Items.Select(a => new PickupDelivery()
            {
                PickupDeliveryId = a.PickupDeliveryId,
            }).ToList();
            await this.Navigation.PushModalAsync(new FailurePage (PickupDeliveries));
        }

        private async void btnAcceptTaskGroup_Clicked(object sender, EventArgs e)
        {
            var Obj = (PickupDeliveryGroup)((Button)sender).BindingContext;
            transferModel.Last = "";
            transferModel.BinsId = Obj.BinsId;
            transferModel.Pagination.page = 1;
            ExcuteParameter ExcuteParameter = new ExcuteParameter();
            ExcuteParameter.Type = "Shipper";
            ExcuteParameter.Date = SharedClass.SelectedDate;
            ExcuteParameter.PickupDeliveryTypeId = 3;
            ExcuteParameter.PickupDeliveryCategoryId = 1;
            // This loads the group's rows; the edit below works on transferModel.objList as this
            // load left it.
            await transferModel.ExecuteLoadItemsCommandNew(ExcuteParameter, false, false);


            // Status 2 is set on each row in place before the whole list is sent to EditList.
            transferModel.objList = transferModel.objList.Select(x => { x.PickupDeliveryStatusId = 2; return x; }).ToList();
            var Items = await transferModel.EditList(transferModel.objList);
            // The counters move by the number of rows EditList returned: with 10 pending and 4
            // rows back, TotalPending becomes 6 and TotalCheckOut rises by 4. An empty or null
            // reply leaves the group in the list and the counters untouched.
            if (Items != null && Items.Count() > 0)
            {            
                transferModel.RemoveItemGroup(Obj);
                transferModel.TotalPending = transferModel.TotalPending - Items.Count();
                transferModel.TotalCheckOut = transferModel.TotalCheckOut + Items.Count();
                UpdateCountAll();
            }
        }

        private async void btnRejectTaskGroup_Clicked(object sender, EventArgs e)
        {
            var Obj = (PickupDeliveryGroup)((Button)sender).BindingContext;
            transferModel.Last = "";
            transferModel.BinsId = Obj.BinsId;
            transferModel.Pagination.page = 1;
            ExcuteParameter ExcuteParameter = new ExcuteParameter();
            ExcuteParameter.Type = "Shipper";
            ExcuteParameter.Date = SharedClass.SelectedDate;
            ExcuteParameter.PickupDeliveryTypeId = 3;
            ExcuteParameter.PickupDeliveryCategoryId = 1;
            await transferModel.ExecuteLoadItemsCommandNew(ExcuteParameter, false, false);

            // This works like accept-group but writes status 5; the returned count moves from
            // TotalPending to TotalRejected instead of TotalCheckOut.
            transferModel.objList = transferModel.objList.Select(x => { x.PickupDeliveryStatusId = 5; return x; }).ToList();
            var Items = await transferModel.EditList(transferModel.objList);
            if (Items != null && Items.Count() > 0)
            {
                transferModel.RemoveItemGroup(Obj); transferModel.TotalPending = transferModel.TotalPending - Items.Count();
                transferModel.TotalRejected = transferModel.TotalRejected + Items.Count();
                UpdateCountAll();
            }
        }
        private async void btnViewTaskGroup_Clicked(object sender, EventArgs e)
        {
            // Visibility switches before the await, so the item list shows whatever transferModel
            // holds until the group's load finishes.
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = true;
            var Obj = (PickupDeliveryGroup)((Button)sender).BindingContext;
            transferModel.Last = "";
            transferModel.BinsId = Obj.BinsId;
            transferModel.Pagination.page = 1;
            ExcuteParameter ExcuteParameter = new ExcuteParameter();
            ExcuteParameter.Type = "Shipper";
            ExcuteParameter.Date = SharedClass.SelectedDate;
            ExcuteParameter.PickupDeliveryTypeId = 3;
            ExcuteParameter.PickupDeliveryCategoryId = 1;
            await transferModel.ExecuteLoadItemsCommandNew(ExcuteParameter, false, false);

        }
        private void btnBackToListGroup_Clicked(object sender, EventArgs e)
        {
            // This only toggles visibility; the group's items stay loaded in transferModel.
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = false;
        }

        private void MainGridTapped(object sender, EventArgs e)
        {
            InternalMenu.IsVisible = false;
        }

        private async void btnBulkScan_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedCode = "";
            // Bulk scan acts only on the CheckIn tab; elsewhere it just clears ScannedCode and
            // opens nothing.
            if (SelectedTab == "CheckIn")
            {
                SharedClass.ScannedAction = "CheckInAllTransfer";
                await this.Navigation.PushModalAsync(new ScanPage());
                SharedClass.DoNotLoad = true;
            }
        }

        private void btnRejected_Clicked(object sender, EventArgs e)
        {
            FillRejected();
        }

    }
}
