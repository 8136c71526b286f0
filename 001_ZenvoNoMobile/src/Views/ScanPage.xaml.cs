using ZenvoNo.Mobile.PageModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ZenvoNo.Mobile.Classes;
using NativeFeaturesIImageResizer;
using Plugin.SimpleAudioPlayer;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace ZenvoNo.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {
        /// <summary>
        /// Created and loaded once in the constructor with the embedded beep sound; played on each
        /// camera hit that passes the busy check.
        /// </summary>
        private ISimpleAudioPlayer _simpleAudioPlayer;
        /// <summary>
        /// Counts successful scans in the "All" modes and is shown as "Scan N" in lblScanTitle. It
        /// starts at 0 for each page instance and nothing in this page resets it, so the first
        /// success reads "Scan 1" and the next "Scan 2".
        /// </summary>
        int ScanCounter;
        /// <summary>
        /// Set by the Delivery branch of UpdateOrder from GetOrderWithRefund. btnDoneCod later
        /// attaches the COD image to it and saves it.
        /// </summary>
        Order ScannedOrder;
        /// <summary>
        /// Its stream is read in btnDoneCod as the source of the COD photo.
        /// </summary>
        FileResult FileResult;

        /// <summary>
        /// Used for every pickup-delivery query and status edit on this page. Edit returns the
        /// saved record, or null, which the code treats as a failed update.
        /// </summary>
        PickupDeliveryModel pickupDeliveryModel = new PickupDeliveryModel();
        OrderModel orderModel = new OrderModel();

        /// <summary>
        /// Holds delivered records, generated return pickups, the parent order and the
        /// missing-piece count across several Delivery scans, until UpdateItems saves them. The
        /// object lives as long as the page, which lets pieces of one shipment be scanned one after
        /// another. It is reset with the same five assignments after each commit or discard.
        /// </summary>
        TemporaryStorage temporaryStorage = new TemporaryStorage();
        /// <summary>
        /// The record that UpdateOrder last selected and edited. btnDoneCod edits it again, so it
        /// relies on a scan having set it first.
        /// </summary>
        PickupDelivery pickupDelivery = new PickupDelivery();
        /// <summary>
        /// Serves as the page's BindingContext, so its Items collection is what the missing-pieces
        /// list shows. Several branches clear and refill it.
        /// </summary>
        MissingPiecesModel missingPiecesModel = new MissingPiecesModel();
        List<MissingPiecesObj> MissingOrders = new List<MissingPiecesObj>();
        /// <summary>
        /// Prepares an empty buffer, takes over any code handed in by the previous page, loads the
        /// beep, picks camera or hardware-scanner mode, and wires the entry events. The order of
        /// event wiring does not matter because no event fires before the constructor returns.
        /// </summary>
        public ScanPage()
        {
            InitializeComponent();
            // Fresh lists and an empty Order let the Delivery branch call Add and read
            // temporaryStorage.order straight away on the first scan.
            temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
            temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
            temporaryStorage.order = new Order();
            temporaryStorage.OrderId = 0;
            temporaryStorage.MissingCount = 0;
            // XAML bindings on this page resolve against the missing-pieces model, so refilling
            // its Items updates the list on screen.
            BindingContext = missingPiecesModel;
            // A code left in SharedClass.ScannedCode by an earlier page is shown in the entry. The
            // shared value is then cleared so a later page instance does not pick it up again.
            txtCode.Text = SharedClass.ScannedCode;
            SharedClass.ScannedCode = "";
            _simpleAudioPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
            var assembly = GetType().Assembly;
            // The resource name has to match the embedded resource exactly. If it does not, the
            // stream passed to Load is null.
            Stream audioStream = assembly.GetManifestResourceStream("ZenvoNo.Mobile.Beep.mp3");
            _simpleAudioPlayer.Load(audioStream);
            // Without the camera, the ZXing view is disabled, stopped and hidden, and the entry
            // gets focus so keystrokes from a hardware scanner land in it. With the camera, the
            // view is turned on and starts scanning at once.
            if (!SharedClass.ScanByCamera)
            {
                BarcodeScanner.IsEnabled = false;
                BarcodeScanner.IsScanning = false;
                BarcodeScanner.IsVisible = false;
                txtCode.Focus();
            }
            else
            {
                BarcodeScanner.IsEnabled = true;
                BarcodeScanner.IsScanning = true;
                BarcodeScanner.IsVisible = true;
            }
            // Fires when the entry's text is submitted, for example when a hardware scanner ends
            // its input with Enter. UpdateOrder is async void, so Scanned returns at UpdateOrder's
            // first await and the entry is cleared here before the lookups finish. Later reads of
            // txtCode.Text inside UpdateOrder therefore usually see an empty string.
            txtCode.Completed += (sender, e) => {
                Scanned(((Entry)sender).Text);
                ((Entry)sender).Text = "";
                txtCode.Focus();
                if (!SharedClass.ScanByCamera)
                {
                    // In hardware-scanner mode, the soft keyboard that refocusing brings up is
                    // hidden through the platform service registered for
                    // IForceKeyboardDismissalService.
                    DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                }
            };
            // Each time the entry gains focus without the camera, a background task waits 400 ms
            // and then dismisses the keyboard. The delay gives the keyboard time to open before it
            // is hidden.
            txtCode.Focused += (sender, e) => {
                if (!SharedClass.ScanByCamera)
                {
                    Task.Run(async () =>
                    {
                        await Task.Delay(400);
                        DependencyService.Get<IForceKeyboardDismissalService>().DismissKeyboard();
                    });
                }
            };
        }

        /// <summary>
        /// Shared entry point for typed, scanned and button-driven codes. It stores the code
        /// globally and starts UpdateOrder with the current action and the last recorded format.
        /// For typed input the format is whatever the last camera scan left in SharedClass. Because
        /// UpdateOrder runs on after its first await, the entry is visible again before processing
        /// ends.
        /// </summary>
        public void Scanned(string Code)
        {
            txtCode.IsVisible = false;
            SharedClass.ScannedCode = Code;
            UpdateOrder(SharedClass.ScannedAction, SharedClass.ScannedCode, SharedClass.ScannedCodeFormat);
            lblScannedCode.Text = Code;
            txtCode.IsVisible = true;
        }

        /// <summary>
        /// Shows the entry again, puts focus back after a 400 ms delay in hardware mode, and hides
        /// Loading so the camera callback accepts results.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            txtCode.IsVisible = true;
            if (!SharedClass.ScanByCamera)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(400);
                    // Focus must be set on the main thread, and the delay runs on a pool thread,
                    // so the call is marshalled back.
                    MainThread.BeginInvokeOnMainThread(() => txtCode.Focus());
                });
            }
            Loading.IsVisible = false;
        }

        /// <summary>
        /// Takes ZXing results only while Loading is hidden and the scanner view is visible.
        /// UpdateOrder sets Loading at its start, which blocks further results during a lookup.
        /// That check only takes effect once the main-thread call below has run, so results that
        /// arrive before then can still pass.
        /// </summary>
        void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            if (!Loading.IsVisible && BarcodeScanner.IsVisible)
            {
                _simpleAudioPlayer.Play();
                // ZXing raises this callback off the UI thread, so storing the result and touching
                // controls is done on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    SharedClass.ScannedCode = result.Text;
                    // Stores the enum name of the symbology, for example "QR_CODE" or "CODE_128".
                    // UpdateOrder receives it as BarcodeFormat.
                    SharedClass.ScannedCodeFormat = result.BarcodeFormat.ToString();
                    Scanned(SharedClass.ScannedCode);
                });
            }
        }

        /// <summary>
        /// Closes the scan page. When shared order ids exist, missing pieces for them are reloaded
        /// into SharedClass.MissingOrders first. For any action containing "CheckOut", which
        /// includes CheckOutAll and both transfer variants, a positive missing total opens
        /// MissingPeicesModelPage instead of closing. In every case ScannedAction is cleared at the
        /// end so the next page opening starts with no action.
        /// </summary>
        async void btnClose_Clicked(System.Object sender, System.EventArgs e)
        {
            SharedClass.ScannedCode = "";
            if (SharedClass.OrderIdsShared != null && SharedClass.OrderIdsShared.Count > 0)
            {
                OrderModel orderModel = new OrderModel();
                missingPiecesModel.Items.Clear();
                SharedClass.MissingOrders = await missingPiecesModel.GetMissingPeices(SharedClass.OrderIdsShared);
            }

            if (SharedClass.ScannedAction.Contains("CheckOut"))
            {
                // The missing total is summed over all orders. For example, orders with 0 and 2
                // missing pieces give 2, so the missing-pieces page is shown.
                if (SharedClass.MissingOrders != null && SharedClass.MissingOrders.Sum(d => d.MissingPieces) > 0)
                {
                    await Navigation.PushModalAsync(new MissingPeicesModelPage());
                    // Set only after the missing-pieces page is pushed. Successful edits in
                    // UpdateOrder set it back to false.
                    SharedClass.DoNotLoad = true;
                }
                else
                {
                    try
                    {
                        // PopModalAsync is only called when a modal page exists. Any exception
                        // from popping is caught and ignored, so the close button never throws.
                        if (Navigation.ModalStack.Count > 0)
                        {
                            await Navigation.PopModalAsync();
                        }
                    }
                    catch (Exception xe)
                    {
                        var m = xe.Message;
                    }
                }
            }
            else
            {
                try
                {
                    if (Navigation.ModalStack.Count > 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                }
                catch (Exception xe)
                {
                    var m = xe.Message;
                }
            }
            // Runs on every path, including after pushing the missing-pieces page, so a later scan
            // page starts with no action.
            SharedClass.ScannedAction = "";
        }

        /// <summary>
        /// Reprocesses the entry's current text, but only when the action is exactly "Pickup" or
        /// "CheckOut". Every other action ignores this button.
        /// </summary>
        void btnDone_Clicked(System.Object sender, System.EventArgs e)
        {
            if (SharedClass.ScannedAction == "Pickup" || SharedClass.ScannedAction == "CheckOut" || SharedClass.ScannedAction == "CheckOut")
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    UpdateOrder(SharedClass.ScannedAction, txtCode.Text, SharedClass.ScannedCodeFormat);
                });
            }
        }

        /// <summary>
        /// Central scan handler. It resets per-scan state and returns early on an empty code. A
        /// pending return-label scan takes its own branch. Otherwise it resolves the code to the
        /// employee's pickup-delivery records and branches on the action. Each branch picks the
        /// last record per order with a required type and status, writes the new status through
        /// PickupDeliveryModel.Edit, and then closes the modal, counts the scan, or shows an error
        /// panel.
        /// </summary>
        async void UpdateOrder(string ScannedAction, string ScannedCode, string BarcodeFormat)
        {
            // Loading doubles as the busy flag checked by the camera callback. It is cleared at
            // the end of every path that does not throw, and ShowHideErrorMessage also clears it.
            Loading.IsVisible = true;
            pickupDelivery = new PickupDelivery();
            OrderModel orderModel = new OrderModel();
            // Replaced with a new Order on every call. In the Delivery branch it stays this empty
            // Order when no candidate record is found.
            ScannedOrder = new Order();
            MissingPeicesErrorMessage.Text = "";
            MissingPeicesErrorMessage.IsVisible = false;
            // An empty code skips all lookups, so only the Loading toggle and the cleared message
            // happen.
            if (ScannedCode != "")
            {
                // Second step of a Delivery scan whose parent order produced a pending return
                // (OrderToReturnId set). The scanned code becomes the return order's
                // OrderReference, but only if that order is flagged IsReturn. The action is then
                // switched back to Delivery and the buffered delivery is finished.
                if (ScannedAction == "ScanReturnLabel")
                {
                    Order ta = await orderModel.Get(SharedClass.OrderToReturnId);
                    if (ta != null && ta.IsReturn)
                    {
                        ta.OrderReference = ScannedCode;
                        ta = await orderModel.UpdateOrderLabel(ta);
                    }
                    // Clearing the return id and restoring "Delivery" makes the next scan go
                    // through the normal Delivery branch.
                    SharedClass.OrderToReturnId = 0;
                    SharedClass.ScannedAction = "Delivery";
                    MissingPeicesErrorMessage.Text = "";
                    MissingPeicesErrorMessage.IsVisible = false;
                    // temporaryStorage.order is the parent order stored when the return was
                    // requested. If it carries refund rows, the refund panel is shown and saving
                    // waits for btnDoneRefund.
                    if (temporaryStorage.order.CodRefundList.Count > 0)
                    {
                        ScanFrame.IsVisible = false;
                        RefundFrame.IsVisible = true;
                        RefundListBinding.ItemsSource = temporaryStorage.order.CodRefundList;
                        SharedClass.ScannedCode = txtCode.Text;
                    }
                    else
                    {
                        // Saves the buffered deliveries, return pickups and order, and only
                        // afterwards empties the buffer and closes the page. Emptying first would
                        // leave UpdateItems with nothing to save.
                        await temporaryStorage.UpdateItems();
                        temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
                        temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
                        temporaryStorage.order = new Order();
                        temporaryStorage.OrderId = 0;
                        temporaryStorage.MissingCount = 0;
                        await Navigation.PopModalAsync();
                    }
                }
                else
                {
                    int OrderId = 0;
                    // Escapes backslashes first and double quotes second, so the code can sit
                    // inside the quoted literals of the filter strings. For example, AB"C\1
                    // becomes AB\"C\\1. Swapping the two steps would double the backslash added in
                    // front of each quote.
                    var safeCode = ScannedCode.Replace("\\", "\\\\").Replace("\"", "\\\"");
                    // First lookup is an exact match on Label. Only the first matching order is
                    // used.
                    var order = (await orderModel.Get("Label = \"" + safeCode + "\" ")).FirstOrDefault();
                    if (order != null)
                    {
                        OrderId = order.OrderId;
                    }
                    List<PickupDelivery> pickupDeliveries = new List<PickupDelivery>();
                    // A label match loads that order's records for the current employee. For
                    // Pickup actions, it does so only if the order is among
                    // SharedClass.OrderIdsShared, otherwise the list stays empty and the fallback
                    // below runs.
                    if (OrderId != 0)
                    {
                        if (ScannedAction.Contains("Pickup"))
                        {
                            if (SharedClass.OrderIdsShared != null && SharedClass.OrderIdsShared.Count > 0 && SharedClass.OrderIdsShared.Contains(OrderId))
                            {
                                pickupDeliveries = await pickupDeliveryModel.Get("OrderId = " + OrderId + " And EmployeeId=" + SharedClass.CurrentEmployee.EmployeeId);
                            }
                        }
                        else
                        {
                            pickupDeliveries = await pickupDeliveryModel.Get("OrderId = " + OrderId + " And EmployeeId=" + SharedClass.CurrentEmployee.EmployeeId);
                        }
                    }
                    else
                    {
                        // Without a label match, non-cancelled orders are matched on
                        // ShipperReference or AlternateReference. Only the first one that is in
                        // OrderIdsShared is used, so a match outside the shared list yields no
                        // records here.
                        var orders = await orderModel.Get("(ShipperReference == \"" + safeCode + "\" OR AlternateReference == \"" + safeCode + "\") AND Canceled == false");
                        if (orders != null && orders.Count > 0)
                        {
                            if (SharedClass.OrderIdsShared != null && orders.Where(d => SharedClass.OrderIdsShared.Contains(d.OrderId)).Count() > 0)
                            {
                                pickupDeliveries = await pickupDeliveryModel.Get("OrderId = " + orders.First(d => SharedClass.OrderIdsShared.Contains(d.OrderId)).OrderId + " And EmployeeId=" + SharedClass.CurrentEmployee.EmployeeId);
                            }
                        }
                    }
                    // Last resort when nothing was found: one query over all four reference
                    // fields, including OrderReference, takes the first non-cancelled order with
                    // no OrderIdsShared check. This way a code can still resolve even when it
                    // failed the shared-list filter above.
                    if (pickupDeliveries == null || pickupDeliveries.Count() == 0)
                    {
                        var orders = await orderModel.Get(" (ShipperReference == \"" + safeCode + "\" OR Label == \"" + safeCode + "\" OR AlternateReference == \"" + safeCode + "\" OR OrderReference == \"" + safeCode + "\") AND Canceled == false");
                        if (orders.Count() > 0)
                        {
                            pickupDeliveries = await pickupDeliveryModel.Get("OrderId = " + orders.FirstOrDefault().OrderId + " And EmployeeId=" + SharedClass.CurrentEmployee.EmployeeId);
                        }
                    }
                    // No candidate records at all: the error panel is shown and no action branch
                    // runs.
                    if (pickupDeliveries == null || pickupDeliveries.Count == 0)
                    {
                        ShowHideErrorMessage(true, "Order does not exist!");
                    }
                    else
                    {
                        // Stamps every candidate record with the current time before selection.
                        // Whichever record is edited then carries the scan time. Select changes
                        // the objects themselves and ToList runs the change at once.
                        pickupDeliveries = pickupDeliveries.Select(x =>
                        {
                            x.PickupDeliveryDateTime = DateTime.Now;
                            return x;
                        }).ToList();
                        if (ScannedAction == "Pickup" || ScannedAction == "PickupAll")
                        {
                            // Groups records by order, keeps the last record of each group in
                            // returned order, then filters on type and status. For example, if
                            // order 5 has records A (type 1, status 2) followed by B (type 1,
                            // status 3), only B is checked. B fails the filter, the result is null
                            // and "Order not found!" is shown, even though A would have matched.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 1 && (x.PickupDeliveryStatusId == 2 || x.PickupDeliveryStatusId == 7)).FirstOrDefault();
                            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                // Pickup moves the record from status 2 or 7 to 3. The value
                                // returned by Edit replaces the field, and null is reported as a
                                // failed update.
                                pickupDelivery.PickupDeliveryStatusId = 3;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                if (pickupDelivery != null)
                                {
                                    SharedClass.DoNotLoad = false;
                                    // A single Pickup closes the page after one success. PickupAll
                                    // keeps it open, bumps the counter and clears the entry for
                                    // the next code.
                                    if (ScannedAction == "Pickup")
                                    {
                                        if (Navigation.ModalStack.Count > 0)
                                        {
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (ScannedAction == "PickupAll")
                                    {
                                        ScanCounter = ScanCounter + 1;
                                        lblScanTitle.Text = "Scan " + ScanCounter;
                                        txtCode.Text = "";
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                // Syncs the shared code with the entry. By this point the entry is
                                // usually empty, because it was cleared by the Completed handler
                                // or by the "All" branch above.
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                        else if (ScannedAction == "CheckIn" || ScannedAction == "CheckInAll")
                        {
                            // CheckIn takes the last record per order only when it is type 1 with
                            // status 3, and moves it to 4. The single and "All" variants differ
                            // only in closing versus counting.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 1 && x.PickupDeliveryStatusId == 3).FirstOrDefault();
                            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                pickupDelivery.PickupDeliveryStatusId = 4;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                if (pickupDelivery != null)
                                {
                                    SharedClass.DoNotLoad = false;
                                    if (ScannedAction == "CheckIn")
                                    {
                                        if (Navigation.ModalStack.Count > 0)
                                        {
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (ScannedAction == "CheckInAll")
                                    {
                                        ScanCounter = ScanCounter + 1;
                                        lblScanTitle.Text = "Scan " + ScanCounter;
                                        txtCode.Text = "";
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                        else if (ScannedAction == "CheckInTransfer" || ScannedAction == "CheckInAllTransfer")
                        {
                            // Transfer check-in uses records of type 3 with status 3 and moves
                            // them to 4. The closing and counting rules match CheckIn.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 3 && x.PickupDeliveryStatusId == 3).FirstOrDefault();
                            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                pickupDelivery.PickupDeliveryStatusId = 4;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                if (pickupDelivery != null)
                                {
                                    SharedClass.DoNotLoad = false;
                                    if (ScannedAction == "CheckInTransfer")
                                    {
                                        if (Navigation.ModalStack.Count > 0)
                                        {
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (ScannedAction == "CheckInAllTransfer")
                                    {
                                        ScanCounter = ScanCounter + 1;
                                        lblScanTitle.Text = "Scan " + ScanCounter;
                                        txtCode.Text = "";
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                        else if (ScannedAction == "CheckOut" || ScannedAction == "CheckOutAll")
                        {
                            // CheckOut picks a type 2 record with status 2. It is only edited if
                            // GetOrderZoneBin, for this code and the company's location, returns
                            // an order with an id, a city with an id and a history whose
                            // InOutStatusId is 1. Any missing condition gives "Order not sorted
                            // yet!".
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 2 && x.PickupDeliveryStatusId == 2).FirstOrDefault();
                            OrderZoneBin ZoneBinClientHaddar = await orderModel.GetOrderZoneBin(ScannedCode, SharedClass.CurrentCompany.LocationId);
                            if (ZoneBinClientHaddar != null && ZoneBinClientHaddar.Order != null && ZoneBinClientHaddar.Order.OrderId > 0)
                            {
                                if (ZoneBinClientHaddar.City != null && ZoneBinClientHaddar.City.CityId > 0)
                                {
                                    // With the null-conditional operator, a missing OrderHistory
                                    // compares null with 1, which is false, so that case also ends
                                    // as "Order not sorted yet!".
                                    if (ZoneBinClientHaddar.OrderHistory?.InOutStatusId == 1)
                                    {
                                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                                        {
                                            pickupDelivery.PickupDeliveryStatusId = 3;
                                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                            if (pickupDelivery != null)
                                            {
                                                // After a successful checkout, OrderIdsShared is
                                                // replaced with just this order. Its missing
                                                // delivery pieces go into SharedClass.MissingOrders,
                                                // which btnClose reads later.
                                                List<MissingPiecesObj> missingPiecesObjs = new List<MissingPiecesObj>();

                                                SharedClass.OrderIdsShared = new List<int>();
                                                SharedClass.OrderIdsShared.Add(pickupDelivery.OrderId);

                                                new OrderModel();
                                                missingPiecesModel.Items.Clear();
                                                missingPiecesObjs = await missingPiecesModel.GetCheckoutMissingDeliveryPeices(SharedClass.OrderIdsShared);
                                                SharedClass.MissingOrders = missingPiecesObjs;

                                                if (SharedClass.MissingOrders != null)
                                                {
                                                    if (SharedClass.MissingOrders.Sum(d => d.MissingPieces) > 0)
                                                    {
                                                        missingPiecesModel.Items.Clear();
                                                        // Only the first result entry has its Pieces cut
                                                        // down to those whose status is "Missing". Any
                                                        // further entries keep their full piece lists in the
                                                        // displayed collection.
                                                        missingPiecesObjs.FirstOrDefault().Pieces = missingPiecesObjs.FirstOrDefault().Pieces.Where(d => d.status == "Missing").ToList();
                                                        foreach (var mPO in missingPiecesObjs)
                                                        {
                                                            missingPiecesModel.Items.Add(mPO);
                                                        }
                                                        // The banner shows the summed count, for example "3
                                                        // Missing Pieces" for entries with 1 and 2 missing.
                                                        MissingPeicesErrorMessage.Text = SharedClass.MissingOrders.Sum(d => d.MissingPieces) + " Missing Pieces";
                                                        MissingPeicesErrorMessage.IsVisible = true;
                                                    }
                                                }

                                                SharedClass.DoNotLoad = false;
                                                // This block skips the single CheckOut action, which
                                                // is handled just below, and also skips when a
                                                // return is pending. For the other checkout actions
                                                // it closes the page only when the missing list is
                                                // null or empty. A non-empty list whose pieces add
                                                // up to 0 still keeps the page open here.
                                                if (Navigation.ModalStack.Count > 0 && SharedClass.OrderToReturnId == 0 && ScannedAction != "CheckOut")
                                                {
                                                    if (missingPiecesObjs == null || missingPiecesObjs.Count() == 0)
                                                    {
                                                        await Navigation.PopModalAsync();
                                                    }
                                                }
                                                SharedClass.DoNotLoad = false;
                                                // Single CheckOut closes the page when there are no
                                                // missing pieces in total. The "All" variant stays
                                                // open and counts the scan.
                                                if (ScannedAction == "CheckOut")
                                                {
                                                    if (Navigation.ModalStack.Count > 0 && (SharedClass.MissingOrders == null || SharedClass.MissingOrders.Sum(d => d.MissingPieces) == 0))
                                                    {
                                                        await Navigation.PopModalAsync();
                                                    }
                                                }
                                                else if (ScannedAction == "CheckOutAll")
                                                {
                                                    ScanCounter = ScanCounter + 1;
                                                    lblScanTitle.Text = "Scan " + ScanCounter;
                                                    txtCode.Text = "";
                                                }
                                            }
                                            else
                                            {
                                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                            }
                                            SharedClass.ScannedCode = txtCode.Text;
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
                            else
                            {
                                ShowHideErrorMessage(true, "Order not sorted yet!");
                            }
                        }
                        else if (ScannedAction == "CheckOutTransfer" || ScannedAction == "CheckOutAllTransfer")
                        {
                            // Transfer checkout picks a type 3 record with status 2, applies the
                            // same sorting check through GetOrderZoneBin, and moves it to status
                            // 3. Unlike CheckOut, it does not check for missing pieces.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 3 && x.PickupDeliveryStatusId == 2).FirstOrDefault();
                            OrderZoneBin ZoneBinClientHaddar = await orderModel.GetOrderZoneBin(ScannedCode, SharedClass.CurrentCompany.LocationId);
                            if (ZoneBinClientHaddar != null && ZoneBinClientHaddar.Order != null && ZoneBinClientHaddar.Order.OrderId > 0)
                            {
                                if (ZoneBinClientHaddar.City != null && ZoneBinClientHaddar.City.CityId > 0)
                                {
                                    if (ZoneBinClientHaddar.OrderHistory?.InOutStatusId == 1)
                                    {
                                        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                                        {
                                            pickupDelivery.PickupDeliveryStatusId = 3;
                                            pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                            if (pickupDelivery != null)
                                            {
                                                SharedClass.DoNotLoad = false;
                                                if (ScannedAction == "CheckOutTransfer")
                                                {
                                                    if (Navigation.ModalStack.Count > 0)
                                                    {
                                                        await Navigation.PopModalAsync();
                                                    }
                                                }
                                                else if (ScannedAction == "CheckOutAllTransfer")
                                                {
                                                    ScanCounter = ScanCounter + 1;
                                                    lblScanTitle.Text = "Scan " + ScanCounter;
                                                    txtCode.Text = "";
                                                }
                                            }
                                            else
                                            {
                                                ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                            }
                                            SharedClass.ScannedCode = txtCode.Text;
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
                            else
                            {
                                ShowHideErrorMessage(true, "Order not sorted yet!");
                            }
                        }
                        else if (ScannedAction == "Delivery")
                        {
                            // Delivery picks a type 2 record with status 3 or 7. When one is
                            // found, ScannedOrder is reloaded with its refund data. The parent
                            // order is used for refund, COD and return decisions when the scanned
                            // order has a ParentId.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryTypeId == 2 && (x.PickupDeliveryStatusId == 3 || x.PickupDeliveryStatusId == 7)).FirstOrDefault();
                            List<MissingPiecesObj> missingPiecesObjs = new List<MissingPiecesObj>();

                            if (pickupDelivery != null)
                            {
                                List<Order> LOrder = await orderModel.GetOrderWithRefund("OrderId = " + pickupDelivery.OrderId);
                                ScannedOrder = LOrder != null ? LOrder.FirstOrDefault() : null;
                            }
                            int parentId = 0;

                            // parentId is the order's own id when ParentId is not positive. For
                            // example, order 40 with ParentId 12 gives 12, while order 12 with
                            // ParentId 0 gives 12 as well.
                            parentId = ScannedOrder.ParentId > 0 ? ScannedOrder.ParentId : ScannedOrder.OrderId;
                            Order ParentOrder = ScannedOrder;
                            if (ScannedOrder.ParentId > 0)
                            {
                                List<Order> LOrderParent = await orderModel.GetOrderWithRefund("OrderId=" + ScannedOrder.ParentId);
                                ParentOrder = LOrderParent.LastOrDefault();
                            }

                            // When a record was selected earlier and belongs to a different
                            // parent, a virtual scanned order is rejected by dropping the
                            // candidate. For example, a selected ParentId of 10 and a scanned
                            // virtual order under parent 12 end in "Order not found!".
                            if (SharedClass.SelectedPickupDeliveryTemp != null && SharedClass.SelectedPickupDeliveryTemp.ParentId != parentId && ScannedOrder.IsVirtual)
                            {
                                pickupDelivery = null;
                            }

                            // Buffered path, taken when the parent has refund rows or is order
                            // type 2 with items. Records are gathered in temporaryStorage and
                            // saved together later. Any other order is edited at once in the
                            // branch below.
                            if (ParentOrder.CodRefundList.Count > 0 || ((ParentOrder.OrderTypeId == 2 && ParentOrder.WithItem)))
                            {
                                if (temporaryStorage.pickupDeliveries == null)
                                {
                                    temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
                                }
                                if (temporaryStorage.pickupDeliveryReturn == null)
                                {
                                    temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
                                }

                                if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                                {
                                    OrderCodModel orderCodModel = new OrderCodModel();
                                    var Cods = await orderCodModel.Get("OrderId = " + ScannedOrder.OrderId);
                                    // Status 4 is set only in memory here and the record is added
                                    // to the buffer. Nothing is sent to the server until
                                    // UpdateItems runs.
                                    pickupDelivery.PickupDeliveryStatusId = 4;
                                    temporaryStorage.pickupDeliveries.Add(pickupDelivery);

                                    SharedClass.OrderIdsShared = new List<int>();
                                    SharedClass.OrderIdsShared.Add(pickupDelivery.OrderId);

                                    new OrderModel();
                                    // Related orders not yet in the buffer at status 4 count as
                                    // missing. For example, related orders 20, 21 and 22 with 20
                                    // and 21 already buffered leave [22], so the count is 1 and
                                    // the banner reads "1 Missing Pieces". The buffer lives across
                                    // scans, so each further piece scan shrinks this list.
                                    List<Order> ordersMissing = await missingPiecesModel.GetRelatedOrdersMobile(pickupDelivery.OrderId);
                                    List<int> ordersMissingIds = ordersMissing.Where(order => !temporaryStorage.pickupDeliveries.Any(x => x.OrderId == order.OrderId && x.PickupDeliveryStatusId == 4)).Select(x => x.OrderId).ToList();
                                    if (ordersMissingIds == null)
                                    {
                                        ordersMissingIds = new List<int>();
                                    }

                                    // Stored so btnDoneRefund can tell whether the shipment is
                                    // complete before saving.
                                    temporaryStorage.MissingCount = ordersMissingIds.Count();

                                    if (ordersMissingIds.Count > 0)
                                    {
                                        MissingPeicesErrorMessage.Text = ordersMissingIds.Count + " Missing Pieces";
                                        MissingPeicesErrorMessage.IsVisible = true;
                                    }

                                    try
                                    {
                                        // Once every piece is present for a type 2 parent with
                                        // items, the first return child is checked. If it has no
                                        // record for this employee, it becomes
                                        // SharedClass.OrderToReturn. A new pickup record (status
                                        // 3, category 5, type 1, failure status 0, timestamps set
                                        // to now) is then buffered for the delivering employee,
                                        // with DeliveryLocationId copied from the delivered
                                        // record's PickupLocationId.
                                        if (ParentOrder.OrderTypeId == 2 && ParentOrder.WithItem && ordersMissingIds.Count == 0)
                                        {
                                            List<Order> ReturnOrders = await orderModel.GetReturnOrder("ParentId=" + ParentOrder.OrderId + " AND IsReturn=true");
                                            if (ReturnOrders.Count() > 0)
                                            {
                                                List<PickupDelivery> pickupDeliveryList = await pickupDeliveryModel.Get("OrderId = " + ReturnOrders[0].OrderId + " And EmployeeId=" + SharedClass.CurrentEmployee.EmployeeId);
                                                if (pickupDeliveryList == null || pickupDeliveryList.Count() == 0)
                                                {
                                                    SharedClass.OrderToReturn = ReturnOrders.FirstOrDefault();
                                                    SharedClass.OrderToReturnId = ReturnOrders.FirstOrDefault().OrderId;
                                                    PickupDelivery NewPickup = new PickupDelivery();
                                                    NewPickup.PickupDeliveryStatusId = 3;
                                                    NewPickup.PickupDeliveryCategoryId = 5;
                                                    NewPickup.PickupDeliveryTypeId = 1;
                                                    NewPickup.AssignDateTime = DateTime.Now;
                                                    NewPickup.PickupDeliveryDateTime = DateTime.Now;
                                                    NewPickup.PickupDeliveryFailureStatusId = 0;
                                                    NewPickup.OrderId = ReturnOrders.FirstOrDefault().OrderId;
                                                    NewPickup.EmployeeId = pickupDelivery.EmployeeId;
                                                    NewPickup.DeliveryLocationId = pickupDelivery.PickupLocationId;
                                                    temporaryStorage.pickupDeliveryReturn.Add(NewPickup);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }

                                    // When all pieces are present and the parent has a COD amount
                                    // or a positive refund total, the current employee and time
                                    // are stamped on it and it becomes the order that UpdateItems
                                    // saves.
                                    if ((ParentOrder.CODAmount > 0) && ordersMissingIds.Count == 0)
                                    {
                                        ParentOrder.CODCollectedEmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                                        ParentOrder.CODCollectedDateTime = DateTime.Now;
                                        temporaryStorage.order = ParentOrder;
                                    }
                                    if (ParentOrder.CodRefundList != null)
                                    {
                                        if (ParentOrder.CodRefundList.Sum(x => x.Amount) > 0 && ordersMissingIds.Count == 0)
                                        {
                                            ParentOrder.CODCollectedEmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                                            ParentOrder.CODCollectedDateTime = DateTime.Now;
                                            temporaryStorage.order = ParentOrder;
                                        }
                                    }
                                    SharedClass.DoNotLoad = false;
                                    // With a modal open and no return pending, a complete shipment
                                    // either opens the refund panel (when refund rows exist) or is
                                    // saved and the page closed. If pieces are still missing, the
                                    // page stays open for the next scan.
                                    if (Navigation.ModalStack.Count > 0 && SharedClass.OrderToReturnId == 0)
                                    {
                                        if (ordersMissingIds.Count == 0 && ParentOrder.CodRefundList.Count > 0)
                                        {
                                            ScanFrame.IsVisible = false;
                                            RefundFrame.IsVisible = true;
                                            temporaryStorage.order = ParentOrder;
                                            RefundListBinding.ItemsSource = temporaryStorage.order.CodRefundList;
                                        }
                                        else if (ordersMissingIds.Count == 0)
                                        {
                                            await temporaryStorage.UpdateItems();
                                            temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
                                            temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
                                            temporaryStorage.order = new Order();
                                            temporaryStorage.OrderId = 0;
                                            temporaryStorage.MissingCount = 0;
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (SharedClass.OrderToReturnId > 0 && ordersMissingIds.Count == 0)
                                    {
                                        temporaryStorage.order = ParentOrder;
                                        MissingPeicesErrorMessage.Text = " Scan Label For Return Order";
                                        MissingPeicesErrorMessage.IsVisible = true;
                                        SharedClass.ScannedAction = "ScanReturnLabel";
                                    }

                                    SharedClass.ScannedCode = txtCode.Text;
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Order not found!");
                                }
                            }
                            else if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                OrderCodModel orderCodModel = new OrderCodModel();
                                var Cods = await orderCodModel.Get("OrderId = " + ScannedOrder.OrderId);
                                pickupDelivery.PickupDeliveryStatusId = 4;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                if (pickupDelivery != null)
                                {
                                    SharedClass.OrderIdsShared = new List<int>();
                                    SharedClass.OrderIdsShared.Add(pickupDelivery.OrderId);

                                    new OrderModel();
                                    missingPiecesModel.Items.Clear();
                                    missingPiecesObjs = await missingPiecesModel.GetMissingDeliveryPeices(SharedClass.OrderIdsShared);
                                    SharedClass.MissingOrders = missingPiecesObjs;
                                    if (SharedClass.MissingOrders != null)
                                    {
                                        if (SharedClass.MissingOrders.Sum(d => d.MissingPieces) > 0)
                                        {
                                            missingPiecesModel.Items.Clear();
                                            missingPiecesObjs.FirstOrDefault().Pieces = missingPiecesObjs.FirstOrDefault().Pieces.Where(d => d.status == "Missing").ToList();
                                            foreach (var mPO in missingPiecesObjs)
                                            {
                                                missingPiecesModel.Items.Add(mPO);
                                            }
                                            MissingPeicesErrorMessage.Text = SharedClass.MissingOrders.Sum(d => d.MissingPieces) + " Missing Pieces";
                                            MissingPeicesErrorMessage.IsVisible = true;
                                        }
                                    }

                                    SharedClass.DoNotLoad = false;
                                    // Closes the page only when the missing list is null or empty
                                    // and no return is pending. Otherwise, with a pending return
                                    // and nothing missing, it asks for the return label by
                                    // switching the action.
                                    if (Navigation.ModalStack.Count > 0 && SharedClass.OrderToReturnId == 0)
                                    {
                                        if (missingPiecesObjs == null || missingPiecesObjs.Count() == 0)
                                        {
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (SharedClass.OrderToReturnId > 0 && (missingPiecesObjs == null || missingPiecesObjs.Count() == 0))
                                    {
                                        MissingPeicesErrorMessage.Text = " Scan Label For Return Order";
                                        MissingPeicesErrorMessage.IsVisible = true;
                                        SharedClass.ScannedAction = "ScanReturnLabel";
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                        else if (ScannedAction == "CheckInNotDelivered" || ScannedAction == "CheckInNotDeliveredAll")
                        {
                            // Check-in of undelivered items: the last record per order must have a
                            // category other than 1, be type 1, and have status 3 or 7. It is
                            // moved to status 4. Only the single variant resets DoNotLoad and
                            // closes the page.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryCategoryId != 1 && x.PickupDeliveryTypeId == 1 && (x.PickupDeliveryStatusId == 3 || x.PickupDeliveryStatusId == 7)).FirstOrDefault();
                            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                pickupDelivery.PickupDeliveryStatusId = 4;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                                if (pickupDelivery != null)
                                {
                                    if (ScannedAction == "CheckInNotDelivered")
                                    {
                                        SharedClass.DoNotLoad = false;
                                        if (Navigation.ModalStack.Count > 0)
                                        {
                                            await Navigation.PopModalAsync();
                                        }
                                    }
                                    else if (ScannedAction == "CheckInNotDeliveredAll")
                                    {
                                        ScanCounter = ScanCounter + 1;
                                        lblScanTitle.Text = "Scan " + ScanCounter;
                                        txtCode.Text = "";
                                    }
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                        else if (ScannedAction == "ReturnDelivered" || ScannedAction == "ReturnDeliveredAll")
                        {
                            // ReturnDelivered matches on status alone, accepting any type with
                            // status 3, and sets it back to 1. After a successful edit it
                            // refreshes missing pieces for the shared ids, then loads and deletes
                            // the order's history entries for the record's company. The page stays
                            // open in both variants and no counter is kept.
                            pickupDelivery = pickupDeliveries.GroupBy(x => x.OrderId).Select(x => x.LastOrDefault()).Where(x => x.PickupDeliveryStatusId == 3).FirstOrDefault();
                            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
                            {
                                pickupDelivery.PickupDeliveryStatusId = 1;
                                pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);

                                if (pickupDelivery != null)
                                {
                                    missingPiecesModel.Items.Clear();
                                    await missingPiecesModel.GetMissingPeices(SharedClass.OrderIdsShared);
                                    OrderHistoryModel orderHistoryModel = new OrderHistoryModel();
                                    var OrderHistoryList = await orderHistoryModel.Get("OrderId=" + pickupDelivery.OrderId + " AND CompanyId=" + pickupDelivery.CompanyId);
                                    await orderHistoryModel.DeleteList(OrderHistoryList);
                                }
                                else
                                {
                                    ShowHideErrorMessage(true, "Couldn't Update Order Status!");
                                }
                                SharedClass.ScannedCode = txtCode.Text;
                            }
                            else
                            {
                                ShowHideErrorMessage(true, "Order not found!");
                            }
                        }
                    }
                }
            }
            // Reached after every branch that did not throw, including those that already closed
            // the page, so the busy flag and camera gate are always released.
            Loading.IsVisible = false;
        }

        /// <summary>
        /// Dismisses the error panel and puts focus back in the entry so scanning can go on.
        /// </summary>
        void btnContinue_Clicked(System.Object sender, System.EventArgs e)
        {
            ShowHideErrorMessage(false, "");
            txtCode.Focus();
        }

        /// <summary>
        /// Toggles between the scan area and the error panel. Showing an error hides the scan area
        /// and title and puts the text in MissingPeicesErrorMessage. Hiding it clears the entry and
        /// message and brings the scan area back. Both ways hide Loading, which lets camera results
        /// through again. The error stays on screen until Continue or the refund close button
        /// resets it.
        /// </summary>
        void ShowHideErrorMessage(bool ShowHide, string strMessage)
        {
            if (ShowHide)
            {
                ScanArea.IsVisible = false;
                MissingPeicesErrorMessage.Text = strMessage;
                MissingPeicesErrorMessage.IsVisible = true;
                lblErrorMessage.IsVisible = true;
                lblScanTitle.IsVisible = false;
            }
            else
            {
                txtCode.Text = "";
                MissingPeicesErrorMessage.Text = "";
                MissingPeicesErrorMessage.IsVisible = false;
                lblErrorMessage.IsVisible = false;
                lblScanTitle.IsVisible = true;
                ScanArea.IsVisible = true;
            }
            Loading.IsVisible = false;
        }

        /// <summary>
        /// Finishes a COD delivery with a photo. It shows Loading, waits 2 seconds, and resizes the
        /// picked image to twice the on-screen CODImage size. The image is stored on ScannedOrder
        /// as a data URI and the order is saved with the collecting employee and time. If the save
        /// succeeds, the selected record is saved at status 4 and the page closes.
        /// </summary>
        async void btnDoneCod_Clicked(System.Object sender, System.EventArgs e)
        {
            Loading.IsVisible = true;
            await Task.Delay(2000);
            // The doubled view size sets the resize target. For example, a 150 by 200 view asks
            // the resizer for 300 by 400.
            float imgWidth = (float)CODImage.Width * 2;
            float imgHeight = (float)CODImage.Height * 2;
            var stream = await FileResult.OpenReadAsync();
            try
            {
                if (stream != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        //Then copy it using the built-in feature.
                        stream.CopyTo(memoryStream);

                        //Finally, convert it to a Byte array.
                        byte[] bytes = memoryStream.ToArray();
                        var resizedImage = DependencyService.Get<NativeFeaturesIImageResizer.IImageResizer>().ResizeImage(bytes, imgWidth, imgHeight);
                        // Base64 text of the resized bytes, prefixed so the value reads as a JPEG
                        // data URI.
                        ScannedOrder.ImageCOD = "data:image/jpeg;base64," + Convert.ToBase64String(resizedImage);
                    }
                }
                OrderModel orderModel = new OrderModel();
                ScannedOrder.CODCollectedEmployeeId = SharedClass.CurrentEmployee.EmployeeId;
                ScannedOrder.CODCollectedDateTime = DateTime.Now;
                var newOrder = await orderModel.Edit(ScannedOrder);
                // A null result from Edit skips the delivery update and leaves the page open.
                // Exceptions in this block are caught and only Loading is reset.
                if (newOrder != null)
                {
                    pickupDelivery.PickupDeliveryStatusId = 4;
                    pickupDelivery.PickupDeliveryDateTime = DateTime.Now;
                    pickupDelivery = await pickupDeliveryModel.Edit(pickupDelivery);
                    SharedClass.ScannedCode = txtCode.Text;
                    if (Navigation.ModalStack.Count > 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                }
            }
            catch (Exception XE)
            {
                var m = XE.Message;
            }
            Loading.IsVisible = false;
        }

        /// <summary>
        /// Leaves the refund panel and shows the scan frame again. Buffered records are saved and
        /// the page closed only when no pieces are missing. Otherwise the buffer is kept for
        /// further scans.
        /// </summary>
        async void btnDoneRefund_Clicked(System.Object sender, System.EventArgs e)
        {
            ScanFrame.IsVisible = true;
            RefundFrame.IsVisible = false;
            if (temporaryStorage.MissingCount == 0)
            {
                await temporaryStorage.UpdateItems();
                temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
                temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
                temporaryStorage.order = new Order();
                temporaryStorage.OrderId = 0;
                temporaryStorage.MissingCount = 0;
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Dismisses any error, then throws away the buffered records without calling UpdateItems,
        /// empties temporaryStorage and closes the page, so nothing from the buffered delivery is
        /// saved.
        /// </summary>
        async void btnCloseRefund_Clicked(System.Object sender, System.EventArgs e)
        {
            ShowHideErrorMessage(false, "");
            txtCode.Focus();
            temporaryStorage.pickupDeliveries = new List<PickupDelivery>();
            temporaryStorage.pickupDeliveryReturn = new List<PickupDelivery>();
            temporaryStorage.order = new Order();
            temporaryStorage.OrderId = 0;
            temporaryStorage.MissingCount = 0;
            await Navigation.PopModalAsync();
        }
    }
}
