// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the driver's order flow (order detail, scanning pieces through their
// statuses, delivery with COD, refunds, proofs and signature, failures, missing and returned pieces); each status change writes tracking history.
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    void MapFlow(RouteGroupBuilder api)
    {
        static IResult Reply(JObject task, string failure) =>
            Json(new { Success = task != null, Message = task == null ? failure : "Success", Object = task?.ToString(Formatting.None) });

        api.MapGet("mobileapp/GetOrderById/{id:int}", (int id) => OrderDetail(id) is { } order ? Json(order) : NotFound());

        // Accept (2) or reject (5) the employee's task on the order that is in the current status.
        api.MapPost("mobileapp/UpdateStatus/{orderId:int}/{employeeId:int}/{typeId:int}/{current:int}/{status:int}", (int orderId, int employeeId, int typeId, int current, int status) =>
            Reply(SetStatus(TaskOf(orderId, employeeId, typeId, current), status), "The task is not in that status."));

        // One scanned piece (label or reference; the order of OrderId when the code is unknown) moves from the current status to the new one.
        api.MapPost("mobileapp/UpdatePickup/{barcode}/{employeeId:int}/{typeId:int}/{current:int}/{status:int}", (string barcode, int employeeId, int typeId, int current, int status, int? orderId) =>
        {
            var order = FindOrder(barcode) ?? Store.Get("order", orderId ?? 0);
            return order == null ? Reply(null, "Order not found!") : Reply(SetStatus(TaskOf(Int(order, "OrderId"), employeeId, typeId, current), status), "Wrong item status");
        });

        // Every piece of the body moves together (the delivery of a shipment); nothing moves unless all can.
        api.MapPost("mobileapp/UpdatePickupBulk/{employeeId:int}/{typeId:int}/{current:int}/{status:int}", async (int employeeId, int typeId, int current, int status, HttpRequest request) =>
        {
            var tasks = ((JArray)await Body(request)).Select(id => TaskOf((int)id, employeeId, typeId, current)).ToList();
            if (tasks.Count == 0 || tasks.Contains(null)) return Json(new { Message = "Wrong item status" }, 400);
            foreach (var task in tasks) SetStatus(task, status);
            if (status == 4 && typeId == 2 && ShipmentOf(Int(tasks[0], "OrderId")) is { } shipment && (shipment.Value<double?>("CODAmount") ?? 0) > 0)
            {
                shipment["CODCollectedEmployeeId"] = employeeId;
                shipment["CODCollectedDateTime"] = Iso(DateTime.Now);
                Store.Update("order", shipment);
            }
            return Json(new { Message = "Success" });
        });

        // Body: each value is JSON text (numbers, the schedule date quoted or null). The open task fails with the reason and its new date.
        api.MapPost("mobileapp/UpdateFailure", async (HttpRequest request) =>
        {
            var body = (JObject)await Body(request);
            var task = Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == Int(body, "OrderId") && Int(t, "EmployeeId") == Int(body, "EmployeeId")
                && Int(t, "PickupDeliveryStatusId") is not (4 or 6));
            var date = JsonConvert.DeserializeObject<string>(Str(body, "ScheduleDate") ?? "null", Store.Json);
            return Reply(SetStatus(task, 6, Int(body, "PickupDeliveryFailureStatusId"), date), "No open task for this order.");
        });

        // The receiver is kept on the shipment.
        api.MapPost("mobileapp/UpdateReceiverName/{orderId:int}/{name}", (int orderId, string name) =>
        {
            if (ShipmentOf(orderId) is not { } shipment) return NotFound();
            shipment["ReceiverName"] = name;
            Store.Update("order", shipment);
            return Json(new { Message = "Success" });
        });

        api.MapPost("mobileapp/GetMissingDeliveryPeicesByDriver/{driverId:int}", (int driverId) => Json(DriverMissingPieces(driverId)));

        // The driver hands a checked-out piece back: its delivery task is to be checked out again and the piece goes back into its bin.
        api.MapPost("mobileapp/ReturnOrder/{orderId:int}/{employeeId:int}", (int orderId, int employeeId) =>
        {
            if (SetStatus(TaskOf(orderId, employeeId, 2, 3), 2) is not { } task) return NotFound();
            if (LatestHistory(orderId) is { } history) Store.Add("orderhistory", new JObject(history.Properties()) { ["OrderHistoryId"] = 0, ["Datetime"] = Iso(DateTime.Now), ["InOutStatusId"] = 1, ["EmployeeId"] = employeeId });
            return Json(DriverMissingPieces(employeeId));
        });

        api.MapGet("ordertrackinghistory/GetLastOrderTrackingHistory/{expression}/{count:int}", (string expression, int count) =>
            Json(Store.Where("ordertrackinghistory", expression).TakeLast(count).ToList()));

        foreach (var proof in new[] { "orderpod", "orderpof" })
            api.MapGet($"{proof}/GetItemList/{{orderId:int}}", (int orderId) => Json(Store.Rows(proof).Where(p => Int(p, "OrderId") == orderId).ToList()));

        // The COD collected replaces the order's COD lines.
        api.MapPost("ordercod/replace", async (int orderId, HttpRequest request) =>
        {
            foreach (var line in Store.Rows("ordercod").Where(c => Int(c, "OrderId") == orderId)) Store.Delete("ordercod", Int(line, "OrderCodId"));
            return Json(((JArray)await Body(request)).Cast<JObject>().Select(c => { c["OrderCodId"] = 0; c["OrderId"] = orderId; return Store.Add("ordercod", c); }).ToList());
        });
        api.MapGet("ordercodrefund/GetOrderRefundWithCurrency/{orderId:int}", (int orderId) => Json(Refunds(orderId)));
        api.MapPost("currency/GetCurrencyListbyIds", async (HttpRequest request) =>
        {
            var ids = ((JArray)await Body(request)).Select(i => (int)i).ToList();
            return Json(Store.Rows("currency").Where(c => ids.Contains(Int(c, "CurrencyId"))).ToList());
        });

        // Rates are units of a currency per unit of the company's currency; a client's own rates come first. The reply is the bare number.
        async Task<IResult> Convert(HttpRequest request, bool ofClient)
        {
            var body = (JObject)await Body(request);
            int client = Int(body, "ClientId"), company = Int(body, "CompanyId");
            double Rate(int currency) => (ofClient ? Store.Rows("clientrate").LastOrDefault(r => Int(r, "ClientId") == client && Int(r, "CurrencyId") == currency) : null)
                ?.Value<double?>("Rate") ?? Store.Rows("currencyrate").LastOrDefault(r => Int(r, "CurrencyId") == currency && (company == 0 || Int(r, "CompanyId") == company))?.Value<double?>("Rate") ?? 1;
            var amount = body.Value<double>("Amount") / Rate(Int(body, "FromCurrencyId")) * Rate(Int(body, "ToCurrencyId"));
            return Results.Text(amount.ToString("R", CultureInfo.InvariantCulture));
        }
        api.MapPost("clientrate/convertamount", (HttpRequest request) => Convert(request, true));
        api.MapPost("currencyrate/convertamount", (HttpRequest request) => Convert(request, false));
    }

    // The employee's latest task of the type on the order, when it is in the status.
    JObject TaskOf(int orderId, int employeeId, int typeId, int status) => Store.Rows("pickupdelivery")
        .LastOrDefault(t => Int(t, "OrderId") == orderId && Int(t, "EmployeeId") == employeeId && Int(t, "PickupDeliveryTypeId") == typeId) is { } t
        && Int(t, "PickupDeliveryStatusId") == status ? t : null;

    List<JObject> Refunds(int orderId) => Store.Rows("ordercodrefund").Where(r => Int(r, "OrderId") == orderId)
        .Select(r => { r["CurrencyCode"] = Str(Store.Get("currency", Int(r, "CurrencyId")), "CurrencyCode"); return r; }).ToList();

    JObject ShipmentOf(int orderId) => Store.Get("order", orderId) is { } o && Int(o, "ParentId") > 0 ? Store.Get("order", Int(o, "ParentId")) : Store.Get("order", orderId);

    // A task moves into the status (failure reason and reschedule date with it): stored with the time, mirrored on the piece, written to
    // tracking history; a piece leaves its bin when it is checked out of the warehouse.
    JObject SetStatus(JObject task, int status, int failure = 0, string reschedule = null)
    {
        if (task == null) return null;
        var now = DateTime.Now;
        int orderId = Int(task, "OrderId"), type = Int(task, "PickupDeliveryTypeId");
        if (type is 2 or 3 && status == 3 && LatestHistory(orderId) is { } history && Int(history, "InOutStatusId") == 1)
            Store.Add("orderhistory", new JObject(history.Properties()) { ["OrderHistoryId"] = 0, ["Datetime"] = Iso(now), ["InOutStatusId"] = 2, ["EmployeeId"] = Int(task, "EmployeeId") });
        task["PickupDeliveryStatusId"] = status;
        task["PickupDeliveryFailureStatusId"] = failure;
        task["PickupDeliveryDateTime"] = Iso(now);
        if (reschedule != null) task["RescheduleDate"] = reschedule;
        Store.Update("pickupdelivery", task);
        if (Store.Get("order", orderId) is { } order)
        {
            order["PickupDeliveryStatusId"] = status;
            Store.Update("order", order);
        }
        Store.Add("ordertrackinghistory", new JObject
        {
            ["OrderTrackingHistoryId"] = 0, ["OrderId"] = orderId, ["ParentId"] = Int(Store.Get("order", orderId), "ParentId"), ["DateTime"] = Iso(now),
            ["CompanyId"] = Int(task, "CompanyId"), ["LocationId"] = Int(Store.Get("employee", Int(task, "EmployeeId")), "LocationId"), ["EmployeeId"] = Int(task, "EmployeeId"),
            ["StatusMappingId"] = status, ["PickupDeliveryFailureStatusId"] = failure, ["RescheduleDate"] = reschedule != null ? reschedule : JValue.CreateNull(),
        });
        return task;
    }

    /// <summary>
    /// The order as the detail screen reads it: the piece over its shipment, the latest task on it (a shipment's: its first piece's), the shipment's
    /// pieces with their labels and task statuses, its return piece, COD lines and refunds, the parties' names and the company's currency.
    /// </summary>
    JObject OrderDetail(int id)
    {
        if (Store.Get("order", id) is not { } order) return null;
        var main = ShipmentOf(id);
        int mainId = Int(main, "OrderId");
        var returned = Store.Rows("order").FirstOrDefault(o => Int(o, "ParentId") == mainId && o.Value<bool?>("IsReturn") == true);
        var pieces = Pieces(mainId) is { Count: > 0 } children ? children : [main];
        JObject Latest(int orderId) => Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == orderId);
        var task = Latest(id) ?? pieces.Select(p => Latest(Int(p, "OrderId"))).FirstOrDefault(t => t != null) ?? [];
        JObject Of(string entity, JObject row, string key) => Store.Get(entity, Int(row, key)) ?? [];
        var all = pieces.Append(returned).Where(p => p != null).ToList();
        var view = (JObject)main.DeepClone();
        view.Merge(order);
        view.Merge(new JObject
        {
            ["ParentId"] = Int(order, "ParentId"), ["EmployeeId"] = Int(task, "EmployeeId"), ["PickupDeliveryTypeId"] = Int(task, "PickupDeliveryTypeId"),
            ["PickupDeliveryStatusId"] = Int(task, "PickupDeliveryStatusId"), ["PickupDeliveryCategoryId"] = Int(task, "PickupDeliveryCategoryId"),
            ["ParentLabel"] = Str(main, "Label"), ["ReceiverName"] = Str(main, "ReceiverName"),
            ["ShipperName"] = Str(Of("client", main, "ShipperId"), "ClientName"), ["ConsigneeName"] = Str(Of("client", main, "ConsigneeId"), "ClientName"),
            ["ConsigneeAddressCity"] = Str(Of("city", Of("clientaddress", main, "ConsigneeAddressId"), "CityId"), "CityName"),
            ["ConsigneeContactMobileNumber"] = Str(Of("clientcontact", main, "ConsigneeContactId"), "MobileNumber"),
            ["OrderCod"] = new JArray(Store.Rows("ordercod").Where(c => Int(c, "OrderId") == mainId || Int(c, "OrderId") == id)),
            ["OrderCodRefund"] = new JArray(Refunds(mainId)),
            ["ChildrenIds"] = new JArray(pieces.Select(p => Int(p, "OrderId"))), ["ChildrenLabels"] = new JArray(pieces.Select(p => Str(p, "Label"))),
            ["ChildrenReferences"] = new JArray(pieces.Select(p => Str(p, "OrderReference"))), ["ChildrenShipperReferences"] = new JArray(pieces.Select(p => Str(p, "ShipperReference"))),
            ["AllChildrenIds"] = new JArray(all.Select(p => Int(p, "OrderId"))),
            ["ChildrenStatuses"] = new JArray(all.Select(p => Int(Latest(Int(p, "OrderId")), "PickupDeliveryStatusId"))),
            ["ReturnChildId"] = returned == null ? null : Int(returned, "OrderId"), ["ReturnChildLabel"] = Str(returned, "Label"),
            ["ReturnChildReference"] = Str(returned, "OrderReference"), ["ReturnChildShipperReference"] = Str(returned, "ShipperReference"),
            ["CompanyCurrencyId"] = Int(Of("company", main, "CompanyId"), "CurrencyId"),
        });
        return view;
    }

    /// <summary>
    /// The shipments of which the driver holds checked-out pieces while others are not with him: each piece as "Checked Out" or "Missing",
    /// the count of each and the pieces he holds (MissingPiecesObj).
    /// </summary>
    List<JObject> DriverMissingPieces(int driverId)
    {
        var held = Store.Rows("pickupdelivery").Where(t => Int(t, "EmployeeId") == driverId && Int(t, "PickupDeliveryTypeId") == 2 && Int(t, "PickupDeliveryStatusId") == 3)
            .Select(t => Int(t, "OrderId")).ToHashSet();
        return held.Select(ShipmentOf).Where(s => s != null).DistinctBy(s => Int(s, "OrderId")).Select(shipment =>
        {
            var pieces = Pieces(Int(shipment, "OrderId")).Select(o =>
            {
                var task = TaskRow(Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == Int(o, "OrderId")) ?? new JObject { ["OrderId"] = Int(o, "OrderId") });
                task["Barcode"] = Str(o, "Label");
                task["status"] = held.Contains(Int(o, "OrderId")) ? "Checked Out" : "Missing";
                return task;
            }).ToList();
            var mine = pieces.Where(p => Str(p, "status") == "Checked Out").ToList();
            return new JObject
            {
                ["OrderId"] = Int(shipment, "OrderId"), ["OrderReference"] = Str(shipment, "OrderReference"), ["ShipperReference"] = Str(shipment, "ShipperReference"),
                ["ClientId"] = Int(shipment, "ClientId"), ["ClientName"] = Str(pieces[0], "ShipperName"), ["ShipperName"] = Str(pieces[0], "ShipperName"),
                ["ConsigneeName"] = Str(pieces[0], "ConsigneeName"), ["Total"] = pieces.Count, ["MissingPieces"] = pieces.Count - mine.Count, ["WithDriverPieces"] = mine.Count,
                ["Pieces"] = new JArray(pieces), ["WithDriverPiecesList"] = new JArray(mine), ["MissingPiecesList"] = new JArray(pieces.Except(mine)),
            };
        }).Where(s => Int(s, "MissingPieces") > 0).ToList();
    }
}
