using ZenvoNo.Mobile.Models;

namespace ZenvoNo.Mobile.Classes;

// Reply of order/GetOrderZoneBin: the scanned order with where it is sorted (city, routing, service type, zone, bin), its last history row and task.
public class OrderZoneBin
{
    public Order Order { get; set; }
    public City City { get; set; }
    /// <summary>
    /// The nested Routing type of the Routings class.
    /// </summary>
    public Routings.Routing Routing { get; set; }
    public ServiceType ServiceType { get; set; }
    public Zone Zone { get; set; }
    public Bins Bins { get; set; }
    public OrderHistory OrderHistory { get; set; }
    public PickupDelivery PickupDelivery { get; set; }
    public Employee Employee { get; set; }
}

// Reply of order/GetOrderInfo: the same, with the shipment's shipper and consignee, their contacts and the consignee's address.
public class OrderInfo : OrderZoneBin
{
    /// <summary>
    /// Inherits every OrderZoneBin property, so an OrderInfo can be passed wherever an OrderZoneBin
    /// is expected.
    /// </summary>
    public ShipmentType ShipmentType { get; set; }
    public Client Shipper { get; set; }
    public ClientContact ShipperContact { get; set; }
    public Client Consignee { get; set; }
    public ClientAddress ConsigneeAddress { get; set; }
    public ClientContact ConsigneeContact { get; set; }
}
