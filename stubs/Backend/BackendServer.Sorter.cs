// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the sorter's routes (sorting, assigning, consignee address change)
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    void MapSorter(RouteGroupBuilder api)
    {
        // Both replies are the same joined object (OrderZoneBin is a part of OrderInfo); an unknown code gives null.
        api.MapGet("order/GetOrderZoneBin/{code}/{locationId:int}", (string code, int locationId) => Json(OrderInfo(code, locationId)));
        api.MapGet("order/GetOrderInfo/{code}/{locationId:int}", (string code, int locationId) => Json(OrderInfo(code, locationId)));

        // A new history row every time (the app re-posts the previous one); the order keeps its current location, zone and bin.
        api.MapPost("orderhistory", async (HttpRequest request) =>
        {
            var h = (JObject)await Body(request);
            if (Store.Get("order", Int(h, "OrderId")) is not { } order) return NotFound();
            var bin = Store.Get("bins", Int(h, "BinsId"));
            h["ZoneName"] = Str(Store.Get("zone", Int(bin, "ZoneId")), "ZoneName");
            h["BinName"] = Str(bin, "BinsName");
            Store.Add("orderhistory", h);
            bool inBin = Int(h, "InOutStatusId") == 1;
            order["LocationId"] = Int(h, "LocationId");
            order["ZoneId"] = inBin ? Int(bin, "ZoneId") : 0;
            order["BinsId"] = inBin ? Int(h, "BinsId") : 0;
            Store.Update("order", order);
            return Json(h);
        });

        // Body: the scanned codes. Each order's open delivery task (status 1/2) moves to the driver, else he gets a new one; both restart at status 1 now.
        api.MapPost("mobileapp/AssignDriver/{employeeId:int}", async (int employeeId, HttpRequest request) =>
        {
            if (Store.Get("employee", employeeId) is not { } driver) return NotFound();
            var codes = ((JArray)await Body(request)).Select(c => (string)c).ToList();
            var orders = codes.Select(FindOrder).ToList();
            if (orders.Contains(null)) return Json(new { Message = "Unknown barcode: " + string.Join(", ", codes.Where((_, i) => orders[i] == null)) }, 404);
            foreach (var order in orders)
            {
                var task = Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == Int(order, "OrderId")
                    && Int(t, "PickupDeliveryTypeId") == 2 && Int(t, "PickupDeliveryStatusId") is 1 or 2) ?? new JObject
                {
                    ["PickupDeliveryId"] = 0, ["OrderId"] = Int(order, "OrderId"), ["PickupLocationId"] = Int(driver, "LocationId"), ["DeliveryLocationId"] = 0,
                    ["PickupDeliveryTypeId"] = 2, ["PickupDeliveryCategoryId"] = 1, ["PickupDeliveryDateTime"] = null, ["PickupDeliveryFailureStatusId"] = 0,
                    ["CompanyId"] = Int(driver, "CompanyId"), ["RescheduleDate"] = null,
                };
                task["EmployeeId"] = employeeId;
                task["AssignDateTime"] = Iso(DateTime.Now);
                task["PickupDeliveryStatusId"] = 1;
                if (Store.Update("pickupdelivery", task) == null) Store.Add("pickupdelivery", task);
            }
            return Json(new { Message = "Success" });
        });

        api.MapGet("clientaddress/GetConsigneeAddressFullDetails/{clientId:int}", (int clientId) =>
            Json(Store.Rows("clientaddress").Where(a => Int(a, "ClientId") == clientId).Select(WithCityName).ToList()));
        api.MapGet("mobileapp/CityFullSearchMobile", (HttpRequest request) =>
            Json(Store.Rows("city").Where(c => (Str(c, "CityName") ?? "").Contains(request.Query["search"].ToString().Trim(), StringComparison.OrdinalIgnoreCase)).Take(50).ToList()));
    }

    JObject WithCityName(JObject address)
    {
        address["CityName"] = Str(Store.Get("city", Int(address, "CityId")), "CityName");
        return address;
    }

    /// <summary>The order whose Label, reference or barcode is the code (any case; pieces before their virtual parent), else the one with that id.</summary>
    JObject FindOrder(string code) =>
        Store.Rows("order").OrderBy(o => o.Value<bool?>("IsVirtual") == true).FirstOrDefault(o => new[] { "Label", "OrderReference", "ShipperReference", "AlternateReference", "Barcode" }
            .Any(f => string.Equals(Str(o, f), code, StringComparison.OrdinalIgnoreCase)))
        ?? (int.TryParse(code, out var id) ? Store.Get("order", id) : null);

    JObject LatestHistory(int orderId) => Store.Rows("orderhistory").LastOrDefault(h => Int(h, "OrderId") == orderId);

    /// <summary>
    /// The scanned order joined with what the sorter and driver screens read. Sorting rule: the consignee address's city → its
    /// routings (routingcity) → the zone of this location that serves one of them → that zone's bin the order sits in, else its first bin.
    /// Shipper, consignee, service and shipment type come from the shipment (the virtual parent of a piece); Order is the piece over its shipment.
    /// </summary>
    JObject OrderInfo(string code, int locationId)
    {
        if (FindOrder(code) is not { } order) return null;
        var main = Int(order, "ParentId") > 0 ? Store.Get("order", Int(order, "ParentId")) ?? order : order;
        var view = (JObject)main.DeepClone();
        view.Merge(order);
        JObject Of(string entity, JObject row, string key) => Store.Get(entity, Int(row, key));
        var history = LatestHistory(Int(order, "OrderId"));
        var task = Store.Rows("pickupdelivery").LastOrDefault(t => Int(t, "OrderId") == Int(order, "OrderId"));
        var address = Of("clientaddress", main, "ConsigneeAddressId");
        var routings = Store.Rows("routingcity").Where(r => Int(r, "CityId") == Int(address, "CityId")).Select(r => Int(r, "RoutingId")).ToList();
        var zone = Store.Rows("zone").FirstOrDefault(z => Int(z, "LocationId") == locationId && routings.Contains(Int(z, "RoutingId")));
        var bins = Store.Rows("bins").Where(b => zone != null && Int(b, "ZoneId") == Int(zone, "ZoneId")).ToList();
        return new JObject
        {
            ["Order"] = view,
            ["City"] = Of("city", address, "CityId"),
            ["Routing"] = Store.Get("routing", zone != null ? Int(zone, "RoutingId") : routings.FirstOrDefault()),
            ["ServiceType"] = Of("servicetype", main, "ServiceTypeId"),
            ["ShipmentType"] = Of("shipmenttype", main, "ShipmentTypeId") ?? new JObject(),
            ["Zone"] = zone,
            ["Bins"] = bins.FirstOrDefault(b => Int(b, "BinsId") == Int(history, "BinsId")) ?? bins.FirstOrDefault(),
            ["OrderHistory"] = history,
            ["PickupDelivery"] = task ?? new JObject(),
            ["Employee"] = Of("employee", task, "EmployeeId") ?? new JObject(),
            ["Shipper"] = Of("client", main, "ShipperId") ?? new JObject(),
            ["ShipperContact"] = Of("clientcontact", main, "ShipperContactId") ?? new JObject(),
            ["Consignee"] = Of("client", main, "ConsigneeId") ?? new JObject(),
            ["ConsigneeAddress"] = address == null ? null : WithCityName(address),
            ["ConsigneeContact"] = Of("clientcontact", main, "ConsigneeContactId") ?? new JObject(),
        };
    }
}
