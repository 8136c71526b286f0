namespace ZenvoNo.Mobile.Classes;

// What UpdateFailCommand records: the order, the failure reason and the date it is rescheduled to.
public class UpdateFailParameters
{
    public int OrderId { get; set; }
    public int PickupDeliveryFailureStatusId { get; set; }
    public DateTime Date { get; set; }
}
