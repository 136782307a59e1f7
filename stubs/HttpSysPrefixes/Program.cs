// Stand-in for the HTTP.sys URL prefixes (Windows) that let Flex v2, Flex Identity, Flex Reports and
// Flex Tac share one port: one front that hands each path prefix on to the host that owns it, with
// the path unchanged, as HTTP.sys does. The prefixes and hosts are in appsettings.json.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddReverseProxy().LoadFromConfig(builder.Configuration.GetSection("ReverseProxy"));

var app = builder.Build();
app.MapReverseProxy();
app.Run();
