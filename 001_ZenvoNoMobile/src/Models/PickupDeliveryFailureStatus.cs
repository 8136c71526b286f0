/*
 * Data record linking a named failure status to its pickup-delivery type and failure type ids.
 */
namespace ZenvoNo.Models;

public class PickupDeliveryFailureStatus
{
    public int PickupDeliveryFailureStatusId { get; set; }
    public string? PickupDeliveryFailureStatusName { get; set; }
    public int PickupDeliveryTypeId { get; set; }
    public int PickupDeliveryFailureTypeId { get; set; }
}
