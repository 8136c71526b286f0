using System.Collections.ObjectModel;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Pages;
using ZenvoNo.Mobile.Pages.Driver;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

/// <summary>
/// A driver's list of one kind of task (the pickup, delivery, transfer and RTS pages): the tasks assigned to the driver on
/// the selected day in the status of the selected tile, a count on each tile, groups (by shipper or bin) to drill into,
/// search by order code, accepting or rejecting the selected task, the open group or all tasks of the status, and failing a task.
/// </summary>
public abstract partial class DriverPageModel<TGroup, TItem> : ObservableObject
{
    /// <summary>
    /// The fields a task's code is compared with, both in the search and when failing a task by
    /// code.
    /// </summary>
    static readonly string[] CodeFields = ["Label", "OrderReference", "ShipperReference"];
    readonly HttpClient httpClient;
    readonly ModalErrorHandler errorHandler;
    /// <summary>
    /// Each Load takes the next number; only the newest Load may apply its results and clear the
    /// spinners.
    /// </summary>
    int loads;

    [ObservableProperty] int selectedStatusId = 1;
    [ObservableProperty] int totalRecordsNew, totalRecordsAccepted, totalRecordsCheckOut, totalRecordsCheckIn, totalRecordsDone, totalRecordsRejected, totalRecordsFailed, totalRecordsMissing;
    [ObservableProperty] string searchText = "";
    [ObservableProperty] bool isLoading, isRefreshing, isRefreshingGroup, isItemsGroupVisible, isItemsVisible, isBackButtonVisible;
    [ObservableProperty] bool showAccept, showReject, showFailed, showScan, showReturn;
    [ObservableProperty] TGroup selectedItemGroup;
    [ObservableProperty] TItem selectedItem;

    public ObservableCollection<TGroup> ListGroup { get; } = [];
    public ObservableCollection<TItem> ListItems { get; } = [];

    protected DriverPageModel(INavigation navigation, ModalErrorHandler errorHandler)
    {
        this.errorHandler = errorHandler;
        httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(SharedClass.apiUrl ?? "");
        httpClient.DefaultRequestHeaders.Add("token", SharedClass.apiToken);
    }

    // The route suffix of the kind (pickupdelivery/LoadItemsMobile{Kind}, GetCountMobile{Kind}).
    protected abstract string Kind { get; }
    // The count reply's keys shown on the tiles bound to TotalRecordsNew, Accepted, CheckOut, CheckIn, Done, Rejected, Failed.
    protected abstract string[] CountKeys { get; }
    protected abstract int TypeId { get; }
    protected virtual int CategoryId => 1;
    // The tile's tasks: their status, type and category (a tile may stand for another type, as Delivery's "Check In").
    protected virtual (int Status, int Type, int Category) Query(int tile) => (tile, TypeId, CategoryId);
    // Whether the tile shows groups first.
    protected virtual bool Grouped(int tile) => false;
    /// <summary>
    /// The back end evaluates this filter text; the assign day is compared as dd-MM-yyyy text
    /// against the selected day in the same format.
    /// </summary>
    protected virtual string CountExpression => $"EmployeeId = {SharedClass.CurrentEmployee.EmployeeId} AND AssignDateTime.Date.ToString(\"dd-MM-yyyy\").StartsWith(\"{SharedClass.SelectedDate:dd-MM-yyyy}\") ";

    [RelayCommand]
    Task Appearing() => Load();

    [RelayCommand]
    Task StatusChanged(string status)
    {
        // The tile passes its id as text; text that is not a number throws here.
        SelectedStatusId = int.Parse(status);
        return GoBack();
    }

    [RelayCommand]
    Task GoBack()
    {
        // Setting SearchText to a different value starts a Reload as well, so this may run Load
        // twice; the load counter keeps only the last one.
        SelectedItemGroup = default;
        SearchText = "";
        return Load();
    }

    [RelayCommand]
    Task RefreshData() => Load();

    [RelayCommand]
    Task RefreshDataGroup() => Load();

    partial void OnSelectedItemGroupChanged(TGroup value)
    {
        // Closing the group (null) does not reload here; GoBack loads itself.
        if (value != null) Reload();
    }

    partial void OnSearchTextChanged(string value) => Reload();

    /// <summary>
    /// Load catches every exception, so nothing escapes this async void.
    /// </summary>
    async void Reload() => await Load();

    // The search button: searches, hides the keyboard, and says so when no task matches.
    public async Task PerformSearchAsync()
    {
        // Tells the page to drop the search box focus, which hides the keyboard.
        WeakReferenceMessenger.Default.Send(new RemoveSearchFocus());
        await Load();
        // An empty search shows the whole list, so it never raises the alert.
        if (!string.IsNullOrEmpty(SearchText) && ListItems.Count == 0) await Alert($"No task matches \"{SearchText}\".");
    }

    // Accepts ("2") or rejects ("5") the selected task, else (after asking) all tasks of the open group or of the status.
    [RelayCommand]
    async Task UpdateAllRecord(string status)
    {
        try
        {
            // Any status other than "2" is worded as a reject.
            var verb = status == "2" ? "accept" : "reject";
            // In order: the selected task, else the listed tasks when the item list shows, else
            // every task of the tile fetched afresh, ignoring any open group.
            var tasks = SelectedItem != null ? [JObject.FromObject(SelectedItem)] : IsItemsVisible ? ListItems.Select(t => JObject.FromObject(t)).ToList() : await Rows(false, false);
            if (tasks.Count == 0)
            {
                await Alert($"There is no task to {verb}.");
                return;
            }
            // Only bulk actions ask for confirmation.
            if (SelectedItem == null && !await Shell.Current.DisplayAlert("Confirm", $"Do you want to {verb} all {tasks.Count} tasks?", "Yes", "No")) return;
            foreach (var task in tasks) task["PickupDeliveryStatusId"] = int.Parse(status);
            await Send<JArray>(HttpMethod.Put, "pickupdelivery/list", tasks);
            SelectedItem = default;
            await Load();
            // When the open group has no task left, go back to the groups.
            if (SelectedItemGroup != null && ListItems.Count == 0) await GoBack();
        }
        catch (Exception ex)
        {
            errorHandler.HandleError(ex);
        }
    }

    // Fails the selected task, else the listed task of that code, through the failure reasons (and the proof of failure where
    // the reason asks for it); the page reloads when it shows again.
    [RelayCommand]
    async Task UpdateRecord(string code)
    {
        // The code must equal a task's Label, OrderReference or ShipperReference exactly; the
        // first listed match is taken.
        var task = SelectedItem != null ? JObject.FromObject(SelectedItem) : ListItems.Select(t => JObject.FromObject(t)).FirstOrDefault(t => CodeFields.Any(f => $"{t[f]}" == code));
        if (task == null)
        {
            await Alert("Select the task that failed.");
            return;
        }
        // A task without a MainParentId is sent as parent 0.
        await Shell.Current.Navigation.PushModalAsync(new PickupDeliveryFailureStatuses((int)task["OrderId"], (int?)task["MainParentId"] ?? 0, TypeId));
    }

    // Bulk scan of the tile's tasks (those of the open group, else all) into the next status; the page reloads when it shows again.
    [RelayCommand]
    async Task ScanBarcodeBulk()
    {
        try
        {
            // With the groups showing, the scan takes every task of the tile.
            var items = IsItemsVisible ? ListItems.ToList() : (await Rows(false, false)).Select(r => r.ToObject<TItem>()).ToList();
            // The bulk scan page looks for RTS tasks (category 3) among the deliveries.
            await Shell.Current.Navigation.PushModalAsync(new BulkScanPage(SelectedStatusId + 1, CategoryId == 3 ? 2 : TypeId, CategoryId, items.OfType<Delivery>().ToList(),
                items.OfType<Pickup>().ToList(), items.OfType<RTS>().ToList(), items.OfType<Transfer>().ToList()));
        }
        catch (Exception ex)
        {
            errorHandler.HandleError(ex);
        }
    }

    // A scanned piece of the bulk scan moves into the status (from the one before it); the changed task, or null when it can't.
    public async Task<PickupDelivery> Update(string barcode, int employeeId, int statusId)
    {
        try
        {
            // The barcode is escaped so a slash in it cannot split the route; statusId 3, for
            // example, asks for a move from 2 to 3.
            var reply = await Send<ApiResponse>(HttpMethod.Post, $"mobileapp/UpdatePickup/{Uri.EscapeDataString(barcode)}/{employeeId}/{TypeId}/{statusId - 1}/{statusId}", null);
            return reply.Success ? JsonConvert.DeserializeObject<PickupDelivery>(reply.Object) : null;
        }
        catch (HttpRequestException)
        {
            return null;
        }
    }

    // Loads the counts and the list the page shows: groups, the open group's tasks, or the tasks matching the search.
    protected async Task Load()
    {
        int load = ++loads;
        IsLoading = true;
        try
        {
            // Groups show only on a grouped tile with no group open and no search; a search runs
            // over all the tile's tasks.
            bool searching = !string.IsNullOrEmpty(SearchText), groups = Grouped(SelectedStatusId) && SelectedItemGroup == null && !searching;
            var counts = await Send<Dictionary<string, int>>(HttpMethod.Post, $"pickupdelivery/GetCountMobile{Kind}",
                new Dictionary<string, string> { ["Expression"] = CountExpression, ["Parameter"] = Parameter(TypeId, CategoryId) });
            // Missing pieces are fetched on every load because the tile count needs them, not only
            // when tile 50 is open.
            var missing = await MissingPieces();
            // Tile 50 lists the missing pieces instead of querying the back end.
            var rows = SelectedStatusId == 50 ? missing : await Rows(groups, !searching);
            // A newer Load has started; its results win, so these are dropped.
            if (load != loads) return;

            // A null or absent key counts 0; CountKeys must hold at least seven entries or the
            // indexing below throws.
            int[] totals = CountKeys.Select(k => k != null && counts.TryGetValue(k, out var n) ? n : 0).ToArray();
            (TotalRecordsNew, TotalRecordsAccepted, TotalRecordsCheckOut, TotalRecordsCheckIn, TotalRecordsDone, TotalRecordsRejected, TotalRecordsFailed) =
                (totals[0], totals[1], totals[2], totals[3], totals[4], totals[5], totals[6]);
            TotalRecordsMissing = missing.Count;
            (ShowAccept, ShowReject, ShowFailed, ShowScan, ShowReturn) =
                (SelectedStatusId is 1 or 5, SelectedStatusId == 1, SelectedStatusId is 2 or 3, SelectedStatusId is 2 or 3, SelectedStatusId == 103);
            (IsItemsGroupVisible, IsItemsVisible, IsBackButtonVisible) = (groups, !groups, SelectedItemGroup != null || searching);
            SelectedItem = default;
            ListItems.Clear();
            if (groups)
            {
                // Groups are replaced only in grouped mode; in item mode the old groups stay
                // behind, hidden.
                ListGroup.Clear();
                foreach (var row in rows) ListGroup.Add(row.ToObject<TGroup>());
            }
            else
                foreach (var row in rows.Where(r => !searching || CodeFields.Any(f => $"{r[f]}".Contains(SearchText.Trim(), StringComparison.OrdinalIgnoreCase))))
                    ListItems.Add(row.ToObject<TItem>());
        }
        catch (Exception ex)
        {
            errorHandler.HandleError(ex);
        }
        finally
        {
            // A stale Load leaves the flags to the newer one still running.
            if (load == loads) IsLoading = IsRefreshing = IsRefreshingGroup = false;
        }
    }

    // The pieces that the "Missing Pieces" tile (50) lists and counts; none but on the delivery list.
    protected virtual Task<List<JObject>> MissingPieces() => Task.FromResult(new List<JObject>());

    // The tile's groups or tasks (of the open group when ofGroup) from the back end.
    async Task<List<JObject>> Rows(bool groups, bool ofGroup)
    {
        var (status, type, category) = Query(SelectedStatusId);
        // The group's ShipperId and BinsId are sent as empty text when no group filters the query.
        var group = ofGroup && SelectedItemGroup != null ? JObject.FromObject(SelectedItemGroup) : null;
        var reply = await Send<JObject>(HttpMethod.Post, $"pickupdelivery/LoadItemsMobile{Kind}{(groups ? "Grouped" : "")}", new Dictionary<string, string>
        {
            ["Parameter"] = Parameter(type, category),
            ["EmployeeId"] = $"{SharedClass.CurrentEmployee.EmployeeId}",
            ["StatusId"] = $"{status}",
            ["ShipperId"] = $"{group?["ShipperId"]}",
            ["BinsId"] = $"{group?["BinsId"]}",
            ["PageName"] = SelectedStatusId == 2 ? "CheckOut" : "",
        });
        // The reply must carry a "data" array; without it this throws and the caller's handler
        // reports it.
        return reply["data"].Children<JObject>().ToList();
    }

    static string Parameter(int type, int category) =>
        JsonConvert.SerializeObject(new ExcuteParameter { Date = SharedClass.SelectedDate, PickupDeliveryTypeId = type, PickupDeliveryCategoryId = category });

    async Task<T> Send<T>(HttpMethod method, string uri, object body)
    {
        // The token is checked before every request.
        await SharedClass.CheckToken(httpClient);
        // A null body is sent as the JSON text null.
        var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        var response = await httpClient.SendAsync(new HttpRequestMessage(method, uri) { Content = content });
        // A non-success status throws HttpRequestException.
        response.EnsureSuccessStatusCode();
        return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
    }

    static Task Alert(string message) => Shell.Current.DisplayAlert("Alert", message, "OK");
}
