/*
 * Holds shipper, zone, bin, consignee and delivery-location ids and names, plus type, status and
 * category ids and a Count; it has no logic, and string properties stay null until set.
 */
namespace ZenvoNo.Mobile.Models
{
    public class PickupGroup
    {
        public int ShipperId { get; set; }
        public string ShipperName { get; set; }
        /// <summary>
        /// Unlike the other ids here, this city id is a string.
        /// </summary>
        public string ShipperAddressCityId { get; set; }
        public string ShipperAddressCity { get; set; }
        public int PickupDeliveryTypeId { get; set; }
        public int PickupDeliveryStatusId { get; set; }
        public int PickupDeliveryCategoryId { get; set; }
        public int ZoneId { get; set; }
        public string ZoneName { get; set; }
        public int BinsId { get; set; }
        public string BinsName { get; set; }
        public string ConsigneeAddressCity { get; set; }
        public string ConsigneeName { get; set; }
        public int DeliveryLocationId { get; set; }
        public string DeliveryLocationName { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Defaults to 0; nothing here computes or checks it.
        /// </summary>
        public int Count { get; set; }       
    }
}
