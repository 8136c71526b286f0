/*
 * Shows a Monday-to-Sunday week strip and the packing orders for the selected day, and lets the
 * user create, edit, confirm, unpack and save orders through Store.Sp calls. The constructor wires
 * the list, stores an OrderInputLoad in page data, sets WeekDate and builds the week panels;
 * CreateWeekDayPanels sets Loaded and loads packings, and from then on every assignment to
 * SelectedDate or WeekDate reloads the list through their setters. Tapping a row goes to
 * EditOrder, which opens the read-only detail view for a confirmed order and the edit form for an
 * unconfirmed one, attaching either btnSave_Clicked or btnSave_Confirm_Clicked to btnSave. The
 * save handlers validate the form, send an OrderInputUpdate through EditOrder, and reload
 * packings; page-level state such as the current Customer is kept through this.Data<T>.
 */
using ZenvoNo.UI.Models.Apis.Sp.Response;
using ZenvoNo.UI.Models.Pages.Application;
using ZenvoNo.UI.Models.Pages.Sort;
using ZenvoNo.UI.Resources.Themes;
using ZenvoNo.Mobile.ViewModels.Sorter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SimpleAudioPlayer;
using Xamarin.Forms.Bootstrap.Icons;

namespace ZenvoNo.Mobile.Views.Sorter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackingPage : ContentPage
    {
        #region Varaible

        /// <summary>
        /// The master-detail page passed to the constructor; its BindingContext supplies Store.
        /// </summary>
        public MasterDetailPage _MasterDetailPage;
        /// <summary>
        /// Every data call goes through Store.Sp, and every caught exception is shown through
        /// Store's ShowErrorMessage.
        /// </summary>
        public IPageApplication Store;
        private PackingItemsViewModel _ViewModel;
        /// <summary>
        /// Set by EditOrder when a confirmed order is opened, and read by btnUnpack_Clicked.
        /// </summary>
        public OrderCore SelectedOrder = null;
        /// <summary>
        /// Treated by CreateWeekDayPanels as the previously selected day frame; it falls back to
        /// btnMonday the first time it is needed.
        /// </summary>
        public Frame btnSelectDate;
        /// <summary>
        /// Loaded stops the date setters from calling LoadPackings during construction, before the
        /// week panels exist; CreateWeekDayPanels sets it to true.
        /// </summary>
        public bool Loaded = false, AddParentConfirm = false;
        private DateTime _SelectedDate;
        public DateTime _WeekDate;
        /// <summary>
        /// Once Loaded is true, every assignment reloads packings, even one that assigns the same
        /// date again.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _SelectedDate; }
            set
            {
                _SelectedDate = value;
                if (Loaded)
                    LoadPackings();
            }
        }
        /// <summary>
        /// Same reload rule as SelectedDate; the week buttons assign WeekDate and then SelectedDate
        /// and then rebuild the panels, and each of these steps calls LoadPackings.
        /// </summary>
        public DateTime WeekDate
        {
            get { return _WeekDate; }
            set
            {
                _WeekDate = value;
                if (Loaded)
                    LoadPackings();
            }
        }
        public string ScanedBarcode = "";
        /// <summary>
        /// Cleared together with lblScanError whenever a form is opened, confirmed or cancelled.
        /// </summary>
        public string ScanError = "";
        public DateTime lastBarcode = DateTime.Now;
        public IPage Page;

        #endregion Varaible

        #region Initialize

        public PackingPage(MasterDetailPage mdpage)
        {
            InitializeComponent();
            _MasterDetailPage = mdpage;
            // The binding context is cast with as, so a context that is not an IPageApplication
            // leaves Store null, and the next line throws.
            Store = mdpage.BindingContext as IPageApplication;
            Page = Store.Pages.GetPage<IPage>();

            _ViewModel = new PackingItemsViewModel();
            // Rows are built by CreatePackingItemCell; Items is the same collection that
            // LoadPackings empties and refills.
            ListViewItems.ItemTemplate = new DataTemplate(CreatePackingItemCell);
            ListViewItems.ItemsSource = _ViewModel.Items;

            // Reuses an OrderInputLoad already stored in page data, or stores a new one dated
            // today with priority 1 and reads it back, so the label binds to the stored instance.
            var o = this.Data<OrderInputLoad>();
            if (o == null)
            {
                this.Data(new OrderInputLoad() { StartDateInput = DateTime.Today, Priority = 1 });
                o = this.Data<OrderInputLoad>();
            }
            lblSelectedDate.BindingContext = o;

            // A placeholder order that OnAddClicked and EditOrder replace with the result of
            // CreateOrderByUser.
            this.OrderNew = new Order();

            // Loaded is still false here, so this assignment does not trigger LoadPackings.
            WeekDate = DateTime.Today;

            CreateWeekDayPanels();
        }

        /// <summary>
        /// Builds one row: a green check that is visible when Confirmed is true, a bold "#{OrderId}
        /// Ref: {OrderReference}" line (OrderId 42 with reference ABC shows "#42 Ref: ABC"), and a
        /// blue "Transfer to: {LocationName}" line, with the whole item bound to ClassId.
        /// </summary>
        private ViewCell CreatePackingItemCell()
        {
            var confirmedIcon = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Source = new IconSource
                {
                    Icon = Xamarin.Forms.Bootstrap.Icons.Icon.Check,
                    Size = 30,
                    Color = Color.Green
                }
            };
            confirmedIcon.SetBinding(VisualElement.IsVisibleProperty, "Confirmed");

            var orderLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            orderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemDetailTextStyle");
            orderLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                StringFormat = "#{0} Ref: {1}",
                Bindings = { new Binding("OrderId"), new Binding("OrderReference") }
            });

            var locationLabel = new Label
            {
                TextColor = Color.FromHex("#3699FF")
            };
            locationLabel.SetBinding(Label.TextProperty, "LocationName", stringFormat: "Transfer to: {0}");

            var cell = new ViewCell
            {
                View = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                confirmedIcon,
                                new StackLayout
                                {
                                    Children = { orderLabel, locationLabel }
                                }
                            }
                        }
                    }
                }
            };
            cell.SetBinding(Element.ClassIdProperty, ".");
            return cell;
        }

        #endregion Initialize

        #region Calendar

        public void CreateWeekDayPanels()
        {
            #region Calendar

            int weekday = (int)WeekDate.DayOfWeek;
            // DayOfWeek numbers Sunday as 0, so Sunday steps back six days and any other day steps
            // back weekday-1 days; a Wednesday (3) gives offset -2, so first is the Monday two
            // days earlier and last is the Sunday four days later.
            int offset = weekday == 0 ? -6 : 1 - weekday; //First day is Monday
            DateTime first = WeekDate.AddDays(offset);
            DateTime last = WeekDate.AddDays(offset + 6);

            DateTime item = first;
            while (item <= last)
            {
                // Day panels are matched by ClassId against the English DayOfWeek name such as
                // "Monday"; inside each panel, the "GridDay" child and the labels named
                // "intMonday" and "txtMonday" are looked up by the same names for every day.
                Grid wd = WeekDays.Children.FirstOrDefault(x => x.ClassId == item.DayOfWeek.ToString()) as Grid;
                if (wd == null)
                {
                    if (btnSelectDate == null) btnSelectDate = btnMonday;

                    btnSelectDate.BackgroundColor = Color.White;

                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").BackgroundColor = Color.White;
                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").Text = "0";

                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday").TextColor = Color.Black;
                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").BackgroundColor = AppColors.intDonutBackground;
                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").TextColor = AppColors.intDonutText;
                    (btnSelectDate.Content as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").FontAttributes = FontAttributes.Bold;

                    wd = WeekDays.Children.FirstOrDefault(x => x.ClassId == item.DayOfWeek.ToString()) as Grid;
                    wd.BackgroundColor = AppColors.SelectBackground;
                    TapGestureRecognizer weekTap = new TapGestureRecognizer();
                    weekTap.NumberOfTapsRequired = 1;
                    weekTap.Tapped += WeekTap_Tapped;
                    wd.GestureRecognizers.Add(weekTap);

                    wd.HorizontalOptions = LayoutOptions.FillAndExpand;

                    (wd.Children.First().Parent.FindByName<Frame>("btnMonday"))
                        .BackgroundColor = AppColors.SelectBackground;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").BackgroundColor = AppColors.SelectBackground;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").Text = item.Day.ToString();
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday").TextColor = Color.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").BackgroundColor = Color.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").TextColor = AppColors.FontBlue;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    // An existing panel gets the unselected styling and the day-of-month number
                    // for this date.
                    wd.BackgroundColor = AppColors.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").BackgroundColor = AppColors.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").Text = item.Day.ToString();
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday").TextColor = Color.Black;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").BackgroundColor = AppColors.intDonutBackground;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").TextColor = AppColors.intDonutText;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").FontAttributes = FontAttributes.Bold;
                }

                // Only the time is ignored in this comparison, so the panel for SelectedDate's
                // calendar day gets the selected background and a white day label.
                if (item.Date == SelectedDate.Date)
                {
                    wd.Children.First().Parent.FindByName<Frame>("btnMonday").BackgroundColor = AppColors.SelectBackground;

                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").BackgroundColor = AppColors.SelectBackground;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").Text = item.Day.ToString();
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday").TextColor = Color.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").BackgroundColor = Color.White;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").TextColor = AppColors.FontBlue;
                    (wd.Children.First() as Grid).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday").FontAttributes = FontAttributes.Bold; ;
                }

                // The loop runs seven times, from Monday to Sunday inclusive.
                item = item.AddDays(1);
            }

            #endregion Calendar

            // Loaded is set before the load so that later date changes reload through the setters.
            Loaded = true;
            LoadPackings();
        }

        /// <summary>
        /// Moves back one week and selects that week's Monday: a Wednesday WeekDate moves to the
        /// Wednesday seven days earlier, offset -2 gives the Monday before it, and that Monday
        /// becomes SelectedDate.
        /// </summary>
        private void PreviousWeek_Clicked(object sender, EventArgs e)
        {
            WeekDate = WeekDate.AddDays(-7);

            int weekday = (int)WeekDate.DayOfWeek;
            int offset = weekday == 0 ? -6 : 1 - weekday; //First day is Monday
            DateTime first = WeekDate.AddDays(offset);

            SelectedDate = first;

            CreateWeekDayPanels();
        }

        private void NextWeek_Clicked(object sender, EventArgs e)
        {
            // Same calculation as PreviousWeek_Clicked, seven days forward; WeekDate keeps its
            // weekday and is not moved to Monday.
            WeekDate = WeekDate.AddDays(7);

            int weekday = (int)WeekDate.DayOfWeek;
            int offset = weekday == 0 ? -6 : 1 - weekday; //First day is Monday
            DateTime first = WeekDate.AddDays(offset);

            SelectedDate = first;

            CreateWeekDayPanels();
        }

        /// <summary>
        /// The tapped Grid is matched to each WeekDays child by ClassId: non-matching panels get
        /// the unselected styling, and the matching panel gets the selected styling and sets
        /// SelectedDate.
        /// </summary>
        private void WeekTap_Tapped(object sender, EventArgs e)
        {
            foreach (Element wg in WeekDays.Children)
            {
                if (((Grid)sender).ClassId != wg.ClassId)
                {
                    ((Grid)wg).BackgroundColor = AppColors.White;

                    // The date is found by stepping forward from WeekDate until the weekday name
                    // equals the panel's ClassId, which takes at most six steps; with WeekDate on
                    // a Monday the 1st, the "Friday" panel gets the 5th.
                    DateTime item = WeekDate;
                    while (item.DayOfWeek.ToString() != wg.ClassId)
                    {
                        item = item.AddDays(1);
                    }

                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Frame>("btnMonday")).BackgroundColor = AppColors.White;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay")).BackgroundColor = AppColors.White;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).Text = item.Day.ToString();
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday")).TextColor = AppColors.FontBlue;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).BackgroundColor = AppColors.intDonutBackground;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).TextColor = AppColors.intDonutText;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    ((Grid)wg).BackgroundColor = AppColors.SelectBackground;

                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Frame>("btnMonday")).BackgroundColor = AppColors.SelectBackground;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay")).BackgroundColor = AppColors.SelectBackground;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("txtMonday")).TextColor = Color.White;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).BackgroundColor = AppColors.SelectBackground;
                    (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).TextColor = AppColors.White;

                    DateTime item = WeekDate;
                    while (item.DayOfWeek.ToString() != wg.ClassId)
                    {
                        item = item.AddDays(1);
                    }
                    // Because Loaded is true, this assignment reloads packings; the label shows a
                    // two-digit day, the full month name and a two-digit year in the current
                    // culture.
                    SelectedDate = item;
                    lblSelectedDate.Text = item.ToString("dd MMMM yy");
                }
                (((Grid)wg).Children.FirstOrDefault(x => x.ClassId == "GridDay").FindByName<Label>("intMonday")).FontAttributes = FontAttributes.Bold; ;
            }
        }

        #endregion Calendar

        #region Data

        public void LoadPackings()
        {
            try
            {
                // The list is detached before Items is cleared and refilled, and then reattached
                // to show the new entries.
                ListViewItems.ItemsSource = null;
                _ViewModel.Items.Clear();

                // Packings are requested for SelectedDate through an IdArgs built from that date.
                var os = Store.Sp.LoadPackings(new EntityLoadOneArgs(new IdArgs(SelectedDate)));
                foreach (var o in os.Entities)
                {
                    _ViewModel.Items.Add(o);
                }
                ListViewItems.ItemsSource = _ViewModel.Items;

                ListViewItems.RowHeight = 120;
                // Height is 120 per row, so three entries request 360; with no entries the list
                // still reserves one 120-high row.
                if (os.Entities.Count() > 0)
                    ListViewItems.SetValue(ListView.HeightRequestProperty, ListViewItems.RowHeight * os.Entities.Count());
                else
                    ListViewItems.SetValue(ListView.HeightRequestProperty, ListViewItems.RowHeight);
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }

        #endregion Data

        #region Selection

        private void OnAddClicked(object sender, EventArgs e)
        {
            // Today's date gets the current hour and minute added (at 14:37 this gives today at
            // 14:37), and any other date gets 08:00; the comparison with DateTime.Today only
            // matches a SelectedDate that has no time part.
            DateTime selDate = SelectedDate;
            if (selDate == DateTime.Today)
            {
                selDate = SelectedDate.AddHours(DateTime.Now.Hour);
                selDate = selDate.AddMinutes(DateTime.Now.Minute);
            }
            else
            {
                selDate = selDate.AddHours(8);
                selDate = selDate.AddMinutes(0);
            }

            // The order is created through Sp with id 0 and that start date, and the returned
            // entity becomes the form's binding context.
            OrderNew = Store.Sp.CreateOrderByUser(new EntityUpdateOneArgs(new IdArgs(0, selDate))).Entity;

            NewOrderForm.BindingContext = OrderNew;

            BarcodeScanner.IsEnabled = true;

            lblScanError.Text = ""; ScanError = "";
            this.Data<Customer>(OrderNew.Customer);

            if (this.Data<Customer>() != null && OrderNew.Customer.Id == 0)
            {
                OrderNew.Customer = this.Data<Customer>();
                OrderNew.StartDateInput = this.Data<Customer>().StartDate;
                OrderNew.Priority = this.Data<Customer>().Priority;
                OrderNew.Reference = this.Data<Customer>().Reference;
                NewOrderForm.BindingContext = OrderNew;
            }

            // The reference from the created order is shown and locked for editing.
            this.txtReference.Text = OrderNew.Reference;
            this.txtReference.IsReadOnly = true;

            // Only the caption changes here; btnSave keeps whichever Clicked handler EditOrder,
            // btnUnpack_Clicked, btnSave_Confirm_Clicked or btnCancel_Clicked attached last.
            btnSave.Text = "Confirm";
            grdNew.IsVisible = true;
        }

        /// <summary>
        /// The tapped item must be an OrderCore; the order is reloaded by Id, so its Confirmed flag
        /// decides between the detail view and the edit form.
        /// </summary>
        private void EditOrder(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (e.Item != null)
                {
                    BarcodeScanner.IsEnabled = false;
                    OrderCore o = Store.Sp.ViewOrder(new EntityLoadOneArgs(new IdArgs((e.Item as OrderCore).Id))).Entity;

                    ListViewItems.SelectedItem = null;
                    lblScanError.Text = ""; ScanError = "";
                    if (o.Confirmed == true)
                    {
                        SelectedOrder = o;
                        lblOrderId.Text = "#" + SelectedOrder.Id.ToString();
                        lblOrderReference.Text = "Ref: " + SelectedOrder.Reference;

                        // The transfers are loaded with the selected order's Id as the second
                        // IdArgs value, and their count is shown as the number of children.
                        var os = Store.Sp.ViewOrderTransfers(new EntityLoadManyArgs(new IdArgs(0, SelectedOrder.Id)));
                        lblTotalChildren.Text = os.Count().ToString();

                        ListViewItemsChildren.ItemsSource = os;

                        ExistsControlTransfer = false;
                        this.ViewOrderDetails.BindingContext = SelectedOrder;
                        ViewOrderDetails.IsVisible = true;
                        ViewOrderDetails.Focus();
                    }
                    else
                    {
                        OrderNew = Store.Sp.CreateOrderByUser(new EntityUpdateOneArgs(o)).Entity;
                        NewOrderForm.BindingContext = OrderNew;

                        // When a control transfer exists for the order, the reference becomes
                        // read-only.
                        ExistsControlTransfer = Store.Sp.ExistsControlTransferByOrder(new EntityLoadOneArgs(new IdArgs() { Id = OrderNew.Id })).Setting.Exists;
                        txtReference.IsReadOnly = ExistsControlTransfer;

                        // An order without a customer or processing task is routed to the fully
                        // validating confirm handler and its reference is unlocked; a complete
                        // order gets the plain save handler. The handlers are removed before one
                        // is added, because removing a handler that is not attached does nothing,
                        // and this leaves a single save handler attached.
                        if (OrderNew.Customer == null || OrderNew.Customer.Id == 0 || OrderNew.ProcessingTask == null || OrderNew.ProcessingTask.Id == 0)
                        {
                            btnSave.Clicked -= btnSave_Clicked;
                            btnSave.Clicked -= btnSave_Confirm_Clicked;
                            btnSave.Clicked += btnSave_Confirm_Clicked;
                            btnSave.Text = "Confirm";
                            this.txtReference.IsReadOnly = false;
                        }
                        else
                        {
                            btnSave.Clicked -= btnSave_Confirm_Clicked;
                            btnSave.Clicked += btnSave_Clicked;
                            btnSave.Text = "Save";
                        }

                        this.grdNew.IsVisible = true;
                        this.grdNew.Focus();
                    }
                }
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }

        #endregion Selection

        #region Confirm Order

        /// <summary>
        /// Marks the order in the detail view as confirmed, writes it back through
        /// CreateOrderByUser, clears the stored customer and the form, hides the detail view and
        /// reloads; the detail view's BindingContext must be an OrderCore.
        /// </summary>
        private void btnConfirm_Clicked(object sender, EventArgs e)
        {
            try
            {
                #region Save Order

                (ViewOrderDetails.BindingContext as OrderCore).Confirmed = true;

                Store.Sp.CreateOrderByUser(new EntityUpdateOneArgs(ViewOrderDetails.BindingContext as OrderCore));

                ExistsControlTransfer = false;

                this.Data<Customer>(null);

                NewOrderForm.BindingContext = null;

                lblScanError.Text = ""; ScanError = "";
                ViewOrderDetails.IsVisible = false;

                #endregion Save Order

                LoadPackings();
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }

        /// <summary>
        /// Sets the selected order back to unconfirmed, saves it, and reopens it in the edit form,
        /// with the confirm handler attached under the "Save" caption.
        /// </summary>
        private void btnUnpack_Clicked(object sender, EventArgs e)
        {
            try
            {
                SelectedOrder.Confirmed = false;

                Store.Sp.CreateOrderByUser(new EntityUpdateOneArgs(SelectedOrder));

                this.NewOrderForm.BindingContext = SelectedOrder;

                this.txtReference.IsReadOnly = false;

                ExistsControlTransfer = false;

                btnSave.Clicked -= btnSave_Clicked;
                btnSave.Clicked += btnSave_Confirm_Clicked;
                btnSave.Text = "Save";

                ViewOrderDetails.IsVisible = false;
                this.grdNew.IsVisible = true;
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }

        #endregion Confirm Order

        #region Save Order

        /// <summary>
        /// Checks run in order: the reference must be non-empty, ExistsOrderByReference must report
        /// it unused for this order's Id, and the processing task Id must not be -1; each failure
        /// writes txtError and returns without saving, and a form with no order returns silently.
        /// </summary>
        public void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                #region Save Order
                this.txtError.Text = "";

                var Order = this.NewOrderForm.BindingContext as OrderCore;
                if (Order != null)
                {
                    Order.Reference = this.txtReference.Text;
                    // Because Loaded is true, assigning the order's start date reloads packings
                    // before validation, even when the save is later rejected.
                    SelectedDate = Order.StartDateInput;
                    this.NewOrderForm.BindingContext = Order;
                    if (string.IsNullOrEmpty(Order.Reference))
                    {
                        this.txtError.Text = "Reference required";
                        return;
                    }
                    else
                    {
                        var OR = Store.Sp.ExistsOrderByReference(new EntityLoadOneArgs(new IdArgs(Order.Id) { Code = Order.Reference })).Setting.Exists;
                        if (OR)
                        {
                            this.txtError.Text = "Reference exists";
                            return;
                        }
                    }
                    // Only Id -1 is rejected here; a null ProcessingTask throws and is shown
                    // through the catch block.
                    if (Order.ProcessingTask.Id == -1)
                    {
                        this.txtError.Text = "Processing Task required";
                        return;
                    }
                }
                else
                {
                    return;
                }

                this.Data<Customer>(null);

                var o = Store.Sp.EditOrder(new EntityUpdateOneArgs(
                                    new OrderInputUpdate(null)
                                    {
                                        Id = Order.Id,
                                        Customer = Order.Customer,
                                        ProcessingTask = Order.ProcessingTask,
                                        StartDateInput = Order.StartDateInput,
                                        Category = Order.Category,
                                        Priority = Order.Priority,
                                        Reference = Order.Reference
                                    }
                            ));

                // On success the stored OrderInputLoad date is reset to today and the form closes;
                // on failure Setting.Exists separates a duplicate reference from other failures.
                if (o.Success)
                {
                    this.txtError.Text = String.Format("{0} Ref: {1} saved.", o.Entity.Id, o.Entity.Reference);
                    this.Data<OrderInputLoad>().StartDateInput = DateTime.Today;


                    this.NewOrderForm.BindingContext = null;
                    this.grdNew.IsVisible = false;
                }
                else
                {
                    if (o.Setting.Exists)
                        this.txtError.Text = String.Format("Ref: {0} exists", o.Entity.Reference);
                    else
                        this.txtError.Text = String.Format("Order not saved.", o.Entity.Reference);
                }

                #endregion Save Order

                LoadPackings();
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }
        /// <summary>
        /// Applies the same reference checks as btnSave_Clicked, then requires a customer with a
        /// non-zero Id, a start date other than DateTime.MinValue, a category and a processing
        /// task, each with a non-zero Id; the first failing check writes txtError and returns.
        /// </summary>
        public void btnSave_Confirm_Clicked(object sender, EventArgs e)
        {
            try
            {
                #region Save Order

                this.txtError.Text = "";

                var Order = this.NewOrderForm.BindingContext as OrderCore;
                if (Order != null)
                {
                    Order.Reference = this.txtReference.Text;
                    SelectedDate = Order.StartDateInput;
                    this.NewOrderForm.BindingContext = Order;

                    if (string.IsNullOrEmpty(Order.Reference))
                    {
                        this.txtError.Text = "Reference required";
                        return;
                    }
                    else
                    {
                        var OR = Store.Sp.ExistsOrderByReference(new EntityLoadOneArgs(new IdArgs(Order.Id) { Code = Order.Reference })).Setting.Exists;
                        if (OR)
                        {
                            this.txtError.Text = "Reference exists";
                            return;
                        }
                    }
                    if (Order.Customer == null || Order.Customer.Id == 0)
                    {
                        this.txtError.Text = "Customer required";
                        return;
                    }
                    if (Order.StartDateInput == null || Order.StartDateInput == DateTime.MinValue)
                    {
                        this.txtError.Text = "Transfer date required";
                        return;
                    }
                    if (Order.Category == null)
                    {
                        this.txtError.Text = "Order Category required";
                        return;
                    }
                    if (Order.Category.Id == default(int))
                    {
                        this.txtError.Text = "Order Category required";
                        return;
                    }
                    if (Order.ProcessingTask == null)
                    {
                        this.txtError.Text = "Processing Task required";
                        return;
                    }
                    if (Order.ProcessingTask.Id == default(int))
                    {
                        this.txtError.Text = "Processing Task required";
                        return;
                    }
                }
                else
                {
                    return;
                }

                var o = Store.Sp.EditOrder(new EntityUpdateOneArgs(
                                    new OrderInputUpdate(null)
                                    {
                                        Id = Order.Id,
                                        Customer = Order.Customer,
                                        ProcessingTask = Order.ProcessingTask,
                                        StartDateInput = Order.StartDateInput,
                                        Category = Order.Category,
                                        Priority = Order.Priority,
                                        Reference = Order.Reference
                                    }
                            ));

                #endregion Save Order

                #region Save Transfers

                // When Exists is set, the detail items are appended to TransfersToMove and
                // ItemsDetail starts over as an empty list.
                if (Exists)
                {
                    TransfersToMove.AddRange(ItemsDetail);
                    ItemsDetail = new List<OrderCore>();
                }

                // Each transfer is saved without a customer or reference; the transfer's customer
                // is then copied onto the returned entity only locally, for use by the control
                // transfer steps.
                foreach (OrderCore transfer in TransfersToMove)
                {
                    #region Save Order

                    var no = Store.Sp.EditOrder(new EntityUpdateOneArgs(
                                    new OrderInputUpdate(null)
                                    {
                                        Id = transfer.Id,
                                        ProcessingTask = transfer.ProcessingTask,
                                        StartDateInput = transfer.StartDateInput,
                                        Category = transfer.Category,
                                        Priority = transfer.Priority,
                                    }
                            ));
                    no.Entity.Customer = transfer.Customer;

                    if (no.Success)
                    {
                        // A successfully saved transfer is added to the parent's Children only
                        // when the parent order also saved.
                        if (o.Success)
                            o.Entity.Children.Add(no.Entity);

                        var control = Store.Sp.ViewControlTransfer(new EntityLoadOneArgs(new IdArgs(0) { Code = transfer.Customer.Code }));

                        // A control transfer with Id 0 means none exists for the customer's code,
                        // so one is created for that customer.
                        if (control.Entity.Id == 0)
                            control.Entity = Store.Sp.CreateControlTransferByCustomer(new EntityUpdateOneArgs(control.Entity).Override(new OverrideEntityArgs(true, override0: transfer.Customer))).Entity;

                        foreach (var tfs in Store.Sp.ViewControlTransferTransfers(new EntityLoadManyArgs(control.Entity)).Entities)
                        {
                            // Only the control transfer entry whose Id matches the saved transfer
                            // is moved, with the control transfer Id passed as Code; the loop
                            // stops at the first match.
                            if (tfs.Id == no.Entity.Id)
                            {
                                Store.Sp.MoveControlTransferTransfer(new EntityLoadOneArgs(new IdArgs() { Id = tfs.Id, Code = control.Entity.Id.ToString() }));
                                break;
                            }
                        }

                    }

                    #endregion Save Order

                    // This block runs once per transfer, so when TransfersToMove is empty no
                    // message is written and the form stays bound.
                    if (o.Success)
                    {
                        this.txtError.Text = String.Format("Order: {0} saved.", o.Entity.Id);

                        this.NewOrderForm.BindingContext = null;

                        this.txtReference.IsReadOnly = false;
                        this.Data<Customer>(null);
                        // The form is hidden only when ViewCustomers returns no entities.
                        if (!Store.Sp.ViewCustomers(new EntityLoadOneArgs()).Entities.Any())
                            grdNew.IsVisible = false;
                    }
                    else
                    {
                        if (o.Setting.Exists)
                            this.txtError.Text = String.Format("Ref: {0} exists", o.Entity.Reference);
                        else
                            this.txtError.Text = String.Format("Order not saved.", o.Entity.Id);
                    }
                }
                // The list is replaced after the loop, so the next confirm does not save these
                // transfers again.
                TransfersToMove = new List<OrderCore>();

                #endregion Save Transfers

                // Later clicks on btnSave use the plain save handler.
                btnSave.Clicked -= btnSave_Confirm_Clicked;
                btnSave.Clicked += btnSave_Clicked;

                LoadPackings();
            }
            catch (Exception ex) { (Store as IPageApplication).ShowErrorMessage(ex); }
        }

        /// <summary>
        /// Resets the form state and removes both save handlers before adding btnSave_Clicked, so
        /// exactly one handler stays attached.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            this.Data<Customer>(null);

            lblScanError.Text = ""; ScanError = "";
            ExistsControlTransfer = false;

            txtReference.IsReadOnly = false;
            grdNew.IsVisible = false;

            btnSave.Clicked -= btnSave_Confirm_Clicked;
            btnSave.Clicked -= btnSave_Clicked;
            btnSave.Clicked += btnSave_Clicked;
        }
        /// <summary>
        /// Hides both panels and clears the detail view's context; the btnSave handlers and the
        /// stored customer are left unchanged.
        /// </summary>
        private void BackTapped(object sender, EventArgs e)
        {
            ViewOrderDetails.IsVisible = false;
            grdNew.IsVisible = false;
            ViewOrderDetails.BindingContext = null;
        }
        #endregion Save Order
    }
}
