using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

// The return-to-shipper list (pickups of category 3 at the warehouse, back to their shipper): New by shipper, Check Out by bin.
public partial class RTSPageModel(INavigation navigation, ModalErrorHandler errorHandler) : DriverPageModel<RTSGroup, RTS>(navigation, errorHandler)
{
    public RTSPageModel() : this(null, new ModalErrorHandler()) { }

    public bool FirstTime { get; set; } = true;
    protected override string Kind => "RTS";
    /// <summary>
    /// One key per tile, in tile order; tiles 3 and 6 have no count here.
    /// </summary>
    protected override string[] CountKeys => ["TotalPending", "TotalCheckOut", "TotalDelivery", null, "TotalDone", "TotalRejected", null];
    protected override int TypeId => 1;
    protected override int CategoryId => 3;
    /// <summary>
    /// Only tiles 1 and 2 are grouped; the other tiles show flat lists.
    /// </summary>
    protected override bool Grouped(int tile) => tile is 1 or 2;

    public Task GetComboboxData() => Load();
}
