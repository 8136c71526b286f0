namespace ZenvoNo.Mobile.Views;

// The task cell's C.O.D. lines (red) and refund lines (blue).
public partial class TransferPage
{
    /// <summary>
    /// Each call builds a fresh ViewCell for one row of the C.O.D. lists.
    /// </summary>
    object LoadOrderCodTemplate() => RedAmountTemplate.CreateContent();
    object LoadCodRefundTemplate() => BlueAmountTemplate.CreateContent();
}
