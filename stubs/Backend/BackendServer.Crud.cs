// Stand-in for the ZenvoNo REST back end (replacement, in-memory): the generic CRUD routes of every entity
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer
{
    void MapCrud(RouteGroupBuilder api)
    {
        IResult Unknown(string entity) => Store.Has(entity) ? null : NotFound();

        api.MapGet("{entity}", (string entity) => Unknown(entity) ?? Json(Store.Rows(entity)));
        api.MapGet("{entity}/listwhere/{**expression}", (string entity, HttpContext ctx) =>
            Unknown(entity) ?? Json(Store.Where(entity, Tail(ctx, "/listwhere/"))));
        api.MapPost("{entity}/listwherepagination", async (string entity, HttpRequest request) =>
        {
            if (Unknown(entity) is { } nf) return nf;
            var p = await Body(request) as JObject;
            return Paged(p, Store.Where(entity, Str(p, "AdditionalSearch")));
        });
        api.MapGet("{entity}/{id:int}", (string entity, int id) =>
            Unknown(entity) ?? (Store.Get(entity, id) is { } row ? Json(row) : NotFound()));
        api.MapPost("{entity}", async (string entity, HttpRequest request) =>
            Unknown(entity) ?? Json(Store.Add(entity, (JObject)await Body(request))));
        api.MapPost("{entity}/list", async (string entity, HttpRequest request) =>
            Unknown(entity) ?? Json(((JArray)await Body(request)).Select(r => Store.Add(entity, (JObject)r)).ToList()));
        api.MapPut("{entity}", async (string entity, HttpRequest request) =>
            Unknown(entity) ?? (Store.Update(entity, (JObject)await Body(request)) is { } row ? Json(row) : NotFound()));
        api.MapPut("{entity}/list", async (string entity, HttpRequest request) =>
        {
            if (Unknown(entity) is { } nf) return nf;
            var rows = ((JArray)await Body(request)).Cast<JObject>().ToList();
            var key = Store.KeyOf(entity);
            if (key == null || rows.Any(r => Store.Get(entity, r.Value<int>(key)) == null)) return NotFound();
            return Json(rows.Select(r => Store.Update(entity, r)).ToList());
        });
        api.MapDelete("{entity}/{id:int}", (string entity, int id) =>
            Unknown(entity) ?? (Store.Delete(entity, id) ? Results.Ok() : NotFound()));
        api.MapPost("{entity}/deletelist", async (string entity, HttpRequest request) =>
        {
            if (Unknown(entity) is { } nf) return nf;
            var key = Store.KeyOf(entity);
            foreach (JObject r in (JArray)await Body(request)) if (key != null) Store.Delete(entity, r.Value<int>(key));
            return Results.Ok();
        });
    }

    /// <summary>The {"meta":…,"data":[…]} reply of one page (page and perpage of <paramref name="p"/>; perpage 0 = all rows).</summary>
    internal static IResult Paged(JObject p, List<JObject> rows)
    {
        int page = Int(p, "page"), perpage = Int(p, "perpage");
        int pages = rows.Count == 0 ? 0 : perpage <= 0 ? 1 : (rows.Count + perpage - 1) / perpage;
        var data = perpage <= 0 ? rows : rows.Skip((Math.Max(page, 1) - 1) * perpage).Take(perpage).ToList();
        return Json(new { meta = new { page, pages, perpage, total = rows.Count, field = Str(p, "field") ?? "", sort = Str(p, "sort") ?? "" }, data });
    }
}
