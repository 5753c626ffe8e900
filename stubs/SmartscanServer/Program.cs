// Stand-in for the Smartscan server, for running and testing the app here (not the real server).
// Endpoints: PerformUserLogon, TenantId, DefaultScope upload/download, document upload (shared/DESIGN.md,
// stubs/SmartscanServer). Every call except PerformUserLogon needs HTTP Basic credentials (401 otherwise).
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using SmartscanServer;

var builder = WebApplication.CreateBuilder(args);
var dbPath = builder.Configuration["SMARTSCAN_SERVER_DB"];
if (string.IsNullOrWhiteSpace(dbPath))
    dbPath = Path.Combine(AppContext.BaseDirectory, "smartscan-server.db");
var store = new Store(Path.GetFullPath(dbPath), Path.Combine(AppContext.BaseDirectory, "seed.json"));
var app = builder.Build();

const string Json = "application/json; charset=utf-8";

// The user of the Basic credentials, or null (the caller then answers 401).
JsonObject Caller(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        return null;
    string pair;
    try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
    catch (FormatException) { return null; }
    var colon = pair.IndexOf(':');
    return colon < 0 ? null : store.FindUser(pair.Substring(0, colon), pair.Substring(colon + 1));
}

IResult Unauthorized(HttpContext context)
{
    context.Response.Headers.WWWAuthenticate = "Basic realm=\"Smartscan\"";
    return Results.StatusCode(StatusCodes.Status401Unauthorized);
}

app.MapGet("/", () => Results.Text("Smartscan server stand-in\n"));

app.MapGet("/Api/Security/PerformUserLogon", (HttpContext context) =>
{
    var query = context.Request.Query;
    var user = store.FindUser(query["username"].ToString(), query["password"].ToString());
    return Results.Content(user != null ? user.ToJsonString(Store.JsonOut) : "{\"UserName\":\"anonymousUser\"}", Json);
});

app.MapGet("/Api/Security/TenantId", (HttpContext context) =>
{
    var user = Caller(context.Request);
    return user == null ? Unauthorized(context) : Results.Content(Store.TenantOf(user).ToString(), Json);
});

app.MapPost("/DefaultScope/upload", async (HttpContext context) =>
{
    var user = Caller(context.Request);
    if (user == null)
        return Unauthorized(context);
    var body = await ReadJson(context.Request);
    if (body?["changes"] is not JsonArray changes)
        return Results.BadRequest("expected {\"changes\":[...]}");
    var applied = store.Upload(Store.TenantOf(user), changes);
    return Results.Content(new JsonObject { ["applied"] = applied, ["conflicts"] = 0 }.ToJsonString(), Json);
});

app.MapPost("/DefaultScope/download", async (HttpContext context) =>
{
    var user = Caller(context.Request);
    if (user == null)
        return Unauthorized(context);
    var body = await ReadJson(context.Request);
    long anchor = 0;
    var text = body?["anchor"]?.ToString();
    if (!string.IsNullOrEmpty(text) && !long.TryParse(text, out anchor))
        return Results.BadRequest("bad anchor");
    return Results.Content(store.Download(Store.TenantOf(user), anchor), Json);
});

app.MapPost("/Api/Documents/Upload", async (HttpContext context) =>
{
    var user = Caller(context.Request);
    if (user == null)
        return Unauthorized(context);
    var name = Path.GetFileName(context.Request.Query["fileName"].ToString());
    if (string.IsNullOrWhiteSpace(name) || name == "." || name == "..")
        return Results.BadRequest("fileName required");
    var folder = Path.Combine(store.FilesFolder, Store.TenantOf(user).ToString());
    Directory.CreateDirectory(folder);
    using (var file = File.Create(Path.Combine(folder, name)))
        await context.Request.Body.CopyToAsync(file);
    return Results.Ok();
});

app.Run();

static async Task<JsonNode> ReadJson(HttpRequest request)
{
    try { return await JsonNode.ParseAsync(request.Body); }
    catch (System.Text.Json.JsonException) { return null; }
}
