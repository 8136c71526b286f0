/*
 * Handles the button taps on the delivery page that act on tasks or task groups. The bulk handlers
 * and the group handlers read tasks from the shared deliveryModel, set a new
 * PickupDeliveryStatusId on them, and save them with EditList. The group handlers first point the
 * model at one group by setting BinsId, resetting Last and the page to 1, then load that group's
 * tasks into deliveryModel.objList. Scan actions pass their intent through SharedClass fields
 * instead of constructor arguments.
 */
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvoNo.Mobile.Views
{
    public partial class DeliveryPage : ContentPage
    {
        private async void btnDeliveryAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            string filter = "";
            // Joins the distinct ids of the loaded items into one comma-separated string, so ids
            // 4, 4 and 9 become "4,9". With no items, DefaultIfEmpty yields one null string,
            // Aggregate returns it unchanged, and the filter stays empty.
            string ids = deliveryModel.Items
                    .Select(x => { return x.PickupDeliveryId.ToString(); })
                    .Distinct()
                    .ToList().DefaultIfEmpty().Aggregate((x, y) => x + ',' + y);

            if (ids != null && ids != "")
            {
                filter = "PickupDeliveryId IN (" + ids + ")";
            }
            List<PickupDelivery> oList = await deliveryModel.Get(filter);
            // Select mutates each fetched object in place and returns the same objects, so the
            // list sent to EditList carries status 7.
            oList = oList.Select(x => { x.PickupDeliveryStatusId = 7; return x; }).ToList();
            oList = await deliveryModel.EditList(oList);
            // A null result from EditList skips the reload, and only the loading overlay is
            // hidden.
            if (oList != null)
            {
                deliveryModel.RemoveAllItems();
                // Paging state is reset before the reload so the grouped list starts again at page
                // 1 with BinsId 0 and an empty Last.
                deliveryModel.Last = "";
                deliveryModel.BinsId = 0;
                deliveryModel.Pagination.page = 1;
                ExcuteParameter e1 = new ExcuteParameter()
                {
                    Type = "",
                    Date = SharedClass.SelectedDate,
                    PickupDeliveryTypeId = 2,
                    PickupDeliveryCategoryId = 1,
                };
                deliveryModel.RemoveAllItems();
                await deliveryModel.ExecuteLoadItemsGroupCommandNew(e1);
                UpdateCountAll();
            }
            Loading.IsVisible = false;

        }

        private async void btnFailedAllTasks_Clicked(object sender, EventArgs e)
        {
            // FailurePage receives new objects that carry only PickupDeliveryId, not the loaded
            // item objects themselves.
            List<PickupDelivery> objList = deliveryModel.Items.Select(a =>
            { return new PickupDelivery { PickupDeliveryId = a.PickupDeliveryId }; })
            .ToList();

            await Navigation.PushModalAsync(new FailurePage(objList));
        }

        private async void btnDropOffAll_Clicked(object sender, EventArgs e)
        {
            // The action name and a cleared code are stored in SharedClass, not passed to
            // ScanPage, so both must be set before the page is pushed.
            SharedClass.ScannedAction = "DropOffAll";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }

        private async void btnAcceptTaskGroup_Clicked(object sender, EventArgs e)
        {
            // The group is taken from the tapped button's BindingContext. The cast throws
            // InvalidCastException if the sender is not a Button bound to a PickupDeliveryGroup.
            PickupDeliveryGroup objList = (PickupDeliveryGroup)((Button)sender).BindingContext;

            deliveryModel.Last = "";
            deliveryModel.BinsId = objList.BinsId;
            deliveryModel.Pagination.page = 1;
            ExcuteParameter e1 = new ExcuteParameter()
            {
                Type = "Shipper",
                Date = SharedClass.SelectedDate,
                PickupDeliveryTypeId = 2,
                PickupDeliveryCategoryId = 1,
            };
            // Loads the tasks of the group selected through BinsId into deliveryModel.objList,
            // which the following lines update.
            await deliveryModel.ExecuteLoadItemsCommandNew(e1, false, false);
            deliveryModel.objList = deliveryModel.objList.Select(x => { x.PickupDeliveryStatusId = 2; return x; }).ToList();
            List<PickupDelivery> resultList = await deliveryModel.EditList(deliveryModel.objList);
            if (resultList != null && resultList.Count > 0)
            {
                deliveryModel.RemoveItemGroup(objList);
                // Counters move by the number of records EditList returned. For example, 3 saved
                // tasks take 3 from TotalPending and add 3 to TotalCheckOut.
                deliveryModel.TotalPending -= resultList.Count();
                deliveryModel.TotalCheckOut += resultList.Count();
                UpdateCountAll();
            }
        }

        private async void btnRejectTaskGroup_Clicked(object sender, EventArgs e)
        {

            PickupDeliveryGroup objList = (PickupDeliveryGroup)((Button)sender).BindingContext;

            deliveryModel.Last = "";
            deliveryModel.BinsId = objList.BinsId;
            deliveryModel.Pagination.page = 1;
            ExcuteParameter e1 = new ExcuteParameter()
            {
                Type = "Shipper",
                Date = SharedClass.SelectedDate,
                PickupDeliveryTypeId = 2,
                PickupDeliveryCategoryId = 1,
            };
            await deliveryModel.ExecuteLoadItemsCommandNew(e1, false, false);
            // Same flow as accepting a group, but with status 5, and the saved count moves from
            // TotalPending to TotalRejected.
            deliveryModel.objList = deliveryModel.objList.Select(x => { x.PickupDeliveryStatusId = 5; return x; }).ToList();
            List<PickupDelivery> resultList = await deliveryModel.EditList(deliveryModel.objList);
            if (resultList != null && resultList.Count > 0)
            {
                deliveryModel.RemoveItemGroup(objList);
                deliveryModel.TotalPending -= resultList.Count();
                deliveryModel.TotalRejected += resultList.Count();
                UpdateCountAll();
            }
        }

        private async void btnViewTaskGroup_Clicked(object sender, EventArgs e)
        {
            // Swaps the group list for the item list and shows the back button before loading, so
            // the item list is visible while the group's tasks arrive.
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;

            btnBackToListGroup.IsVisible = true;
            PickupDeliveryGroup objList = (PickupDeliveryGroup)((Button)sender).BindingContext;
            deliveryModel.Last = "";
            deliveryModel.BinsId = objList.BinsId;
            deliveryModel.Pagination.page = 1;
            ExcuteParameter e1 = new ExcuteParameter()
            {
                Type = "Shipper",
                Date = SharedClass.SelectedDate,
                PickupDeliveryTypeId = 2,
                PickupDeliveryCategoryId = 1,
            };
            await deliveryModel.ExecuteLoadItemsCommandNew(e1, false, false);
        }

        private async void btnFailedTaskGroup_Clicked(object sender, EventArgs e)
        {
            // Guards against a second tap while the load or the navigation is still awaited. The
            // finally block clears the flag even if either step throws.
            if (isbtnFailedTaskGroupClicked) return;

            try
            {
                isbtnFailedTaskGroupClicked = true;
                PickupDeliveryGroup objList = (PickupDeliveryGroup)((Button)sender).BindingContext;

                deliveryModel.Last = "";
                deliveryModel.BinsId = objList.BinsId;
                deliveryModel.Pagination.page = 1;
                ExcuteParameter e1 = new ExcuteParameter()
                {
                    Type = "Shipper",
                    Date = SharedClass.SelectedDate,
                    PickupDeliveryTypeId = 2,
                    PickupDeliveryCategoryId = 1,
                };
                await deliveryModel.ExecuteLoadItemsCommandNew(e1, false, false);

                // The loaded objList itself is handed to FailurePage, not copies of its items.
                await Navigation.PushModalAsync(new FailurePage(deliveryModel.objList));
            }
            finally
            {
                isbtnFailedTaskGroupClicked = false;
            }
        }

        private void btnBackToListGroup_Clicked(object sender, EventArgs e)
        {
            // Undoes the visibility swap made when a group is viewed.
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
            // Only the CheckIn tab starts a bulk scan, and taps on other tabs do nothing.
            // PushModalAsync completes once the page is shown, not when it closes, so DoNotLoad is
            // set while ScanPage is open.
            if (SelectedTab == "CheckIn")
            {
                SharedClass.ScannedAction = "CheckInNotDeliveredAll";
                await Navigation.PushModalAsync(new ScanPage());
                SharedClass.DoNotLoad = true;
            }
        }

        private async void btnPOD_Clicked(object sender, EventArgs e)
        {
            int OrderId = ((PickupDelivery)((Button)(sender)).BindingContext).OrderId;
            // An OrderId of 0 skips the order lookup and the photo capture.
            if (OrderId != 0)
            {
                OrderModel order = new OrderModel();
                await order.Get(OrderId);

                var CameraResult = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions
                {
                    Title = "Please take a photo of the Payment"
                });
                // CapturePhotoAsync returns null when the user cancels, and then no file is read.
                if (CameraResult != null)
                {
                    var stream = await CameraResult.OpenReadAsync();

                    byte[] fileBytes;
                    // The photo stream is copied into memory to get its whole byte array before
                    // Base64 encoding.
                    using (var ms = new System.IO.MemoryStream())
                    {
                        await stream.CopyToAsync(ms);
                        fileBytes = ms.ToArray();
                    }

                    string FileBase64 = Convert.ToBase64String(fileBytes);
                }
            }
        }
    }
}
