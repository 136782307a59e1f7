// Stand-in for the "Companion" desktop service (a device host: badge printers and card readers) that
// the client calls at localhost:47926. It answers with its status, keeps the configuration the client
// saves, lists one printer of its own and, on its signalr/badging hub, draws badge previews and
// reports a print's progress without printing.
using CompanionStandIn;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors();
builder.Services.AddSingleton<Companion>();
builder.Services.AddSignalR().AddNewtonsoftJsonProtocol();

var app = builder.Build();
// The client's pages come from another origin (the front or Flex.Api) and call with credentials.
app.UseCors(p => p.SetIsOriginAllowed(_ => true).AllowAnyHeader().AllowAnyMethod().AllowCredentials());

app.MapGet("/companion/status", (Companion companion) => Companion.Success(companion.Status()));
app.MapGet("/companion/config", (Companion companion) => Companion.Success(companion.Config));
app.MapPost("/companion/config", async (Companion companion, HttpRequest request) =>
{
    using var reader = new StreamReader(request.Body);
    companion.Config = JObject.Parse(await reader.ReadToEndAsync());
    return Companion.Success(companion.Config);
});
// The real Companion signs in to the authority here; the stand-in takes note of the authority.
app.MapGet("/companion/login", (Companion companion, string authority) =>
{
    companion.Authority = authority;
    return Results.Content($"<p>Flex Companion now works with {System.Net.WebUtility.HtmlEncode(authority)}. You can close this page.</p>", "text/html");
});
app.MapGet("/badging/printers", () => Companion.Success(new[] { Companion.PrinterName }));
app.MapHub<BadgingHub>("/signalr/badging");

app.Run();
