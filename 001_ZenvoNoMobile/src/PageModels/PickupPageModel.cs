using CommunityToolkit.Mvvm.Input;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

// The pickup list: New, Pickup, Done, Rejected and Failed by shipper; Check In (picked up, to hand in) as a list.
public partial class PickupPageModel(INavigation navigation, ModalErrorHandler errorHandler) : DriverPageModel<PickupGroup, Pickup>(navigation, errorHandler)
{
    public PickupPageModel() : this(null, new ModalErrorHandler()) { }

    protected override string Kind => "Pickup";
    /// <summary>
    /// One key per tile, in tile order; a null slot shows no count. Slot 3 is Check In, the only
    /// tile Grouped leaves as a flat list.
    /// </summary>
    protected override string[] CountKeys => ["TotalPending", "TotalPickup", null, "TotalCheckIn", "TotalDone", "TotalRejected", "TotalFailed"];
    protected override int TypeId => 1;
    protected override bool Grouped(int tile) => tile != 3;
    /// <summary>
    /// Puts the type filter ahead of the shared count filter.
    /// </summary>
    protected override string CountExpression => $"PickupDeliveryTypeId = {TypeId} AND " + base.CountExpression;

    [RelayCommand]
    Task SearchButtonPressed() => PerformSearchAsync();

    public Task OpenCameraAsync() => Shell.Current.GoToAsync("QuickScan");
}
