/*
 * Drives a sort-in/sort-out screen: a label code, typed into an entry or read by the camera, looks
 * up an order's zone and bin, and a second bin scan records the movement. Both input paths feed
 * the same two steps. GetOrderHistory fills the shared orderHistory field and shows a Put Away or
 * Pick button. Once that button sets IsScanningBin, UpdateOrder checks the bin code against that
 * record and saves it. SharedClass.ScanByCamera decides, on construction, on appearing and after
 * each save, whether the camera view or only the entry is active, and ShowHideErrorMessage swaps
 * the scan area for an error panel until Continue or Back is pressed.
 */
using ZenvoNo.Mobile.Classes;
using System;
using System.Threading.Tasks;

using Location = ZenvoNo.Mobile.Locations.Location;
using ZXing;
using Plugin.SimpleAudioPlayer;

namespace ZenvoNo.Mobile.Views.Sorter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortingPage : ContentPage
    {
        /// <summary>
        /// Player for the confirmation beep, loaded once in the constructor and replayed on each
        /// camera read that passes the checks in ZXingScannerView_OnScanResult.
        /// </summary>
        ISimpleAudioPlayer _simpleAudioPlayer;
        public SortingPage()
        {
            InitializeComponent();

            this.Title = "Sorting In/Out";

            _simpleAudioPlayer = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            var assembly = GetType().Assembly;
            // The beep is an embedded resource in this page's assembly, so this name must match
            // the embedded file's resource name.
            var audioStream = assembly.GetManifestResourceStream("ZenvoNo.Mobile.Beep.mp3");

            _simpleAudioPlayer.Load(audioStream);

            // Entry submission path: the text is handed to Scanned, then the entry is cleared and
            // refocused so the next code can be entered at once.
            this.txtCode.Completed += (object sender, EventArgs e) =>
            {
                Entry _txt = (Entry)sender;
                
                
                Scanned(_txt.Text);
                _txt.Text = "";
                this.txtCode.Focus();

                // In entry-only mode the soft keyboard is closed after each submission, so it does
                // not cover the page while the entry keeps focus.
                if (!SharedClass.ScanByCamera)
                {
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            };
            // Same visibility setup as in OnAppearing and in the successful branch of UpdateOrder;
            // keep the three in step when changing which controls belong to each mode.
            if (SharedClass.ScanByCamera == false)
            {
                this.CameraFrame.IsVisible = false;
                this.BarcodeScanner.IsEnabled = false;
                this.BarcodeScanner.IsScanning = false;
                this.BarcodeScanner.IsVisible = false;
                this.BarcodeScanner.IsAnalyzing = false;
                
                this.ManualScan.IsVisible = true;

                // Each time the entry gains focus in entry-only mode, the keyboard is dismissed
                // after a 400 ms delay on a background task, giving the focus change time to open
                // it first.
                this.txtCode.Focused += ((object sender, FocusEventArgs e) =>
                {
                    if(!SharedClass.ScanByCamera)
                    Task.Run(async () =>
                    {
                        await Task.Delay(400);
                        DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                    });
                });
                this.txtCode.Focus();
            }
            else
            {
                this.CameraFrame.IsVisible = true;
                this.ManualScan.IsVisible = true;
                this.BarcodeScanner.IsEnabled = true;
                this.BarcodeScanner.IsScanning = true;
                this.BarcodeScanner.IsVisible = true;
                this.BarcodeScanner.IsAnalyzing = true;
            }
        }
        /// <summary>
        /// Selects what the next code means: false treats it as an order label for GetOrderHistory,
        /// true as the confirming bin code for UpdateOrder. The Put Away and Pick buttons set it;
        /// Back and a successful save clear it.
        /// </summary>
        bool IsScanningBin;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Drops any record left from an earlier visit, so a bin scan cannot save old data
            // before a new label is looked up.
            orderHistory = new OrderHistory();
            if (SharedClass.ScanByCamera == false)
            {
                this.CameraFrame.IsVisible = false;
                this.BarcodeScanner.IsEnabled = false;
                this.BarcodeScanner.IsScanning = false;
                this.BarcodeScanner.IsVisible = false;
                this.BarcodeScanner.IsAnalyzing = false;
                
                this.ManualScan.IsVisible = true;

                // Focus and keyboard dismissal wait 400 ms and are then posted to the main thread,
                // since the UI calls must not run on the Task.Run thread.
                Task.Run(async () =>
                {
                    await Task.Delay(400);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.ScanArea.Focus();
                        this.txtCode.Focus();
                        DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                    });
                });



            }
            else
            {
                this.CameraFrame.IsVisible = true;
                this.ManualScan.IsVisible = true;
                this.BarcodeScanner.IsEnabled = true;
                this.BarcodeScanner.IsScanning = true;
                this.BarcodeScanner.IsVisible = true;
                this.BarcodeScanner.IsAnalyzing = true;
            }
        }
        /// <summary>
        /// Stops the camera whenever the page leaves the screen; OnAppearing turns it back on only
        /// in camera mode.
        /// </summary>
        protected override void OnDisappearing()
        {
            this.BarcodeScanner.IsEnabled = false;
            this.BarcodeScanner.IsScanning = false;
            this.BarcodeScanner.IsVisible = false;
            this.BarcodeScanner.IsAnalyzing = false;
        }
        /// <summary>
        /// Single-flight guard for camera reads. It is cleared when a result is taken and set again
        /// only after the awaited lookup or save finishes, so repeated frames of the same barcode
        /// are ignored in the meantime.
        /// </summary>
        bool _isScanning = true;
        /// <summary>
        /// Camera result handler. A read is ignored while the Loading overlay is visible or
        /// scanning is off. Otherwise it beeps and hands the text to UpdateOrder or GetOrderHistory
        /// according to IsScanningBin, with analysis paused until that work completes.
        /// </summary>
        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            if (this.Loading.IsVisible == false)
            {
                if (this.BarcodeScanner.IsScanning == true)
                {
                    _simpleAudioPlayer.Play();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // This check runs on the main thread, so two queued results cannot both
                        // pass it; the second sees false and is dropped.
                        if (_isScanning == true)
                        {
                            _isScanning = false;
                            this.BarcodeScanner.IsAnalyzing = false;

                            string ScannedCode = result.Text;
                            string ScannedType = result.BarcodeFormat.ToString();

                            if (this.IsScanningBin == true)
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await this.UpdateOrder(ScannedCode);
                                    this.BarcodeScanner.IsAnalyzing = true;
                                    _isScanning = true;
                                });

                            }

                            else
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await this.GetOrderHistory(ScannedCode);
                                    this.BarcodeScanner.IsAnalyzing = true;
                                    _isScanning = true;
                                });
                            }

                            this.lblScannedCode.Text = ScannedCode;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// State shared between the two steps: GetOrderHistory prepares this record, and
        /// UpdateOrder stamps and saves it once the bin code matches.
        /// </summary>
        OrderHistory orderHistory = new OrderHistory();
        PickupDelivery pickupDelivery = new PickupDelivery();
        /// <summary>
        /// Looks up the scanned label at the current company location and prepares orderHistory for
        /// the next bin scan. It always returns true and reports results only through labels and
        /// button visibility. An empty code skips the lookup and leaves both buttons hidden.
        /// </summary>
        private async Task<bool> GetOrderHistory(string ScannedCode)
        {
            this.Loading.IsVisible = true;
            this.btnPutAway.IsVisible = false;
            this.btnPick.IsVisible = false;


            if (ScannedCode != "")
            {
                this.lblTransferName.Text = "";

                OrderModel orderModel = new OrderModel();

                OrderZoneBin orderZoneBin = await orderModel.GetOrderZoneBin(ScannedCode, SharedClass.CurrentCompany.LocationId);
                // An order counts as found only when the response, its Order and a positive
                // OrderId are all present; anything else falls to the "Order not found!" branch.
                if(orderZoneBin != null && orderZoneBin.Order!=null && orderZoneBin.Order.OrderId > 0)
                {
                    // The zone line needs city, routing and service type, each with a positive id.
                    // Otherwise only the first missing one, checked in that order, is reported.
                    // Example: with city and routing both missing, only "Missing City!" is shown.
                    if (orderZoneBin.City != null && orderZoneBin.City.CityId > 0 && orderZoneBin.Routing != null && orderZoneBin.Routing.RoutingId > 0 && orderZoneBin.ServiceType != null && orderZoneBin.ServiceType.ServiceTypeId > 0)
                        {
                            this.lblZoneName.Text = orderZoneBin.City.CityName + " - " + orderZoneBin.Routing.RoutingName + " - " + orderZoneBin.ServiceType.ServiceTypeName;
                        }
                        else
                        {
                            if (orderZoneBin.City == null || orderZoneBin.City.CityId == 0)
                            {
                                lblZoneName.Text = "Missing City!";
                            }
                            else
                            {
                                if (orderZoneBin.Routing == null || orderZoneBin.Routing.RoutingId == 0)
                                {
                                    lblZoneName.Text = "Missing Routing!";
                                }
                                else
                                {
                                    if (orderZoneBin.ServiceType == null || orderZoneBin.ServiceType.ServiceTypeId == 0)
                                    {
                                        lblZoneName.Text = "Missing Service Type!";
                                    }
                                }
                            }
                        }
                        // Starts from the latest history record returned for the order, or else
                        // from an empty one with OrderHistoryId 0, which the bin branch below
                        // treats as no history.
                        if (orderZoneBin.OrderHistory == null)
                        {
                            orderHistory = new OrderHistory();
                        }
                        else
                        {
                            orderHistory = orderZoneBin.OrderHistory;
                        }
                        // Delivery type 3 is handled as a transfer: the destination location is
                        // fetched and its name is shown in lblTransferName.
                        if(orderZoneBin.PickupDelivery!=null && orderZoneBin.PickupDelivery.PickupDeliveryTypeId==3)
                        {
                            orderHistory.ZoneName = "Transfer";
                            LocationModel locationModel = new LocationModel();
                            Location _location = await locationModel.Get(orderZoneBin.PickupDelivery.DeliveryLocationId);
                            lblTransferName.Text = "Transfer to: " + _location.LocationName;
                        }



                    // From here, a record with no returned bin carries no zone or bin name; when a
                    // bin is present, both are set again below.
                    orderHistory.ZoneName = "";
                    orderHistory.BinName = "";
                        if (orderZoneBin.Bins != null && orderZoneBin.Bins.BinsId > 0)
                        {
                            string LastLocationName = SharedClass.CurrentCompany.LocationName;
                            // Chooses the next movement from the latest history. A stored status
                            // of 1 shows Pick, fetches that record's location name for display and
                            // switches the record to 2. Any other stored status shows Put Away,
                            // points the record at the order's current bin and switches it to 1.
                            // With no history, a new record for this order and bin starts at
                            // status 1 with Put Away.
                            if (orderHistory != null && orderHistory.OrderHistoryId > 0)
                            {
                                if (orderHistory.InOutStatusId == 1)
                                {
                                    this.btnPick.IsVisible = true;

                                    LocationModel locationModel = new LocationModel();
                                    
                                        Location _Location = await locationModel.Get(orderHistory.LocationId);

                                        LastLocationName = _Location.LocationName;
                                    
                                    
                                    orderHistory.InOutStatusId = 2;
                                    orderHistory.LocationId = orderHistory.LocationId;
                                }
                                else
                                {
                                    this.btnPutAway.IsVisible = true;
                                    orderHistory.BinsId = orderZoneBin.Bins.BinsId;
                                    orderHistory.InOutStatusId = 1;
                                }
                            }
                            else
                            {
                                this.btnPutAway.IsVisible = true;
                                orderHistory = new OrderHistory();
                                orderHistory.OrderId = orderZoneBin.Order.OrderId;
                                orderHistory.BinsId = orderZoneBin.Bins.BinsId;
                                orderHistory.OrderStatusId = 0;
                                orderHistory.InOutStatusId = 1;
                            }
                            orderHistory.ZoneName = orderZoneBin.Zone?.ZoneName;
                            orderHistory.BinName = orderZoneBin.Bins.BinsName;
                            this.lblLabelCode.Text = ScannedCode;
                            // The bin line reads "location: zone - bin". The location is the
                            // current company's location unless the Pick branch replaced it with
                            // the stored record's location.
                            this.lblBinName.Text = LastLocationName + ": " + orderZoneBin.Zone?.ZoneName + " - " + orderZoneBin.Bins.BinsName;
                            this.lblBinName.TextColor = Colors.Green;
                            this.lblEmployeeName.Text = "Driver: " + orderZoneBin.Employee?.EmployeeName;
                            // The delivery date is shown as day, month and four-digit year
                            // separated by dashes.
                            this.lblDate.Text = "Delivery: " + orderZoneBin.Order.DeliveryDate.ToString("dd-MM-yyyy");
                        }
                        else
                        {
                            this.lblLabelCode.Text = ScannedCode;
                            this.lblBinName.Text = "Missing Zone & Bin";
                            this.lblBinName.TextColor = Colors.Red;
                        }
                    
                    }
                    else
                    {
                        this.lblLabelCode.Text = ScannedCode;
                        this.lblZoneName.Text = "";
                        this.lblBinName.Text = "Order not found!";
                        this.lblBinName.TextColor = Colors.Red;
                    }
                }

            // Loading is hidden on every path, including the empty-code path, and that is what
            // lets ZXingScannerView_OnScanResult accept camera reads again.
            this.Loading.IsVisible = false;
            return true;
        }

        /// <summary>
        /// Enters bin-confirmation mode, with the title naming the bin that UpdateOrder will
        /// expect. The movement direction was already set on orderHistory by GetOrderHistory.
        /// </summary>
        private void btnPutAway_Clicked(object sender, EventArgs e)
        {
            this.IsScanningBin = true;
            this.info.IsVisible = false;
            this.btnBack.IsVisible = true;
            this.lblTitle.Text = "Scan Bin: " + this.orderHistory.BinName;
            this.lblTitle.TextColor = Colors.Red;
            if (!SharedClass.ScanByCamera)
            {
                this.txtCode.Focus();
                if (!SharedClass.ScanByCamera)
                {
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            }
        }

        /// <summary>
        /// Same switch to bin-confirmation mode as Put Away; the record already holds the movement
        /// chosen during the lookup.
        /// </summary>
        private void btnPick_Clicked(object sender, EventArgs e)
        {
            this.IsScanningBin = true;
            this.info.IsVisible = false;
            this.btnBack.IsVisible = true;
            this.lblTitle.Text = "Scan Bin: " + this.orderHistory.BinName;
            this.lblTitle.TextColor = Colors.Red;
            if (!SharedClass.ScanByCamera)
            {
                this.txtCode.Focus();
                if (!SharedClass.ScanByCamera)
                {
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            }
        }

        /// <summary>
        /// Leaves bin-confirmation mode without saving. orderHistory keeps its prepared values
        /// until the next label lookup or OnAppearing replaces it.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            this.IsScanningBin = false;
            this.info.IsVisible = true;
            this.lblTitle.Text = "Scan Barcode";
            this.lblTitle.TextColor = Colors.Black;
            this.btnBack.IsVisible = false;
            ShowHideErrorMessage(false, "");
            if (!SharedClass.ScanByCamera)
            {
                this.txtCode.Focus();
                if (!SharedClass.ScanByCamera)
                {
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            }
        }

        /// <summary>
        /// Confirms the bin scan and saves orderHistory, always returning true. The code must be a
        /// whole number equal to SharedClass.AddToBarcode plus the record's BinsId. Example: with
        /// AddToBarcode 1000 and BinsId 25, only "1025" is accepted.
        /// </summary>
        private async Task<bool> UpdateOrder(string ScannedCode)
        {
            this.Loading.IsVisible = true;
            if (ScannedCode != "")
            {
                this.lblTransferName.Text = "";
                int BarcodeVal = 0;
                // Non-numeric or out-of-range input makes Convert.ToInt32 throw; the catch maps it
                // to 0, which is then compared like any other value.
                try
                {
                    BarcodeVal = Convert.ToInt32(ScannedCode);
                }
                catch (Exception)
                {
                    BarcodeVal = 0;
                }

                if (SharedClass.AddToBarcode + orderHistory.BinsId == BarcodeVal)
                {
                    this.Loading.IsVisible = true;

                    OrderHistoryModel orderHistoryModel = new OrderHistoryModel();
                    // Time, employee, location and company are stamped from the current session
                    // just before saving, so they describe the confirming scan rather than the
                    // earlier lookup.
                    orderHistory.Datetime = DateTime.Now;
                    orderHistory.EmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                    orderHistory.LocationId = SharedClass.CurrentCompany.LocationId;
                    orderHistory.CompanyId = SharedClass.CurrentCompany.CompanyId;
                    OrderHistory _orderHistory = null;
                    // Any exception from the save is treated the same as a missing result; success
                    // requires a returned record with a positive OrderHistoryId.
                    try
                    {
                        _orderHistory = await orderHistoryModel.Add(orderHistory);
                    }
                    catch (Exception)
                    {
                        _orderHistory = null;
                    }
                    if (_orderHistory != null && _orderHistory.OrderHistoryId > 0)
                    {
                        // After a save, the page returns to label mode and resets the camera
                        // controls for the current mode, which turns camera analysis back on when
                        // scanning by camera.
                        this.IsScanningBin = false;
                        if (SharedClass.ScanByCamera == false)
                        {
                            this.CameraFrame.IsVisible = false;
                            this.BarcodeScanner.IsEnabled = false;
                            this.BarcodeScanner.IsScanning = false;
                            this.BarcodeScanner.IsVisible = false;
                            this.BarcodeScanner.IsAnalyzing = false;
                            
                            this.ManualScan.IsVisible = true;
                        }
                        else
                        {
                            this.CameraFrame.IsVisible = true;
                            this.ManualScan.IsVisible = true;
                            this.BarcodeScanner.IsEnabled = true;
                            this.BarcodeScanner.IsScanning = true;
                            this.BarcodeScanner.IsVisible = true;
                            this.BarcodeScanner.IsAnalyzing = true;
                        }
                        this.info.IsVisible = true;
                        this.lblTitle.Text = "Scan Barcode";
                        this.lblTitle.TextColor = Colors.Black;
                        this.lblLabelCode.Text = ScannedCode;
                        this.lblBinName.Text = "Done, you can continue scanning.";
                        this.lblZoneName.Text = "";
                        this.btnPick.IsVisible = false;
                        this.btnPutAway.IsVisible = false;
                        this.btnBack.IsVisible = false;
                        this.Loading.IsVisible = false;
                    }
                    else
                    {
                        // On either error, IsScanningBin stays true, so after Continue the bin can
                        // be scanned again against the same prepared record.
                        ShowHideErrorMessage(true, "Saving failed!");
                    }
                }
                else
                {
                    ShowHideErrorMessage(true, "Invalid Entry!");
                    
                }
            }
            this.Loading.IsVisible = false;
            return true;
        }
        /// <summary>
        /// With true, shows strMessage in the error panel in place of the scan area and camera
        /// view. With false, clears it, restores the scan area and refocuses the entry; the camera
        /// view returns only in camera mode.
        /// </summary>
        private void ShowHideErrorMessage(bool ShowHide, string strMessage)
        {
            if (ShowHide == true)
            {
                this.ScanArea.IsVisible = false;
                this.BarcodeScanner.IsVisible = false;
                this.lblErrorMessage.Text = strMessage;
                this.ErrorArea.IsVisible = true;
            }
            else
            {
                this.lblErrorMessage.Text = "";
                this.ErrorArea.IsVisible = false;
                this.ScanArea.IsVisible = true;
                this.txtCode.Focus();
                if (SharedClass.ScanByCamera)
                {
                    this.BarcodeScanner.IsVisible = true;
                }
            }
        }
        private void btnContinue_Clicked(object sender, EventArgs e)
        {
            ShowHideErrorMessage(false, "");
        }

        /// <summary>
        /// Dispatcher for entered codes, also public for other callers. The code is stored in
        /// SharedClass.ScannedCode first. Bin mode then takes priority, then a "Pickup" or
        /// "DropOff" value in SharedClass.ScannedAction, and otherwise the code is looked up as an
        /// order label.
        /// </summary>
        public async void Scanned(string Code)
        {
            SharedClass.ScannedCode = Code;
            if (this.IsScanningBin==true)
            {
                await this.UpdateOrder(Code);
            }
            else if((SharedClass.ScannedAction == "Pickup" || SharedClass.ScannedAction == "DropOff"))
            {
                // This branch passes the entry's current text instead of Code. From the Completed
                // handler both hold the same value, because Scanned reads it synchronously before
                // the handler clears the entry.
                await this.UpdateOrder(this.txtCode.Text);
            }
            else
            {
                await this.GetOrderHistory(Code);
            }
        }
    }
}
