// Stand-in for the three outside services the app calls: the login and password reset service
// (QuareVio/Lib/UserHelpers.cs), the licence info service (Controllers/UserAuth/LicenseService.cs)
// and the company's data webservice (Controllers/RestService.cs). One port serves all three, routed
// by path, on 127.0.0.1 only; every answer comes from the data file or from what was posted.
// Usage: Servers [--port 5101] [--data-file path]   (port 0 picks a free port; the address is printed)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

string Arg(string name, string fallback) => Array.IndexOf(args, name) is int i && i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;

var data = JsonNode.Parse(File.ReadAllText(Arg("--data-file", Path.Combine(AppContext.BaseDirectory, "data.json")))).AsObject();
var users = data["users"].AsArray().Select(u => u.AsObject()).ToList();
var domains = data["domains"].AsObject();
var committed = new List<JsonNode>();

// The app lets its demo user in on any licence answer (LoginItemExtensions.IsDemoUser): with it the licence check would not hold.
if (users.Any(u => (string)u["username"] == "as_demo"))
    throw new InvalidOperationException("Der Demo-Benutzer as_demo umginge die Lizenzprüfung und ist in der Datendatei nicht erlaubt.");

var plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult Json(object value, int status = 200) => Results.Json(value, plain, statusCode: status);
IResult Error(int status, string message) => Results.Text(message, statusCode: status);
bool Same(JsonNode node, string text) => string.Equals((string)node, text, StringComparison.OrdinalIgnoreCase);
JsonObject FindUser(string name, string password) => users.FirstOrDefault(u => Same(u["username"], name) && (string)u["password"] == password);
async Task<JsonNode> Body(HttpRequest request) => await JsonNode.ParseAsync(request.Body) ?? throw new JsonException("Leerer Inhalt");

// Data service calls: Basic auth with the user's login, and the domain must be one of the user's.
IResult Authorize(HttpRequest request, string domain, out JsonObject domainData)
{
    domainData = null;
    string auth = request.Headers.Authorization;
    string pair = auth != null && auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : "";
    var user = pair.Contains(':') ? FindUser(pair.Substring(0, pair.IndexOf(':')), pair.Substring(pair.IndexOf(':') + 1)) : null;
    if (user == null)
    {
        request.HttpContext.Response.Headers.WWWAuthenticate = "Basic realm=\"webapi\"";
        return Error(401, "Anmeldung erforderlich.");
    }
    if (!user["domains"].AsArray().Any(d => (string)d == domain))
        return Error(403, $"Keine Berechtigung für die Domäne {domain}.");
    domainData = domains[domain] as JsonObject;
    return domainData == null ? Error(404, $"Domäne {domain} unbekannt.") : null;
}

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{Arg("--port", "5101")}");
var app = builder.Build();

// A body that is no JSON, or a broken Basic header, is the client's fault.
app.Use(async (context, next) =>
{
    try { await next(); }
    catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is InvalidOperationException)
    {
        context.Response.StatusCode = 400;
        await context.Response.WriteAsync(ex.Message);
    }
});

app.MapPost("/authentication/login", async (HttpRequest request) =>
{
    var body = await Body(request);
    var user = FindUser((string)body["username"], (string)body["password"]);
    if (user == null)
        return Json(new { data = (object)null, result = "Benutzername oder Passwort falsch.", isSuccess = false });
    return Json(new
    {
        data = new
        {
            username = (string)user["username"],
            email = (string)user["email"],
            prename = (string)user["prename"],
            name = (string)user["name"],
            adrnr = (int)user["adrnr"],
            dblibWebSrvcURI = (string)user["dblibWebSrvcURI"],
            domains = user["domains"].AsArray().Select(d => new { Name = (string)d }),
            guid = user["guid"]
        },
        result = "Anmeldung erfolgreich.",
        isSuccess = true
    });
});

app.MapPost("/authentication/PWResetRequest", async (HttpRequest request) =>
{
    string nameOrEmail = (string)(await Body(request))["userName_or_email"];
    var user = users.FirstOrDefault(u => Same(u["username"], nameOrEmail) || Same(u["email"], nameOrEmail));
    if (user == null)
        return Json(new { result = "Benutzer oder E-Mail-Adresse unbekannt.", isSuccess = false });
    Console.WriteLine($"Passwort-Reset für {user["username"]}: E-Mail an {user["email"]}");
    return Json(new { result = $"Eine E-Mail zum Zurücksetzen wurde an {user["email"]} gesendet.", isSuccess = true });
});

// The check of a saved login (UserAuthService) sends no guid (`{kundenNr}//Licenseinfos`): the customer number then names the user.
app.MapGet("/workspace/{kundenNr}/{**rest}", (string kundenNr, string rest) =>
{
    if (!rest.EndsWith("/Licenseinfos"))
        return Error(404, "Unbekannter Pfad.");
    var guid = rest.Substring(0, rest.Length - "/Licenseinfos".Length);
    var user = users.FirstOrDefault(u => u["adrnr"].ToString() == kundenNr && (guid == "" || u["guid"].AsArray().Any(g => (string)g == guid)));
    if (user == null)
        return Json(new { data = (object)null, result = "Kunde oder Benutzer unbekannt.", isSuccess = false }, 404);
    // This licence server holds no app licences: the user is known and licensed for no app, so the app refuses the login.
    return Json(new
    {
        data = new { appIDs = new object[0], extLicenseData = new object[0], ignoreAppLicenses = false, ignoreDataLicenses = false },
        result = $"Keine App-Lizenz für {user["username"]}.",
        isSuccess = true
    });
});

app.MapGet("/webapi/version", () => Json(data["version"]));

app.MapGet("/webapi/{domain}", (HttpRequest request, string domain) =>
{
    string function = request.Query["sFunction"];
    return Authorize(request, domain, out var domainData)
        ?? (function != null && domainData[function] is JsonNode list ? Json(list) : Error(400, $"Unbekannte sFunction: {function}"));
});

app.MapPost("/webapi/{domain}", async (HttpRequest request, string domain) =>
{
    if (Authorize(request, domain, out _) is IResult error)
        return error;
    if (request.Query["sFunction"] != "LEISTUNG_COMMIT_RAPPORTS")
        return Error(400, $"Unbekannte sFunction: {request.Query["sFunction"]}");
    var rapports = (await Body(request)).AsArray();
    var valid = new List<int>();
    foreach (var rapport in rapports)
    {
        valid.Add((int)rapport["Id"]);
        lock (committed)
            committed.Add(rapport);
        Console.WriteLine($"Rapport {rapport["Id"]} übernommen ({domain}): {rapport.ToJsonString(plain)}");
    }
    return Json(new { StatusCode = 0, StatusMessage = $"{valid.Count} Rapport(e) übernommen.", ValidRapports = valid });
});

await app.StartAsync();
Console.WriteLine("Servers hören auf " + string.Join(", ", app.Urls));
await app.WaitForShutdownAsync();
