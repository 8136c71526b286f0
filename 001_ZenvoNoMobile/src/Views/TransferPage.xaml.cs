/*
 * Drives a transfer screen that splits pickup/delivery records into status tabs (New, Check Out,
 * Check In, Done, Rejected), each loaded through the TransferModel that is also the page's binding
 * context. Each Fill method restyles the tab buttons, clears the model's lists, writes the tab's
 * status id and a paging reset onto the model, then asks it for counts and rows using the same
 * fixed type and category ids. UpdateCountAll copies the model totals into the badge labels after
 * a load. SelectedTab remembers the current tab so OnAppearing can reload it, and the accept and
 * reject handlers change one record's status, drop its row and refresh the counters.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferPage : ContentPage
    {
        public ObservableCollection<PickupDelivery> Items { get; set; }
        /// <summary>
        /// Single model instance for the page's lifetime; it holds the lists, totals, paging and
        /// filter state that every Fill method resets and reloads.
        /// </summary>
        private TransferModel transferModel = new TransferModel();
        /// <summary>
        /// Tab key read by FillData when the page reappears; the Fill methods set it to "New",
        /// "CheckOut", "Done", "CheckIn" or "Rejected".
        /// </summary>
        private String SelectedTab = "New";
        private PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();

        #region Checkin Checkout
        private bool isbtnScanTaskClicked = false;
        private bool isbtnScanTaskGroupClicked = false;
        #endregion

        public TransferPage()
        {
            InitializeComponent();

            // XAML bindings resolve against transferModel, so list and label bindings read the
            // model's collections and properties.
            BindingContext = transferModel;
            // The group list and the flat item list each get a template built by a factory method,
            // so a cell is created for each row as the list renders.
            ListViewPickupDeliveryGroup.ItemTemplate = new DataTemplate(CreateTaskGroupCell);
            ListViewItems.ItemTemplate = new DataTemplate(LoadOrderTemplate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reset to now on every appearance, so all loads below query today's date.
            SharedClass.SelectedDate = DateTime.Now;

            // DoNotLoad lets another page suppress one reload; it is cleared here so the next
            // appearance loads again.
            if (!SharedClass.DoNotLoad)
            {
                // The employee id must be on the model before FillData runs, since the loads read
                // the model's state.
                transferModel.EmployeeId = SharedClass.CurrentEmployee.EmployeeId;

                FillData();
            }
            else
            {
                SharedClass.DoNotLoad = false;
            }
        }

        #region UpdateCountALL

        /// <summary>
        /// Each badge shows a model total, and its frame is visible only when that total is above
        /// zero; for example TotalPending 0 shows "0" with TotalPendingFrame hidden, while 3 shows
        /// "3" with the frame visible. Call it after the model totals are refreshed.
        /// </summary>
        public void UpdateCountAll()
        {
            TotalPending.Text = transferModel.TotalPending.ToString();
            if (transferModel.TotalPending > 0)
            {
                TotalPendingFrame.IsVisible = true;

            }
            else
            {
                TotalPendingFrame.IsVisible = false;
            }

            TotalCheckOut.Text = transferModel.TotalCheckOut.ToString();
            if (transferModel.TotalCheckOut > 0)
            {
                TotalCheckOutFrame.IsVisible = true;

            }
            else
            {
                TotalCheckOutFrame.IsVisible = false;
            }

            TotalCheckIn.Text = transferModel.TotalCheckIn.ToString();
            if (transferModel.TotalCheckIn > 0)
            {
                TotalCheckInFrame.IsVisible = true;

            }
            else
            {
                TotalCheckInFrame.IsVisible = false;
            }

            TotalDone.Text = transferModel.TotalDone.ToString();
            if (transferModel.TotalDone > 0)
            {
                TotalDoneFrame.IsVisible = true;

            }
            else
            {
                TotalDoneFrame.IsVisible = false;
            }

            TotalCheckIn.Text = transferModel.TotalCheckIn.ToString();
            if (transferModel.TotalCheckIn > 0)
            {
                TotalCheckInFrame.IsVisible = true;

            }
            else
            {
                TotalCheckInFrame.IsVisible = false;
            }
        }

        #endregion

        #region FillNew
        /// <summary>
        /// Loads the New tab (status id 1) as a flat list with the accept-all and reject-all
        /// buttons. Being async void, callers cannot await it, and the rows arrive after the click
        /// handler has returned.
        /// </summary>
        private async void FillNew()
        {
            lblTitle.Text = "Transfer - New";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            AcceptRejectAll.IsVisible = true;
            btnAcceptAllTasks.IsVisible = true;
            btnRejectAllTasks.IsVisible = true;
            // Clearing both collections first keeps rows from the previous tab off screen while
            // the new load runs.
            transferModel.ItemsGroup.Clear();
            transferModel.Items.Clear();
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            // The active tab gets a Primary background with white text and icon; the other two tab
            // buttons get the inverse.
            btnNew.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnNew.TextColor = Colors.White;
            iconNew.Color = Colors.White;

            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            SelectedTab = "New";
            // Reset before loading so the query starts on page 1 with Last emptied and BinsId 0,
            // instead of reusing what the previous tab left on the shared model.
            transferModel.Last = "";
            transferModel.StatusId = 1;
            transferModel.Pagination.page = 1;
            transferModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;

            // Fixed type and category ids used by every query on this page.
            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            // Counts are awaited and shown before the rows are loaded.
            await transferModel.GetCountAllNew(excuteParameter);

            UpdateCountAll();

            await transferModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);

            // With TotalRows 0 all three bulk buttons are hidden; the failed-all button stays
            // hidden on this tab either way.
            if(transferModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = true;
                btnFailedAllTasks.IsVisible = false;
            }
        }
        #endregion

        #region FillCheckOut
        /// <summary>
        /// Loads the Check Out tab (status id 2) as a grouped list instead of flat rows, so the
        /// item list and the accept/reject bar are hidden.
        /// </summary>
        private async void FillCheckOut()
        {
            lblTitle.Text = "Transfer - Check Out";

            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = false;
            AcceptRejectAll.IsVisible = false;
            transferModel.ItemsGroup.Clear();
            transferModel.Items.Clear();
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckOut.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnCheckOut.TextColor = Colors.White;
            iconCheckOut.Color = Colors.White;

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            SelectedTab = "CheckOut";
            transferModel.Last = "";
            transferModel.StatusId = 2;
            transferModel.Pagination.page = 1;
            transferModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            await transferModel.GetCountAllNew(excuteParameter);

            UpdateCountAll();

            // Fills ItemsGroup rather than Items.
            await transferModel.ExecuteLoadItemsGroupCommand(excuteParameter);

            // Overrides the badge text set by UpdateCountAll with the sum of the group counts,
            // e.g. groups of 3 and 4 show "7"; the frame's visibility still follows TotalCheckOut.
            TotalCheckOut.Text = transferModel.ItemsGroup.Sum(x => x.Count).ToString();

            // Only the failed-all button is offered on this tab, and only when rows exist.
            if (transferModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnFailedAllTasks.IsVisible = true;
            }
        }
        #endregion

        #region FillDone
        /// <summary>
        /// Done tab (status id 4): flat list, no bulk buttons, and none of the three tab buttons is
        /// highlighted.
        /// </summary>
        private async void FillDone()
        {
            lblTitle.Text = "Transfer - Done";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            transferModel.ItemsGroup.Clear();
            transferModel.Items.Clear();

            SelectedTab = "Done";
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnFailedAllTasks.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            transferModel.Last = "";
            transferModel.StatusId = 4;
            transferModel.Pagination.page = 1;
            transferModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;
            // Unlike FillNew, no GetCountAllNew precedes this, so UpdateCountAll shows whatever
            // totals the model holds after the load.
            await transferModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);
            UpdateCountAll();
        }
        #endregion

        #region FillCheckIn
        /// <summary>
        /// Check In tab (status id 3): flat list with the bulk scan button shown and the accept,
        /// reject and failed buttons hidden.
        /// </summary>
        private async void FillCheckIn()
        {
            lblTitle.Text = "Transfer - Check In";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            transferModel.ItemsGroup.Clear();
            transferModel.Items.Clear();

            SelectedTab = "CheckIn";
            btnBulkScan.IsVisible = true;
            InternalMenu.IsVisible = false;

            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;
            btnFailedAllTasks.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnCheckIn.TextColor = Colors.White;
            iconCheckIn.Color = Colors.White;

            transferModel.Last = "";
            transferModel.StatusId = 3;
            transferModel.Pagination.page = 1;
            transferModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            // The third flag is true only on this tab; every other flat load passes false.
            await transferModel.ExecuteLoadItemsCommandNew(excuteParameter, false, true);
            UpdateCountAll();
        }
        #endregion

        #region FillRejected

        /// <summary>
        /// Rejected tab (status id 5), where records rejected by btnRejectTask_Clicked are listed.
        /// No tab button is highlighted, and when rows exist only accept-all is offered.
        /// </summary>
        private async void FillRejected()
        {
            lblTitle.Text = "Transfer - Rejected";

            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            transferModel.ItemsGroup.Clear();
            transferModel.Items.Clear();

            SelectedTab = "Rejected";
            btnBulkScan.IsVisible = false;
            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckOut.BackgroundColor = Colors.White;
            btnCheckOut.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckOut.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            transferModel.Last = "";
            transferModel.StatusId = 5;
            transferModel.Pagination.page = 1;
            transferModel.BinsId = 0;

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "Reload";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            await transferModel.GetCountAllNew(excuteParameter);

            UpdateCountAll();

            await transferModel.ExecuteLoadItemsCommandNew(excuteParameter, false, false);

            if (transferModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
        }

        #endregion

        #region FillData
        /// <summary>
        /// Reloads the tab stored in SelectedTab and is called from OnAppearing. Only the four tabs
        /// tested below are matched, so with SelectedTab "Rejected" nothing is loaded here.
        /// </summary>
        private void FillData()
        {
            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            if (SelectedTab == "New")
            {
                FillNew();
            }
            else if (SelectedTab == "CheckOut")
            {
                FillCheckOut();
            }
            else if (SelectedTab == "Done")
            {
                FillDone();
            }
            else if (SelectedTab == "CheckIn")
            {
                FillCheckIn();
            }
        }
        #endregion

        #region New
        private void btnNew_Clicked(object sender, EventArgs e)
        {
            FillNew();
        }
        #endregion

        #region CheckOut
        private void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            FillCheckOut();
        }
        #endregion

        #region More
        /// <summary>
        /// Toggles the pop-up menu: opening scales it from 0.5 to 1 and raises opacity from 0.2 to
        /// 1 over 250 ms; closing fades it to 0 over 200 ms and then hides it.
        /// </summary>
        private async void btnMore_Clicked(object sender, EventArgs e)
        {
            if (InternalMenu.IsVisible == false)
            {
                InternalMenu.IsVisible = !InternalMenu.IsVisible;
                // Anchoring at the top-left corner makes the scale animation grow out from there
                // rather than from the centre.
                InternalMenu.AnchorX = 0;
                InternalMenu.AnchorY = 0;
                var scaleAnimation = new Animation(f => InternalMenu.Scale = f, 0.5, 1, Easing.SinInOut);
                var opacityAnimation = new Animation(f => InternalMenu.Opacity = f, 0.2, 1, Easing.SinInOut);
                scaleAnimation.Commit(InternalMenu, "popupScaleAnimation", rate: 250, length: 250);
                opacityAnimation.Commit(InternalMenu, "popupFadeAnimation", rate: 250, length: 250);
            }
            else
            {
                // Awaiting the fade before hiding lets it play out; opacity is left at 0, and the
                // opening animation starts again from 0.2.
                await Task.WhenAny(InternalMenu.FadeTo(0, 200, Easing.SinInOut));
                InternalMenu.IsVisible = !InternalMenu.IsVisible;
            }
        }
        #endregion

        #region Done
        private void btnDone_Clicked(object sender, EventArgs e)
        {
            FillDone();
        }
        #endregion

        #region CheckIn
        private void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            FillCheckIn();
        }
        #endregion

        #region btnAcceptTask_Clicked
        /// <summary>
        /// Accept moves one record to status id 2, the status the Check Out tab loads, while the
        /// Loading overlay is shown.
        /// </summary>
        private async void btnAcceptTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            // The clicked button's BindingContext is the row's PickupDelivery, inherited from the
            // cell.
            PickupDelivery pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;

            // The stored record is fetched by id and only its status is changed before Edit sends
            // it back.
            PickupDelivery itemNew = await transferModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            itemNew.PickupDeliveryStatusId = 2;

            itemNew = await transferModel.Edit(itemNew);

            // The row leaves the local list only when Edit returns a record; a null result leaves
            // it in place.
            if (itemNew != null)
            {
                transferModel.RemoveItem(pickupDeliveryTemp);
            }

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            // Counts are refreshed after each accept so the badges follow the status change; the
            // row list itself is not reloaded.
            await transferModel.GetCountAllNew(excuteParameter);

            UpdateCountAll();

            Loading.IsVisible = false;
        }
        #endregion

        #region btnRejectTask_Clicked
        /// <summary>
        /// Reject sets status id 5, the status FillRejected loads, and follows the same fetch,
        /// edit, remove and recount steps as accept.
        /// </summary>
        private async void btnRejectTask_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            PickupDelivery pickupDeliveryTemp = (PickupDelivery)((Button)sender).BindingContext;

            PickupDelivery itemNew = await transferModel.Get(pickupDeliveryTemp.PickupDeliveryId);
            itemNew.PickupDeliveryStatusId = 5;

            itemNew = await transferModel.Edit(itemNew);

            // As with accept, a null result from Edit keeps the row on screen.
            if (itemNew != null)
            {
                transferModel.RemoveItem(pickupDeliveryTemp);
            }

            ExcuteParameter excuteParameter = new ExcuteParameter();

            excuteParameter.Type = "";
            excuteParameter.Date = SharedClass.SelectedDate;

            excuteParameter.PickupDeliveryTypeId = 3;
            excuteParameter.PickupDeliveryCategoryId = 1;

            await transferModel.GetCountAllNew(excuteParameter);

            UpdateCountAll();

            // The overlay is hidden only after the counters have been updated.
            Loading.IsVisible = false;
        }
        #endregion
    }
}
