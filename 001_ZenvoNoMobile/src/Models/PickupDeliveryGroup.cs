/*
 * Summarizes pickup and delivery items grouped by shipper, zone, bin and location, with a Count,
 * and computes from the status id which actions apply. PickupDeliveryCount holds a count per
 * employee, status and category.
 */
using ZenvoNo.Mobile.Classes;

public class PickupDeliveryGroup
{
    public int ShipperId { get; set; }
    public string ShipperName {  get; set; }

    /// <summary>
    /// This is a string here, while PickupDelivery holds ShipperAddressCityId as an int, so copying
    /// between the two needs a conversion.
    /// </summary>
    public string ShipperAddressCityId { get; set; }
    public string ShipperAddressCity { get; set; }
    public int PickupDeliveryTypeId {  get; set; }
    public int PickupDeliveryStatusId { get; set; }
    public int PickupDeliveryCategoryId { get; set; }
    public int ZoneId { get; set; }
    public string ZoneName { get; set; }
    public int BinsId { get; set; }
    public string BinsName { get; set; }
    public string ConsigneeAddressCity { get; set; }
    
    public string ConsigneeName { get; set; }
    public int Count { get; set; }

    /// <summary>
    /// Derived on each read from the status id. Status 1 enables accept and reject, 5 enables
    /// accept only, and 2, 3 or 7 enable scan and failed. Any other id leaves all four false.
    /// </summary>
    public bool ShowAccept { get => PickupDeliveryStatusId == 1 || PickupDeliveryStatusId == 5 ? true : false; }
    public bool ShowReject { get => PickupDeliveryStatusId == 1 ? true : false; }
    public bool ShowScan { get => PickupDeliveryStatusId == 2 || PickupDeliveryStatusId == 3 
            || PickupDeliveryStatusId == 7 ? true : false; }
    public bool ShowFailed { get => PickupDeliveryStatusId == 2 || PickupDeliveryStatusId == 3
           || PickupDeliveryStatusId == 7 ? true : false; }
}
public class PickupDeliveryCount
{
    public int EmployeeId { get; set; }
    public int PickupDeliveryStatusId { get; set; }
    public int PickupDeliveryCategoryId { get; set; }
    public int Count { get; set; }
}
