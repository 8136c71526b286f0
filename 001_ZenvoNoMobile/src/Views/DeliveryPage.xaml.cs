/*
 * Runs a delivery task page whose tabs each reload one status of tasks into a shared DeliveryModel
 * that is also the page's binding context. On each appearance, OnAppearing sets
 * SharedClass.SelectedDate to now, then reloads via FillData unless SharedClass.DoNotLoad asks it
 * to skip exactly one load. Each Fill method clears both lists, highlights the tab buttons, resets
 * the model's filter and paging, and builds a "Reload" ExcuteParameter with the selected date. It
 * then awaits the model's loads and sets bulk-action button visibility from TotalRows.
 * UpdateCountAll only copies totals the model already holds, so it must run after GetCountAllNew
 * to show fresh counts.
 */
using ZenvoNo.Mobile.PageModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZenvoNo.Mobile.Classes;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        public ObservableCollection<PickupDelivery> Items { get; set; }

        /// <summary>
        /// Single model instance shared by every method here; its counts, Items, ItemsGroup,
        /// filters and paging persist across tab switches, so each Fill method resets the fields it
        /// depends on.
        /// </summary>
        DeliveryModel deliveryModel = new DeliveryModel();
        bool isbtnScanTaskClicked = false;
        bool isbtnFailedTaskClicked = false;
        bool isbtnScanTaskGroupClicked = false;
        bool isbtnFailedTaskGroupClicked = false;

        /// <summary>
        /// Holds the tab most recently filled ("New", "CheckOut", "Rejected", "Done" or "Failed");
        /// its initial "New" matches the tab that FillNew highlights.
        /// </summary>
        string SelectedTab = "New";
        PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();

        public DeliveryPage()
        {
            InitializeComponent();
            // The binding context must be set before any load so that XAML bindings see the same
            // deliveryModel that the Fill methods change.
            this.BindingContext = deliveryModel;
            // The grouped list's cells come from CreateTaskGroupCell, assigned in code; the flat
            // list ListOfItems keeps its own template.
            ListViewPickupDeliveryGroup.ItemTemplate = new DataTemplate(CreateTaskGroupCell);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The date is reset on every appearance, even when the load below is skipped, so any
            // later Fill call queries today.
            SharedClass.SelectedDate = System.DateTime.Now;

            // DoNotLoad is a one-shot flag: when true, this appearance keeps the current lists and
            // clears the flag, so the next appearance reloads again.
            if (SharedClass.DoNotLoad == false)
            {
                // The employee id is copied before FillData runs so that the load uses the current
                // employee; CurrentEmployee must be non-null here.
                deliveryModel.EmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                FillData();
            }
            else
            {
                SharedClass.DoNotLoad = false;
            }
        }

        /// <summary>
        /// Fetches nothing; it mirrors the model's totals into the badge labels and hides each
        /// badge whose total is zero. For example, TotalPending 3 shows "3" with the frame visible,
        /// and 0 hides the frame.
        /// </summary>
        public void UpdateCountAll()
        {
            TotalPending.Text = deliveryModel.TotalPending.ToString("");
            if (deliveryModel.TotalPending > 0)
                TotalPendingFrame.IsVisible = true;
            else
                TotalPendingFrame.IsVisible = false;

            TotalCheckOut.Text = deliveryModel.TotalCheckOut.ToString("");
            if (deliveryModel.TotalCheckOut > 0)
                TotalCheckOutFrame.IsVisible = true;
            else
                TotalCheckOutFrame.IsVisible = false;

            TotalDelivery.Text = deliveryModel.TotalDelivery.ToString("");
            if (deliveryModel.TotalDelivery > 0)
                TotalDeliveryFrame.IsVisible = true;
            else
                TotalDeliveryFrame.IsVisible = false;

            TotalDone.Text = deliveryModel.TotalDone.ToString("");
            if (deliveryModel.TotalDone > 0)
                TotalDoneFrame.IsVisible = true;
            else
                TotalDoneFrame.IsVisible = false;

            TotalRejected.Text = deliveryModel.TotalRejected.ToString("");
            if (deliveryModel.TotalRejected > 0)
                TotalRejectedFrame.IsVisible = true;
            else
                TotalRejectedFrame.IsVisible = false;

            // The TotalCheckIn label and frame show TotalNotDelivered, not a check-in total.
            TotalCheckIn.Text = deliveryModel.TotalNotDelivered.ToString("");
            if (deliveryModel.TotalNotDelivered > 0)
                TotalCheckInFrame.IsVisible = true;
            else
                TotalCheckInFrame.IsVisible = false;

            TotalReturned.Text = deliveryModel.TotalReturned.ToString("");
            if (deliveryModel.TotalReturned > 0)
                TotalReturnedFrame.IsVisible = true;
            else
                TotalReturnedFrame.IsVisible = false;
        }

        /// <summary>
        /// Loads status 1 into the flat list and shows the accept/reject-all bar; the method is
        /// async void, so callers cannot await it and it returns at the first await.
        /// </summary>
        private async void FillNew()
        {
            lblTitle.Text = "Delivery - New";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;

            AcceptRejectAll.IsVisible = true;
            btnAcceptAllTasks.IsVisible = true;
            btnRejectAllTasks.IsVisible = true;

            // Clearing both collections before the awaits keeps the previous tab's rows from
            // showing while the new data loads.
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            // Tab highlight: the active tab gets a Primary background with white text and icon,
            // and the other tabs are inverted. The "Primary" resource must exist and hold a Color,
            // or the indexer or cast throws.
            btnNew.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnNew.TextColor = Colors.White;
            iconNew.Color = Colors.White;
            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];
            btnDelivery.BackgroundColor = Colors.White;
            btnDelivery.TextColor = (Color)Application.Current.Resources["Primary"];
            iconDelivery.Color = (Color)Application.Current.Resources["Primary"];

            SelectedTab = "New";
            // Reset paging and filters so the reload starts at page 1 with no bin filter and an
            // empty Last value left over from earlier paging.
            deliveryModel.Last = "";
            deliveryModel.StatusId = 1;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            // The type and category ids are the same fixed values in every Fill method; only
            // StatusId differs between tabs.
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            // Counts are awaited and shown before the item list loads, so the badges update first.
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);

            // The bulk buttons follow TotalRows from the load just awaited: with zero rows all
            // four are hidden, otherwise only accept-all and reject-all appear.
            if (deliveryModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = true;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
        }

        /// <summary>
        /// Loads status 2 as groups into ListViewPickupDeliveryGroup rather than as a flat list,
        /// and hides the accept/reject-all bar.
        /// </summary>
        private async void FillCheckOut()
        {
            lblTitle.Text = "Delivery - Check Out";

            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = false;

            AcceptRejectAll.IsVisible = false;

            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.TextColor = Colors.White;
            iconCheckOut.Color = Colors.White;
            btnDelivery.BackgroundColor = Colors.White;
            btnDelivery.TextColor = (Color)Application.Current.Resources["Primary"];
            iconDelivery.Color = (Color)Application.Current.Resources["Primary"];

            SelectedTab = "CheckOut";
            deliveryModel.Last = "";
            deliveryModel.StatusId = 2;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            // Grouped load: it fills ItemsGroup and leaves Items empty after the clear above.
            await deliveryModel.ExecuteLoadItemsGroupCommandNew(excuteParameter);

            // Overrides the CheckOut badge text with the sum of group counts; for groups of 2 and
            // 5 it shows "7". The frame visibility still comes from TotalCheckOut in
            // UpdateCountAll.
            TotalCheckOut.Text = deliveryModel.ItemsGroup.Sum(x => x.Count).ToString("");

            // With rows present, failed-all is the only bulk action offered on this tab.
            if (deliveryModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = true;
            }
        }

        /// <summary>
        /// Loads status 5 into the flat list; it leaves AcceptRejectAll at whatever visibility the
        /// previous tab set.
        /// </summary>
        private async void FillRejected()
        {
            lblTitle.Text = "Delivery - Rejected";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;

            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();

            SelectedTab = "Rejected";

            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            // All three tab buttons are set to the unselected style, since this status has none of
            // them as its tab.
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
            deliveryModel.StatusId = 5;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            await deliveryModel.GetCountAllNew(excuteParameter);
            UpdateCountAll();
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);

            // With rows present, only accept-all is shown.
            if (deliveryModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
        }

        /// <summary>
        /// Loads status 4 (titled "Delivered") into the flat list; all bulk buttons are hidden up
        /// front whatever the load returns.
        /// </summary>
        private async void FillDone()
        {
            lblTitle.Text = "Delivery - Delivered";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();

            SelectedTab = "Done";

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

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            // GetCountAllNew is not called here, so UpdateCountAll redisplays the totals left over
            // from the last count fetch.
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
            UpdateCountAll();
        }

        /// <summary>
        /// Loads status 6 into the flat list with every bulk button hidden; like FillDone it skips
        /// the count fetch.
        /// </summary>
        private async void FillFailed()
        {
            lblTitle.Text = "Delivery - Failed";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            deliveryModel.ItemsGroup.Clear();
            deliveryModel.Items.Clear();

            SelectedTab = "Failed";

            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnDropOffAll.IsVisible = false;

            btnFailedAllTasks.IsVisible = false;

            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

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
            deliveryModel.StatusId = 6;
            deliveryModel.Pagination.page = 1;
            deliveryModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();
            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;
            excuteParameter.PickupDeliveryTypeId = 2;
            excuteParameter.PickupDeliveryCategoryId = 1;
            // After this load, UpdateCountAll shows the model's existing totals, not counts
            // recomputed for this tab.
            await deliveryModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
            UpdateCountAll();
        }
    }
}
