/*
 * Data record for one tracking step of an order, holding a timestamp and ids of the company,
 * location, employee, vendor and status mapping involved; RescheduleDate is its only nullable
 * value.
 */
using System;

namespace ZenvoNo.Mobile;
public class OrderTrackingHistory
{
    public int OrderTrackingHistoryId { get; set; }

    public int OrderId { get; set; }

    public int ParentId { get; set; }

    public DateTime DateTime { get; set; }

    public int CompanyId { get; set; }

    public int LocationId { get; set; }

    public int EmployeeId { get; set; }

    public int StatusMappingId { get; set; }

    public int VendorId { get; set; }

    public int Flow { get; set; }

    public int Cycle { get; set; }

    public DateTime? RescheduleDate { get; set; }

    public int VendorLocationId { get; set; }

    public int PickupDeliveryFailureStatusId { get; set; }

    public int OrderInternationalReasonId { get; set; }

    public int Transition { get; set; }
}
