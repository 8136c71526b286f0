/*
 * Drives a pickup task screen that switches between status tabs (New, Pickup, Check In, Rejected,
 * Done, Failed, Canceled) and shows a count badge for each status. A single PickupModel serves as
 * the binding context and holds the filter state: status, page, shipper and Last. Each Fill method
 * restyles the three tab buttons, clears the model's group and item collections, and resets paging
 * to the first page. It then builds a "Reload" request for SharedClass.SelectedDate and awaits the
 * model's loaders. UpdateCountAll copies the model's six totals into labels afterwards, and
 * OnAppearing stamps the date and reloads unless a one-shot DoNotLoad flag asks it to skip once.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.ViewModels;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupPage : ContentPage
    {
        /// <summary>
        /// Not initialised here, so it stays null until something assigns it; the XAML bindings
        /// resolve against pickupModel rather than this page, so this property is not the list
        /// source through BindingContext.
        /// </summary>
        public ObservableCollection<PickupDelivery> Items { get; set; }
        /// <summary>
        /// The one model instance for the page's lifetime: it is the BindingContext and the target
        /// of every Fill method's state changes and loads, so both lists and the count totals read
        /// from the same object.
        /// </summary>
        PickupModel pickupModel = new PickupModel();

        public PickupPage()
        {
            InitializeComponent();

            // Bindings resolve against the model, so when it fills ItemsGroup or Items the lists
            // update without the page touching them directly.
            BindingContext = this.pickupModel;
            // DataTemplate calls CreateTaskGroupCell each time the grouped list needs a new cell,
            // so cells are built in code rather than from a XAML template.
            ListViewPickupDeliveryGroup.ItemTemplate = new DataTemplate(CreateTaskGroupCell);
            // Same factory approach for the flat item list that the Check In tab uses.
            ListViewItems.ItemTemplate = new DataTemplate(CreatePickupItemCell);

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the date sent with each request is the moment the page
            // was last shown, not when it was created.
            SharedClass.SelectedDate = DateTime.Now;
            // DoNotLoad is a one-shot skip: when it is true this appearance does no reload and the
            // flag is cleared, so the next appearance loads again.
            if (SharedClass.DoNotLoad == false)
            {
                // The employee id must be on the model before FillData runs so that the requests
                // it triggers carry it.
                pickupModel.EmployeeId = SharedClass.CurrentEmployee.EmployeeId;

                FillData();
            }
            else
            {
                SharedClass.DoNotLoad = false;
            }
        }

        private bool isbtnScanTaskClicked = false;
        private bool isbtnFailedTaskClicked = false;
        private bool isbtnAcceptAllTasksClicked = false;
        private bool isbtnRejectAllTasksClicked = false;
        private bool isbtnScanTaskGroupClicked = false;
        private bool isbtnFailedTaskGroupClicked = false;
        private bool isbtnBulkScanClicked = false;


        /// <summary>
        /// Shows each badge only when its total is above zero. For example TotalPending 3 sets the
        /// label to "3" and shows TotalPendingFrame, while 0 (or a negative value) still sets the
        /// label text but hides the frame. The values come from whatever the model last loaded, so
        /// this should run after a count or list request has finished.
        /// </summary>
        public void UpdateCountAll()
        {
            TotalPending.Text = pickupModel.TotalPending.ToString();
            if (pickupModel.TotalPending > 0)
            {
                TotalPendingFrame.IsVisible = true;
            }
            else
            {
                TotalPendingFrame.IsVisible = false;
            }

            TotalPickup.Text = pickupModel.TotalPickup.ToString();
            if (pickupModel.TotalPickup > 0)
            {
                TotalPickupFrame.IsVisible = true;
            }
            else
            {
                TotalPickupFrame.IsVisible = false;
            }

            TotalCheckIn.Text = pickupModel.TotalCheckIn.ToString();
            if (pickupModel.TotalCheckIn > 0)
            {
                TotalCheckInFrame.IsVisible = true;
            }
            else
            {
                TotalCheckInFrame.IsVisible = false;
            }

            TotalDone.Text = pickupModel.TotalDone.ToString();
            if (pickupModel.TotalDone > 0)
            {
                TotalDoneFrame.IsVisible = true;
            }
            else
            {
                TotalDoneFrame.IsVisible = false;
            }

            TotalRejected.Text = pickupModel.TotalRejected.ToString();
            if (pickupModel.TotalRejected > 0)
            {
                TotalRejectedFrame.IsVisible = true;
            }
            else
            {
                TotalRejectedFrame.IsVisible = false;
            }

            TotalFailed.Text = pickupModel.TotalFailed.ToString();
            if (pickupModel.TotalFailed > 0)
            {
                TotalFailedFrame.IsVisible = true;
            }
            else
            {
                TotalFailedFrame.IsVisible = false;
            }
        }

        /// <summary>
        /// Holds the name of the active tab; the Fill methods set it to "New", "Pickup",
        /// "Rejected", "Done", "Failed", "CheckIn" or "Canceled", and it starts as "New" to match
        /// the initial tab.
        /// </summary>
        string SelectedTab = "New";

        /// <summary>
        /// Because this is async void, callers cannot await it and any exception from the awaited
        /// loads is not returned to the caller. It is the only tab that shows the AcceptRejectAll
        /// area.
        /// </summary>
        private async void FillNew()
        {
            lblTitle.Text = "Pickup - New";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = true;

            // Both collections are cleared before loading so the previous tab's rows never remain
            // visible while the new request is running.
            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "New";

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            // The active tab gets the Primary resource as its background with white text and icon,
            // and the other two tab buttons get the inverse. The indexer cast throws if the
            // resource is missing or is not a Color.
            btnNew.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnNew.TextColor = Colors.White;
            iconNew.Color = Colors.White;

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];
            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            // Resetting Last, page and ShipperId starts the load from the first page with no
            // shipper filter; StatusId is the only filter value that differs between tabs.
            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_New;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            // Every tab builds this same request apart from the model's StatusId. The two id
            // values of 1 are passed through unchanged.
            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            // Counts are fetched and pushed to the badges before the list loads, so the badges
            // update even while the grouped list is still loading.
            await pickupModel.GetCountAllNew(parameter);

            UpdateCountAll();

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);

            // TotalRows is read after the group load completes, so it reflects the New result:
            // with zero rows both bulk buttons are hidden, and with any rows both are shown.
            if (pickupModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = true;

            }


        }




        /// <summary>
        /// Same flow as FillNew but filtered to the accepted status and with the AcceptRejectAll
        /// area hidden.
        /// </summary>
        private async void FillPickup()
        {
            lblTitle.Text = "Pickup - Pickup";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "Pickup";

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnPickup.TextColor = Colors.White;
            iconPickup.Color = Colors.White;

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Accepted;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.GetCountAllNew(parameter);

            UpdateCountAll();

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);

            // Both branches hide the bulk accept and reject buttons, so on this tab they end up
            // hidden whatever TotalRows is.
            if (pickupModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;

            }

        }

        /// <summary>
        /// None of the three tab buttons is highlighted here, because Rejected has no tab button of
        /// its own among the three styled ones.
        /// </summary>
        private async void FillRejected()
        {
            lblTitle.Text = "Pickup - Rejected";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "Rejected";

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Rejected;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.GetCountAllNew(parameter);

            UpdateCountAll();

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);

            // When rejected rows exist only the accept-all button is shown; reject-all stays
            // hidden in both cases.
            if (pickupModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = false;

            }
        }

        /// <summary>
        /// Unlike New, Pickup and Check In, this method makes no count request, so UpdateCountAll
        /// shows whatever totals the model already holds after the group load.
        /// </summary>
        private async void FillDone()
        {
            lblTitle.Text = "Pickup - Done";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "Done";

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            // The bulk buttons are hidden up front because this tab never shows them, so no
            // TotalRows check follows the load.
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Done;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);

            UpdateCountAll();

        }

        /// <summary>
        /// Follows the same pattern as FillDone: all tab buttons are unhighlighted, no count
        /// request is made, and the badges are refreshed from the model's existing totals after the
        /// grouped load.
        /// </summary>
        private async void FillFailed()
        {
            lblTitle.Text = "Pickup - Failed";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "Failed";

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Failed;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            // Hidden before the load, so the buttons stay hidden on this tab regardless of how
            // many rows come back.
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);


            UpdateCountAll();

        }

        /// <summary>
        /// The only tab that uses the flat item list: it hides the grouped list and the
        /// back-to-group button and shows the bulk scan button.
        /// </summary>
        private async void FillCheckIn()
        {
            lblTitle.Text = "Pickup - Check In";
            ListViewPickupDeliveryGroup.IsVisible = false;
            ListOfItems.IsVisible = true;
            btnBackToListGroup.IsVisible = false;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "CheckIn";

            btnBulkScan.IsVisible = true;

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnCheckIn.TextColor = Colors.White;
            iconCheckIn.Color = Colors.White;

            pickupModel.Last = "";
            // This tab filters on the Arrived status even though it is labelled Check In.
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Arrived;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.GetCountAllNew(parameter);

            UpdateCountAll();

            // Loads individual items into Items rather than groups into ItemsGroup, because
            // ListOfItems is the visible list on this tab. The false argument is passed through as
            // is.
            await pickupModel.ExecuteLoadItemsCommandNew(parameter, false);

            // Both branches hide the bulk accept and reject buttons, so they are hidden on this
            // tab after the load whatever TotalRows is.
            if (pickupModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;

            }


        }

        /// <summary>
        /// Same shape as FillDone and FillFailed but filtered to the canceled status: grouped list,
        /// no tab highlight, no count request, and badges refreshed from existing totals.
        /// </summary>
        private async void FillCanceled()
        {
            lblTitle.Text = "Pickup - Canceled";
            ListViewPickupDeliveryGroup.IsVisible = true;
            ListOfItems.IsVisible = false;
            btnBackToListGroup.IsVisible = true;
            AcceptRejectAll.IsVisible = false;

            pickupModel.ItemsGroup.Clear();
            pickupModel.Items.Clear();

            SelectedTab = "Canceled";

            // Set before the load and never changed afterwards, so the bulk accept and reject
            // buttons stay hidden on this tab.
            btnAcceptAllTasks.IsVisible = false;
            btnRejectAllTasks.IsVisible = false;

            btnBulkScan.IsVisible = false;

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnPickup.BackgroundColor = Colors.White;
            btnPickup.TextColor = (Color)Application.Current.Resources["Primary"];
            iconPickup.Color = (Color)Application.Current.Resources["Primary"];

            btnCheckIn.BackgroundColor = Colors.White;
            btnCheckIn.TextColor = (Color)Application.Current.Resources["Primary"];
            iconCheckIn.Color = (Color)Application.Current.Resources["Primary"];

            pickupModel.Last = "";
            pickupModel.StatusId = (int)Constants.Task.Status.TaskStatus_Canceled;
            pickupModel.Pagination.page = 1;
            pickupModel.ShipperId = 0;

            var parameter = new ExcuteParameter();
            parameter.Type = "Reload";
            parameter.Date = SharedClass.SelectedDate;
            parameter.PickupDeliveryTypeId = 1;
            parameter.PickupDeliveryCategoryId = 1;

            await pickupModel.ExecuteLoadItemsGroupCommandNew(parameter);

            UpdateCountAll();

        }

        /// <summary>
        /// Starts as an empty PickupDelivery rather than null, so reading its members before a
        /// selection is stored does not throw.
        /// </summary>
        private PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();

    }
}
