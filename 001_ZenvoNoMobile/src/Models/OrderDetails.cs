using System.Collections.Generic;

// What mobileapp/GetOrderById adds to an order for the order detail screen: the driver's task on it, its shipment's pieces
// (parallel lists; AllChildrenIds and ChildrenStatuses also hold the return piece), the return piece, the shipment's label, the receiver and the COD terms.
public partial class Order
{
    /// <summary>
    /// The three ids below belong to the driver's task on this order, not to the order itself.
    /// </summary>
    public int EmployeeId { get; set; }
    public int PickupDeliveryTypeId { get; set; }
    public int PickupDeliveryCategoryId { get; set; }
    public List<OrderCodRefund> OrderCodRefund { get; set; }
    /// <summary>
    /// Index i of ChildrenIds, ChildrenLabels, ChildrenReferences and ChildrenShipperReferences
    /// describes one piece, so keep the four lists the same length and order.
    /// </summary>
    public List<int> ChildrenIds { get; set; }
    public List<string> ChildrenLabels { get; set; }
    public List<string> ChildrenReferences { get; set; }
    public List<string> ChildrenShipperReferences { get; set; }
    /// <summary>
    /// Paired by index with ChildrenStatuses; unlike ChildrenIds it can also hold ReturnChildId.
    /// </summary>
    public List<int> AllChildrenIds { get; set; }
    public List<int> ChildrenStatuses { get; set; }
    public int? ReturnChildId { get; set; }
    public string ReturnChildLabel { get; set; }
    public string ReturnChildReference { get; set; }
    public string ReturnChildShipperReference { get; set; }
    public string ReceiverName { get; set; }
    public string ParentLabel { get; set; }
    public int ContractId { get; set; }
    public int CompanyCurrencyId { get; set; }
}
