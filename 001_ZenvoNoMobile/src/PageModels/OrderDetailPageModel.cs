/*
 * Drives a driver's order detail screen. It loads one order from the mobile API and picks which
 * buttons, labels and instruction blocks to show from the order's type, status, category and
 * assigned employee, then runs the status changes those actions start. Scans arrive through a scan
 * page callback in ScanBarcode, which matches the scanned text against the order's child labels,
 * references and shipper references and then either posts a single status change or, for
 * category-1 deliveries, counts scanned children in a tracker kept in Preferences. Once every
 * child is scanned, it leads the driver through an optional return-label scan, then refund or
 * cash-on-delivery, proof-of-delivery and signature pages, before SaveFinalStatus moves all
 * children to status 4 in one bulk call. Each HTTP helper here builds its own HttpClient with the
 * shared base URL and token header, and WeakReferenceMessenger messages tell other views which
 * orders changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Pages;
using ZenvoNo.Mobile.Pages.Driver;
using ZenvoNo.Mobile.Services;
using ZenvoNo.Mobile.ViewModels;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using static ZenvoNo.Mobile.Pages.OrderDetailPage;

namespace ZenvoNo.Mobile.PageModels;

public partial class OrderDetailPageModel : ObservableObject
{
    /// <summary>
    /// Navigation handed in by the page. Success and error modals are pushed and popped through it,
    /// while the proof-of-delivery chain uses Application.Current.MainPage.Navigation instead, so
    /// the two can point at different stacks.
    /// </summary>
    private INavigation _navigation;
    /// <summary>
    /// Text such as "Scanned 2/5" or "Already scanned 2/5". Only the category-1 delivery branch of
    /// ScanBarcode writes it.
    /// </summary>
    [ObservableProperty] private string scanProgress;
    /// <summary>
    /// Receives exceptions from LoadData and from the API helpers. The helpers report through it
    /// rather than throwing, so their callers only see an empty or null result.
    /// </summary>
    private readonly ModalErrorHandler _errorHandler;
    /// <summary>
    /// Set by OnScanBarcode when it opens a scanner. ScanBarcode pauses it while an alert is open
    /// and resumes it afterwards. Every call uses ?., so a scan replayed from Preferences before
    /// any scanner exists just skips the pause and resume.
    /// </summary>
    private ScanPage _activeScanPage;
    /// <summary>
    /// Progress of a multi-piece delivery, stored as JSON under one Preferences key so it survives
    /// leaving and reopening the page. ParentId ties it to one parent order, and ScanBarcode
    /// replaces it when a child of a different parent is scanned.
    /// </summary>
    public class LocalCodTracker
    {
        public int ParentId { get; set; }
        /// <summary>
        /// The full set of child ids expected for the parent. Its Count is the denominator of the
        /// progress text.
        /// </summary>
        public List<int> ChildrenIds { get; set; } = new();
        /// <summary>
        /// Grows by one id for each distinct child scanned. A repeat scan of an id already here is
        /// refused before it is added.
        /// </summary>
        public List<int> ScannedChildrenIds { get; set; } = new();
        /// <summary>
        /// Set and saved just before the completion flow starts, so the refund, cash-on-delivery
        /// and proof-of-delivery pages open only once per tracker.
        /// </summary>
        public bool CodShown { get; set; }
    }

    /// <summary>
    /// Overwrites the single stored tracker. Only one parent's progress can be held on the device
    /// at a time.
    /// </summary>
    private void SaveTrackerToLocal(LocalCodTracker tracker)
    {
        var json = JsonConvert.SerializeObject(tracker);
        Preferences.Set("COD_TRACKER", json);
    }

    /// <summary>
    /// Returns a new tracker with ParentId 0 and empty lists when nothing is stored. A missing
    /// tracker therefore reads as a count of 0/0 and never matches a real parent.
    /// </summary>
    private LocalCodTracker LoadTrackerFromLocal()
    {
        var json = Preferences.Get("COD_TRACKER", null);
        if (!string.IsNullOrWhiteSpace(json))
        {
            return JsonConvert.DeserializeObject<LocalCodTracker>(json);
        }
        return new LocalCodTracker();
    }

    /// <summary>
    /// The generated Order property wraps this field. LoadData and UpdateRecord read the field
    /// directly, which holds the same object the property returns.
    /// </summary>
    [ObservableProperty]
    private Order order;

    /// <summary>
    /// Both commands take the bound parameter as object and pass on its string form. A null
    /// parameter becomes null, and the handler returns without doing anything.
    /// </summary>
    public ICommand WhatsAppCommand { get; }
    public ICommand CallCommand { get; }

    /// <summary>
    /// Raises the change for Order by hand. Code such as ScanBarcode changes members of the order
    /// in place, and that doesn't go through the generated setter, so bindings would not re-read
    /// the values otherwise.
    /// </summary>
    public void NotifyOrderChanged()
    {
        OnPropertyChanged(nameof(Order));
    }

    /// <summary>
    /// Cached status the scan branches compare against. ScanBarcode writes 3 or 4 here after a
    /// successful update, so the next scan in the same session takes the branch for the new status
    /// without reloading the order.
    /// </summary>
    private int? selectedStatusId;


    /// <summary>
    /// Fills the cache from the order's status on first read and keeps that value. A later LoadData
    /// doesn't refresh it, and a read before Order is loaded caches 0. Example: an order loaded
    /// with status 2 caches 2; after a successful scan ScanBarcode sets the field to 3, so the next
    /// scan goes to the status-3 branches.
    /// </summary>
    public int SelectedStatusId
    {
        get
        {
            if (!selectedStatusId.HasValue)
            {
                selectedStatusId = Order?.PickupDeliveryStatusId ?? 0;
            }

            return selectedStatusId.Value;
        }
    }

    /// <summary>
    /// LoadData clears this in its finally block. The proof-of-delivery flows and SaveFinalStatus
    /// set it to true while their pages are in progress.
    /// </summary>
    [ObservableProperty] private bool _isBusy;

    public IRelayCommand ReturnCommand { get; }

    /// <summary>
    /// One shared instance, passed into every CodItemViewModel that the cash-on-delivery branches
    /// create.
    /// </summary>
    private OrderCodModel _orderCodModel = new OrderCodModel();

    /// <summary>
    /// Wires the commands that are not generated. AppearingCommand, UpdateRecordCommand,
    /// UpdateFailCommand and SaveReceiverNameCommand come from the [RelayCommand] attributes.
    /// </summary>
    public OrderDetailPageModel(INavigation navigation, ModalErrorHandler errorHandler)
    {
        _navigation = navigation;
        _errorHandler = errorHandler;

        ReturnCommand = new RelayCommand(async () => await HandleReturn());
        ScanBarcodeCommand = new Command(OnScanBarcode);
        
        WhatsAppCommand = new Command<object>(async (param) => await OpenWhatsApp(param?.ToString()));
        CallCommand = new Command<object>(async (param) => await OpenPhoneDialer(param?.ToString()));
    }


    /// <summary>
    /// Rebuilt from the loaded order on every LoadData, so the bound lists always mirror the last
    /// order fetched.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<OrderCod> orderCod;

    [ObservableProperty]
    private ObservableCollection<OrderCodRefund> orderCodRefund;

    /// <summary>
    /// LoadData only assigns these flags inside matching branches and doesn't reset them first, so
    /// a flag set by one branch stays set while others add to it. EditReceiverName is the only one
    /// it ever sets back to false.
    /// </summary>
    [ObservableProperty]
    private bool showAccept;

    [ObservableProperty]
    private bool showReject;

    [ObservableProperty]
    private bool showScan;

    [ObservableProperty]
    private bool showFailed;

    [ObservableProperty]
    private bool showParentLabel;

    [ObservableProperty]
    private bool showChildLabel;

    [ObservableProperty]
    private bool showDeliveryInstructions;

    [ObservableProperty]
    private bool showPickUpInstructions;
    [ObservableProperty]
    private bool showReturn;

    [ObservableProperty]
    private bool showReceiverName;

    [ObservableProperty]
    private bool editReceiverName;

    [ObservableProperty]
    private bool isFromQuickScan = false;

    /// <summary>
    /// The page runs this with the order id each time it appears, so the order and its flags are
    /// reloaded on every return to the page.
    /// </summary>
    [RelayCommand]
    private async Task Appearing(int orderId)
    {
        await LoadData(orderId);
    }
    /// <summary>
    /// Decides visibility in two stages. The first stage looks at type and status for anyone; the
    /// second runs only when the order is assigned to the stored employee, and the flags of both
    /// stages combine. Example: type 2, status 3, category 1, assigned to this driver. Stage one
    /// shows both instruction blocks, and stage two picks the category-1 delivery branch, which
    /// adds Scan, Failed, ReceiverName, EditReceiverName and ParentLabel.
    /// </summary>
    private async Task LoadData(int id)
    {
        try
        {
            // GetData returns a newly built Order rather than null when the request fails, which
            // is why the check below also tests OrderId for 0.
            Order = await GetData(id);

            int employeeId = Preferences.Get("EmployeeId", 0);

            if (Order == null || Order.OrderId == 0)
            {
                _errorHandler.HandleError(new Exception($"Order with id {id} could not be found."));
            }
            else
            {
                // The ObservableCollection constructor rejects a null source, so an order without
                // these lists ends in the catch below and is reported through the error handler.
                OrderCod = new ObservableCollection<OrderCod>(Order.OrderCod);
                OrderCodRefund = new ObservableCollection<OrderCodRefund>(Order.OrderCodRefund);

                if (order.PickupDeliveryTypeId == 2)
                {
                    ShowDeliveryInstructions = true;
                    ShowPickUpInstructions = true;
                }
                else if (order.PickupDeliveryTypeId == 1)
                {
                    ShowChildLabel = true;
                    ShowPickUpInstructions = true;
                }
                else if (order.PickupDeliveryTypeId == 3 && order.PickupDeliveryStatusId == 3)
                {
                    ShowDeliveryInstructions = true;
                    ShowScan = true;
                    ShowChildLabel = true;
                }

                // An EmployeeId that was never stored reads as 0 here, and it is compared with the
                // order's assigned employee.
                if (order.EmployeeId == employeeId)
                {
                    // This check sits outside the else-if chain below, so its flags are added to
                    // whatever branch of the chain also matches.
                    if (order.PickupDeliveryTypeId == 1 && order.PickupDeliveryStatusId == 3 && order.PickupDeliveryCategoryId != 1)
                    {
                        ShowReturn = true;
                        ShowParentLabel = true;
                        ShowScan = true;
                    }

                    // From here the first matching condition wins. Status 1 and status 5 are
                    // tested before any type or category check, so they apply to every type.
                    if (order.PickupDeliveryStatusId == 1)
                    {
                        ShowReject = true;
                        ShowAccept = true;
                        ShowChildLabel = true;
                    }
                    else if (order.PickupDeliveryStatusId == 2 && order.PickupDeliveryTypeId == 2) //Delivery and assigned
                    {
                        ShowScan = true;
                        ShowChildLabel = true;
                    }
                    else if (order.PickupDeliveryStatusId == 2 && order.PickupDeliveryTypeId == 1) // Pickup and Assigned
                    {
                        ShowScan = true;
                        ShowChildLabel = true;
                        ShowFailed = true;
                    }
                    else if (order.PickupDeliveryStatusId == 5) //Rescheduled
                    {
                        ShowAccept = true;
                        ShowChildLabel = true;

                    }
                    else if (order.PickupDeliveryTypeId == 1 && order.PickupDeliveryStatusId == 3 && order.PickupDeliveryCategoryId == 1)
                    {
                        ShowScan = true;
                        ShowChildLabel = true;
                    }
                    else if (order.PickupDeliveryTypeId == 2 && order.PickupDeliveryStatusId == 3 && order.PickupDeliveryCategoryId == 1)
                    {
                        ShowScan = true;
                        ShowFailed = true;
                        ShowReceiverName = true;
                        EditReceiverName = true;
                        ShowParentLabel = true;
                    }

                    else if (order.PickupDeliveryTypeId == 2 && order.PickupDeliveryStatusId == 3 && order.PickupDeliveryCategoryId != 1)
                    {
                        ShowScan = true;
                        ShowParentLabel = true;
                    }

                    else if (order.PickupDeliveryTypeId == 2 && order.PickupDeliveryStatusId == 3 && order.PickupDeliveryCategoryId != 1)
                    {
                        ShowScan = true;
                        ShowParentLabel = true;
                    }
                    else if (order.PickupDeliveryTypeId == 2 && order.PickupDeliveryStatusId == 4 && order.PickupDeliveryTypeId == 2)
                    {
                        // At status 4 the receiver name is still shown but is read-only.
                        ShowReceiverName = true;
                        EditReceiverName = false;
                        ShowParentLabel = true;
                    }


                }
            }
        }
        catch (Exception e) 
        { 
            // Reports any load or decode exception. The finally block then clears IsBusy on every
            // path, including the order-not-found path.
            _errorHandler.HandleError(e);
        } 
        finally 
        { 
            IsBusy = false; 
        }
    }

    /// <summary>
    /// Fetches one order by id after awaiting SharedClass.CheckToken with the new client. A
    /// non-success status or any exception inside the try leaves the newly built Order as the
    /// result. SaveFinalStatus calls this once per child in parallel.
    /// </summary>
    public async Task<Order> GetData(int OrderId)
    {
        HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");

        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        await SharedClass.CheckToken(httpClient);

        Order data = new Order();

        try
        {
            HttpResponseMessage response = await httpClient.GetAsync($"mobileapp/GetOrderById/{OrderId}");
            string result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                data = JsonConvert.DeserializeObject<Order>(result);
            }
        }
        catch (Exception) { }

        return data;
    }

    /// <summary>
    /// The status arrives as a string command parameter. Convert.ToInt32 turns null into 0 and
    /// throws on text that isn't a number. Status 6 opens the failure-reason page instead of
    /// posting. Any other value is posted as the new status, with SelectedStatusId as the current
    /// one.
    /// </summary>
    [RelayCommand]
    public async Task UpdateRecord(string status)
    {
        GeoLocationModel geoLocationModelModel = new GeoLocationModel();
        int employeeId = Preferences.Get("EmployeeId", 0);

        int orderId = Order.OrderId;
        int parentId = Order.ParentId;

        int pickupDeliveryStatusId = Convert.ToInt32(status);
        var typeId = Order.PickupDeliveryTypeId;

        if (pickupDeliveryStatusId == 2)
        {
            pickupDeliveryStatusId = 2;
        }
        else if (pickupDeliveryStatusId == 5)
        {
            pickupDeliveryStatusId = 5;
        }
        else if (pickupDeliveryStatusId == 6)
        {
            // Status 6 is never posted from here. The failure-reason page gets the order, parent
            // and type ids, and the method stops.
            await _navigation.PushModalAsync(new PickupDeliveryFailureStatuses(orderId, parentId, typeId));
            return;
        }
        if (order != null)
        {
            if (order.OrderId != null)
            {
                // UpdateStatus reports its own errors and returns an empty record on failure.
                // Comparing the returned status with the requested one is what tells success from
                // failure here.
                var pickupDelivery = await UpdateStatus(orderId, employeeId, pickupDeliveryStatusId, typeId, SelectedStatusId);

                if (pickupDelivery != null)
                {
                    if (pickupDelivery.PickupDeliveryStatusId == pickupDeliveryStatusId)
                    {
                        // On success this shows the success page, broadcasts the new status,
                        // records the location with code 1 and waits 1.5 seconds so the page stays
                        // visible. It then closes the modal and uses SafePopAsync to leave the
                        // detail page.
                        await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                        WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(order.OrderId, pickupDeliveryStatusId));
                        await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(orderId, 1);
                        await Task.Delay(1500);

                        await _navigation.PopModalAsync();
                        await NavigationHelper.SafePopAsync();
                    }
                }
                else
                {
                    await _navigation.PushModalAsync(new ErrorPage("Failed to update the record."));
                    return;
                }
            }
        }
        else
        {
            await _navigation.PushModalAsync(new ErrorPage("Order not found!"));
            return;
        }
    }

    /// <summary>
    /// Records a failed pickup or delivery from the failure page's parameters. On success it closes
    /// the modal, moves the Shell up two levels with "../..", announces "UpdateFailCompleted" on
    /// MessagingCenter and records the location with code 2. UpdateFailure starts from null, so the
    /// null test here does detect failure.
    /// </summary>
    [RelayCommand]
    public async Task UpdateFail(UpdateFailParameters parameters)
    {
        int employeeId = Preferences.Get("EmployeeId", 0);
        int pickupDeliveryFailureStatusId = parameters.PickupDeliveryFailureStatusId;
        int orderId = parameters.OrderId;
        // The result is never null once converted, so a schedule date is always serialized into
        // the request body.
        DateTime? scheduleDate = Convert.ToDateTime(parameters.Date);
        GeoLocationModel geoLocationModelModel = new GeoLocationModel();

        if (orderId != 0)
        {
            var pickupDelivery = await UpdateFailure(orderId, employeeId, pickupDeliveryFailureStatusId, scheduleDate);

            if (pickupDelivery != null)
            {
                await _navigation.PopModalAsync();
                await Shell.Current.GoToAsync("../..");

                MessagingCenter.Send(this, "UpdateFailCompleted");
                await geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(orderId, 2);
            }
            else
            {
                await _navigation.PushModalAsync(new ErrorPage("Failed to update the record."));
            }
        }
        else
        {
            await _navigation.PushModalAsync(new ErrorPage("Order not found!"));
        }
    }


    /// <summary>
    /// Posts a status change with every value in the URL path and an empty JSON body. The path
    /// order is order, employee, type, current status, new status. A false Success flag, a
    /// non-success HTTP status or an exception is each sent to the error handler, and the caller
    /// then receives an empty PickupDelivery.
    /// </summary>
    private async Task<PickupDelivery> UpdateStatus(int OrderId, int EmployeeId, int pickupDeliveryStatusId, int pickupDeliveryTypeId, int SelectedStatusId)
    {
        HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");

        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        await SharedClass.CheckToken(httpClient);

        ApiResponse data = new ApiResponse();
        PickupDelivery pickupDelivery = new PickupDelivery();

        StringContent stringContent = new StringContent("", Encoding.UTF8, "application/json");

        try
        {
            HttpResponseMessage response = await httpClient.PostAsync($"mobileapp/UpdateStatus/{OrderId}/{EmployeeId}/{pickupDeliveryTypeId}/{SelectedStatusId}/{pickupDeliveryStatusId}", stringContent);

            string result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                data = JsonConvert.DeserializeObject<ApiResponse>(result);

                if (data.Success == true)
                {
                    // ApiResponse.Object holds JSON text, so the record needs a second
                    // deserialization.
                    pickupDelivery = JsonConvert.DeserializeObject<PickupDelivery>(data.Object);
                }
                else
                {
                    _errorHandler.HandleError(new Exception(data.Message));
                }
            }
            else
            {
                _errorHandler.HandleError(new Exception(result));
            }
        }
        catch (Exception e)
        {
            string errorMsg = e.Message.ToString();
            _errorHandler.HandleError(new Exception(errorMsg));
        }
        return pickupDelivery;
    }

    public ICommand ScanBarcodeCommand { get; }

    /// <summary>
    /// Tapping Scan comes here. When a delivery in status 3 outside category 3 has no receiver
    /// name, a popup asks for one first, saves it and calls this method again, which now passes the
    /// check. Otherwise a label left in Preferences is processed directly, or a scanner page is
    /// opened.
    /// </summary>
    private async void OnScanBarcode()
    {
        // The same value goes to the ScanPage constructor, so the scanner gets the same
        // receiver-name condition used here.
        bool shouldPromptReceiverName = Order.PickupDeliveryStatusId == 3 && Order.PickupDeliveryTypeId == 2 && !(Order.PickupDeliveryCategoryId == 3);

        if (shouldPromptReceiverName && string.IsNullOrWhiteSpace(Order?.ReceiverName))
        {
            var popup = new ReceiverNamePopup("", async enteredName =>
            {
                // The name is set on the in-memory order before saving. SaveReceiverName only
                // reports its errors, so the repeat call skips the prompt even if the save failed.
                Order.ReceiverName = enteredName;
                await SaveReceiverName();
                OnScanBarcode();
            });

            await Application.Current.MainPage.ShowPopupAsync(popup);
        }
        else
        {
            // A label waiting in Preferences is removed before ScanBarcode runs, so the next tap
            // can't replay the same value.
            string preScanned = Preferences.Get("LastScannedForOrderDetail", string.Empty);

            if (!string.IsNullOrWhiteSpace(preScanned))
            {
                Preferences.Remove("LastScannedForOrderDetail");
                await ScanBarcode(Order, preScanned); // reuse the logic path
            }
            else
            {
                var scanPage = new ZenvoNo.Mobile.Pages.Driver.ScanPage(shouldPromptReceiverName);

                _activeScanPage = scanPage;

                // Category 5 orders with a return reference get that reference shown on the
                // scanner as the thing to scan.
                if (Order.PickupDeliveryCategoryId == 5 && !string.IsNullOrWhiteSpace(Order.ReturnChildReference))
                {
                    scanPage.SetReturnReference($"Scan Return Reference: {Order.ReturnChildReference}");
                }

                // Each scan goes through ScanBarcode and then reloads the tracker to refresh the
                // counter. Only the category-1 delivery branch fills the tracker, so for other
                // orders the counter shows whatever tracker is stored, often 0/0.
                scanPage.OnScanned = async (label) =>
                {
                    await ScanBarcode(Order, label);

                    var tracker = LoadTrackerFromLocal();

                    int scannedChildren = tracker?.ScannedChildrenIds.Count ?? 0;
                    int totalChildren = tracker == null ? (Order.ChildrenIds?.Count ?? 0) : tracker.ChildrenIds.Count;

                    scanPage.SetScanProgress(scannedChildren, totalChildren, label);
                };
                // The push is awaited before the first counter update, so the counter is filled in
                // once the scanner is on the stack.
                await _navigation.PushModalAsync(scanPage);

                // Total = children in tracker or children from the order
                var currentTracker = LoadTrackerFromLocal();
                int scanned = currentTracker?.ScannedChildrenIds.Count ?? 0;
                int total = currentTracker == null ? (Order.ChildrenIds?.Count ?? 0) : currentTracker.ChildrenIds.Count;

                // The dash stands in for the last label because nothing has been scanned yet in
                // this session.
                scanPage.SetScanProgress(scanned, total, "—");
            }
        }
    }
    /// <summary>
    /// True only when the scanned child is the order this page shows. Example: on the page for
    /// order 120, scanning child 120 passes, while scanning sibling 121 is allowed only for type 2
    /// in status 3.
    /// </summary>
    private bool IsCurrentChildOrder(Order order, int scannedChildId)
    {
        return order.OrderId == scannedChildId;
    }

    /// <summary>
    /// Returns without calling the API when there is no order id or the name is blank. The name is
    /// escaped into the URL path, so "Ann Lee" is sent as "Ann%20Lee". A non-success response is
    /// thrown with its body and then reported through the error handler.
    /// </summary>
    [RelayCommand]
    public async Task SaveReceiverName()
    {
        try
        {
            if (Order?.OrderId == 0 || string.IsNullOrWhiteSpace(Order.ReceiverName))
                return;

            using var httpClient = new HttpClient()
            {
                BaseAddress = new Uri(SharedClass.apiUrl)
            };

            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
            await SharedClass.CheckToken(httpClient);

            var nameEncoded = Uri.EscapeDataString(Order.ReceiverName);
            var url = $"mobileapp/UpdateReceiverName/{Order.OrderId}/{nameEncoded}";
            var response = await httpClient.PostAsync(url, new StringContent("", Encoding.UTF8, "application/json"));

            var result = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                throw new Exception(result);
        }
        catch (Exception ex)
        {
            _errorHandler.HandleError(ex);
        }
    }

    /// <summary>
    /// Processes one scanned label in a fixed order. It matches the label to a regular child or the
    /// return child, limits scans to the current child unless the order is a delivery in status 3,
    /// and reads that child's status. It then branches on SelectedStatusId, type and category, and
    /// each branch insists on a specific child status before posting or counting the scan.
    /// </summary>
    public async Task ScanBarcode(Order order, string label)
    {
        // An order without child labels can't match anything, so the scan is refused with a beep
        // and an alert. The scanner is paused while the alert is open.
        if (order == null || order.ChildrenLabels == null || order.ChildrenLabels.Count == 0)
        {
            SharedClass.PlayBeepError();
            _activeScanPage?.StopScanning();
            await Application.Current.MainPage.DisplayAlert("Error", "Invalid data.", "OK");
            _activeScanPage?.ResumeScanning();
            return;
        }


        // Both sides are lowercased and trimmed, so a scan of " ABC12 " matches a stored label
        // "abc12".
        string normalizedLabel = label.ToLower().Trim();

        // Zip pairs labels with ids by position and stops at the shorter list. References are read
        // at the same position through ElementAtOrDefault, so a shorter reference list gives null
        // instead of throwing. Example: labels ["A1","A2"] and ids [11,12]; scanning "a2" gives Id
        // 12 and Index 1. The first child matching by label, reference or shipper reference wins.
        var matchResult = order.ChildrenLabels
            .Zip(order.ChildrenIds, (labelItem, id) => new { Label = labelItem?.ToLower().Trim(), Id = (int?)id })
            .Select((x, index) => new
            {
                x.Label,
                x.Id,
                Index = index,
                Reference = order.ChildrenReferences?.ElementAtOrDefault(index)?.ToLower().Trim(),
                ShipperReference = order.ChildrenShipperReferences?.ElementAtOrDefault(index)?.ToLower().Trim()
            })
            .FirstOrDefault(x => x.Label == normalizedLabel || x.Reference == normalizedLabel || x.ShipperReference == normalizedLabel);


        // With no regular child matched, the return child is tried next. The replacement object
        // uses the same property names, types and order, because only then can C# assign it to the
        // same anonymous-type variable. Index -1 marks the return child.
        if (matchResult == null)
        {
            var childId = order.ReturnChildId;

            if (childId != null)
            {
                var returnChildLabel = order.ReturnChildLabel?.ToLower().Trim();
                var returnReferenceLabel = order.ReturnChildReference?.ToLower().Trim();
                var returnShipperReferenceLabel = order.ReturnChildShipperReference?.ToLower().Trim();
                
                if (returnChildLabel == normalizedLabel || returnReferenceLabel == normalizedLabel || returnShipperReferenceLabel == normalizedLabel)
                {
                    matchResult = new
                    {
                        Label = returnChildLabel,
                        Id = order.ReturnChildId,
                        Index = -1,
                        Reference = returnReferenceLabel,
                        ShipperReference = returnShipperReferenceLabel
                    };
                }
                else
                {
                    // A label that matches neither a regular child nor the return child gets the
                    // same refusal as an order with no return child.
                    SharedClass.PlayBeepError();
                    _activeScanPage?.StopScanning();
                    await Application.Current.MainPage.DisplayAlert("Error", "You can only scan labels for the current order.", "OK");
                    _activeScanPage?.ResumeScanning();

                    return;
                }
            }
            else
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "You can only scan labels for the current order.", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }
        }

        // A match without an id becomes -1. The position is then looked up in AllChildrenIds, not
        // ChildrenIds, and IndexOf gives -1 when the id is absent.
        int scannedChildId = matchResult.Id.GetValueOrDefault(-1);
        int scannedLabelIndex = order.AllChildrenIds.IndexOf(scannedChildId);

        if (!IsCurrentChildOrder(order, scannedChildId))
        {
            // Scanning another child of the same parent is refused except for a delivery in status
            // 3, where the whole parent is scanned piece by piece.
            if (order.PickupDeliveryStatusId != 3 || order.PickupDeliveryTypeId != 2)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "You can only scan labels for the current order.", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }
        }

        int labelIndex = scannedLabelIndex;
        // ChildrenStatuses is read at the same position as AllChildrenIds. A position past its end
        // gives -1, which fails every branch's status check.
        int statusId = labelIndex < order.ChildrenStatuses.Count ? order.ChildrenStatuses[labelIndex] : -1;

        //Delivery - Failed
        if (SelectedStatusId == 1 || SelectedStatusId == 2)
        {
            // When SelectedStatusId is 1 or 2, the child must be in status 2 and moves to 3.
            // Example: cached status 2 and child status 2 lead to UpdateBarcode with current 2 and
            // new 3. On success both the order and the cache become 3.
            _activeScanPage?.StopScanning();

            if (statusId != 2)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Wrong item status", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }

            int employeeId = Preferences.Get("EmployeeId", 0);

            // UpdateBarcode returns an empty record on failure, so a positive PickupDeliveryId is
            // the success test.
            var pickupDelivery = await UpdateBarcode(label, employeeId, order.PickupDeliveryTypeId, SelectedStatusId, 3, order.OrderId);

        if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
            {
                // Local state is updated without reloading, so further scans in this scanner
                // session take the status-3 branches.
                order.PickupDeliveryStatusId = 3;
                selectedStatusId = 3;

                // The navigation runs on the UI thread whichever thread delivered the scan.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                    WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(order.OrderId, 3));

                    await Task.Delay(1500);
                    SharedClass.PlayBeep();
                    await _navigation.PopModalAsync();
                    // After closing the success modal it unwinds up to two more levels:
                    // SafePopAsync, then a PopAsync on this page's stack, but only if a page
                    // remains beneath the root.
                    await NavigationHelper.SafePopAsync();

                    if (_navigation.NavigationStack.Count > 1)
                    {
                        await _navigation.PopAsync();
                    }
                    _activeScanPage?.ResumeScanning();

                });

            }
            else
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to update order status", "OK");
                _activeScanPage?.ResumeScanning();
            }
        }

        //Pickup- Collected
        else if (SelectedStatusId == 3 && order.PickupDeliveryTypeId == 1)
        {
            // A pickup being collected needs the child in status 3 and moves it to 4. After this
            // branch's update, scanning only resumes again through the line at the end of the
            // method.
            _activeScanPage?.StopScanning();

            if (statusId != 3)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Wrong item status", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }
            int employeeId = Preferences.Get("EmployeeId", 0);

            var pickupDelivery = await UpdateBarcode(label, employeeId, order.PickupDeliveryTypeId, SelectedStatusId, 4, order.OrderId);
            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
            {
                order.PickupDeliveryStatusId = 4;
                selectedStatusId = 4;

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                    WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(order.OrderId, 4));

                    await Task.Delay(500);
                    SharedClass.PlayBeep();
                    await _navigation.PopModalAsync();
                    await NavigationHelper.SafePopAsync();
                    if (_navigation.NavigationStack.Count > 1)
                    {
                        await _navigation.PopAsync();
                    }
                });
            }
            else
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to update order status.", "OK");
                _activeScanPage?.ResumeScanning();

            }
        }
       
        // Destination - POD
        else if (SelectedStatusId == 3 && order.PickupDeliveryTypeId == 2 && order.PickupDeliveryCategoryId == 1)
        {

            // With camera scanning this branch waits one second before checking the child's
            // status.
            if (SharedClass.ScanByCamera)
            {
                await Task.Delay(1000);
            }

            if (statusId != 3)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Wrong item status", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }
            // A stored tracker for another parent, or none at all, is replaced with one that
            // expects every ChildrenIds entry of this order, and it is saved straight away.
            var tracker = LoadTrackerFromLocal();

            if (tracker == null || tracker.ParentId != order.ParentId)
            {
                var ids = order.ChildrenIds;
                tracker = new LocalCodTracker
                {
                    ParentId = order.ParentId,
                    ChildrenIds = ids,
                    ScannedChildrenIds = new List<int>(),
                    CodShown = false
                };
                SaveTrackerToLocal(tracker);
            }
   


            // A repeat scan only updates the progress text and returns, so it neither beeps nor
            // changes the count.
            if (tracker.ScannedChildrenIds.Contains(scannedChildId))
            {
                ScanProgress = $"Already scanned {tracker.ScannedChildrenIds.Count}/{tracker.ChildrenIds.Count}";
                return; // Ignore duplicate
            }

            // Add the scanned child ID
            tracker.ScannedChildrenIds.Add(scannedChildId);
            // Saved before the UI is updated, so progress survives if the driver leaves the page
            // right after this scan.
            SaveTrackerToLocal(tracker);

            // Play beep
            SharedClass.PlayBeep();

            // Update UI
            ScanProgress = $"Scanned {tracker.ScannedChildrenIds.Count}/{tracker.ChildrenIds.Count}";

            // Example: with 3 children, scans of 11 and 12 show 2/3 and nothing more happens. The
            // scan of 13 reaches 3/3 and starts the flow below. With a single expected child, the
            // first accepted scan starts it.
            int totalExpected = tracker.ChildrenIds.Count;
            int totalScanned = tracker.ScannedChildrenIds.Count;
            // ---------------------------------------------------------
            // Trigger CoD popup ONCE AFTER LAST ITEM
            // ---------------------------------------------------------
            if ((totalExpected == 1 || totalScanned == totalExpected) && !tracker.CodShown)
            {
                // CodShown is saved before navigating, so a later pass through here with the same
                // tracker won't start the flow again.
                tracker.CodShown = true;
                SaveTrackerToLocal(tracker);
                // Pops the top page of this page's stack before the next pages open on the main
                // page's navigation.
                await _navigation.PopAsync();

                // When the order has a return child, its new label is scanned before the refund or
                // cash-on-delivery step.
                var returnOrderId = order.ReturnChildId;

                if (returnOrderId != null && returnOrderId > 0)
                {

                    var scanPage = new ScanReturnLabel();

                    scanPage.SetReturnSpecialInstructions(order.Notes ?? "");

                    // For each scanned return reference, this loads the return order and looks for
                    // another order of the same client with that reference. A duplicate closes the
                    // scanner and opens a new one with this same callback, so the driver scans
                    // again. An accepted reference is kept in memory on the return order until
                    // UpdateOrderLabel runs after the signature.
                    scanPage.OnScanned = async (reference) =>
                    {
                        OrderModel orderModel = new OrderModel();

                        var returnOrder = await orderModel.Get(returnOrderId.Value);

                        if (returnOrder != null)
                        {
                            // The reference sits inside a quoted filter literal, so backslashes
                            // are doubled first and quotes escaped second. That keeps the
                            // backslashes added for quotes from being doubled again: a\"b becomes
                            // a\\\"b.
                            var safeReference = reference?.Replace("\\", "\\\\").Replace("\"", "\\\"");
                            var existingOrders = await orderModel.Get($"ClientId={order.ClientId} && OrderReference=\"{safeReference}\"");

                            if (existingOrders != null && existingOrders.Count > 0)
                            {
                                await Application.Current.MainPage.DisplayAlert("Error", "Order Reference already exists", "OK");

                                await Application.Current.MainPage.Navigation.PopModalAsync();
                                await Application.Current.MainPage.Navigation.PushModalAsync(new ScanReturnLabel()
                                {
                                    OnScanned = scanPage.OnScanned
                                });
                                return;
                            }

                            returnOrder.OrderReference = reference;
                        }

                        // Closes the return-label scanner once the reference is accepted, or
                        // straight away when the return order could not be loaded.
                        await Application.Current.MainPage.Navigation.PopModalAsync();

                        OrderCodRefundModel orderCodRefundModel = new OrderCodRefundModel();

                        // Refunds are checked first, so a parent with both refunds and
                        // cash-on-delivery takes only the refund path.
                        var parentRefunds = await orderCodRefundModel.Get($"OrderId={order.ParentId}");
                        bool hasRefunds = parentRefunds != null && parentRefunds.Any();

                        // Only a cash-on-delivery entry whose OrderId is the parent counts.
                        // Entries belonging to children don't open the popup.
                        bool hasCod = order.OrderCod != null && order.OrderCod.Any(c => c.OrderId == order.ParentId);

                        if (hasRefunds)
                        {

                            IsBusy = true;


                            // Each page receives a callback that opens the next: refund, then
                            // proof of delivery, then signature. Saving the return label and the
                            // final bulk status happen only when the signature completes.
                            await Application.Current.MainPage.Navigation.PushModalAsync(
                                    new Pages.Driver.OrderCodRefundPage(order.ParentId, async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushModalAsync(
                                            new Pages.Driver.PoDPage(order.ParentId, async () =>
                                            {
                                                await Application.Current.MainPage.Navigation.PushAsync(
                                                    new Pages.SignaturePage(order.ParentId, async () =>
                                                    {
                                                        returnOrder = await orderModel.UpdateOrderLabel(returnOrder);

                                                        await SaveFinalStatus(order);
                                                    }));
                                            }));
                                    })
                                );

                        }
                        else if (hasCod)
                        {
                            var parentCod = order.OrderCod
                            .FirstOrDefault(c => c.OrderId == order.ParentId);
                            // The parent's entry goes in together with a copy of all the order's
                            // cash-on-delivery entries and the ids the popup needs to save them.
                            var vm = new CodItemViewModel(
                                parentCod,
                                [.. Order.OrderCod],
                                _orderCodModel,
                                order.CompanyId,
                                order.ParentId,
                                order.ClientId,
                                order.ContractId,
                                order.CompanyCurrencyId
                            );

                            await Application.Current.MainPage.Navigation.PushModalAsync(new Pages.EditCodPopup(vm));

                            // The completion callback is attached after the popup is pushed. It
                            // removes the tracker before the proof-of-delivery chain starts, so a
                            // new delivery begins from zero.
                            vm.OnCodCompleted = async () =>
                            {
                                IsBusy = true;
                                Preferences.Remove("COD_TRACKER");

                                await MainThread.InvokeOnMainThreadAsync(async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushModalAsync(
                                        new Pages.Driver.PoDPage(order.ParentId, async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PushAsync(
                                                new Pages.SignaturePage(order.ParentId, async () =>
                                                {
                                                    returnOrder = await orderModel.UpdateOrderLabel(returnOrder);

                                                    await SaveFinalStatus(order);
                                                }));
                                        }));
                                });
                            };


                        }
                        else
                        {
                            IsBusy = true;

                            await Application.Current.MainPage.Navigation.PushModalAsync(
                                new Pages.Driver.PoDPage(
                                    orderId: order.ParentId,
                                    onCompleted: async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(
                                            new Pages.SignaturePage(order.ParentId, async () =>
                                            {
                                                returnOrder = await orderModel.UpdateOrderLabel(returnOrder);

                                                await SaveFinalStatus(order);
                                            }));
                                    }
                                )
                            );
                        }
                    };

                    await Application.Current.MainPage.Navigation.PushModalAsync(scanPage);
                }
                else
                {


                    // Without a return child the flow is the same three-way choice, minus the
                    // return-label scan and the label update.
                    OrderCodRefundModel orderCodRefundModel = new OrderCodRefundModel();

                    var parentRefunds = await orderCodRefundModel.Get($"OrderId={order.ParentId}");
                    bool hasRefunds = parentRefunds != null && parentRefunds.Any();

                    bool hasCod = order.OrderCod != null && order.OrderCod.Any(c => c.OrderId == order.ParentId);

                    if (hasRefunds)
                    {

                        IsBusy = true;


                        await Application.Current.MainPage.Navigation.PushModalAsync(
                                new Pages.Driver.OrderCodRefundPage(order.ParentId, async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushModalAsync(
                                        new Pages.Driver.PoDPage(order.ParentId, async () =>
                                        {
                                            await Application.Current.MainPage.Navigation.PushAsync(
                                                new Pages.SignaturePage(order.ParentId, async () =>
                                                {
                                                    await SaveFinalStatus(order);
                                                }));
                                        }));
                                })
                            );

                    }
                    else if (hasCod)
                    {
                        var parentCod = order.OrderCod
                        .FirstOrDefault(c => c.OrderId == order.ParentId);

                        var vm = new CodItemViewModel(
                            parentCod,
                            [.. Order.OrderCod],
                            _orderCodModel,
                            order.CompanyId,
                            order.ParentId,
                            order.ClientId,
                            order.ContractId,
                            order.CompanyCurrencyId
                        );

                        await Application.Current.MainPage.Navigation.PushModalAsync(new Pages.EditCodPopup(vm));

                        vm.OnCodCompleted = async () =>
                        {
                            Preferences.Remove("COD_TRACKER");
                            IsBusy = true;

                            await MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                await Application.Current.MainPage.Navigation.PushModalAsync(
                                    new Pages.Driver.PoDPage(order.ParentId, async () =>
                                    {
                                        await Application.Current.MainPage.Navigation.PushAsync(
                                            new Pages.SignaturePage(order.ParentId, async () =>
                                            {
                                                await SaveFinalStatus(order);
                                            }));
                                    }));
                            });
                        };
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushModalAsync(
                            new Pages.Driver.PoDPage(
                                orderId: order.ParentId,
                                onCompleted: async () =>
                                {
                                    await Application.Current.MainPage.Navigation.PushAsync(
                                        new Pages.SignaturePage(order.ParentId, async () =>
                                        {
                                            await SaveFinalStatus(order);
                                        }));
                                }
                            )
                        );

                    }
                }

                // ScanBarcode returns as soon as the page chain starts. The pages finish the
                // delivery through their callbacks, and this path skips the scanner resume at the
                // end of the method.
                return;
            }
        }
        // Destination - POD
        else if (SelectedStatusId == 3 && order.PickupDeliveryTypeId == 2 && (order.PickupDeliveryCategoryId == 3 || order.PickupDeliveryCategoryId == 5))
        {
            if (statusId != 3)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Wrong item status", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }

            int employeeId = Preferences.Get("EmployeeId", 0);
            // The current status sent is the cached SelectedStatusId, which this branch already
            // required to be 3.
            var pickupDelivery = await UpdateBarcode(label, employeeId, order.PickupDeliveryTypeId, SelectedStatusId, 4, order.OrderId);
            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
            {
                order.PickupDeliveryStatusId = 4;
                selectedStatusId = 4;

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                    WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(order.OrderId, 4));

                    await Task.Delay(500);
                    SharedClass.PlayBeep();
                    await _navigation.PopModalAsync();
                    await NavigationHelper.SafePopAsync();

                    if (_navigation.NavigationStack.Count > 1)
                    {
                        await _navigation.PopAsync();
                    }
                });

                return;
            }
            else
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to update order status.", "OK");
                _activeScanPage?.ResumeScanning();

                return;

            }
        }
        // Destination - Warehouse Collection
        else if (SelectedStatusId == 3 && order.PickupDeliveryTypeId == 3)
        {
            if (statusId != 3)
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Wrong item status", "OK");
                _activeScanPage?.ResumeScanning();

                return;
            }

            int employeeId = Preferences.Get("EmployeeId", 0);
            var pickupDelivery = await UpdateBarcode(label, employeeId, order.PickupDeliveryTypeId, SelectedStatusId, 4, order.OrderId);
            if (pickupDelivery != null && pickupDelivery.PickupDeliveryId > 0)
            {
                order.PickupDeliveryStatusId = 4;
                selectedStatusId = 4;

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                    WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(order.OrderId, 4));

                    await Task.Delay(500);
                    SharedClass.PlayBeep();
                    await _navigation.PopModalAsync();
                    await NavigationHelper.SafePopAsync();

                    if (_navigation.NavigationStack.Count > 1)
                    {
                        await _navigation.PopAsync();
                    }
                });

                return;
            }
            else
            {
                SharedClass.PlayBeepError();
                _activeScanPage?.StopScanning();
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to update order status.", "OK");
                _activeScanPage?.ResumeScanning();

                return;

            }
        }
        // Branches that don't return reach this line: the status 1 or 2 branch and the pickup
        // branch after their update, category-1 scans that are not the last piece, and any status
        // that matches no branch.
        _activeScanPage?.ResumeScanning();
    }

    /// <summary>
    /// Finishes a multi-piece delivery. It loads every child in parallel and takes the type and
    /// current status from the first loaded child that is not a return. It then posts all
    /// ChildrenIds to status 4 at once and, on success, notifies each child, asks the return child
    /// to refresh, starts location saves and unwinds the pages.
    /// </summary>
    private async Task SaveFinalStatus(Order order)
    {
        IsBusy = true;

        GeoLocationModel geoLocationModelModel = new GeoLocationModel();

        int employeeId = Preferences.Get("EmployeeId", 0);

        // Get the first non-returned child order
        var detail = (await Task.WhenAll(
            order.ChildrenIds.Select(id => GetData(id))
        )).FirstOrDefault(x => x != null && !x.IsReturn);

        if (detail == null)
        {
            await Application.Current.MainPage.DisplayAlert("Error", "Failed to load child order.", "OK");
            IsBusy = false;
            return;
        }

        int typeId = detail.PickupDeliveryTypeId;
        int currentStatus = detail.PickupDeliveryStatusId;
        int newStatus = 4; // Delivered

        // The single current status read from one child is sent for every id in the bulk request.
        var success = await UpdatePickupBulk(order.ChildrenIds, employeeId, typeId, currentStatus, newStatus);

        if (success)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await _navigation.PushModalAsync(new SuccessPage("Record updated successfully!"));
                // The tracker is removed only after the bulk update succeeds.
                Preferences.Remove("COD_TRACKER");
                List<Task> tasks = new();

                foreach (int childId in order.ChildrenIds)
                {
                    // Send calls recipients on the calling thread, so wrapping it in Task.Run
                    // delivers each child's message on a thread-pool thread.
                    tasks.Add(Task.Run(() =>
                        WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(childId, newStatus))));
                }

                if (order.ReturnChildId != null)
                {
                    if (order.ReturnChildId != 0)
                    {
                        tasks.Add(Task.Run(() =>
                            WeakReferenceMessenger.Default.Send(new ForceRefreshMessage(order.ReturnChildId.Value))));
                    }
                }

                await Task.WhenAll(tasks);

                var geoTasks = order.ChildrenIds.Select((childId) =>
                    geoLocationModelModel.SaveGeoLocationFromOrderIdAsync(childId, 1));

                // Location saves run in the background without being awaited, so their failures
                // don't delay or block the navigation below.
                _ = Task.WhenAll(geoTasks);

                // Keeps the success page visible for a second before popping this page and, if
                // something remains beneath the root, one more.
                await Task.Delay(1000);

                IsBusy = true;
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await _navigation.PopAsync();


                    if (_navigation.NavigationStack.Count > 1)
                    {
                        await _navigation.PopAsync();
                    }

                });
            });
        }
        else
        {
            await Application.Current.MainPage.DisplayAlert("Error", "Failed to update orders.", "OK");
        }
    }




    /// <summary>
    /// Sends the ids as a JSON array body, such as [11,12,13], with the employee, type and both
    /// statuses in the path. Success needs a 2xx status and a body containing the text "Success".
    /// Any exception becomes false, and SaveFinalStatus then shows its own alert.
    /// </summary>
    public async Task<bool> UpdatePickupBulk(List<int> orderIds, int employeeId, int typeId, int currentStatus, int newStatus)
    {
        try
        {
            var httpClient = new HttpClient()
            {
                BaseAddress = new Uri(SharedClass.apiUrl)
            };
            httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);

            var content = new StringContent(JsonConvert.SerializeObject(orderIds), Encoding.UTF8, "application/json");

            var response = await httpClient.PostAsync(
                $"mobileapp/UpdatePickupBulk/{employeeId}/{typeId}/{currentStatus}/{newStatus}",
                content
            );

            var responseContent = await response.Content.ReadAsStringAsync();

            return response.IsSuccessStatusCode && responseContent.Contains("Success");
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Posts a single scanned barcode with the statuses in the path and the order id as a query
    /// value, 0 when not given. Errors go to the error handler, and the caller receives an empty
    /// PickupDelivery, which is why callers test PickupDeliveryId &gt; 0.
    /// </summary>
    public async Task<PickupDelivery> UpdateBarcode(string barcode, int employeeId,int pickupDeliveryTypeId, int selectedStatusId, int newStatusId, int OrderId = 0)
    {
        HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");

        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        await SharedClass.CheckToken(httpClient);

        ApiResponse data = new ApiResponse();
        PickupDelivery pickupDelivery = new PickupDelivery();

        StringContent stringContent = new StringContent("", Encoding.UTF8, "application/json");

        try
        {
            HttpResponseMessage response = await httpClient.PostAsync($"mobileapp/UpdatePickup/{barcode}/{employeeId}/{pickupDeliveryTypeId}/{selectedStatusId}/{newStatusId}?OrderId={OrderId}", stringContent);

            string result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                data = JsonConvert.DeserializeObject<ApiResponse>(result);

                if (data.Success == true)
                {
                    pickupDelivery = JsonConvert.DeserializeObject<PickupDelivery>(data.Object);
                }
                else
                {
                    _errorHandler.HandleError(new Exception(data.Message));
                }
            }
            else
            {
                _errorHandler.HandleError(new Exception(result));
            }
        }
        catch (Exception e)
        {
            string errorMsg = e.Message.ToString();
            _errorHandler.HandleError(new Exception(errorMsg));
        }
        return pickupDelivery;
    }

    /// <summary>
    /// The body is a JSON object whose values are themselves JSON text. OrderId 42 becomes "42",
    /// and a null ScheduleDate becomes "null". Errors go to the error handler, and the result stays
    /// null unless the API reports success.
    /// </summary>
    private async Task<PickupDelivery> UpdateFailure(int OrderId, int EmployeeId, int PickupDeliveryFailureStatusId, DateTime? ScheduleDate = default)
    {
        HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");

        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
        await SharedClass.CheckToken(httpClient);

        ApiResponse data = new ApiResponse();
        PickupDelivery pickupDelivery = null;

        Dictionary<string, string> FormBody = new Dictionary<string, string>();
        FormBody.Add("OrderId", JsonConvert.SerializeObject(OrderId));
        FormBody.Add("EmployeeId", JsonConvert.SerializeObject(EmployeeId));
        FormBody.Add("PickupDeliveryFailureStatusId", JsonConvert.SerializeObject(PickupDeliveryFailureStatusId));
        FormBody.Add("ScheduleDate", JsonConvert.SerializeObject(ScheduleDate));

        StringContent stringContent = new StringContent(JsonConvert.SerializeObject(FormBody), Encoding.UTF8, "application/json");

        try
        {
            HttpResponseMessage response = await httpClient.PostAsync("mobileapp/UpdateFailure", stringContent);

            string result = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                data = JsonConvert.DeserializeObject<ApiResponse>(result);

                if (data.Success == true)
                {
                    pickupDelivery = JsonConvert.DeserializeObject<PickupDelivery>(data.Object);
                }
                else
                {
                    _errorHandler.HandleError(new Exception(data.Message));
                }
            }
            else
            {
                _errorHandler.HandleError(new Exception(result));
            }
        }
        catch (Exception e)
        {
            string errorMsg = e.Message.ToString();
            _errorHandler.HandleError(new Exception(errorMsg));
        }
        return pickupDelivery;
    }

    /// <summary>
    /// Undoes the last status step for each child after confirmation. A child needs at least two
    /// records: sorted by PickupDeliveryId descending, the newest is deleted and the one before it
    /// is reset to status 3 with failure status 0. Example: records 501, 507, 512 mean 512 is
    /// deleted and 507 reset. Children with fewer records are skipped.
    /// </summary>
    private async Task HandleReturn()
    {
        bool confirm = await Application.Current.MainPage.DisplayAlert("Confirm Return", "Are you sure you want to return Order to the driver?", "Yes", "Cancel");

        if (!confirm)
            return;

        try
        {
            if (Order?.ChildrenIds == null || Order.ChildrenIds.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No  pieces found.", "OK");
                return;
            }

            var pickupDeliveryModel = new PickupDeliveryModel();
            var allLatestRecordsToDelete = new List<PickupDelivery>();
            var allUpdatedRecordsToEdit = new List<PickupDelivery>();

            // First pass: collect all records to delete and to update
            foreach (var childId in Order.ChildrenIds)
            {
                // A filter string such as "OrderId=11" selects the records of one child.
                var records = await pickupDeliveryModel.Get($"OrderId={childId}");
                if (records != null && records.Count >= 2)
                {
                    var lastMinusOne = records.OrderByDescending(r => r.PickupDeliveryId).ToList();
                    var latest = lastMinusOne[0];
                    var toUpdate = lastMinusOne[1];


                    allLatestRecordsToDelete.Add(latest);
                    toUpdate.PickupDeliveryStatusId = 3;
                    toUpdate.PickupDeliveryFailureStatusId = 0;
                    allUpdatedRecordsToEdit.Add(toUpdate);
                }
            }

            if (allLatestRecordsToDelete.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "No valid  pieces found.", "OK");
                return;
            }

            // Delete all first
            if (!await pickupDeliveryModel.DeleteList(allLatestRecordsToDelete))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to delete last records.", "OK");
                return;
            }

            // Then update all
            var updatedList = await pickupDeliveryModel.EditList(allUpdatedRecordsToEdit);
            if (updatedList == null)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Failed to update", "OK");
                return;
            }

            // Notify UI
            foreach (var orderId in allUpdatedRecordsToEdit.Select(x => x.OrderId).Distinct())
            {
                WeakReferenceMessenger.Default.Send(new OrderUpdatedMessage(orderId, 3));
            }

            await _navigation.PopAsync();
        }
        catch (Exception ex)
        {
            await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "OK");
        }
    }

    /// <summary>
    /// Keeps only the digits so the number fits WhatsApp's chat address. "+1 (555) 010-0199"
    /// becomes "15550100199". A blank number returns without doing anything, and a launch failure
    /// shows an alert.
    /// </summary>
    private async Task OpenWhatsApp(string phoneNumber)
    {
        if (string.IsNullOrWhiteSpace(phoneNumber))
            return;

        var digitsOnly = new string(phoneNumber.Where(char.IsDigit).ToArray());

        var whatsappUri = "https://wa.me/" + digitsOnly;

        try
        {
            await Launcher.Default.OpenAsync(whatsappUri);
        }
        catch (Exception)
        {
            await Application.Current.MainPage.DisplayAlert("Error", "Unable to open WhatsApp.", "OK");
        }
    }

    /// <summary>
    /// The raw number goes to the platform dialer. Only DisplayAlert is awaited, for instance when
    /// the device has no dialer and Open throws.
    /// </summary>
    private async Task OpenPhoneDialer(string phoneNumber)
    {
        if (string.IsNullOrWhiteSpace(phoneNumber))
            return;

        try
        {
            PhoneDialer.Open(phoneNumber);
        }
        catch (Exception)
        {
            await Application.Current.MainPage.DisplayAlert("Error", "Unable to open dialer.", "OK");
        }
    }
    /// <summary>
    /// SafePopAsync only acts when the main page is a Shell. If the top modal is a NavigationPage,
    /// it pops inside that modal, or closes the modal when only its root remains. With any other
    /// top modal, or none, it pops the Shell's own stack if more than the root is there. Every
    /// exception is swallowed.
    /// </summary>
    public static class NavigationHelper
    {
        public static async Task SafePopAsync()
        {
            try
            {
                if (Application.Current.MainPage is Shell shell)
                {
                    var modalNavigation = shell.Navigation.ModalStack;
                    if (modalNavigation.Count > 0 && modalNavigation.Last() is NavigationPage nestedModal)
                    {
                        if (nestedModal.Navigation.NavigationStack.Count > 1)
                        {
                            await nestedModal.Navigation.PopAsync();
                        }
                        else
                        {
                            await shell.Navigation.PopModalAsync();
                        }
                    }
                    else if (shell.Navigation.NavigationStack.Count > 1)
                    {
                        await shell.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
