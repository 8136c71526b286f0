/*
 * Holds an order's integer piece counts as plain settable properties, without logic or validation.
 */
namespace ZenvoNo.Mobile.Pages.Driver
{
    public class MissingPieceResponse
    {
        public int OrderId { get; set; }
        public int Total { get; set; }
        public int WithDriverPieces { get; set; }
        public int MissingPieces { get; set; }
    }
}
