// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the driver task lists and their counts (pickupdelivery)
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    static readonly string[] TaskTypeNames = ["", "Pickup", "Delivery", "Transfer"];
    static readonly string[] TaskStatusNames = ["", "New", "Accepted", "With Driver", "Done", "Rejected", "Failed", "On My Way", "Arrived"];

    void MapTasks(RouteGroupBuilder api)
    {
        const string pd = "pickupdelivery";
        static bool Flag(JObject row, string name) => row?.Value<bool?>(name) == true;
        static int Status(JObject t) => Int(t, "PickupDeliveryStatusId");
        static int Type(JObject t) => Int(t, "PickupDeliveryTypeId");
        static int Category(JObject t) => Int(t, "PickupDeliveryCategoryId");
        // What a list holds and counts: tasks of the type and category (2: every category but 1) that are no virtual parent;
        // deliveries, transfers and returns to the shipper (category 3) only once sorted into a bin.
        static bool Holds(JObject t, int type, int category) => Type(t) == type && (category == 2 ? Category(t) != 1 : Category(t) == category)
            && !Flag(t, "IsVirtualParent") && (type == 1 && category != 3 || Int(t, "BinsId") > 0);
        static bool HoldsOf(JObject t, JObject parameter) => Holds(t, Int(parameter, "PickupDeliveryTypeId"), Int(parameter, "PickupDeliveryCategoryId"));

        // The body is a dictionary of strings; "Parameter" holds the ExcuteParameter as JSON text.
        static async Task<(JObject Body, JObject Parameter)> Read(HttpRequest request)
        {
            var body = await Body(request) as JObject ?? [];
            return (body, JsonConvert.DeserializeObject<JToken>(Str(body, "Parameter") ?? "null", Store.Json) as JObject ?? []);
        }

        // The tasks of the employee in the status and of the type, assigned on the parameter's day
        // (Type "COD": those of the shipments whose COD the employee collected and has not handed in).
        List<JObject> Mine(JObject body, JObject parameter)
        {
            int employee = Int(body, "EmployeeId"), status = Int(body, "StatusId"), type = Int(parameter, "PickupDeliveryTypeId");
            var day = Str(parameter, "Date") is { Length: >= 10 } date ? date[..10] : "";
            var cod = Store.Rows("order").Where(o => Int(o, "ParentId") == 0 && (o.Value<double?>("CODAmount") ?? 0) > 0
                && Int(o, "CODCollectedEmployeeId") == employee && Int(o, "CODReceivedEmployeeId") == 0).Select(o => Int(o, "OrderId")).ToList();
            return Tasks().Where(t => Int(t, "EmployeeId") == employee && Status(t) == status && Type(t) == type
                && (Str(parameter, "Type") == "COD" ? cod.Contains(Int(t, "MainParentId")) : Str(t, "AssignDateTime").StartsWith(day))).ToList();
        }

        // BinsId or ShipperId ≠ 0 keeps that bin or shipper; GroupByParent keeps one task per shipment.
        IResult List(JObject body, JObject parameter)
        {
            int bin = Int(body, "BinsId"), shipper = Int(body, "ShipperId");
            var rows = Mine(body, parameter).Where(t => HoldsOf(t, parameter) && (bin == 0 || Int(t, "BinsId") == bin) && (shipper == 0 || Int(t, "ShipperId") == shipper));
            if (Str(body, "GroupByParent") == "True") rows = rows.GroupBy(t => Int(t, "MainParentId")).Select(g => g.First());
            return Paged(body, rows.ToList());
        }
        foreach (var kind in new[] { "Delivery", "Transfer", "RTS" })
            api.MapPost($"{pd}/LoadItemsMobile{kind}", async (HttpRequest request) => { var (body, parameter) = await Read(request); return List(body, parameter); });

        api.MapPost($"{pd}/LoadItemsMobilePickup", async (HttpRequest request) =>
        {
            var (body, parameter) = await Read(request);
            int city = Int(parameter, "PickupDeliveryShipperAddressCityId"), shipper = Int(body, "ShipperId");
            bool ofShipper = shipper != 0 || Str(body, "shipperRequired") == "True";
            return Paged(body, Mine(body, parameter).Where(t => HoldsOf(t, parameter)
                && (city == 0 || Int(t, "ShipperAddressCityId") == city) && (!ofShipper || Int(t, "ShipperId") == shipper)).ToList());
        });

        // Groups (PickupDeliveryGroup) of the employee's tasks that are not canceled, by shipper or by bin.
        string[] byShipper = ["ShipperName", "ShipperId", "ShipperAddressCityId", "ShipperAddressCity"], byBin = ["BinsName", "BinsId", "ZoneId", "ZoneName"];
        IResult Groups(JObject body, IEnumerable<JObject> rows, string[] keys) => Paged(body, rows.Where(t => !Flag(t, "Canceled"))
            .GroupBy(t => string.Join("|", keys.Select(k => Str(t, k)).Append(Type(t).ToString())))
            .Select(g => new JObject(keys.Append("PickupDeliveryTypeId").Append("PickupDeliveryCategoryId").Select(k => new JProperty(k, g.First()[k])))
            {
                ["PickupDeliveryStatusId"] = Int(body, "StatusId"),
                ["Count"] = g.Count(),
            }).OrderBy(g => Str(g, keys[0])).ToList());
        api.MapPost($"{pd}/LoadItemsMobilePickupGrouped", async (HttpRequest request) =>
        {
            var (body, parameter) = await Read(request);
            return Groups(body, Mine(body, parameter).Where(t => HoldsOf(t, parameter)), byShipper);
        });
        api.MapPost($"{pd}/LoadItemsMobileDeliveryGrouped", async (HttpRequest request) =>
        {
            var (body, parameter) = await Read(request);
            return Groups(body, Mine(body, parameter).Where(t => HoldsOf(t, parameter)), byBin);
        });
        api.MapPost($"{pd}/LoadItemsMobileRTSGrouped", async (HttpRequest request) =>
        {
            var (body, parameter) = await Read(request);
            return Groups(body, Mine(body, parameter).Where(t => HoldsOf(t, parameter)), Str(body, "PageName") == "CheckOut" ? byBin : byShipper);
        });

        // Counts: the tasks of "Expression" that the parameter's list holds, per status (keys in status order 1, 2, …).
        static Dictionary<string, int> Counts(IEnumerable<JObject> rows, params string[] keys) =>
            keys.Select((key, i) => (key, n: rows.Count(t => Status(t) == i + 1))).ToDictionary(x => x.key, x => x.n);
        async Task<(JObject Parameter, List<JObject> Rows)> Counted(HttpRequest request)
        {
            var (body, parameter) = await Read(request);
            return (parameter, Store.Filter(Tasks(), Str(body, "Expression")));
        }
        static IEnumerable<JObject> Held((JObject Parameter, List<JObject> Rows) c) => c.Rows.Where(t => HoldsOf(t, c.Parameter));
        // Pickup (the earlier generation sends no parameter): the pickups of category 1.
        api.MapPost($"{pd}/GetCountMobilePickup", async (HttpRequest request) =>
            Json(Counts((await Counted(request)).Rows.Where(t => Holds(t, 1, 1)), "TotalPending", "TotalPickup", "TotalCheckIn", "TotalDone", "TotalRejected", "TotalFailed")));
        api.MapPost($"{pd}/GetCountMobileDelivery", async (HttpRequest request) =>
        {
            var c = await Counted(request);
            var counts = Counts(Held(c), "TotalPending", "TotalCheckOut", "TotalDelivery", "TotalDone", "TotalRejected", "TotalFailed");
            // The returns with the driver ("Check In") and handed in ("Returned"): pickups of every category but 1.
            var returns = c.Rows.Where(t => Holds(t, 1, 2)).ToList();
            counts["TotalNotDelivered"] = returns.Count(t => Status(t) == 3);
            counts["TotalReturned"] = returns.Count(t => Status(t) == 4);
            return Json(counts);
        });
        api.MapPost($"{pd}/GetCountMobileTransfer", async (HttpRequest request) =>
            Json(Counts(Held(await Counted(request)), "TotalPending", "TotalCheckOut", "TotalCheckIn", "TotalDone", "TotalRejected", "TotalFailed")));
        api.MapPost($"{pd}/GetCountMobileRTS", async (HttpRequest request) =>
            Json(Counts(Held(await Counted(request)), "TotalPending", "TotalCheckOut", "TotalDelivery", "TotalDone", "TotalRejected")));

        api.MapPost($"{pd}/listwherepagination", async (HttpRequest request) =>
        {
            var p = await Body(request) as JObject;
            return Paged(p, Store.Filter(Tasks(), Str(p, "AdditionalSearch")));
        });

        // Edits keep the stored columns only (the app sends joined rows back) and answer with the joined row.
        JObject Save(JObject row)
        {
            if (Store.Get(pd, Int(row, "PickupDeliveryId")) is not { } stored) return null;
            foreach (var column in stored.Properties())
                if (row.GetValue(column.Name, StringComparison.OrdinalIgnoreCase) is { } value) column.Value = value.DeepClone();
            Store.Update(pd, stored);
            return TaskRow(stored);
        }
        async Task<IResult> Edit(HttpRequest request) => Save((JObject)await Body(request)) is { } row ? Json(row) : NotFound();
        api.MapPut(pd, Edit);
        api.MapPut($"{pd}/edit", Edit);
        api.MapPut($"{pd}/list", async (HttpRequest request) =>
        {
            var rows = ((JArray)await Body(request)).Cast<JObject>().ToList();
            if (rows.Any(r => Store.Get(pd, Int(r, "PickupDeliveryId")) == null)) return NotFound();
            return Json(rows.Select(Save).ToList());
        });
    }

    List<JObject> Tasks() => Store.Rows("pickupdelivery").Select(TaskRow).ToList();

    /// <summary>
    /// A task row with the fields the list screens read: the piece (Label, reference), its shipment (the virtual parent: shipper, consignee,
    /// COD, instructions), the bin of the order's latest sorting, names of locations, employee and statuses, and the action flags.
    /// Pickup/DeliveryName: the warehouse at an end with a location, else the shipper or consignee there.
    /// </summary>
    JObject TaskRow(JObject task)
    {
        JObject Of(string entity, JObject row, string key) => Store.Get(entity, Int(row, key)) ?? [];
        var order = Of("order", task, "OrderId");
        var main = Int(order, "ParentId") > 0 ? Of("order", order, "ParentId") : order;
        JObject shipper = Of("client", main, "ShipperId"), shipperAddress = Of("clientaddress", main, "ShipperAddressId"), shipperContact = Of("clientcontact", main, "ShipperContactId"),
            consignee = Of("client", main, "ConsigneeId"), address = Of("clientaddress", main, "ConsigneeAddressId"), contact = Of("clientcontact", main, "ConsigneeContactId"),
            bin = Of("bins", LatestHistory(Int(order, "OrderId")), "BinsId"), zone = Of("zone", bin, "ZoneId"),
            from = Of("location", task, "PickupLocationId"), to = Of("location", task, "DeliveryLocationId");
        int type = Int(task, "PickupDeliveryTypeId"), status = Int(task, "PickupDeliveryStatusId"), mainId = Int(main, "OrderId");
        double cod = main.Value<double?>("CODAmount") ?? 0;
        var codLines = Store.Rows("ordercod").Where(c => Int(c, "OrderId") == mainId).ToList();
        var refunds = Store.Rows("ordercodrefund").Where(c => Int(c, "OrderId") == mainId).ToList();
        string pickupInstructions = Str(main, "PickupSpecialInstructions"), deliveryInstructions = Str(main, "DeliverySpecialInstructions");
        task.Merge(JObject.FromObject(new
        {
            MainParentId = mainId, ParentId = Int(order, "ParentId"), IsVirtual = order.Value<bool?>("IsVirtual") == true, IsVirtualParent = order.Value<bool?>("IsVirtual") == true,
            Canceled = order.Value<bool?>("Canceled") == true, Label = Str(order, "Label"), ParentLabel = Str(main, "Label"),
            OrderReference = Str(order, "OrderReference"), ShipperReference = Str(main, "ShipperReference"), NumberOfPieces = order.Value<double?>("NumberOfPieces") ?? 0,
            OrderTypeId = Int(main, "OrderTypeId"), ShipmentTypeId = Int(main, "ShipmentTypeId"), ShipmentTypeName = Str(Of("shipmenttype", main, "ShipmentTypeId"), "ShipmentTypeName"),
            PickupSpecialInstructions = pickupInstructions, DeliverySpecialInstructions = deliveryInstructions,
            CODAmount = cod, CurrencyCode = Str(Of("currency", main, "CurrencyId"), "CurrencyCode"), OrderCod = codLines, CodRefundList = refunds,
            ShipperId = Int(main, "ShipperId"), ShipperName = Str(shipper, "ClientName"),
            ShipperAddressCityId = Int(shipperAddress, "CityId"), ShipperAddressCity = Str(Of("city", shipperAddress, "CityId"), "CityName"),
            ShipperAddressStreet = Str(shipperAddress, "ClientAddressStreet"), ShipperAddressBuilding = Str(shipperAddress, "Building"), ShipperAddressFloor = Str(shipperAddress, "Floor"),
            ShipperAddressLandMark = Str(shipperAddress, "LandMark"), ShipperAddressGEOLocation = Str(shipperAddress, "GEOLocation"),
            ShipperContactName = Str(shipperContact, "ClientContactName"), ShipperContactMobileNumber = Str(shipperContact, "MobileNumber"),
            ConsigneeName = Str(consignee, "ClientName"), ConsigneeAddressCity = Str(Of("city", address, "CityId"), "CityName"),
            ConsigneeAddressStreet = Str(address, "ClientAddressStreet"), ConsigneeAddressBuilding = Str(address, "Building"), ConsigneeAddressFloor = Str(address, "Floor"),
            ConsigneeAddressLandMark = Str(address, "LandMark"), ConsigneeAddressGEOLocation = Str(address, "GEOLocation"),
            ConsigneeContactName = Str(contact, "ClientContactName"), ConsigneeContactMobileNumber = Str(contact, "MobileNumber"),
            ZoneId = Int(zone, "ZoneId"), ZoneName = Str(zone, "ZoneName"), BinsId = Int(bin, "BinsId"), BinsName = Str(bin, "BinsName"),
            EmployeeName = Str(Of("employee", task, "EmployeeId"), "EmployeeName"),
            PickupLocationName = Str(from, "LocationName"), DeliveryLocationName = Str(to, "LocationName"),
            PickupName = Str(from, "LocationName") ?? Str(Int(task, "PickupDeliveryCategoryId") == 1 ? shipper : consignee, "ClientName"),
            DeliveryName = Str(to, "LocationName") ?? Str(type == 2 ? consignee : shipper, "ClientName"),
            PickupDeliveryType = TaskTypeNames.ElementAtOrDefault(type), PickupDeliveryTypeName = TaskTypeNames.ElementAtOrDefault(type),
            PickupDeliveryStatusName = TaskStatusNames.ElementAtOrDefault(status),
            PickupDeliveryFailureStatusName = Str(Of("pickupdeliveryfailurestatus", task, "PickupDeliveryFailureStatusId"), "PickupDeliveryFailureStatusName"),
            AssignTime = Str(task, "AssignDateTime") is { Length: >= 16 } assigned ? assigned[11..16] : "",
            ShowAccept = status is 1 or 5, ShowReject = status == 1, ShowScan = status is 2 or 3 or 7, ShowFailed = status is 2 or 3 or 7,
            ShowCOD = cod > 0, ShowCODList = codLines.Count > 0, ShowCODRefundList = refunds.Count > 0, ShowWithReturn = Int(main, "OrderTypeId") == 2,
            ShowPickupSpecialInstructions = !string.IsNullOrEmpty(pickupInstructions), ShowDeliverySpecialInstructions = !string.IsNullOrEmpty(deliveryInstructions),
        }));
        return task;
    }
}
