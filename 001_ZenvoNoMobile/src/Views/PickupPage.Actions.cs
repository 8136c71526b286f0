/*
 * Event handlers for the pickup task page: tab buttons and FillData route to the per-tab Fill
 * loaders, and action buttons change task statuses through pickupModel. Single-task actions fetch
 * the bound task's record, set a status id, save it, drop the row and refetch the tab counts.
 * Group actions first load one shipper's tasks into the model, then edit them as a list or pass
 * them on. Scan, failure and map actions open modal pages, leaving ScannedAction, ScannedCode,
 * OrderIdsShared and DoNotLoad in SharedClass. Per-button flags stop a second tap from starting
 * another run while the first is still awaiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Views
{
    public partial class PickupPage : ContentPage
    {
        /// <summary>
        /// Reloads whichever tab SelectedTab names by calling that tab's Fill method; a name
        /// outside the seven listed loads nothing.
        /// </summary>
        private async void FillData()
        {
            ExcuteParameter item = new ExcuteParameter();
            item.Type = "";
            item.Date = SharedClass.SelectedDate;
            item.PickupDeliveryTypeId = 1;
            if (SelectedTab == "New")
            {
                FillNew();
            }
            else if (SelectedTab == "Pickup")
            {
                FillPickup();
            }
            else if (SelectedTab == "CheckIn")
            {
                FillCheckIn();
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
            else if (SelectedTab == "Canceled")
            {
                FillCanceled();
            }
        }

        #region Button Status
        private void btnNew_Clicked(object sender, EventArgs e)
        {
            FillNew();
        }
        private void btnPickup_Clicked(object sender, EventArgs e)
        {
            FillPickup();
        }
        /// <summary>
        /// Toggles the pop-up menu, animating it in on show and fading it out on hide.
        /// </summary>
        private async void btnMore_Clicked(object sender, EventArgs e)
        {
            if (!InternalMenu.IsVisible)
            {

                InternalMenu.IsVisible = !InternalMenu.IsVisible;
                // Anchoring at the top-left corner makes the menu grow out from that corner as its
                // scale goes from 0.5 to 1 over 250 ms.
                InternalMenu.AnchorX = 0;
                InternalMenu.AnchorY = 0;
                Animation animation = new Animation(f => InternalMenu.Scale = f, 0.5, 1, Easing.SinInOut);
                // The opacity animation is needed on show because the hide path leaves Opacity at
                // 0, so without it the menu would become visible but stay transparent.
                Animation opacityAnimation = new Animation(f => InternalMenu.Opacity = f, 0.2, 1, Easing.SinInOut);
                animation.Commit(InternalMenu, "popupScaleAnimation", rate: 250, length: 250);
                opacityAnimation.Commit(InternalMenu, "popupFadeAnimation", rate: 250, length: 250);
            }
            else
            {
                // IsVisible is cleared only after the 200 ms fade finishes, so the fade can be
                // seen before the menu leaves the layout.
                await Task.WhenAny(InternalMenu.FadeTo(0, 200, Easing.SinInOut));
                InternalMenu.IsVisible = !InternalMenu.IsVisible;
            }
        }
        private void btnDone_Clicked(object sender, EventArgs e)
        {
            FillDone();
        }
        private void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            FillCheckIn();
        }
        private void btnRejected_Clicked(object sender, EventArgs e)
        {
            FillRejected();
        }
        private void btnFailed_Clicked(object sender, EventArgs e)
        {
            FillFailed();
        }
        private void btnCanceled_Clicked(object sender, EventArgs e)
        {
            FillCanceled();
        }
        #endregion
        #region Main Actions
        /// <summary>
        /// Accepts one task by setting status id 2 on a freshly fetched record and saving it
        /// through Edit. The row leaves the list only when Edit returns a record; when it returns
        /// null the row stays. Counts for type 1 on the selected date are refetched and shown
        /// whether or not the save worked.
        /// </summary>
        private async void btnAcceptTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
            // The edit is made on the record fetched by PickupDeliveryId; the cell's bound object
            // is used afterwards only to find the row to remove.
            PickupDelivery objAccept = await pickupModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            objAccept.PickupDeliveryStatusId = 2;
            objAccept = await pickupModel.Edit(objAccept);
            if (objAccept != null)
            {
                pickupModel.RemoveItem(pickupDeliveryTemp);
            }
            ExcuteParameter item = new ExcuteParameter();
            item.Type = "";
            item.Date = SharedClass.SelectedDate;
            item.PickupDeliveryTypeId = 1;
            await pickupModel.GetCountAllNew(item);
            UpdateCountAll();
            Loading.IsVisible = false;
        }
        /// <summary>
        /// Same flow as accepting a single task, but the status id saved is 5.
        /// </summary>
        private async void btnRejectTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            var pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
            PickupDelivery objReject = await pickupModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            objReject.PickupDeliveryStatusId = 5;
            objReject = await pickupModel.Edit(objReject);
            if (objReject != null)
            {
                pickupModel.RemoveItem(pickupDeliveryTemp);
            }
            ExcuteParameter item = new ExcuteParameter();
            item.Type = "";
            item.Date = SharedClass.SelectedDate;
            item.PickupDeliveryTypeId = 1;
            await pickupModel.GetCountAllNew(item);
            UpdateCountAll();
            Loading.IsVisible = false;
        }
        /// <summary>
        /// Opens the scanner for one task: clears ScannedCode, remembers the tapped task in
        /// SelectedPickupDeliveryTemp and publishes the order ids of every listed task.
        /// ScannedAction is set only on the Pickup and CheckIn tabs; on other tabs it keeps its
        /// earlier value.
        /// </summary>
        private async void btnScanTask_Clicked(object sender, EventArgs e)
        {
            // A second tap while the first run awaits returns at once. The flag clears as soon as
            // the push completes, so it covers the push itself rather than the time the scan page
            // stays open.
            if (isbtnScanTaskClicked) return;
            try
            {
                isbtnScanTaskClicked = true;
                SharedClass.ScannedCode = "";
                SelectedPickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;
                SharedClass.OrderIdsShared = pickupModel.Items.Select(d => d.OrderId).ToList();
                if (SelectedTab == "Pickup")
                {
                    SharedClass.ScannedAction = "Pickup";
                }
                else if (SelectedTab == "CheckIn")
                {
                    SharedClass.ScannedAction = "CheckIn";
                }
                await Navigation.PushModalAsync(new ScanPage());
                // DoNotLoad is a shared flag that appearance handlers such as RtsPage.OnAppearing
                // read to skip one reload.
                SharedClass.DoNotLoad = true;
            }
            finally
            {
                isbtnScanTaskClicked = false;
            }
        }
        /// <summary>
        /// FailurePage takes a list, so the single task is wrapped in a one-item list; the group
        /// and all-tasks handlers pass longer lists to the same page.
        /// </summary>
        private async void btnFailedTask_Clicked(object sender, EventArgs e)
        {
            if (isbtnFailedTaskClicked) return;
            try
            {
                isbtnFailedTaskClicked = true;
                Loading.IsVisible = true;
                var item = (PickupDelivery)((Button)sender).BindingContext;
                List<PickupDelivery> selectedItems = new List<PickupDelivery>();
                selectedItems.Add(item);
                await Navigation.PushModalAsync(new FailurePage(selectedItems));
                Loading.IsVisible = false;
            }
            finally
            {
                isbtnFailedTaskClicked = false;
            }
        }
        /// <summary>
        /// Opens the map for the tapped task. Type 1 aims at the shipper and type 2 at the
        /// consignee, giving an address like "City, Street, Building" and a name like "Shipper:
        /// Contact". Any other type leaves both unset. After the push completes, FillData reloads
        /// the current tab.
        /// </summary>
        private async void btnGeoLocation_Clicked(object sender, EventArgs e)
        {
            SharedClass.DoNotLoad = true;
            PickupDelivery item = (PickupDelivery)((Button)sender).BindingContext;
            var page = new MapPage();
            page.PickupDelivery = item;
            if (item.PickupDeliveryTypeId == 1)
            {
                page.DestinationAddress = item.ShipperAddressCity + ", " + item.ShipperAddressStreet + ", " + item.ShipperAddressBuilding;
                page.DestinationName = item.ShipperName + ": " + item.ShipperContactName;
            }
            else if (item.PickupDeliveryTypeId == 2)
            {
                page.DestinationAddress = item.ConsigneeAddressCity + ", " + item.ConsigneeAddressStreet + ", " + item.ConsigneeAddressBuilding;
                page.DestinationName = item.ConsigneeName + ": " + item.ConsigneeContactName;
            }
            await Navigation.PushModalAsync(page);
            FillData();
        }
        private void btnCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The number comes from the button's ClassId. Every exception is caught and
                // ignored, so a missing number or a device without a dialer makes the tap do
                // nothing.
                var phoneNumber = ((Button)sender).ClassId;
                PhoneDialer.Open(phoneNumber);
            }
            catch (ArgumentNullException)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
        [Obsolete]
        private void btnChat_Clicked(object sender, EventArgs e)
        {
            try
            {
                var phone = ((Button)sender).ClassId;
                // The phone from ClassId is appended as is to a WhatsApp send URI; only
                // ArgumentNullException is caught here.
                Device.OpenUri(new Uri("whatsapp://send?phone=" + phone));
            }
            catch (ArgumentNullException)
            {
            }
        }
        #endregion
        #region Operation On Group
        /// <summary>
        /// Accepts every task matching the filter below by setting status id 2 on each and saving
        /// them with EditList. When EditList returns a list, the group list is cleared, the model's
        /// Last, ShipperId and page are reset, and counts are refetched with category 1.
        /// </summary>
        private async void btnAcceptAllTasks_Clicked(object sender, EventArgs e)
        {
            if (isbtnAcceptAllTasksClicked) return;
            try
            {
                isbtnAcceptAllTasksClicked = true;
                Loading.IsVisible = true;

                // The filter text selects type 1, status 1 and the current employee's tasks. Both
                // dates are formatted as day-month-year, so a task assigned at any time on the
                // selected day matches.
                var sql = "PickupDeliveryTypeId = 1 AND PickupDeliveryStatusId = 1 AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId.ToString() +
                    " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";
                List<PickupDelivery> items = await pickupModel.Get(sql);
                // Select changes each item in place and returns it; ToList forces that to run
                // before the list is saved.
                items = items.Select(x =>
                {
                    x.PickupDeliveryStatusId = 2;
                    return x;
                }).ToList();
                items = await pickupModel.EditList(items);
                if (items != null)
                {
                    pickupModel.RemoveAllItemsGroup();
                    pickupModel.Last = "";
                    pickupModel.ShipperId = 0;
                    pickupModel.Pagination.page = 1;

                    ExcuteParameter item = new ExcuteParameter();
                    item.Type = "";
                    item.Date = SharedClass.SelectedDate;
                    item.PickupDeliveryTypeId = 1;
                    item.PickupDeliveryCategoryId = 1;
                    await pickupModel.GetCountAllNew(item);
                    UpdateCountAll();
                }
                Loading.IsVisible = false;
            }
            finally
            {
                isbtnAcceptAllTasksClicked = false;
            }
        }
        /// <summary>
        /// Same query as accepting all, but saves status id 5; on success it clears the group list
        /// and refetches counts, leaving the model's paging fields as they are.
        /// </summary>
        private async void btnRejectAllTasks_Clicked(object sender, EventArgs e)
        {
            if (isbtnRejectAllTasksClicked) return;
            try
            {
                isbtnRejectAllTasksClicked = true;
                Loading.IsVisible = true;

                var sql = "PickupDeliveryTypeId = 1 AND PickupDeliveryStatusId = 1 AND EmployeeId = " + SharedClass.CurrentEmployee.EmployeeId.ToString() +
                    " AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";
                List<PickupDelivery> items = await pickupModel.Get(sql);
                items = items.Select(x =>
                {
                    x.PickupDeliveryStatusId = 5;
                    return x;
                }).ToList();
                items = await pickupModel.EditList(items);
                if (items != null)
                {
                    pickupModel.RemoveAllItemsGroup();
                    ExcuteParameter item = new ExcuteParameter();
                    item.Type = "";
                    item.Date = SharedClass.SelectedDate;
                    item.PickupDeliveryTypeId = 1;
                    item.PickupDeliveryCategoryId = 1;
                    await pickupModel.GetCountAllNew(item);
                    UpdateCountAll();
                }
                Loading.IsVisible = false;
            }
            finally
            {
                isbtnRejectAllTasksClicked = false;
            }
        }
        /// <summary>
        /// Loads the tapped shipper's type 1, category 1 tasks for the selected date and that
        /// shipper's city, then opens the bulk pickup scanner. The scanner opens only when the
        /// group's type is 1 and the Pickup tab is selected. DoNotLoad is set even when no page
        /// opens.
        /// </summary>
        private async void btnScanTaskGroup_Clicked(object sender, EventArgs e)
        {
            if (isbtnScanTaskGroupClicked) return;
            try
            {
                isbtnScanTaskGroupClicked = true;

                SharedClass.ScannedCode = "";
                PickupDeliveryGroup item = (PickupDeliveryGroup)((Button)sender).BindingContext;

                pickupModel.Last = "";
                pickupModel.ShipperId = item.ShipperId;
                pickupModel.Pagination.page = 1;
                ExcuteParameter param = new ExcuteParameter();
                param.Type = "Shipper";
                param.Date = SharedClass.SelectedDate;
                param.PickupDeliveryTypeId = 1;
                param.PickupDeliveryCategoryId = 1;
                param.PickupDeliveryShipperAddressCityId = Convert.ToInt32(item.ShipperAddressCityId);
                await pickupModel.ExecuteLoadItemsCommandNew(param, false);
                // Read after the awaited load, so the ids come from whatever Items holds once the
                // shipper's tasks are in.
                SharedClass.OrderIdsShared = pickupModel.Items.Select(d => d.OrderId).ToList();
                if (item.PickupDeliveryTypeId == 1 && SelectedTab == "Pickup")
                {
                    SharedClass.ScannedAction = "PickupAll";
                    await Navigation.PushModalAsync(new ScanPage());
                }
                SharedClass.DoNotLoad = true;
            }
            finally
            {
                isbtnScanTaskGroupClicked = false;
            }
        }

        /// <summary>
        /// CheckedChanged fires both for the button that loses its check and for the one that gains
        /// it, so only the checked one acts. A value of "0", "1" or "2" becomes the model's TypeId.
        /// Each branch resets paging and ShipperId, clears the items and reloads the groups; other
        /// values do nothing.
        /// </summary>
        private async void PickupDeliveryType_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            if (radioButton.IsChecked)
            {
                if (radioButton.Value.ToString() == "0")
                {
                    pickupModel.Last = "";
                    pickupModel.TypeId = 0;
                    pickupModel.ShipperId = 0;
                    pickupModel.Pagination.page = 1;
                    ExcuteParameter item = new ExcuteParameter();
                    item.Type = "";
                    item.Date = SharedClass.SelectedDate;
                    item.PickupDeliveryTypeId = 1;
                    pickupModel.RemoveAllItems();
                    await pickupModel.ExecuteLoadItemsGroupCommandNew(item);
                }
                else if (radioButton.Value.ToString() == "1")
                {
                    pickupModel.Last = "";
                    pickupModel.TypeId = 1;
                    pickupModel.ShipperId = 0;
                    pickupModel.Pagination.page = 1;
                    ExcuteParameter item = new ExcuteParameter();
                    item.Type = "";
                    item.Date = SharedClass.SelectedDate;
                    item.PickupDeliveryTypeId = 1;
                    pickupModel.RemoveAllItems();
                    await pickupModel.ExecuteLoadItemsGroupCommandNew(item);
                }
                else if (radioButton.Value.ToString() == "2")
                {
                    pickupModel.Last = "";
                    pickupModel.TypeId = 2;
                    pickupModel.ShipperId = 0;
                    pickupModel.Pagination.page = 1;
                    ExcuteParameter item = new ExcuteParameter();
                    item.Type = "";
                    item.Date = SharedClass.SelectedDate;
                    item.PickupDeliveryTypeId = 1;
                    pickupModel.RemoveAllItems();
                    await pickupModel.ExecuteLoadItemsGroupCommandNew(item);
                }
            }
        }

        /// <summary>
        /// Checks in every listed task: refetches them by id, sets status id 7, saves with EditList
        /// and, on success, reloads the group list. Counts are shown with UpdateCountAll, but
        /// GetCountAllNew is not called here.
        /// </summary>
        private async void btnCheckInAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            var filter = "";
            // Distinct ids are joined with commas, e.g. ids 12, 7, 12 give "12,7" and the filter
            // "PickupDeliveryId IN (12,7)". Aggregate without a seed throws on an empty sequence,
            // so DefaultIfEmpty supplies one "" that it returns unchanged. The filter then stays
            // empty and is passed to Get as it is.
            var ids = pickupModel.Items.ToList().Select(x => x.PickupDeliveryId.ToString()).Distinct().ToList().DefaultIfEmpty("")
                   .Aggregate((x, y) => x + "," + y);
            if (ids != null && ids != "")
            {
                filter = "PickupDeliveryId IN (" + ids + ")";
            }
            List<PickupDelivery> pickupDeliveries = await pickupModel.Get(filter);
            pickupDeliveries = pickupDeliveries.Select(x =>
            {
                x.PickupDeliveryStatusId = 7;
                return x;
            }).ToList();
            pickupDeliveries = await pickupModel.EditList(pickupDeliveries);
            if (pickupDeliveries != null)
            {
                pickupModel.RemoveAllItems();
                pickupModel.Last = "";
                pickupModel.ShipperId = 0;
                pickupModel.Pagination.page = 1;


                ExcuteParameter item = new ExcuteParameter();
                item.Type = "";
                item.Date = SharedClass.SelectedDate;
                item.PickupDeliveryTypeId = 1;
                pickupModel.RemoveAllItems();
                await pickupModel.ExecuteLoadItemsGroupCommandNew(item);

                UpdateCountAll();
            }
            Loading.IsVisible = false;

        }

        private async void btnFailedAllTasks_Clicked(object sender, EventArgs e)
        {
            // Each new object carries only PickupDeliveryId, so the failure page receives id-only
            // tasks for every row in the list.
            List<PickupDelivery> selectedItems = pickupModel.Items.ToList().Select(a => new PickupDelivery { PickupDeliveryId = a.PickupDeliveryId }).ToList();
            await Navigation.PushModalAsync(new FailurePage(selectedItems));
        }

        /// <summary>
        /// ScannedAction and a cleared ScannedCode are set before the push, so they are in place
        /// when the scan page is created.
        /// </summary>
        private async void btnPickupAll_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedAction = "PickupAll";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }
        private async void btnDropOffAll_Clicked(object sender, EventArgs e)
        {
            SharedClass.ScannedAction = "DropOffAll";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }

        /// <summary>
        /// Loads the shipper's tasks without a city filter, then sets status id 2 on the model's
        /// objList and saves it. When a non-empty list comes back, the group row is removed and the
        /// counts are adjusted locally rather than refetched. For example, TotalPending 10 with 3
        /// saved gives 7, and TotalPickup rises by 3.
        /// </summary>
        private async void btnAcceptTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup selectedItem = (PickupDeliveryGroup)((Button)sender).BindingContext;

            pickupModel.Last = "";
            pickupModel.ShipperId = selectedItem.ShipperId;
            pickupModel.Pagination.page = 1;
            ExcuteParameter param = new ExcuteParameter();
            param.Type = "Shipper";
            param.Date = SharedClass.SelectedDate;
            param.PickupDeliveryTypeId = 1;
            param.PickupDeliveryCategoryId = 1;
            await pickupModel.ExecuteLoadItemsCommandNew(param, false);

            pickupModel.objList = pickupModel.objList.Select(x =>
            {
                x.PickupDeliveryStatusId = 2;
                return x;
            }).ToList();
            List<PickupDelivery> objListAccept = await pickupModel.EditList(pickupModel.objList);
            if (objListAccept != null && objListAccept.Count > 0)
            {
                pickupModel.RemoveItemGroup(selectedItem);
                pickupModel.TotalPending = pickupModel.TotalPending - objListAccept.Count(); ;
                pickupModel.TotalPickup = pickupModel.TotalPickup + objListAccept.Count();
                UpdateCountAll();
            }

        }

        /// <summary>
        /// Same as accepting a group, but saves status id 5 and moves the saved count from
        /// TotalPending to TotalRejected.
        /// </summary>
        private async void btnRejectTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup selectedItem = (PickupDeliveryGroup)((Button)sender).BindingContext;

            pickupModel.Last = "";
            pickupModel.ShipperId = selectedItem.ShipperId;
            pickupModel.Pagination.page = 1;
            ExcuteParameter param = new ExcuteParameter();
            param.Type = "Shipper";
            param.Date = SharedClass.SelectedDate;
            param.PickupDeliveryTypeId = 1;
            param.PickupDeliveryCategoryId = 1;
            await pickupModel.ExecuteLoadItemsCommandNew(param, false);

            pickupModel.objList = pickupModel.objList.Select(x =>
            {
                x.PickupDeliveryStatusId = 5;
                return x;
            }).ToList();
            List<PickupDelivery> objListReject = await pickupModel.EditList(pickupModel.objList);
            if (objListReject != null && objListReject.Count > 0)
            {
                pickupModel.RemoveItemGroup(selectedItem);
                pickupModel.TotalPending = pickupModel.TotalPending - objListReject.Count(); ;
                pickupModel.TotalRejected = pickupModel.TotalRejected + objListReject.Count();
                UpdateCountAll();
            }

        }

        /// <summary>
        /// Loads the shipper's tasks for its city, passing true to the load, unlike the other group
        /// handlers. It then swaps the group list for the task list; btnBackToListGroup_Clicked
        /// swaps them back.
        /// </summary>
        private async void btnViewTaskGroup_Clicked(object sender, EventArgs e)
        {
            PickupDeliveryGroup selectedItem = (PickupDeliveryGroup)((Button)sender).BindingContext;

            pickupModel.Last = "";
            pickupModel.ShipperId = selectedItem.ShipperId;
            pickupModel.Pagination.page = 1;
            ExcuteParameter param = new ExcuteParameter();
            param.Type = "Shipper";
            param.Date = SharedClass.SelectedDate;
            param.PickupDeliveryTypeId = 1;
            param.PickupDeliveryCategoryId = 1;
            param.PickupDeliveryShipperAddressCityId = Convert.ToInt32(selectedItem.ShipperAddressCityId);
            await pickupModel.ExecuteLoadItemsCommandNew(param, true);

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;

        }

        /// <summary>
        /// Loads the shipper's tasks without a city filter and hands the model's objList to the
        /// failure page, guarded against repeated taps like the scan handlers.
        /// </summary>
        private async void btnFailedTaskGroup_Clicked(object sender, EventArgs e)
        {
            if (isbtnFailedTaskGroupClicked) return;
            try
            {
                isbtnFailedTaskGroupClicked = true;

                PickupDeliveryGroup selectedItem = (PickupDeliveryGroup)((Button)sender).BindingContext;

                pickupModel.Last = "";
                pickupModel.ShipperId = selectedItem.ShipperId;
                pickupModel.Pagination.page = 1;
                ExcuteParameter param = new ExcuteParameter();
                param.Type = "Shipper";
                param.Date = SharedClass.SelectedDate;
                param.PickupDeliveryTypeId = 1;
                param.PickupDeliveryCategoryId = 1;
                await pickupModel.ExecuteLoadItemsCommandNew(param, false);

                await Navigation.PushModalAsync(new FailurePage(pickupModel.objList));
            }
            finally
            {
                isbtnFailedTaskGroupClicked = false;
            }
        }

        private void btnBackToListGroup_Clicked(object sender, EventArgs e)
        {
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
        }
        #endregion
        /// <summary>
        /// Hides the menu at once, without the fade used by btnMore_Clicked; the show animation
        /// resets its opacity the next time it opens.
        /// </summary>
        private void MainGridTapped(object sender, EventArgs e)
        {
            InternalMenu.IsVisible = false;
        }
        /// <summary>
        /// Opens the bulk check-in scanner, but only on the CheckIn tab; on any other tab the tap
        /// just clears ScannedCode.
        /// </summary>
        private async void btnBulkScan_Clicked(object sender, EventArgs e)
        {
            if (isbtnBulkScanClicked) return;
            try
            {
                isbtnBulkScanClicked = true;
                SharedClass.ScannedCode = "";
                if (SelectedTab == "CheckIn")
                {
                    SharedClass.ScannedAction = "CheckInAll";
                    await Navigation.PushModalAsync(new ScanPage());
                    SharedClass.DoNotLoad = true;
                }
            }
            finally
            {
                isbtnBulkScanClicked = false;
            }
        }
    }
}
