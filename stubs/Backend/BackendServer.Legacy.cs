// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the routes of the earlier generation's driver screens (failures, missing pieces, refunds, return labels)
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    void MapLegacy(RouteGroupBuilder api)
    {
        // Each listed task fails with the reason; a reason of failure type 4 reschedules it to ScheduleDate ("MM/dd/yyyy hh:mm:ss tt").
        api.MapPost("pickupdelivery/HandleDeliveryFailure", async (HttpRequest request) =>
        {
            var body = (JObject)await Body(request);
            int reason = Int(body, "pickupDeliveryFailureStatusId");
            if (Store.Get("pickupdeliveryfailurestatus", reason) is not { } status) return NotFound();
            var rows = new List<JObject>();
            foreach (var listed in JsonConvert.DeserializeObject<JArray>(Str(body, "pickupDeliveryList") ?? "[]").Cast<JObject>())
            {
                if (Store.Get("pickupdelivery", Int(listed, "PickupDeliveryId")) is not { } task) continue;
                task["PickupDeliveryStatusId"] = 6;
                task["PickupDeliveryFailureStatusId"] = reason;
                task["PickupDeliveryDateTime"] = Iso(DateTime.Now);
                if (Int(status, "PickupDeliveryFailureTypeId") == 4)
                    task["RescheduleDate"] = Iso(DateTime.ParseExact(Str(body, "ScheduleDate"), "MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture));
                Store.Update("pickupdelivery", task);
                rows.Add(TaskRow(task));
            }
            return Json(rows);
        });

        // Orders with the refund lines of their C.O.D. (currency code joined).
        api.MapGet("order/listwithrefund/{**expression}", (HttpContext ctx) => Json(Store.Where("order", Tail(ctx, "/listwithrefund/")).Select(o =>
        {
            o["CodRefundList"] = new JArray(Store.Rows("ordercodrefund").Where(r => Int(r, "OrderId") == Int(o, "OrderId")).Select(r =>
            {
                r["CurrencyCode"] = Str(Store.Get("currency", Int(r, "CurrencyId")), "CurrencyCode");
                return r;
            }));
            return o;
        }).ToList()));

        // Missing pieces: per shipment of the orders, its pieces whose delivery task has not yet reached check-out (or delivery).
        async Task<IResult> Missing(HttpRequest request, bool delivered) => Json(MissingPieces(((JArray)await Body(request)).Select(i => (int)i), delivered));
        api.MapPost("order/GetMissingPeices", (HttpRequest request) => Missing(request, false));
        api.MapPost("order/GetCheckoutMissingDeliveryPeices", (HttpRequest request) => Missing(request, false));
        api.MapPost("order/GetMissingDeliveryPeices", (HttpRequest request) => Missing(request, true));

        // The pieces of the order's shipment that are not delivered yet.
        api.MapPost("order/GetRelatedOrdersMobile/{orderId:int}", (int orderId) =>
            Store.Get("order", orderId) is { } order ? Json(Pieces(Shipment(order)).Where(p => DeliveryStatus(p) != 4).ToList()) : NotFound());

        // The return order gets the scanned label as its reference.
        api.MapPost("mobileapp/UpdateOrderLabel", async (HttpRequest request) =>
        {
            var sent = (JObject)await Body(request);
            if (Store.Get("order", Int(sent, "OrderId")) is not { } order) return NotFound();
            order["OrderReference"] = Str(sent, "OrderReference");
            return Json(Store.Update("order", order));
        });
    }

    int Shipment(JObject order) => Int(order, "ParentId") > 0 ? Int(order, "ParentId") : Int(order, "OrderId");

    List<JObject> Pieces(int shipment) => Store.Rows("order").Where(o => Int(o, "ParentId") == shipment && o.Value<bool?>("IsReturn") != true).ToList();

    int DeliveryStatus(JObject piece) => Int(Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == Int(piece, "OrderId") && Int(t, "PickupDeliveryTypeId") == 2), "PickupDeliveryStatusId");

    List<JObject> MissingPieces(IEnumerable<int> orderIds, bool delivered)
    {
        var result = new List<JObject>();
        foreach (var shipment in orderIds.Select(id => Store.Get("order", id)).Where(o => o != null).Select(Shipment).Distinct())
        {
            var main = Store.Get("order", shipment);
            var pieces = Pieces(shipment).Select(p =>
            {
                int status = DeliveryStatus(p);
                p["Barcode"] = Str(p, "Label");
                p["status"] = status == 4 ? "Delivered" : !delivered && status is 3 or 7 ? "Checked Out" : "Missing";
                p["LocationStatus"] = Str(Store.Get("bins", Int(p, "BinsId")), "BinsName") ?? Str(Store.Get("location", Int(p, "LocationId")), "LocationName") ?? "";
                return p;
            }).ToList();
            int missing = pieces.Count(p => Str(p, "status") == "Missing");
            if (missing == 0) continue;
            result.Add(new JObject
            {
                ["OrderId"] = shipment, ["OrderReference"] = Str(main, "OrderReference"), ["ShipperReference"] = Str(main, "ShipperReference"), ["Barcode"] = Str(main, "Label"),
                ["ShipperName"] = Str(Store.Get("client", Int(main, "ShipperId")), "ClientName"), ["ClientName"] = Str(Store.Get("client", Int(main, "ConsigneeId")), "ClientName"),
                ["ConsigneeName"] = Str(Store.Get("client", Int(main, "ConsigneeId")), "ClientName"), ["ClientId"] = Int(main, "ClientId"),
                ["Total"] = pieces.Count, ["MissingPieces"] = missing, ["MissingTotal"] = missing, ["WithDriverPieces"] = pieces.Count(p => Str(p, "status") == "Checked Out"),
                ["Pieces"] = new JArray(pieces),
            });
        }
        return result;
    }
}
