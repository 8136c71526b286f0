/*
 * Shows the current employee's pickup and delivery tasks under tabs, with a count badge per status
 * and a Monday-to-Sunday week strip. On appearing it loads the status counts through the page
 * model and opens a starting tab. Each tab fill resets the model's filter and paging fields,
 * reloads the list, and then refreshes the badges, the title and the bulk-action buttons. The
 * model is the page's binding context, and the item template gets a reference back to this page.
 * Loading is driven by shared state in Classes.SharedClass: SelectedDate, DoNotLoad and
 * CurrentEmployee.
 */
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.ViewModels;
using System;
using System.Collections.ObjectModel;
using Plugin.SimpleAudioPlayer;
using ZXing;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PickupDeliveryPage : ContentPage
    {
        public ObservableCollection<PickupDelivery> Items { get; set; }

        /// <summary>
        /// One model instance lives for the life of the page. The Fill methods change its StatusId,
        /// Last, Pagination.page and ShipperId before each load.
        /// </summary>
        PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();

        /// <summary>
        /// Records which tab was filled last. This code only sets it to "New" or "Jobs".
        /// </summary>
        string SelectedTab = "New";

        PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();

        public PickupDeliveryPage()
        {
            InitializeComponent();
            BindingContext = pickupDeliveryModel;
            // Every list row is built by TaskTemplate.LoadDataTemplate, and each template gets
            // this page as root.
            ListViewItems.ItemTemplate = new DataTemplate(new TaskTemplate { root = this }.LoadDataTemplate);
        }

        /// <summary>
        /// This is an async void lifecycle override, so the page is already shown while the counts
        /// are awaited. The Loading indicator is only hidden once this method reaches its end.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The selected date is reset to now on every appearance, even when DoNotLoad skips the
            // reload.
            Classes.SharedClass.SelectedDate = DateTime.Now;

            // DoNotLoad is a one-shot flag. When it is set, this appearance does no loading and
            // clears the flag, so the next appearance loads normally.
            if (Classes.SharedClass.DoNotLoad == false)
            {
                pickupDeliveryModel.EmployeeId = Classes.SharedClass.CurrentEmployee.EmployeeId;

                // The count query passes an empty Type, unlike the "Reload" and "Loading" types
                // used for list loads.
                var excuteParameter = new Classes.ExcuteParameter() { Type = "", Date = Classes.SharedClass.SelectedDate };
                await pickupDeliveryModel.GetCountAll(excuteParameter);

                // Pending tasks take priority, then accepted ones, and New is the fallback. For
                // example, TotalPending 0 and TotalAccepted 3 opens Jobs, while both at 0 opens
                // New. The click handlers are called directly with null sender and arguments, so
                // they must cope with nulls.
                if (pickupDeliveryModel.TotalPending > 0)
                {
                    btnNew_Clicked(null, null);
                }
                else if (pickupDeliveryModel.TotalAccepted > 0)
                {
                    btnJobs_Clicked(null, null);
                }
                else
                {
                    btnNew_Clicked(null, null);
                }

                // The week strip is drawn for today's date after the starting tab has been
                // triggered.
                FillWeekdays(Classes.SharedClass.SelectedDate);
            }
            else
            {
                Classes.SharedClass.DoNotLoad = false;
            }

            // Reached on both branches, so the indicator is hidden whether or not a load happened.
            Loading.IsVisible = false;

        }

        /// <summary>
        /// Requests the next chunk of the current list. It stores the last shown item's ID in Last
        /// and runs the load command with type "Loading" instead of "Reload". A null LastItem
        /// throws before anything is requested. IsBusy only surrounds the Execute call itself.
        /// </summary>
        private void LoadItems(PickupDelivery LastItem)
        {
             IsBusy = true;

            pickupDeliveryModel.Last = LastItem.PickupDeliveryId.ToString();
            Classes.ExcuteParameter excuteParameter = new Classes.ExcuteParameter() { Type = "Loading", Date = Classes.SharedClass.SelectedDate };
            pickupDeliveryModel.LoadItemsCommand.Execute(excuteParameter);

            IsBusy = false;
        }

        /// <summary>
        /// Reads the seven totals from the model, so call it after counts or items have been
        /// loaded. Each total is written to its label, and its frame is visible only when the total
        /// is above zero. For example, TotalDone 0 still sets the text "0" but hides
        /// TotalDoneFrame.
        /// </summary>
        public void UpdateCountAll ()
        {
            TotalPending.Text = pickupDeliveryModel.TotalPending.ToString();
            if (pickupDeliveryModel.TotalPending > 0)
            {
                TotalPendingFrame.IsVisible = true;
            }
            else
            {
                TotalPendingFrame.IsVisible = false;
            }

            TotalAccepted.Text = pickupDeliveryModel.TotalAccepted.ToString();
            if (pickupDeliveryModel.TotalAccepted > 0)
            {
                TotalAcceptedFrame.IsVisible = true;
            }
            else
            {
                TotalAcceptedFrame.IsVisible = false;
            }

            TotalRejected.Text = pickupDeliveryModel.TotalRejected.ToString();
            if (pickupDeliveryModel.TotalRejected > 0)
            {
                TotalRejectedFrame.IsVisible = true;
            }
            else
            {
                TotalRejectedFrame.IsVisible = false;
            }

            TotalDone.Text = pickupDeliveryModel.TotalDone.ToString();
            if (pickupDeliveryModel.TotalDone > 0)
            {
                TotalDoneFrame.IsVisible = true;
            }
            else
            {
                TotalDoneFrame.IsVisible = false;
            }

            TotalFailed.Text = pickupDeliveryModel.TotalFailed.ToString();
            if (pickupDeliveryModel.TotalFailed > 0)
            {
                TotalFailedFrame.IsVisible = true;
            }
            else
            {
                TotalFailedFrame.IsVisible = false;
            }

            TotalWithDriver.Text = pickupDeliveryModel.TotalWithDriver.ToString();
            if (pickupDeliveryModel.TotalWithDriver > 0)
            {
                TotalWithDriverFrame.IsVisible = true;
            }
            else
            {
                TotalWithDriverFrame.IsVisible = false;
            }

            TotalOnMyWay.Text = pickupDeliveryModel.TotalOnMyWay.ToString();
            if (pickupDeliveryModel.TotalOnMyWay > 0)
            {
                TotalOnMyWayFrame.IsVisible = true;
            }
            else
            {
                TotalOnMyWayFrame.IsVisible = false;
            }
        }

        /// <summary>
        /// Lays out the Monday-to-Sunday week that contains the date. DayOfWeek counts Sunday as 0
        /// and Saturday as 6, so days = 1 - DayOfWeek is the offset back to Monday. A Wednesday (3)
        /// gives -2. Sunday would give +1, which points to the next week, so it is forced to -6.
        /// </summary>
        public void FillWeekdays (DateTime date, bool SelectOnly = false)
        {
            var days = 1 - (int)date.DayOfWeek;

            if ((int)date.DayOfWeek == 0)
            {
                days = -6;
            }

            // The label shows the month name in the current culture, then the day, a " - "
            // separator and the year.
            lblSelectedDate.Text = date.Date.ToString("MMMM") + " " + date.Date.Day + " - " + date.Date.Year;

            var monday = date.AddDays(days);
            // Each day button's ClassId holds that day's midnight date as text in the current
            // culture. Code that reads it back must parse it the same way.
            btnMonday.ClassId = monday.Date.ToString();
            intMonday.Text = monday.Day.ToString();

            var tuesday = date.AddDays(days + 1);
            btnTuesday.ClassId = tuesday.Date.ToString();
            intTuesday.Text = tuesday.Day.ToString();

            var wednesday = date.AddDays(days + 2);
            btnWednesday.ClassId = wednesday.Date.ToString();
            intWednesday.Text = wednesday.Day.ToString();

            var thursday = date.AddDays(days + 3);
            btnThursday.ClassId = thursday.Date.ToString();
            intThursday.Text = thursday.Day.ToString();

            var friday = date.AddDays(days + 4);
            btnFriday.ClassId = friday.Date.ToString();
            intFriday.Text = friday.Day.ToString();

            var saturday = date.AddDays(days + 5);
            btnSaturday.ClassId = saturday.Date.ToString();
            intSaturday.Text = saturday.Day.ToString();

            var sunday = date.AddDays(days + 6);
            btnSunday.ClassId = sunday.Date.ToString();
            intSunday.Text = sunday.Day.ToString();

            // The date always falls inside its own Monday–Sunday range, so exactly one of these
            // seven checks matches. That day is drawn in the Primary resource colour with white
            // text, and the other six get a white background, gray names and Primary numbers.
            if (date.Date == monday.Date)
            {
                btnMonday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtMonday.TextColor = Colors.White;
                intMonday.TextColor = Colors.White;
            }
            else
            {
                btnMonday.BackgroundColor = Colors.White;
                txtMonday.TextColor = Colors.Gray;
                intMonday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == tuesday.Date)
            {
                btnTuesday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtTuesday.TextColor = Colors.White;
                intTuesday.TextColor = Colors.White;
            }
            else
            {
                btnTuesday.BackgroundColor = Colors.White;
                txtTuesday.TextColor = Colors.Gray;
                intTuesday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == wednesday.Date)
            {
                btnWednesday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtWednesday.TextColor = Colors.White;
                intWednesday.TextColor = Colors.White;
            }
            else
            {
                btnWednesday.BackgroundColor = Colors.White;
                txtWednesday.TextColor = Colors.Gray;
                intWednesday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == thursday.Date)
            {
                btnThursday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtThursday.TextColor = Colors.White;
                intThursday.TextColor = Colors.White;
            }
            else
            {
                btnThursday.BackgroundColor = Colors.White;
                txtThursday.TextColor = Colors.Gray;
                intThursday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == friday.Date)
            {
                btnFriday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtFriday.TextColor = Colors.White;
                intFriday.TextColor = Colors.White;
            }
            else
            {
                btnFriday.BackgroundColor = Colors.White;
                txtFriday.TextColor = Colors.Gray;
                intFriday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == saturday.Date)
            {
                btnSaturday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtSaturday.TextColor = Colors.White;
                intSaturday.TextColor = Colors.White;
            }
            else
            {
                btnSaturday.BackgroundColor = Colors.White;
                txtSaturday.TextColor = Colors.Gray;
                intSaturday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

            if (date.Date == sunday.Date)
            {
                btnSunday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtSunday.TextColor = Colors.White;
                intSunday.TextColor = Colors.White;
            }
            else {
                btnSunday.BackgroundColor = Colors.White;
                txtSunday.TextColor = Colors.Gray;
                intSunday.TextColor = (Color)Application.Current.Resources["Primary"];
            }

        }

        /// <summary>
        /// Switches to the New tab. It highlights the New button, resets both other tab buttons,
        /// and hides the internal menu and the week strip. Being async void, it returns to its
        /// caller at the first await, before the list has loaded.
        /// </summary>
        private async void FillNew() {

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnNew.TextColor = Colors.White;
            iconNew.Color = Colors.White;

            btnJobs.BackgroundColor = Colors.White;
            btnJobs.TextColor = (Color)Application.Current.Resources["Primary"];
            iconJobs.Color = (Color)Application.Current.Resources["Primary"];

            btnOnMyWay.BackgroundColor = Colors.White;
            btnOnMyWay.TextColor = (Color)Application.Current.Resources["Primary"];
            iconOnMyWay.Color = (Color)Application.Current.Resources["Primary"];

            WeekDays.IsVisible = false;

            SelectedTab = "New";

            // An empty Last and page 1 start the list from the top, and ShipperId 0 clears any
            // shipper filter. These are reset before the load so state from the previous tab is
            // not reused. StatusId 1 selects this tab's tasks.
            pickupDeliveryModel.Last = "";
            pickupDeliveryModel.StatusId = 1;
            pickupDeliveryModel.Pagination.page = 1;
            pickupDeliveryModel.ShipperId = 0;
            var excuteParameter = new Classes.ExcuteParameter() { Type = "Reload", Date = Classes.SharedClass.SelectedDate };
            // Counts, title and buttons are updated only after this load completes, so they
            // reflect the model's values after the reload.
            await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
            UpdateCountAll();

            // TotalRows comes from the load just finished, so four rows give the title "New: 4".
            lblTitle.Text = "New: " + pickupDeliveryModel.TotalRows.ToString();
            if (pickupDeliveryModel.TotalRows == 0)
            {
                // With no rows every bulk-action button is hidden. Otherwise the New tab offers
                // only Accept All and Reject All.
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnOnMyWayAllTasks.IsVisible = false;
                btnPickupAll.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                btnAcceptAllTasks.IsVisible = true;
                btnRejectAllTasks.IsVisible = true;
                btnOnMyWayAllTasks.IsVisible = false;
                btnPickupAll.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
        }

        /// <summary>
        /// Mirrors FillNew for the Jobs tab. It highlights the Jobs button, sets StatusId 2,
        /// reloads from page 1 with no shipper filter, and titles the list "Jobs: " plus TotalRows.
        /// </summary>
        private async void FillJobs() {

            InternalMenu.IsVisible = false;

            btnNew.BackgroundColor = Colors.White;
            btnNew.TextColor = (Color)Application.Current.Resources["Primary"];
            iconNew.Color = (Color)Application.Current.Resources["Primary"];

            btnJobs.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnJobs.TextColor = Colors.White;
            iconJobs.Color = Colors.White;

            btnOnMyWay.BackgroundColor = Colors.White;
            btnOnMyWay.TextColor = (Color)Application.Current.Resources["Primary"];
            iconOnMyWay.Color = (Color)Application.Current.Resources["Primary"];

            WeekDays.IsVisible = false;

            SelectedTab = "Jobs";

            pickupDeliveryModel.Last = "";
            pickupDeliveryModel.StatusId = 2;
            pickupDeliveryModel.Pagination.page = 1;
            pickupDeliveryModel.ShipperId = 0;
            var excuteParameter = new Classes.ExcuteParameter() { Type = "Reload", Date = Classes.SharedClass.SelectedDate };
            await pickupDeliveryModel.ExecuteLoadItemsCommand(excuteParameter);
            UpdateCountAll();

            lblTitle.Text = "Jobs: " + pickupDeliveryModel.TotalRows.ToString();
            // An empty Jobs list hides all six bulk actions.
            if (pickupDeliveryModel.TotalRows == 0)
            {
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnOnMyWayAllTasks.IsVisible = false;
                btnPickupAll.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = false;
            }
            else
            {
                // A non-empty Jobs list offers only the On My Way and Failed bulk actions. Accept
                // and Reject stay hidden because these tasks are already past the New stage.
                btnAcceptAllTasks.IsVisible = false;
                btnRejectAllTasks.IsVisible = false;
                btnOnMyWayAllTasks.IsVisible = true;
                btnPickupAll.IsVisible = false;
                btnDropOffAll.IsVisible = false;
                btnFailedAllTasks.IsVisible = true;
            }
        }
    }
}
