using CommunityToolkit.Mvvm.Input;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

// The delivery list: Check Out by bin; "Check In" (103) holds the returns not delivered (pickups of category 2 with the driver).
public partial class DeliveryPageModel(INavigation navigation, ModalErrorHandler errorHandler) : DriverPageModel<DeliveryGroup, Delivery>(navigation, errorHandler)
{
    public DeliveryPageModel() : this(null, new ModalErrorHandler()) { }

    protected override string Kind => "Delivery";
    protected override string[] CountKeys => ["TotalPending", "TotalCheckOut", "TotalDelivery", "TotalNotDelivered", "TotalDone", "TotalRejected", "TotalFailed"];
    protected override int TypeId => 2;
    protected override (int Status, int Type, int Category) Query(int tile) => tile == 103 ? (3, 1, 2) : base.Query(tile);
    protected override bool Grouped(int tile) => tile == 2;

    [RelayCommand]
    Task QuickScan(bool openCamera) => Shell.Current.GoToAsync("QuickScan");
}
