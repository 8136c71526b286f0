/*
 * Holds an attachment file and its name, linked to an order by OrderId.
 */
namespace ZenvoNo.Mobile;
public class OrderPOD
{
    public int OrderPODId { get; set; }

    public int OrderId { get; set; }

    public string? FileAttachment { get; set; }

    public string? OrderPODAttachmentName { get; set; }

}
