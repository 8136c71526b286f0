/*
 * Lets a user create package orders (OrderTypeId 4) for a chosen day, browse them by week, open
 * one, and attach other orders to it by scanning their barcodes, which sets each scanned order's
 * ParentId to the package. A week strip driven by SharedClass.SelectedDate picks the day, and
 * FillList loads that day's packages. Tapping a package stores it in SelectedOrder and loads its
 * children through FillListChildren, and the scan, remove, unpack and confirm actions all read
 * SelectedOrder. Toggling the visibility of ListViewItems, ViewOrderDetails, NewOrderForm,
 * WeekDays and grdNew switches between the list, the new-package form and the package detail
 * views.
 */
using ZenvoNo.Mobile.Classes;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Location = ZenvoNo.Mobile.Locations.Location;
using ZenvoNo.Mobile.PageModels;

namespace ZenvoNo.Mobile.Views.Sorter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PackingPage : ContentPage
    {
        /// <summary>
        /// The package opened by ListViewItems_ItemTapped. AddOrder, btnRemove_Clicked,
        /// btnUnpack_Clicked and btnConfirm_Clicked use its OrderId, so until a package is tapped
        /// it holds a freshly constructed Order.
        /// </summary>
        Order SelectedOrder = new Order();

        /// <summary>
        /// Created and loaded once in the constructor with the embedded beep sound, then replayed
        /// on every accepted scan.
        /// </summary>
        ISimpleAudioPlayer _simpleAudioPlayer;

        public PackingPage()
        {
            InitializeComponent();

            _simpleAudioPlayer = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            System.IO.Stream audioStream = GetType().Assembly.GetManifestResourceStream("ZenvoNo.Mobile.Beep.mp3");
            _simpleAudioPlayer.Load(audioStream);

            // Builds the week strip from the shared selected date, so the page opens on the day
            // last chosen.
            FillWeekdays(SharedClass.SelectedDate);
        }

        /// <summary>
        /// Scanner callback. A scan is dropped while the Loading overlay is visible, which stops a
        /// second scan from starting while a lookup or save is still running.
        /// </summary>
        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            if (Loading.IsVisible == false)
            {
                if (BarcodeScanner.IsScanning)
                {
                    _simpleAudioPlayer.Play();
                    // The scanner can raise results off the UI thread, so reading the result and
                    // calling AddOrder are marshalled to the main thread, where AddOrder updates
                    // controls.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        string ScannedCode = result.Text;
                        string BarcodeType = result.BarcodeFormat.ToString();
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // AddOrder reports problems through lblScanError and returns true on
                            // every path, so its result is not used here.
                            await AddOrder(ScannedCode);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Clears any overlay left from a previous visit. The list reloads only when the package
        /// list is the current view, not the form or detail view.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Loading.IsVisible = false;
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        /// <summary>
        /// Lays out the Monday-to-Sunday week that contains date. The offset 1 - DayOfWeek moves
        /// back to Monday: a Wednesday (3) gives -2. Sunday (0) would give +1, the next Monday, so
        /// it is forced to -6 to keep Sunday as the last day of the preceding Monday's week.
        /// </summary>
        public void FillWeekdays(DateTime date, bool SelectOnly = false)
        {
            int dayofweek = 1 - (int)date.DayOfWeek;
            if ((int)date.DayOfWeek == 0)
            {
                dayofweek = -6;
            }

            // Month name, day and year are formatted with the current culture.
            lblSelectedDate.Text = date.Date.ToString("MMMM") + " " + date.Date.Day.ToString() + " - " + date.Date.Year.ToString();

            DateTime Monday = date.AddDays(dayofweek);
            // Each day button stores its date as a string in ClassId, and btnWeekday_Tapped parses
            // it back with Convert.ToDateTime. Both conversions use the current culture.
            btnMonday.ClassId = Monday.Date.ToString();
            intMonday.Text = Monday.Day.ToString();

            DateTime Tuesday = date.AddDays(dayofweek + 1);
            btnTuesday.ClassId = Tuesday.Date.ToString();
            intTuesday.Text = Tuesday.Day.ToString();

            DateTime Wednesday = date.AddDays(dayofweek + 2);
            btnWednesday.ClassId = Wednesday.Date.ToString();
            intWednesday.Text = Wednesday.Day.ToString();

            DateTime Thursday = date.AddDays(dayofweek + 3);
            btnThursday.ClassId = Thursday.Date.ToString();
            intThursday.Text = Thursday.Day.ToString();

            DateTime Friday = date.AddDays(dayofweek + 4);
            btnFriday.ClassId = Friday.Date.ToString();
            intFriday.Text = Friday.Day.ToString();

            DateTime Saturday = date.AddDays(dayofweek + 5);
            btnSaturday.ClassId = Saturday.Date.ToString();
            intSaturday.Text = Saturday.Day.ToString();

            DateTime Sunday = date.AddDays(dayofweek + 6);
            btnSunday.ClassId = Sunday.Date.ToString();
            intSunday.Text = Sunday.Day.ToString();

            // The weekday values keep the time of day from date, while date.Date is midnight. A
            // day is highlighted only when date has no time part, which holds after
            // btnWeekday_Tapped parses a ClassId built from .Date.
            if (date.Date == Monday)
            {
                // The selected day gets the Primary resource colour as background and white text.
                // Every other day is reset to a white background, so an earlier highlight does not
                // remain.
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

            if (date.Date == Tuesday)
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


            if (date.Date == Wednesday)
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

            if (date.Date == Thursday)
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

            if (date.Date == Friday)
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

            if (date.Date == Saturday)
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

            if (date.Date == Sunday)
            {
                btnSunday.BackgroundColor = (Color)Application.Current.Resources["Primary"];
                txtSunday.TextColor = Colors.White;
                intSunday.TextColor = Colors.White;
            }
            else
            {
                btnSunday.BackgroundColor = Colors.White;
                txtSunday.TextColor = Colors.Gray;
                intSunday.TextColor = (Color)Application.Current.Resources["Primary"];
            }
        }

        /// <summary>
        /// Steps back exactly seven days, so the same weekday stays selected in the previous week.
        /// The list reloads only while it is shown.
        /// </summary>
        private void PreviousWeek_Tapped(object sender, EventArgs e)
        {
            SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(-7);
            FillWeekdays(SharedClass.SelectedDate);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        private void NextWeek_Tapped(object sender, EventArgs e)
        {
            // Same as PreviousWeek_Tapped, but seven days forward.
            SharedClass.SelectedDate = SharedClass.SelectedDate.AddDays(7);
            FillWeekdays(SharedClass.SelectedDate);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        /// <summary>
        /// Loads the packages created on SharedClass.SelectedDate into ListViewItems. Only page 1
        /// of up to 1000 rows is requested. A null or empty response leaves an empty list, which
        /// clears the view.
        /// </summary>
        private async void FillList()
        {
            List<Order> orderList = new List<Order>();

            Pagination Pagination = new Pagination();
            Pagination.page = 1;
            Pagination.perpage = 1000;
            // The server-side filter picks packages (OrderTypeId 4) and matches the creation date
            // as a dd-MM-yyyy string. Day 5 of month 3 is written as 05-03-, followed by the
            // four-digit year.
            Pagination.AdditionalSearch = "OrderTypeId = " + 4.ToString() + " AND CreatedDate.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"" + SharedClass.SelectedDate.Date.ToString("dd-MM-yyyy") + "\") ";

            OrderModel orderModel = new OrderModel();
            var Result = await orderModel.GetPagination(Pagination);
            if (Result != null)
            {
                if (Result.Count > 0)
                {
                    var jsonData = Result["data"];
                    if (jsonData != null)
                    {
                        // The "data" entry is re-serialised and deserialised to turn the loosely
                        // typed response into a List<Order>.
                        orderList = JsonConvert.DeserializeObject<List<Order>>(JsonConvert.SerializeObject(jsonData));
                    }
                }
            }

            ListViewItems.ItemsSource = orderList;
        }

        /// <summary>
        /// Loads the children of package OrderId into ListViewItemsChildren and decides whether the
        /// package actions are offered. Confirm and Unpack are hidden first, so they stay hidden
        /// while loading and when the parent cannot be fetched.
        /// </summary>
        private async void FillListChildren(int OrderId)
        {
            btnConfirm.IsVisible = false;
            btnUnpack.IsVisible = false;
            List<Order> orderList = new List<Order>();

            Pagination Pagination = new Pagination();
            Pagination.page = 1;
            Pagination.perpage = 1000;
            Pagination.AdditionalSearch = "ParentId = " + OrderId.ToString();

            OrderModel orderModel = new OrderModel();
            // The parent is fetched fresh so its Confirmed flag reflects the server rather than
            // the tapped list item.
            var ParentOrder = await orderModel.Get(OrderId);
            if (ParentOrder == null)
            {
                return;
            }

            var Result = await orderModel.GetPagination(Pagination);
            if (Result != null)
            {
                if (Result.Count > 0)
                {
                    var jsonData = Result["data"];
                    if (jsonData != null)
                    {
                        orderList = JsonConvert.DeserializeObject<List<Order>>(JsonConvert.SerializeObject(jsonData));
                        // The Select runs only because ToList forces it. Its returned list is
                        // discarded, and the ShowDelete change lands on the Order objects already
                        // in orderList. Children of a confirmed package lose their delete option.
                        orderList.Select(x =>
                        {
                            x.ShowDelete = !ParentOrder.Confirmed;
                            return x;
                        }).ToList();
                    }
                }
            }

            ListViewItemsChildren.ItemsSource = orderList;
            lblTotalChildren.Text = "Orders: " + orderList.Count;

            // Confirm and Unpack appear only for an unconfirmed package that has at least one
            // child.
            if (orderList.Count == 0 || ParentOrder.Confirmed)
            {
                btnConfirm.IsVisible = false;
                btnUnpack.IsVisible = false;
            }
            else
            {
                btnConfirm.IsVisible = true;
                btnUnpack.IsVisible = true;
            }
        }


        private void btnWeekday_Tapped(object sender, EventArgs e)
        {
            // The sender is the tapped Frame, and its ClassId holds the date written by
            // FillWeekdays.
            var Selected = Convert.ToDateTime(((Frame)sender).ClassId);
            SharedClass.SelectedDate = Selected;
            // The second argument, true, has no effect on what FillWeekdays does.
            FillWeekdays(SharedClass.SelectedDate, true);
            if (ListViewItems.IsVisible)
            {
                FillList();
            }
        }

        /// <summary>
        /// Switches to the new-package form and fills the location picker. The form needs a
        /// location before btnSave_Clicked accepts it.
        /// </summary>
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            // The first six characters of a new Guid string are hex digits and act as a default
            // reference the user can overwrite.
            txtReference.Text = Guid.NewGuid().ToString().Substring(0, 6);
            txtError.Text = "";
            grdNew.IsVisible = false;
            WeekDays.IsVisible = false;
            NewOrderForm.IsVisible = true;
            ListViewItems.IsVisible = false;
            PickerLocation.IsVisible = true;

            LocationModel locationModel = new LocationModel();
            // An empty filter string is passed to fetch locations. They are displayed by
            // LocationName, and btnSave_Clicked casts the selected item back to Location.
            var Locations = await locationModel.Get("");
            PickerLocation.ItemsSource = Locations;
            PickerLocation.ItemDisplayBinding = new Binding("LocationName");
        }

        /// <summary>
        /// Validates the form, then creates a top-level package order. A failed validation shows a
        /// message and keeps the form open. A null result from Add also keeps the form open, with
        /// no message.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;
            txtError.Text = "";

            if (txtReference.Text == "")
            {
                txtError.Text = "Please enter Reference!";
            }
            else if (PickerLocation.SelectedIndex < 0)
            {
                txtError.Text = "Please select Location!";
            }
            else
            {
                OrderModel orderModel = new OrderModel();
                Order objOrder = new Order();
                objOrder.CompanyId = SharedClass.CurrentCompany.CompanyId;
                // CreatedDate is now, and FillList filters on creation date. The new package shows
                // in the refreshed list only when the selected day is today.
                objOrder.CreatedDate = DateTime.Now;
                objOrder.CurrencyId = 1;
                objOrder.OrderReference = txtReference.Text;
                // OrderTypeId 4 marks a package, which is what FillList filters for and what
                // AddOrder refuses to nest. ParentId 0 makes it top-level.
                objOrder.OrderTypeId = 4;
                objOrder.ParentId = 0;
                objOrder.UsersId = SharedClass.CurrentEmployee.UsersId;
                objOrder.DeliveryDate = DateTime.Now;
                // Relies on PickerLocation.ItemsSource having been filled with Location objects by
                // btnAdd_Clicked.
                objOrder.LocationId = ((Location)PickerLocation.ItemsSource[PickerLocation.SelectedIndex]).LocationId;
                var done = await orderModel.Add(objOrder);

                if (done != null)
                {
                    grdNew.IsVisible = true;
                    WeekDays.IsVisible = true;
                    NewOrderForm.IsVisible = false;
                    ListViewItems.IsVisible = true;
                    FillList();
                }
            }

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Returns from the form to the list without saving. FillList is not awaited, so Loading is
        /// hidden before the reload finishes.
        /// </summary>
        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            Loading.IsVisible = true;

            grdNew.IsVisible = true;
            WeekDays.IsVisible = true;
            NewOrderForm.IsVisible = false;
            FillList();
            ListViewItems.IsVisible = true;

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Opens the tapped package. SelectedOrder is set before the fetch. If the fetch returns
        /// null, the page stays on the list but SelectedOrder already points at the tapped item.
        /// </summary>
        private async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Loading.IsVisible = true;

            SelectedOrder = (Order)e.Item;

            OrderModel orderModel = new OrderModel();
            var SelectedOrderDetails = await orderModel.Get(SelectedOrder.OrderId);
            if (SelectedOrderDetails == null)
            {
                Loading.IsVisible = false;
                return;
            }
            ListViewItems.IsVisible = false;
            ViewOrderDetails.IsVisible = true;
            WeekDays.IsVisible = false;
            grdNew.IsVisible = false;
            lblOrderId.Text = "#" + SelectedOrderDetails.OrderId;
            lblOrderReference.Text = "Ref: " + SelectedOrderDetails.OrderReference;

            // Not awaited. The child list, its count and the Confirm and Unpack buttons fill in
            // after Loading is hidden.
            FillListChildren(SelectedOrderDetails.OrderId);

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Attaches a scanned order to SelectedOrder. An empty code does nothing except toggle
        /// Loading.
        /// </summary>
        async Task<bool> AddOrder(string ScannedCode)
        {
            Loading.IsVisible = true;
            lblScanError.Text = "";

            if (ScannedCode != "")
            {
                int OrderId = 0;
                try
                {
                    // Only the text after the last hyphen is used as the id, so a code "A-B-42"
                    // yields 42. Text that is not numeric makes Convert throw and becomes 0, which
                    // is reported as an invalid entry.
                    string[] ScannedArray = ScannedCode.Split("-");
                    if (ScannedArray.Count() > 0)
                    {
                        ScannedCode = ScannedArray.LastOrDefault();
                    }

                    OrderId = Convert.ToInt32(ScannedCode);

                }
                catch (Exception)
                {
                    OrderId = 0;
                }

                if (OrderId != 0)
                {
                    OrderModel orderModel = new OrderModel();
                    var Order = await orderModel.Get(OrderId);
                    if (Order != null)
                    {
                            if (Order.OrderId > 0)
                            {
                                // Packages cannot be placed inside packages. This check also
                                // rejects scanning the open package itself.
                                if (Order.OrderTypeId == 4)
                                {
                                    lblScanError.Text = "You cannot add this order!";
                                }
                                else if (Order.ParentId == 0)
                                {
                                    //Update Order / Add Parent
                                    Order.ParentId = SelectedOrder.OrderId;
                                    // Edit returns the saved order. A null result or a
                                    // non-positive id counts as failure. On success the child list
                                    // is reloaded from the server instead of being patched
                                    // locally.
                                    Order = await orderModel.Edit(Order);
                                    if (Order != null && Order.OrderId > 0)
                                    {
                                        FillListChildren(SelectedOrder.OrderId);
                                    }
                                    else
                                    {
                                        lblScanError.Text = "Invalid Entry!";
                                    }
                                }
                                else
                                {
                                    lblScanError.Text = "Order already inside the Package";
                                }
                            }
                            else
                            {
                                lblScanError.Text = "Order Not Found!";
                            }

                    }
                    else
                    {
                        lblScanError.Text = "Order Not Found!";
                    }
                }
                else
                {
                    lblScanError.Text = "Invalid Entry!";
                }
            }

            Loading.IsVisible = false;
            return true;
        }
        /// <summary>
        /// Returns to the package list by visibility alone. The list is not reloaded here.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            ListViewItems.IsVisible = true;
            ViewOrderDetails.IsVisible = false;
            WeekDays.IsVisible = true;
            grdNew.IsVisible = true;
        }

        /// <summary>
        /// Detaches one child after confirmation. The child's id comes from the tapped button's
        /// ClassId, and one that does not parse becomes 0 and is ignored. An order whose ParentId
        /// is already 0 is left unchanged with no message.
        /// </summary>
        private async void btnRemove_Clicked(object sender, EventArgs e)
        {
            var Answer = await DisplayAlert("Remove?", "Are you  sure you want to remove this order?", "Yes", "No");
            if (Answer)
            {
                Loading.IsVisible = true;
                int orderId = 0;
                try
                {
                    orderId = Convert.ToInt32(((Button)sender).ClassId);
                }
                catch (Exception)
                {
                    orderId = 0;
                }

                if (orderId != 0)
                {
                    OrderModel orderModel = new OrderModel();
                    var Order = await orderModel.Get(orderId);
                    if (Order != null)
                    {
                        if (Order.OrderId > 0)
                        {
                            if (Order.ParentId != 0)
                            {
                                //Update Order / Remove Parent
                                Order.ParentId = 0;
                                // Errors share lblScanError with scanning, so a failed remove
                                // shows in the same place as scan problems.
                                Order = await orderModel.Edit(Order);
                                if (Order != null && Order.OrderId > 0)
                                {
                                    FillListChildren(SelectedOrder.OrderId);
                                }
                                else
                                {
                                    lblScanError.Text = "Invalid Entry!";
                                }
                            }
                        }
                    }
                }

                Loading.IsVisible = false;
            }
        }

        /// <summary>
        /// Detaches every child of SelectedOrder in one EditList call. The children are re-queried
        /// by ParentId rather than taken from the list on screen. Failure requires EditList to
        /// return a non-empty list. With no children, nothing happens.
        /// </summary>
        private async void btnUnpack_Clicked(object sender, EventArgs e)
        {
            var Answer = await DisplayAlert("Unpack?", "Are you  sure you want to unpack all order?", "Yes", "No");
            if (Answer)
            {
                Loading.IsVisible = true;

                OrderModel orderModel = new OrderModel();
                var Orders = await orderModel.Get("ParentId = " + SelectedOrder.OrderId);
                if (Orders != null)
                {
                    if (Orders.Count > 0)
                    {
                        Orders.ForEach(x => x.ParentId = 0);
                        var done = await orderModel.EditList(Orders);
                        if (done != null && done.Count > 0)
                        {
                            FillListChildren(SelectedOrder.OrderId);
                        }
                        else
                        {
                            lblScanError.Text = "Invalid Entry!";
                        }
                    }
                }

                Loading.IsVisible = false;
            }
        }

        /// <summary>
        /// Confirms the package and creates its pickup/delivery record. The package is re-fetched,
        /// marked Confirmed, dated to today at midnight and counted as one piece. Only after that
        /// edit succeeds is the PickupDelivery added.
        /// </summary>
        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            var Answer = await DisplayAlert("Confirm?", "Are you sure you want to Confirm and Assign this Package?", "Yes", "No");
            if (Answer)
            {
                Loading.IsVisible = true;

                OrderModel orderModel = new OrderModel();
                var Order = await orderModel.Get(SelectedOrder.OrderId);
                if (Order != null && Order.OrderId > 0)
                {
                    Order.Confirmed = true;
                    Order.PickupDate = DateTime.Now.Date;
                    Order.DeliveryDate = DateTime.Now.Date;
                    Order.NumberOfPieces = 1;
                    var EditedOrder = await orderModel.Edit(Order);
                    if (EditedOrder != null && EditedOrder.OrderId > 0)
                    {
                        PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
                        PickupDelivery objPickupDelivery = new PickupDelivery();
                        // EmployeeId 0 leaves the job unassigned. Pickup is at the current
                        // company's location and delivery is at the package's chosen location,
                        // with type Package and status 1.
                        objPickupDelivery.EmployeeId = 0;
                        objPickupDelivery.AssignDateTime = DateTime.Now;
                        objPickupDelivery.OrderId = EditedOrder.OrderId;
                        objPickupDelivery.PickupLocationId = SharedClass.CurrentCompany.LocationId;
                        objPickupDelivery.DeliveryLocationId = Order.LocationId;
                        objPickupDelivery.PickupDeliveryTypeId = (int)ZenvoNo.Mobile.Classes.PickupDeliveryType.Package;
                        objPickupDelivery.PickupDeliveryStatusId = 1;
                        objPickupDelivery.CompanyId = Order.CompanyId;
                        var done = await pickupDeliveryModel.Add(objPickupDelivery);

                        // The page returns to the refreshed list after the Add call, whatever Add
                        // returned. A confirmed package later opens with Confirm, Unpack and
                        // per-child delete hidden by FillListChildren.
                        ListViewItems.IsVisible = true;
                        ViewOrderDetails.IsVisible = false;
                        WeekDays.IsVisible = true;
                        grdNew.IsVisible = true;
                        FillList();
                    }
                    else
                    {
                        lblScanError.Text = "Invalid Entry!";
                    }
                }

                Loading.IsVisible = false;
            }
        }
    }
}
