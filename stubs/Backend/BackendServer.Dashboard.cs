// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the manager's Dashboard figures, computed from the orders, their tasks and the invoices
using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    record struct Fact(int CompanyId, int CurrencyId, DateTime Date, double Amount);

    // Get{Figure}: this year's figure per company and currency; Get{Figure}ByMonth/{expression}: per month, filtered by the Dynamic LINQ expression.
    void MapDashboard(RouteGroupBuilder api)
    {
        var figures = new Dictionary<string, Func<List<Fact>>> { ["DeliveredOrders"] = Delivered, ["CollectedCOD"] = CollectedCod, ["Invoices"] = Invoices };
        foreach (var (name, facts) in figures)
        {
            api.MapGet($"Dashboard/Get{name}", () => Json(Report(facts().Where(f => f.Date.Year == DateTime.Today.Year), false)));
            api.MapGet($"Dashboard/Get{name}ByMonth/{{**expression}}", (HttpContext ctx) => Json(Store.Filter(Report(facts(), true), Tail(ctx, "ByMonth/"))));
        }
    }

    static DateTime? Date(JObject row, string name) =>
        DateTime.TryParse(Str(row, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    // Shipments whose delivery task is done (once each, by the main order of the piece), with the amount to collect and the delivery time.
    List<Fact> Delivered() => DeliveredShipments().Select(s => new Fact(Int(s.Order, "CompanyId"), Int(s.Order, "CurrencyId"), s.Date, s.Order.Value<double?>("CODAmount") ?? 0)).ToList();

    List<(JObject Order, DateTime Date)> DeliveredShipments() => Store.Rows("pickupdelivery")
        .Where(t => Int(t, "PickupDeliveryTypeId") == 2 && Int(t, "PickupDeliveryStatusId") == 4 && Date(t, "PickupDeliveryDateTime") != null)
        .Select(t => (Order: Store.Get("order", Int(t, "OrderId")), Date: Date(t, "PickupDeliveryDateTime").Value)).Where(x => x.Order != null)
        .Select(x => (Order: Int(x.Order, "ParentId") > 0 ? Store.Get("order", Int(x.Order, "ParentId")) ?? x.Order : x.Order, x.Date))
        .GroupBy(x => Int(x.Order, "OrderId")).Select(g => g.MaxBy(x => x.Date)).ToList();

    // COD the drivers collected: when collected, else when the shipment was delivered.
    List<Fact> CollectedCod()
    {
        var delivered = DeliveredShipments().ToDictionary(s => Int(s.Order, "OrderId"), s => s.Date);
        return Store.Rows("order").Where(o => Int(o, "ParentId") == 0 && Int(o, "CODCollectedEmployeeId") > 0 && (o.Value<double?>("CODAmount") ?? 0) > 0)
            .Select(o => (o, Date: Date(o, "CODCollectedDateTime") ?? delivered.GetValueOrDefault(Int(o, "OrderId")) as DateTime?)).Where(x => x.Date != null)
            .Select(x => new Fact(Int(x.o, "CompanyId"), Int(x.o, "CurrencyId"), x.Date.Value, x.o.Value<double>("CODAmount"))).ToList();
    }

    List<Fact> Invoices() => Store.Rows("invoice").Where(i => Date(i, "InvoiceDate") != null)
        .Select(i => new Fact(Int(i, "CompanyId"), Int(i, "CurrencyId"), Date(i, "InvoiceDate").Value, i.Value<double?>("Amount") ?? 0)).ToList();

    // ReportData rows: count and total per year (and month), company and currency.
    List<JObject> Report(IEnumerable<Fact> facts, bool byMonth) => facts
        .GroupBy(f => (f.Date.Year, Month: byMonth ? f.Date.Month : 0, f.CompanyId, f.CurrencyId))
        .Select(g => new JObject
        {
            ["Year"] = g.Key.Year, ["Month"] = g.Key.Month, ["CompanyId"] = g.Key.CompanyId, ["CompanyName"] = Str(Store.Get("company", g.Key.CompanyId), "CompanyName"),
            ["CurrencyId"] = g.Key.CurrencyId, ["CurrencyCode"] = Str(Store.Get("currency", g.Key.CurrencyId), "CurrencyCode"),
            ["NbrOfRecords"] = g.Count(), ["Total"] = g.Sum(f => f.Amount),
        })
        .OrderByDescending(r => Int(r, "Year")).ThenBy(r => Int(r, "Month")).ThenBy(r => Str(r, "CompanyName")).ThenBy(r => Str(r, "CurrencyCode")).ToList();
}
