using ZenvoNo.Mobile.Models;
using ZenvoNo.Mobile.Services;

namespace ZenvoNo.Mobile.PageModels;

// The transfer list (between the company's locations): New, Checkout, Check in, Done, Rejected, Failed.
public partial class TransferPageModel(INavigation navigation, ModalErrorHandler errorHandler) : DriverPageModel<TransferGroup, Transfer>(navigation, errorHandler)
{
    public TransferPageModel() : this(null, new ModalErrorHandler()) { }

    protected override string Kind => "Transfer";
    /// <summary>
    /// Keys are matched by position; the fourth slot is null, so that position reads no total.
    /// </summary>
    protected override string[] CountKeys => ["TotalPending", "TotalCheckOut", "TotalCheckIn", null, "TotalDone", "TotalRejected", "TotalFailed"];
    protected override int TypeId => 3;
}
