/*
 * Lets a driver scan an order code, look the order up for the current company location, show its
 * shipper, consignee, route and warehouse bin, and offer the next task action for that order. A
 * code arrives either from the camera view (ZXingScannerView_OnScanResult) or from the text entry
 * fed by a keyboard-style scanner (txtCode.Completed, then Scanned), and both paths end in
 * GetOrderInfo. GetOrderInfo fills the labels, chooses which task buttons to show from the task's
 * type and status, and records the chosen action in ScannedAction. UpdateOrder reads ScannedAction
 * later to pick which task record to advance and which status to write. Loading.IsVisible is
 * shared state: while it is true, camera results are ignored.
 */
using Location = ZenvoNo.Mobile.Locations.Location;
using ZenvoNo.Mobile.PageModels;
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ZXing;

using Plugin.SimpleAudioPlayer;

using System.Data;
using System.Net.WebSockets;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanOrderPage : ContentPage
    {
        /// <summary>
        /// Created once per page and loaded with the embedded beep sound in the constructor; it is
        /// played for each camera result that passes the first two checks in the scan handler.
        /// </summary>
        private ISimpleAudioPlayer _simpleAudioPlayer;
        /// <summary>
        /// Guard used inside the camera result callback; it is cleared and restored within that
        /// same main-thread callback.
        /// </summary>
        private bool _isScanning = true;
        /// <summary>
        /// Used by UpdateOrder both to query the order's pickup and delivery tasks and to save the
        /// edited task.
        /// </summary>
        private PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
        private int ScanCounter = 0;
        private OrderModel orderModel = new OrderModel();
        /// <summary>
        /// Reset at the start of every GetOrderInfo call and replaced with the task that came back
        /// with the order info, if there is one.
        /// </summary>
        private PickupDelivery pickupDeliveryTemp = new PickupDelivery();
        /// <summary>
        /// Holds the last order found by GetOrderInfo, and is set to null when a lookup finds no
        /// order.
        /// </summary>
        Order ScannedOrder = new Order();
        /// <summary>
        /// Holds the action chosen by GetOrderInfo: "Pickup", "CheckIn", "CheckOut" or "Delivery".
        /// GetOrderInfo does not reset it at the start of a lookup, so a scan that shows no action
        /// button keeps the value from the previous scan.
        /// </summary>
        string ScannedAction = "";
        /// <summary>
        /// Comes from the order info, or is a new empty object when none came back. GetOrderInfo
        /// then changes its zone name, bin name and in/out status in memory.
        /// </summary>
        OrderHistory orderHistory = new OrderHistory();
        FileResult FileResult;
        /// <summary>
        /// The input mode is chosen here, once, from SharedClass.ScanByCamera. The camera view is
        /// either fully enabled or fully disabled, and in keyboard mode the entry is given focus so
        /// scanner input goes straight into it.
        /// </summary>
        public ScanOrderPage()
        {
            InitializeComponent();

            _simpleAudioPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            // The sound is read from an assembly manifest resource, so the mp3 must be embedded
            // under exactly this resource name.
            Stream audioStream = GetType().Assembly.GetManifestResourceStream("ZenvoNo.Mobile.Beep.mp3");
            _simpleAudioPlayer.Load(audioStream);

            // Completed fires when the entry receives an Enter, which is how a keyboard-style
            // scanner ends a code. The text is passed on, then the box is emptied and focused
            // again, so the next scan starts from a clean field.
            txtCode.Completed += (sender, e) =>
            {
                Scanned(((Entry)sender).Text);
                ((Entry)sender).Text = "";
                txtCode.Focus();

                DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
            };

            // Keyboard mode: the camera frame and scanner view are hidden and all scanning and
            // analysis are switched off, so only the entry produces codes.
            if (!SharedClass.ScanByCamera)
            {
                CameraFrame.IsVisible = false;
                BarcodeScanner.IsEnabled = false;
                BarcodeScanner.IsScanning = false;
                BarcodeScanner.IsVisible = false;
                BarcodeScanner.IsAnalyzing = false;

                // Every time the entry gains focus in keyboard mode, a background task waits 400
                // ms and then dismisses the soft keyboard that focusing raised. The entry keeps
                // focus for scanner input without the keyboard covering the page.
                txtCode.Focused += (sender, e) =>
                {
                    // The static setting is read again at focus time rather than captured at
                    // construction, so a later change to it stops the keyboard dismissal.
                    if (!SharedClass.ScanByCamera)
                    {
                        Task.Run(async () =>
                        {
                            await Task.Delay(400);
                            DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                        });
                    }
                };

                txtCode.Focus();
            }
            else
            {
                // Camera mode: the frame and scanner view are shown, and scanning and analysis are
                // switched on.
                CameraFrame.IsVisible = true;
                BarcodeScanner.IsEnabled = true;
                BarcodeScanner.IsScanning = true;
                BarcodeScanner.IsVisible = true;
                BarcodeScanner.IsAnalyzing = true;
            }
        }

        /// <summary>
        /// If a code is already on the label from an earlier scan, the order is looked up again
        /// when the page appears, so the buttons and labels match the task's current status.
        /// Loading is hidden in every case, which lets camera results through again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (lblScannedCode.Text != null && lblScannedCode.Text.Length > 0)
            {
                await GetOrderInfo(lblScannedCode.Text);
            }

            Loading.IsVisible = false;
        }

        /// <summary>
        /// Results are dropped while Loading is visible, meaning a lookup is in progress, or when
        /// the scanner is not scanning. An accepted result beeps first, then the rest of the work
        /// is moved onto the main thread.
        /// </summary>
        void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            if (!Loading.IsVisible)
            {
                if (BarcodeScanner.IsScanning)
                {
                    _simpleAudioPlayer.Play();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The flags are restored at the end of this same callback, so repeated
                        // reads of one barcode are held back mainly by Loading.IsVisible.
                        // GetOrderInfo sets it to true before its network call.
                        if (_isScanning)
                        {
                            _isScanning = false;

                            BarcodeScanner.IsAnalyzing = false;
                            var ScannedCode = result.Text;
                            var ScannedBarcodeType = result.BarcodeFormat.ToString();

                            // The lookup is queued as a separate main-thread action, so it runs
                            // after this callback has returned and re-enabled analysis.
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await GetOrderInfo(ScannedCode);
                            });
                        }
                        BarcodeScanner.IsAnalyzing = true;
                        _isScanning = true;
                    });
                }
            }
        }

        private void btnContinue_Clicked(object sender, EventArgs e)
        {

        }
        private void btnPick_Clicked(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Stores the code in SharedClass.ScannedCode before the lookup, so other parts of the
        /// program can read the last keyboard-scanned code.
        /// </summary>
        public async void Scanned(string Code)
        {
            SharedClass.ScannedCode = Code;
            await GetOrderInfo(Code);
            return;
        }
        /// <summary>
        /// Showing a message hides the camera view so the text is not behind it. Hiding clears the
        /// text, refocuses the entry, and brings the camera back only when camera mode is on. Only
        /// the label's Text is changed here, not its IsVisible.
        /// </summary>
        private void ShowHideErrorMessage(bool ShowHide, string strMessage)
        {
            if (ShowHide)
            {
                BarcodeScanner.IsVisible = false;
                lblErrorMessage.Text = strMessage;

            }
            else
            {
                lblErrorMessage.Text = "";
                txtCode.Focus();
                if (SharedClass.ScanByCamera)
                {
                    BarcodeScanner.IsVisible = true;
                }

            }
        }
        /// <summary>
        /// Resets the page to a neutral state, with all task buttons hidden, the error cleared and
        /// Loading shown, before any lookup. An empty code skips the lookup entirely. The method
        /// always returns true, whatever the outcome, and always ends by hiding Loading and the
        /// keyboard.
        /// </summary>
        private async Task<bool> GetOrderInfo(string ScannedCode)
        {
            pickupDeliveryTemp = new PickupDelivery();
            lblScannedCode.Text = ScannedCode;
            btnAcceptTask.IsVisible = false;
            btnFailedTask.IsVisible = false;
            btnRejectTask.IsVisible = false;
            btnScanTask.IsVisible = false;
            lblErrorMessage.Text = "";
            lblErrorMessage.IsVisible = false;
            Loading.IsVisible = true;

            if (ScannedCode != "")
            {
                lblTransferName.Text = "";

                OrderModel orderModel = new OrderModel();
                // The order is looked up by the scanned code together with the current company's
                // location.
                OrderInfo orderInfo = await orderModel.GetOrderInfo(ScannedCode, SharedClass.CurrentCompany.LocationId);
                // An order counts as found only when its OrderId is positive. After this check,
                // ShipmentType, Shipper, ShipperContact, Consignee and ConsigneeContact are read
                // without null checks, so they must be present whenever an order is found.
                if (orderInfo != null && orderInfo.Order != null && orderInfo.Order.OrderId > 0)
                {
                    ScannedOrder = orderInfo.Order;

                    MainView.IsVisible = true;

                    // Order id, reference and shipment type name are joined with " - ". For
                    // example, id 1052, reference "A7" and type "Express" give "1052 - A7 -
                    // Express".
                    OrderNumber.Text = orderInfo.Order.OrderId.ToString() + " - " + orderInfo.Order.OrderReference + " - " + orderInfo.ShipmentType.ShipmentTypeName;
                    // Only order type 2 shows the WithReturn element.
                    WithReturn.IsVisible = orderInfo.Order.OrderTypeId == 2;

                    ShipperName.Text = orderInfo.Shipper.ClientName;
                    ShipperContactMobileNumber.Text = orderInfo.ShipperContact.MobileNumber;

                    // The phone number is carried on each call and chat button's ClassId rather
                    // than in a separate field.
                    btnCall.ClassId = orderInfo.ShipperContact.MobileNumber;
                    btnChat.ClassId = orderInfo.ShipperContact.MobileNumber;

                    PickupSpecialInstructions.Text = orderInfo.Order.PickupSpecialInstructions;

                    ConsigneeName.Text = orderInfo.Consignee.ClientName;
                    ConsigneeContactMobileNumber.Text = orderInfo.ConsigneeContact.MobileNumber;

                    btnCallConsignee.ClassId = orderInfo.ConsigneeContact.MobileNumber;
                    btnChatConsignee.ClassId = orderInfo.ConsigneeContact.MobileNumber;

                    DeliverySpecialInstructions.Text = orderInfo.Order.DeliverySpecialInstructions;

                    // The combined text needs all three parts with positive ids. Otherwise only
                    // the first missing part is reported, checked in the order city, routing,
                    // service type. For example, with a valid city, routing id 0 and no service
                    // type, the label reads "Missing Routing!".
                    if (orderInfo.City != null && orderInfo.City.CityId > 0 && orderInfo.Routing != null && orderInfo.Routing.RoutingId > 0 && orderInfo.ServiceType != null && orderInfo.ServiceType.ServiceTypeId > 0)
                    {
                        CityName.Text = orderInfo.City.CityName + " - " + orderInfo.Routing.RoutingName + " - " + orderInfo.ServiceType.ServiceTypeName;
                    }
                    else if (orderInfo.City == null || orderInfo.City.CityId == 0)
                    {
                        CityName.Text = "Missing City!";
                    }
                    else if (orderInfo.Routing == null || orderInfo.Routing.RoutingId == 0)
                    {
                        CityName.Text = "Missing Routing!";
                    }
                    else if (orderInfo.ServiceType == null || orderInfo.ServiceType.ServiceTypeId == 0)
                    {
                        CityName.Text = "Missing Service Type!";
                    }

                    if (orderInfo.OrderHistory == null)
                    {
                        orderHistory = new OrderHistory();
                    }
                    else
                    {
                        orderHistory = orderInfo.OrderHistory;
                    }

                    // With no task returned, the order has not been assigned, and no buttons are
                    // shown.
                    if (orderInfo.PickupDelivery != null)
                    {
                        pickupDeliveryTemp = orderInfo.PickupDelivery;
                        btnGeoLocation.BindingContext = orderInfo.PickupDelivery;
                        // Task type 3 is treated as a transfer. The destination location is
                        // fetched by DeliveryLocationId and its name shown. The fetched location
                        // is used without a null check, and the "Transfer" zone name set here is
                        // overwritten with an empty string below when the task belongs to this
                        // driver.
                        if (orderInfo.PickupDelivery.PickupDeliveryTypeId == 3)
                        {
                            orderHistory.ZoneName = "Transfer";
                            LocationModel locationModel = new LocationModel();
                            Location location = await locationModel.Get(orderInfo.PickupDelivery.DeliveryLocationId);
                            lblTransferName.Text = "Transfer to: " + location.LocationName;
                        }
                        // Action buttons appear only when the task is assigned to the signed-in
                        // employee. Any other employee gets the "another Driver" message with
                        // every button still hidden from the reset above.
                        if (orderInfo.PickupDelivery.EmployeeId == SharedClass.CurrentEmployee.EmployeeId)
                        {
                            // Type 1 tasks. Status 1 offers accept or reject. Status 2 offers
                            // Pickup with a failure option. Statuses 3 and 7 offer Check-In.
                            // Statuses 4, 5, 6 and 8 show no button.
                            if (orderInfo.PickupDelivery.PickupDeliveryTypeId == 1)
                            {
                                if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 1) // To Accept
                                {
                                    btnAcceptTask.IsVisible = true;
                                    btnRejectTask.IsVisible = true;
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 2) // To Pickup
                                {
                                    btnScanTask.Text = "Pickup";
                                    btnScanTask.IsVisible = true;
                                    btnFailedTask.IsVisible = true;
                                    ScannedAction = "Pickup";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 3) // To Check-In
                                {
                                    btnScanTask.Text = "Check-In";
                                    btnScanTask.IsVisible = true;
                                    btnFailedTask.IsVisible = false;
                                    ScannedAction = "CheckIn";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 4) // Already Checked-in
                                {
                                    // Do Nothing
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 5)
                                {

                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 6)
                                {

                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 7)
                                {
                                    // Unlike status 3, this branch leaves the Failed button
                                    // untouched, so it stays hidden from the reset at the top of
                                    // the method.
                                    btnScanTask.Text = "Check-In";
                                    btnScanTask.IsVisible = true;
                                    ScannedAction = "CheckIn";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 8)
                                {

                                }
                            }
                            else if (orderInfo.PickupDelivery.PickupDeliveryTypeId == 2)
                            {
                                // Type 2 tasks. Status 1 with category 1 offers accept or reject,
                                // and any other category goes straight to Check-In. Status 2
                                // offers Check-Out, statuses 3 and 7 offer Delivery, and statuses
                                // 4, 5, 6 and 8 show no button.
                                if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 1) // To Accept
                                {
                                    if (orderInfo.PickupDelivery.PickupDeliveryCategoryId == 1) // Delivery
                                    {
                                        btnAcceptTask.IsVisible = true;
                                        btnRejectTask.IsVisible = true;
                                    }
                                    else
                                    {
                                        btnScanTask.Text = "Check-In";
                                        btnScanTask.IsVisible = true;
                                        ScannedAction = "CheckIn";
                                    }
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 2) // To Check-Out
                                {
                                    btnScanTask.Text = "Check-Out";
                                    btnScanTask.IsVisible = true;
                                    btnFailedTask.IsVisible = true;
                                    ScannedAction = "CheckOut";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 3) // To Delivery
                                {
                                    btnScanTask.Text = "Delivery";
                                    btnScanTask.IsVisible = true;
                                    btnFailedTask.IsVisible = true;
                                    ScannedAction = "Delivery";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 4)
                                {
                                    //Do Nothing
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 5)
                                {

                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 6)
                                {

                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 7)
                                {
                                    btnScanTask.Text = "Delivery";
                                    btnScanTask.IsVisible = true;
                                    ScannedAction = "Delivery";
                                }
                                else if (orderInfo.PickupDelivery.PickupDeliveryStatusId == 8)
                                {

                                }
                            }

                            // Zone and bin names are blanked first, so they stay empty unless the
                            // order has a bin assigned.
                            orderHistory.ZoneName = "";
                            orderHistory.BinName = "";
                            // A positive BinsId means the order has been placed in a bin. The
                            // label then defaults to the current company's location name, and Zone
                            // is read without a null check.
                            if (orderInfo.Bins != null && orderInfo.Bins.BinsId > 0)
                            {
                                var locationName = SharedClass.CurrentCompany.LocationName;

                                // With an existing history record, in/out status 1 switches it to
                                // 2 and shows the name of the history's own location. Any other
                                // status attaches the current bin and sets the status to 1.
                                // Without a record, a new one is built for this order with order
                                // status 0 and in/out status 1.
                                if (orderHistory != null && orderHistory.OrderHistoryId > 0)
                                {
                                    if (orderHistory.InOutStatusId == 1)
                                    {
                                        LocationModel locationModel = new LocationModel();
                                        Location location = await locationModel.Get(orderHistory.LocationId);
                                        locationName = location.LocationName;

                                        orderHistory.InOutStatusId = 2;
                                        orderHistory.LocationId = orderHistory.LocationId;
                                    }
                                    else
                                    {
                                        orderHistory.BinsId = orderInfo.Bins.BinsId;
                                        orderHistory.InOutStatusId = 1;
                                    }
                                }
                                else
                                {
                                    orderHistory = new OrderHistory();
                                    orderHistory.OrderId = orderInfo.Order.OrderId;
                                    orderHistory.BinsId = orderInfo.Bins.BinsId;
                                    orderHistory.OrderStatusId = 0;
                                    orderHistory.InOutStatusId = 1;
                                }

                                orderHistory.ZoneName = orderInfo.Zone.ZoneName;
                                orderHistory.BinName = orderInfo.Bins.BinsName;

                                lblBinName.Text = "Warehouse: " + locationName + ", " + orderInfo.Zone.ZoneName + ", " + orderInfo.Bins.BinsName;
                                // Shows the delivery date as the weekday name followed by
                                // day-month-year separated by dashes.
                                lblDate.Text = "Delivery on: " + orderInfo.Order.DeliveryDate.ToString("dddd") + ", " + orderInfo.Order.DeliveryDate.ToString("dd-MM-yyyy");
                            }
                            else
                            {
                                // Any action button chosen above stays visible alongside this
                                // message.
                                lblErrorMessage.Text = "Order not sorted yet";
                                lblErrorMessage.IsVisible = true;
                            }
                        }
                        else
                        {
                            lblErrorMessage.Text = "Order belong to another Driver!";
                            lblErrorMessage.IsVisible = true;
                        }
                    }
                    else
                    {
                        lblErrorMessage.Text = "Order not assigned yet!";
                        lblErrorMessage.IsVisible = true;
                    }
                }
                else
                {
                    // A failed lookup clears the held order and hides the details view, so no
                    // stale order details remain on screen.
                    ScannedOrder = null;
                    MainView.IsVisible = false;
                    lblErrorMessage.Text = "Order not found!";
                    lblErrorMessage.IsVisible = true;
                }
            }
            // Hiding Loading here is what lets the camera handler accept results again.
            Loading.IsVisible = false;
            DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();

            return true;
        }
        /// <summary>
        /// The parameter shadows the field of the same name. Its OrderId is used to reload the
        /// order from the server, so it must not be null. The task list is queried with a text
        /// filter, for example "OrderId = 1052". ScannedAction then selects which task to advance.
        /// The method always returns false, and if the order reload fails it only hides Loading.
        /// </summary>
        private async Task<bool> UpdateOrder(Order ScannedOrder)
        {
            Loading.IsVisible = true;
            PickupDelivery pickupDelivery = new PickupDelivery();
            OrderModel orderModel = new OrderModel();
            ScannedOrder = await orderModel.Get(ScannedOrder.OrderId);
            if (ScannedOrder != null && ScannedOrder.OrderId > 0)
            {
                var Query = "OrderId = " + ScannedOrder.OrderId.ToString();
                List<PickupDelivery> pickupDeliveries = await pickupDeliveryModel.Get(Query);
                if (pickupDeliveries == null || pickupDeliveries.Count == 0)
                {
                    ShowHideErrorMessage(true, "Order does not exist!");
                }
                else
                {
                    // Every fetched task has its date set to today's date with the time removed,
                    // so whichever task gets edited is saved with today's date.
                    pickupDeliveries = pickupDeliveries.Select(x => { x.PickupDeliveryDateTime = DateTime.Now.Date; return x; }).ToList();
                    if (ScannedAction == "Pickup")
                    {
                        // Among matching tasks, the one with the highest PickupDeliveryId is
                        // taken. Pickup moves a type 1 task in status 2 or 7 to status 3. On
                        // success the entry is cleared and the details view hidden.
                        pickupDelivery = pickupDeliveries.Where(x => x.PickupDeliveryTypeId == 1 && (x.PickupDeliveryStatusId == 2 || x.PickupDeliveryStatusId == 7)).OrderByDescending(x => x.PickupDeliveryId).ToList().FirstOrDefault() as PickupDelivery;
                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                        {
                            pickupDelivery.PickupDeliveryStatusId = 3;
                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                            if (pickupDelivery != null)
                            {
                                txtCode.Text = "";
                                MainView.IsVisible = false;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                            }
                        }
                        else
                        {
                            ShowHideErrorMessage(true, "Order not found!");
                        }

                    }
                    else if (ScannedAction == "CheckIn")
                    {
                        // Check-In moves a type 1 task from status 3 to 4.
                        pickupDelivery = pickupDeliveries.Where(x => x.PickupDeliveryTypeId == 1 && x.PickupDeliveryStatusId == 3).OrderByDescending(x => x.PickupDeliveryId).ToList().FirstOrDefault() as PickupDelivery;
                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                        {
                            pickupDelivery.PickupDeliveryStatusId = 4;
                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                            if (pickupDelivery != null)
                            {
                                txtCode.Text = "";
                                MainView.IsVisible = false;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                            }
                        }
                        else
                        {
                            ShowHideErrorMessage(true, "Order not found!");
                        }
                    }
                    else if (ScannedAction == "CheckOut")
                    {
                        // Check-Out targets a type 2 task in status 2 and moves it to 3. First it
                        // requires the order's zone and bin lookup at this location to return the
                        // order with a city and a history whose in/out status is 1. That history
                        // is read without a null check.
                        pickupDelivery = pickupDeliveries.Where(x => x.PickupDeliveryTypeId == 2 && x.PickupDeliveryStatusId == 2).OrderByDescending(x => x.PickupDeliveryId).ToList().FirstOrDefault() as PickupDelivery;


                        OrderZoneBin orderZoneBin = await orderModel.GetOrderZoneBin(ScannedOrder.OrderId.ToString(), SharedClass.CurrentCompany.LocationId);
                        if (orderZoneBin != null && orderZoneBin.Order != null && orderZoneBin.Order.OrderId > 0)
                        {
                            if (orderZoneBin.City != null && orderZoneBin.City.CityId > 0 && orderZoneBin.OrderHistory.InOutStatusId == 1)
                            {
                                if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                                {
                                    pickupDelivery.PickupDeliveryStatusId = 3;
                                    pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                    if (pickupDelivery != null)
                                    {
                                        txtCode.Text = "";
                                        MainView.IsVisible = false;
                                    }
                                    else
                                    {
                                        ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Order not found!");
                                }
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not sorted yet!");
                            }
                        }
                        else
                        {
                            ShowHideErrorMessage(true, "Order not sorted yet!");
                        }
                    }
                    else if (ScannedAction == "Delivery")
                    {
                        // Delivery moves a type 2 task in status 3 or 7 to status 4.
                        pickupDelivery = pickupDeliveries.Where(x => x.PickupDeliveryTypeId == 2 && (x.PickupDeliveryStatusId == 3 || x.PickupDeliveryStatusId == 7)).OrderByDescending(x => x.PickupDeliveryId).ToList().FirstOrDefault() as PickupDelivery;
                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                        {
                            pickupDelivery.PickupDeliveryStatusId = 4;
                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                            if (pickupDelivery != null)
                            {
                                txtCode.Text = "";
                                MainView.IsVisible = false;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                            }
                            // Runs on both success and failure of the edit. After a successful
                            // edit the entry was just emptied, so the shared scanned code becomes
                            // empty. After a failure it takes whatever text the entry still holds.
                            SharedClass.ScannedCode = txtCode.Text;
                        }
                        else
                        {
                            ShowHideErrorMessage(true, "Order not found!");
                        }
                    }
                    else if (ScannedAction == "CheckInNotDelivered")
                    {
                        // This branch selects by category 2 instead of task type and moves status
                        // 3 or 7 to 4. On success it leaves the entry and the details view as they
                        // are.
                        pickupDelivery = pickupDeliveries.Where(x => x.PickupDeliveryCategoryId == 2 && (x.PickupDeliveryStatusId == 3 || x.PickupDeliveryStatusId == 7)).OrderByDescending(x => x.PickupDeliveryId).ToList().FirstOrDefault() as PickupDelivery;
                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                        {
                            pickupDelivery.PickupDeliveryStatusId = 4;
                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                            if (pickupDelivery != null)
                            {
                                if (ScannedAction == "CheckInNotDelivered")
                                {
                                }
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                            }
                        }
                        else
                        {
                            ShowHideErrorMessage(true, "Order not found!");
                        }
                    }
                }
            }

            // Loading is hidden on every path, including when the order could not be reloaded.
            Loading.IsVisible = false;
            return false;
        }
    }
}
