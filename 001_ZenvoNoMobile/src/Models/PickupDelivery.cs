/*
 * Holds one pickup or delivery assignment: ids with matching name strings for locations, status,
 * type and category, plus shipper and consignee address and contact text, COD amounts, and Show
 * flags and heights that carry display state. OrderCodList is one COD line, with its amount
 * formatted as text.
 */
using ZenvoNo.Mobile.Classes;
using System;
using System.Collections.Generic;

public partial class PickupDelivery
{
    public int PickupDeliveryId { get; set; }
    public int EmployeeId { get; set; }
    public int OrderId { get; set; }
    public int MainParentId { get; set; }
    /// <summary>
    /// This field is not nullable, so it reads as DateTime.MinValue when unset.
    /// PickupDeliveryDateTime and RescheduleDate below stay null until they are set.
    /// </summary>
    public DateTime AssignDateTime { get; set; }
    public int PickupLocationId { get; set; }
    public int DeliveryLocationId { get; set; }
    public int PickupDeliveryTypeId { get; set; }
    public int PickupDeliveryStatusId { get; set; }
    public DateTime? PickupDeliveryDateTime { get; set; }
    public int PickupDeliveryFailureStatusId { get; set; }
    public int CompanyId { get; set; }
    public string Note { get; set; }
    public string Notes { get; set; }
    public int PickupDeliveryCategoryId { get; set; }
    public DateTime? RescheduleDate { get; set; }
    public string EmployeeName { get; set; }
    public string OrderReference { get; set; }
    public string Label { get; set; }
    public string ParentLabel { get; set; }
    public int OrderTypeId { get; set; }
    public string OrderTypeName { get; set; }
    public int ShipmentTypeId { get; set; }
    public string ShipmentTypeName { get; set; }
    public string PickupSpecialInstructions { get; set; }
    public string DeliverySpecialInstructions { get; set; }
    /// <summary>
    /// TotalCODAmount below is a separate field; nothing in this class sums it from the OrderCod
    /// list.
    /// </summary>
    public double CODAmount { get; set; }
    public string CurrencyCode { get; set; }
    public string PickupLocationName { get; set; }
    public string DeliveryLocationName { get; set; }
    public string PickupDeliveryTypeName { get; set; }
    public string PickupDeliveryStatusName { get; set; }
    public string PickupDeliveryFailureStatusName { get; set; }
    public string PickupDeliveryCategoryName { get; set; }
    public int ShipperId { get; set; }
    public string ShipperReference { get; set; }       
    public string ShipperName { get; set; }
    public int ShipperAddressCityId { get; set; }
    public string ShipperAddressCity { get; set; }
    public string ShipperAddressStreet { get; set; }
    public string ShipperAddressBuilding { get; set; }
    public string ShipperAddressFloor { get; set; }
    public string ShipperAddressLandMark { get; set; }
    public string ShipperAddressGEOLocation { get; set; }
    public string ShipperContactName { get; set; }
    public string ShipperContactMobileNumber { get; set; }
    public int ZoneId { get; set; }
    public string ZoneName { get; set; }
    public int BinsId { get; set; }
    public string BinsName { get; set; }
    public string ConsigneeName { get; set; }
    public string ConsigneeAddressCity { get; set; }
    public string ConsigneeAddressStreet { get; set; }
    public string ConsigneeAddressBuilding { get; set; }
    public string ConsigneeAddressFloor { get; set; }
    public string ConsigneeAddressLandMark { get; set; }
    public string ConsigneeAddressGEOLocation { get; set; }
    public string ConsigneeContactName { get; set; }
    public string ConsigneeContactMobileNumber { get; set; }

    
    /// <summary>
    /// AssignTime is a string kept beside AssignDateTime, and nothing in this class keeps the two
    /// in step.
    /// </summary>
    public string AssignTime { get; set; }
    public string PickupDeliveryType { get; set; }
    public string PickupName { get; set; }
    public string DeliveryName { get; set; }
    public double TotalCODAmount { get; set; }

    /// <summary>
    /// Plain settable flags with no logic, unlike the computed flags on PickupDeliveryGroup. They
    /// are false until set.
    /// </summary>
    public bool ShowParentSection { get; set; }
    public bool ShowChiledSection { get; set; }
    public bool ShowAccept { get; set; }
    public bool ShowReject { get; set; }
    public bool ShowScan { get; set; }
    public bool ShowFailed { get; set; }
    public bool ShowPickup { get; set; }
    public bool ShowDelivery { get; set; }
    public bool ShowWarehouse { get; set; }
    public bool ShowConsignee { get; set; }
    public bool ShowWithDriver { get; set; }
    public bool ShowDone { get; set; }
    public bool ShowDoneAll { get; set; }
    public bool ShowCOD { get; set; }
    public bool ShowWithReturn { get; set; }
    public bool ShowWithReturnItem { get; set; }
    public bool ShowPickupSpecialInstructions { get; set; }
    public bool ShowDeliverySpecialInstructions { get; set; }
    /// <summary>
    /// OrderCod holds OrderCodList items, while OrderCodRefund uses a different element type.
    /// CodRefundList below also holds OrderCodList items.
    /// </summary>
    public List<OrderCodList> OrderCod { get; set; }
    public List<OrderCodRefund> OrderCodRefund { get; set; }
    public bool ShowCODList { get; set; }
    /// <summary>
    /// CODheight and CodRefundheight are plain ints set by the caller; nothing here ties them to
    /// the number of items in the lists.
    /// </summary>
    public int CODheight { get; set; }
    public bool IsVirtual { get; set; }
    public int ParentId { get; set; }
    public bool IsVirtualParent { get; set; }
    public string SpecialInstructions { get; set; }

    public bool ShowCODRefundList { get; set; }
    public List<OrderCodList> CodRefundList { get; set; }
    public int CodRefundheight { get; set; }

    public int OrderHistoryStatusId { get; set; }
    public double NumberOfPieces { get; set; }

}


public class OrderCodList
{
    public int OrderCodId { get; set; }
    public double Amount { get; set; }
    public int CurrencyId {  get; set; }
    public int PaymentMethodId {  get; set; }
    public string PaymentMethodName {  get; set; }
    public int OrderId { get; set; }
    public int CompanyId { get; set; }
    public string CurrencyCode { get; set; }
    /// <summary>
    /// Formats with the current culture's grouping and two decimals, so 1234.5 gives "1,234.50"
    /// under an English culture. It is computed on each read, and Newtonsoft also writes it out
    /// when serializing.
    /// </summary>
    public string FormattedAmount => Amount.ToString("n2");
}
