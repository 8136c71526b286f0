/*
 * Drives the return-to-shipper page. OnAppearing and the tab buttons funnel into Fill, which
 * records the tab and status and resets paging and lists. Fill then refetches the badge counts and
 * loads either shipper groups or tasks. A set DoNotLoad flag makes one appearance skip the reload.
 */
using ZenvoNo.Mobile.Classes;
using Enums = SharedLib.Enums;

namespace ZenvoNo.Mobile.Views;

// What every piece of the return-to-shipper page lacks: its model, the tab state and loaders, the badge counts and the cells' page.
public partial class RtsPage
{
    RtsModel rtsModel = new RtsModel();
    /// <summary>
    /// The last tab and status chosen; OnAppearing reloads them, starting from New and Pending.
    /// </summary>
    string SelectedTab = "New";
    Enums.RtsStatus SelectedStatus = Enums.RtsStatus.Pending;
    PickupDelivery SelectedPickupDeliveryTemp = new PickupDelivery();
    bool isbtnScanTaskClicked, isbtnScanTaskGroupClicked;

    private sealed partial class TaskTemplate
    {
        internal RtsPage root;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        BindingContext = rtsModel;
        // The flag is cleared as it is read, so only the next appearance skips the reload;
        // otherwise the current employee is stored and the remembered tab is refilled.
        if (SharedClass.DoNotLoad) SharedClass.DoNotLoad = false;
        else { rtsModel.EmployeeId = SharedClass.CurrentEmployee.EmployeeId; Fill(SelectedTab, SelectedStatus); }
    }

    // New and Check Out list shipper groups (by bin for Check Out); the other tabs list the tasks.
    async void Fill(string tab, Enums.RtsStatus status)
    {
        SelectedTab = tab;
        SelectedStatus = status;
        lblTitle.Text = "RTS - " + tab;
        InternalMenu.IsVisible = false;
        bool grouped = tab is "New" or "CheckOut";
        ListViewPickupDeliveryGroup.IsVisible = grouped;
        ListOfItems.IsVisible = !grouped;
        btnBackToListGroup.IsVisible = false;
        rtsModel.Last = "";
        rtsModel.StatusId = (int)status;
        rtsModel.BinsId = 0;
        // Paging resets and both lists are cleared before anything loads, so rows from the
        // previous tab are gone before the new tab's rows arrive.
        rtsModel.Pagination.page = 1;
        var parameter = new ExcuteParameter { Type = "Reload", Date = SharedClass.SelectedDate, PickupDeliveryTypeId = (int)Enums.PickupDeliveryTypes.Pickup, PickupDeliveryCategoryId = (int)Enums.RtsType.Pickup };
        rtsModel.ItemsGroup.Clear();
        rtsModel.Items.Clear();
        await rtsModel.GetCountAllNew(parameter);
        UpdateCountAll();
        if (grouped) await rtsModel.ExecuteLoadItemsGroupCommandNew(parameter, tab);
        else await rtsModel.ExecuteLoadItemsCommandNew(parameter);
    }

    /// <summary>
    /// Shows all five counts in one line, e.g. "New 4 | Check Out 2 | Delivery 1 | Done 9 |
    /// Rejected 0".
    /// </summary>
    void UpdateCountAll() => lblCounts.Text = $"New {rtsModel.TotalPending} | Check Out {rtsModel.TotalCheckOut} | Delivery {rtsModel.TotalDelivery} | Done {rtsModel.TotalDone} | Rejected {rtsModel.TotalRejected}";
    void FillRejected() => Fill("Rejected", Enums.RtsStatus.Rejected);
    void btnNew_Clicked(object sender, EventArgs e) => Fill("New", Enums.RtsStatus.Pending);
    void btnCheckOut_Clicked(object sender, EventArgs e) => Fill("CheckOut", Enums.RtsStatus.CheckOut);
    void btnDelivery_Clicked(object sender, EventArgs e) => Fill("Delivery", Enums.RtsStatus.Delivery);
    void btnDone_Clicked(object sender, EventArgs e) => Fill("Done", Enums.RtsStatus.Done);
    void btnMore_Clicked(object sender, EventArgs e) => InternalMenu.IsVisible = !InternalMenu.IsVisible;
    /// <summary>
    /// Reuses the bulk-scan handler with the same sender and arguments.
    /// </summary>
    void BtnScan_Clicked(object sender, EventArgs e) => btnBulkScan_Clicked(sender, e);
}
