/*
 * Collapses pickup records for orders to one per order ID, then saves them. UpdateItems edits the
 * order, then edits each pickup record, then adds each return record, in that order.
 * MissingPiecesStorage holds similar fields but has no save logic.
 */
using ZenvoNo.Mobile.PageModels;
namespace ZenvoNo.Mobile.Classes
{
    public class TemporaryStorage
    {
        public List<PickupDelivery> pickupDeliveries { get; set; }
        public int OrderId { get; set; }
        public int MissingCount { get; set; }
	    public List<PickupDelivery> pickupDeliveryReturn { get; set; }
	    public Order order { get; set; }
	    public async Task<bool> UpdateItems()
	    {
            var pickupdeliveryModel = new PickupDeliveryModel();
            var orderModel = new OrderModel();

            // Grouping by OrderId and taking each group's first element keeps the earliest record
            // per order, so records for orders 5, 5, 7 become two.
            pickupDeliveries = pickupDeliveries
                                .GroupBy(x => x.OrderId)
                                .Select(x => x.FirstOrDefault())
                                .ToList();
            pickupDeliveryReturn = pickupDeliveryReturn
                                .GroupBy(x => x.OrderId)
                                .Select(x => x.FirstOrDefault())
                                .ToList();
            await orderModel.Edit(order);

            foreach (var pd in pickupDeliveries)
            {
                await pickupdeliveryModel.Edit(pd);
            }

            foreach (var pd in pickupDeliveryReturn)
            {
                await pickupdeliveryModel.Add(pd);
            }
            // If an awaited save throws, the exception propagates instead of returning.
            return true;
        }
    }
    public class MissingPiecesStorage
    {
        public List<PickupDelivery> pickupDeliveries { get; set; }
        public int OrderId { get; set; }
        public int MissingCount { get; set; }
    }
}
