/*
 * Holds one row of the driver's delivery list, which DeliveryPageModel builds from the back end's
 * JSON by property name.
 */
namespace ZenvoNo.Mobile.Models;

// A delivery task of the driver's list (pickupdelivery row with its order, shipper, consignee and bin).
public class Delivery
{
    public int PickupDeliveryId { get; set; }
    /// <summary>
    /// DriverPageModel sets this to 2 to accept the row or 5 to reject it before sending it back.
    /// </summary>
    public int PickupDeliveryStatusId { get; set; }
    public int OrderId { get; set; }
    public string Label { get; set; }
    public string OrderReference { get; set; }
    public string ShipperReference { get; set; }
    public int ShipperId { get; set; }
    public string ShipperName { get; set; }
    public int OrderTypeId { get; set; }
    public string OrderTypeName { get; set; }
    public string ConsigneeName { get; set; }
    public string ConsigneeAddressCity { get; set; }
    public string DeliverySpecialInstructions { get; set; }
    public int BinsId { get; set; }
    public string BinsName { get; set; }

    /// <summary>
    /// The row's text where no template is used: the label, a space, then the consignee.
    /// </summary>
    public override string ToString() => $"{Label} {ConsigneeName}";
}
