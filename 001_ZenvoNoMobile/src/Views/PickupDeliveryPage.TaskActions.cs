/*
 * Event handlers for the pickup and delivery page that change the status of every loaded task at
 * once, reload the list under a new filter, or open modal pages. The bulk status handlers gather
 * the distinct ids of the loaded items, fetch those records with an IN clause, give every record
 * one status id and save them with EditList. When the save returns non-null, the list is cleared
 * and, for accept and on-my-way, reloaded from page one with fresh counts. Filter handlers reset
 * Last, ShipperId and the page before RemoveAllItems and ExecuteLoadItemsCommand, so paging starts
 * over under the new filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Views
{
    public partial class PickupDeliveryPage : ContentPage
    {
        private async void btnAcceptAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            string whereClause = "";
            // Builds a comma list of distinct ids, e.g. loaded ids 5, 5, 8 give "5,8". With no
            // items, DefaultIfEmpty yields one null and Aggregate returns it without calling the
            // lambda, so ids is null.
            string ids = pickupDeliveryModel.Items.Select(x => x.PickupDeliveryId.ToString())
                .Distinct().ToList().DefaultIfEmpty().Aggregate((x, y) => x + "," + y);
            // Covers the null from an empty list, leaving whereClause empty instead of producing
            // "IN ()".
            if (ids != null && ids != "")
            {
                whereClause = "PickupDeliveryId IN (" + ids + ")";
            }
            List<PickupDelivery> items = await pickupDeliveryModel.Get(whereClause);
            // The lambda changes each fetched object in place and returns it. ToList forces this
            // to run before EditList, so every record is sent with status id 2.
            items = items.Select(x => { x.PickupDeliveryStatusId = 2; return x; }).ToList();
            items = await pickupDeliveryModel.EditList(items);
            // A null result from EditList skips all list and count updates. Only the loading
            // overlay is hidden.
            if(items != null)
            {
                // Resetting Last, ShipperId and page before the reload makes loading restart from
                // page 1 with no shipper filter.
                pickupDeliveryModel.RemoveAllItems();
                pickupDeliveryModel.Last = "";
                pickupDeliveryModel.ShipperId = 0;
                pickupDeliveryModel.Pagination.page = 1;

                var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                pickupDeliveryModel.RemoveAllItems();
                await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
                // The title is read after the awaited load, so it shows the new TotalRows.
                lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();

                // Counts are fetched before UpdateCountAll so the refreshed display uses the new
                // totals.
                await pickupDeliveryModel.GetCountAll(param);
                UpdateCountAll();
            }

            Loading.IsVisible = false;
        }

        private async void btnRejectAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            string whereClause = "";
            string ids = pickupDeliveryModel.Items.Select(x => x.PickupDeliveryId.ToString())
                .Distinct().ToList().DefaultIfEmpty().Aggregate((x, y) => x + "," + y);
            if (ids != null && ids != "")
            {
                whereClause = "PickupDeliveryId IN (" + ids + ")";
            }
            List<PickupDelivery> items = await pickupDeliveryModel.Get(whereClause);
            // Same flow as accept, but with status id 5.
            items = items.Select(x => { x.PickupDeliveryStatusId = 5; return x; }).ToList();
            items = await pickupDeliveryModel.EditList(items);
            if (items != null)
            {
                // After a reject the list is only cleared, not reloaded, and the paging state is
                // left as it was. Only the counts are refreshed.
                pickupDeliveryModel.RemoveAllItems();
                var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                await pickupDeliveryModel.GetCountAll(param);
                UpdateCountAll();
            }

            Loading.IsVisible = false;
        }

        private void btnCOD_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            // FillCOD runs synchronously between showing and hiding the overlay.
            FillCOD();
            Loading.IsVisible = false;
        }

        async void ListViewItemsGroup_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast assumes the grouped list binds PickupDeliveryGroup items.
            var item = (PickupDeliveryGroup)e.Item;
            pickupDeliveryModel.Last = "";
            pickupDeliveryModel.ShipperId = item.ShipperId;
            pickupDeliveryModel.Pagination.page = 1;

            // Type "Shipper" together with the ShipperId set above limits the reload to the tapped
            // group's shipper.
            var param = new ExcuteParameter { Type = "Shipper", Date = SharedClass.SelectedDate };
            pickupDeliveryModel.RemoveAllItems();
            await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
            lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();
        }

        private async void PickupDeliveryType_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            var rbt = (RadioButton)sender;
            // The handler also fires for the button losing its check, so only the newly checked
            // one triggers a reload.
            if (rbt.IsChecked)
            {
                // The value is compared as a string. "0", "1" and "2" set TypeId to the matching
                // number, and any other value does nothing.
                if (rbt.Value.ToString() == "0")
                {
                    pickupDeliveryModel.Last = "";
                    pickupDeliveryModel.TypeId = 0;
                    pickupDeliveryModel.ShipperId = 0;
                    pickupDeliveryModel.Pagination.page = 1;

                    var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                    pickupDeliveryModel.RemoveAllItems();
                    await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
                    lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();
                }
                else if (rbt.Value.ToString() == "1")
                {
                    pickupDeliveryModel.Last = "";
                    pickupDeliveryModel.TypeId = 1;
                    pickupDeliveryModel.ShipperId = 0;
                    pickupDeliveryModel.Pagination.page = 1;

                    var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                    pickupDeliveryModel.RemoveAllItems();
                    await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
                    lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();
                }
                else if (rbt.Value.ToString() == "2")
                {
                    pickupDeliveryModel.Last = "";
                    pickupDeliveryModel.TypeId = 2;
                    pickupDeliveryModel.ShipperId = 0;
                    pickupDeliveryModel.Pagination.page = 1;

                    var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                    pickupDeliveryModel.RemoveAllItems();
                    await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
                    lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();
                }
            }
        }

        private async void btnOnMyWayAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            string whereClause = "";
            string ids = pickupDeliveryModel.Items.Select(x => x.PickupDeliveryId.ToString())
                .Distinct().ToList().DefaultIfEmpty().Aggregate((x, y) => x + "," + y);
            if (ids != null && ids != "")
            {
                whereClause = "PickupDeliveryId IN (" + ids + ")";
            }
            List<PickupDelivery> items = await pickupDeliveryModel.Get(whereClause);
            // Same flow as accept, but with status id 7.
            items = items.Select(x => { x.PickupDeliveryStatusId = 7; return x; }).ToList();
            items = await pickupDeliveryModel.EditList(items);
            if (items != null)
            {
                pickupDeliveryModel.RemoveAllItems();
                pickupDeliveryModel.Last = "";
                pickupDeliveryModel.ShipperId = 0;
                pickupDeliveryModel.Pagination.page = 1;

                var param = new ExcuteParameter { Type = "", Date = SharedClass.SelectedDate };
                pickupDeliveryModel.RemoveAllItems();
                await pickupDeliveryModel.ExecuteLoadItemsCommand(param);
                lblTitle.Text = "Orders: " + pickupDeliveryModel.TotalRows.ToString();

                await pickupDeliveryModel.GetCountAll(param);
                UpdateCountAll();
            }

            Loading.IsVisible = false;
        }

        private async void btnFailedAllTasks_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            // Only the ids are copied into new PickupDelivery objects for FailurePage. The loaded
            // items themselves are not passed.
            List<PickupDelivery> items = pickupDeliveryModel.Items.Select(a => new PickupDelivery { PickupDeliveryId = a.PickupDeliveryId }).ToList();
            await Navigation.PushModalAsync(new FailurePage(items));

            // The overlay is hidden once the modal push has been awaited.
            Loading.IsVisible = false;
        }

        private async void btnPickupAll_Clicked(object sender, EventArgs e)
        {
            // The action name and the cleared code are stored in SharedClass before ScanPage
            // opens, because this handler passes nothing to the page itself.
            SharedClass.ScannedAction = "PickupAll";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }

        private async void btnDropOffAll_Clicked(object sender, EventArgs e)
        {
            // Same hand-off as PickupAll, with the action "DropOffAll".
            SharedClass.ScannedAction = "DropOffAll";
            SharedClass.ScannedCode = "";
            await Navigation.PushModalAsync(new ScanPage());
        }
    }
}
