// Stand-in for the ZenvoNo REST back end (replacement, in-memory): Kestrel on 127.0.0.1, token check, JSON helpers
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvoNo.Backend;

public sealed partial class BackendServer : IAsyncDisposable
{
    readonly WebApplication app;
    readonly TimeSpan tokenLifetime;
    readonly ConcurrentDictionary<string, DateTime> tokens = new();

    public Store Store { get; }
    public string BaseUrl { get; private set; }

    BackendServer(string seedJson, TimeSpan tokenLifetime)
    {
        Store = new Store(seedJson);
        this.tokenLifetime = tokenLifetime;
        app = LoopbackApp();
        app.Use(async (ctx, next) =>
        {
            if (!ctx.Request.Path.Equals("/api/api/login", StringComparison.OrdinalIgnoreCase) && !ctx.Request.Path.Equals("/api/api/forgotpassword", StringComparison.OrdinalIgnoreCase)
                && !(tokens.TryGetValue(ctx.Request.Headers["token"].ToString(), out var expiry) && expiry > DateTime.UtcNow))
            {
                await Json(new { Message = "Token expired or invalid." }, 401).ExecuteAsync(ctx);
                return;
            }
            try { await next(); }
            catch (Exception e) when (!ctx.Response.HasStarted)
            {
                await Json(new { Message = e.Message }, 400).ExecuteAsync(ctx);
            }
        });
        var api = app.MapGroup("/api/api");
        MapLogin(api);
        MapForgotPassword(api);
        MapCrud(api);
        MapSorter(api);
        MapTasks(api);
        MapDashboard(api);
        MapLegacy(api);
        MapFlow(api);
    }

    public static async Task<BackendServer> StartAsync(string seedPath = null, TimeSpan? tokenLifetime = null)
    {
        var server = new BackendServer(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")), tokenLifetime ?? TimeSpan.FromHours(8));
        server.BaseUrl = await StartedAt(server.app) + "/api/api/";
        return server;
    }

    // A web app served by Kestrel on 127.0.0.1 at a free port, without logging; and, once started, its address.
    internal static WebApplication LoopbackApp()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0));
        return builder.Build();
    }

    internal static async Task<string> StartedAt(WebApplication app)
    {
        await app.StartAsync();
        return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }

    internal static IResult Json(object value, int status = 200) =>
        Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

    internal static IResult NotFound() => Json(new { Message = "Not found." }, 404);

    internal static string Iso(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    internal static async Task<JToken> Body(HttpRequest request)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JToken>(text, Store.Json);
    }

    internal static string Str(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase)?.ToString();

    internal static int Int(JObject o, string name) => int.TryParse(Str(o, name), CultureInfo.InvariantCulture, out var i) ? i : 0;

    /// <summary>The URL-decoded rest of the raw request path after <paramref name="marker"/> (e.g. "/listwhere/").</summary>
    internal static string Tail(HttpContext ctx, string marker)
    {
        var raw = ctx.Features.Get<IHttpRequestFeature>().RawTarget;
        raw = raw.Split('?')[0];
        var i = raw.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
        return i < 0 ? "" : Uri.UnescapeDataString(raw[(i + marker.Length)..]);
    }
}
