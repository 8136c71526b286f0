namespace ZenvoNo.Mobile.Classes
{
    // PickupDeliveryStatusId, PickupDeliveryCategoryId and PickupDeliveryTypeId values as the earlier generation's pages name them.
    public enum PickupDeliveryStatusEnum { Pending = 1, Assigned = 2, Pickup = 2, Deliver = 3, Done = 4, Rejected = 5, Failed = 6, OnMyWay = 7 }
    /// <summary>
    /// ConfirmDelivery and Pickup are category ids; DeliveryOrderTypeEnum.Pickup is 1 while this
    /// Pickup is 2, so the two are not interchangeable.
    /// </summary>
    public enum PickupDeliveryCategoryEnum { ConfirmDelivery = 1, Pickup = 2 }
    public enum DeliveryOrderTypeEnum { Pickup = 1, Delivery = 2 }
}

namespace SharedLib
{
    // The return-to-shipper codes: pickups (type 1) of category 3 (or 4 before a driver has them) back to their shipper.
    public static class Enums
    {
        public enum PickupDeliveryTypes { Pickup = 1, Delivery = 2, Transfer = 3 }
        public enum RtsType { Pickup = 3, Un_Assigned = 4 }
        /// <summary>
        /// Here 2 is CheckOut, where the task statuses use 2 for Accepted.
        /// </summary>
        public enum RtsStatus { Pending = 1, CheckOut = 2, Delivery = 3, Done = 4, Rejected = 5 }
    }
}
