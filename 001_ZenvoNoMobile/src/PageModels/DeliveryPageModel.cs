using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json.Linq;
using ZenvoNo.Mobile.Classes;
using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

// The delivery list: Check Out by bin; "Check In" (103) holds the returns not delivered (pickups of category 2 with the driver);
// "Missing Pieces" (50) the pieces not with the driver of the shipments he has checked out in part.
public partial class DeliveryPageModel(INavigation navigation, ModalErrorHandler errorHandler) : DriverPageModel<DeliveryGroup, Delivery>(navigation, errorHandler)
{
    public DeliveryPageModel() : this(null, new ModalErrorHandler()) { }

    protected override string Kind => "Delivery";
    /// <summary>
    /// Keys fill the tiles by position: TotalPending goes to New, TotalCheckOut to Accepted,
    /// TotalDelivery to Check Out and TotalNotDelivered to Check In.
    /// </summary>
    protected override string[] CountKeys => ["TotalPending", "TotalCheckOut", "TotalDelivery", "TotalNotDelivered", "TotalDone", "TotalRejected", "TotalFailed"];
    protected override int TypeId => 2;
    /// <summary>
    /// The Check In tile (103) lists pickups (type 1) of category 2 in status 3, not deliveries.
    /// </summary>
    protected override (int Status, int Type, int Category) Query(int tile) => tile == 103 ? (3, 1, 2) : base.Query(tile);
    /// <summary>
    /// Only Check Out (2) opens on its groups (bins).
    /// </summary>
    protected override bool Grouped(int tile) => tile == 2;
    /// <summary>
    /// The missing pieces of every shipment are flattened into one list.
    /// </summary>
    protected override async Task<List<JObject>> MissingPieces() =>
        (await new MissingPiecesModel().GetMissingDeliveryPeicesByDriver(SharedClass.CurrentEmployee.EmployeeId)).SelectMany(s => s.MissingPiecesList).Select(JObject.FromObject).ToList();

    [RelayCommand]
    Task QuickScan(bool openCamera) => Shell.Current.GoToAsync("QuickScan");
}
