namespace ZenvoNo.Mobile.Classes;

// What a task list loads: its kind ("", "Reload", "COD", "Shipper" …), the day, the task category.
public class ExcuteParameter
{
    public string Type { get; set; } = "";
    /// <summary>
    /// No default: an unset Date is DateTime.MinValue.
    /// </summary>
    public DateTime Date { get; set; }
    public int PickupDeliveryTypeId { get; set; }
    public int PickupDeliveryCategoryId { get; set; }
    public int PickupDeliveryShipperAddressCityId { get; set; }
}

/// <summary>
/// From 3 on, this differs from Constants.Task.Status: 3 is WithDriver here and Arrived there.
/// </summary>
public static class Enums
{
    // PickupDeliveryStatusId of a task.
    public enum PickupDeliveryStatus { Pending = 1, Accepted = 2, WithDriver = 3, Done = 4, Rejected = 5, Failed = 6, OnMyWay = 7 }
    public enum PickupDeliveryTypeEnum { Pickup = 1, Delivery = 2, Transfer = 3 }
}
