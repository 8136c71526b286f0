/*
 * Defines two nested payload types for the order detail page: one pairs an order id with a new
 * status id, the other carries a read-only return child id.
 */
using Microsoft.Maui.Controls;

namespace ZenvoNo.Mobile.Pages;

public partial class OrderDetailPage : ContentPage
{
    public class OrderUpdatedMessage
    {
        public int OrderId { get; set; }
        public int NewStatusId { get; set; }

        public OrderUpdatedMessage(int orderId, int newStatusId)
        {
            OrderId = orderId;
            NewStatusId = newStatusId;
        }
    }

    public class ForceRefreshMessage
    {
        public int ReturnChildId { get; }
        public ForceRefreshMessage(int returnChildId)
        {
            ReturnChildId = returnChildId;
        }
    }
}
