/*
 * Holds one attachment file linked to an order through OrderId.
 */
namespace ZenvoNo.Mobile;
public class OrderPOF
{
    public int OrderPOFId { get; set; }

    public int OrderId { get; set; }

    public string? FileAttachment { get; set; }

}
