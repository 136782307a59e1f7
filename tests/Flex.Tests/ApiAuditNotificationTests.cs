using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiAuditNotificationTests(ApiHosts hosts)
{
    [Fact]
    public async Task AnAuditedChangeIsPushedToTheSystemHub()
    {
        var server = (TestServer)hosts.Services.GetRequiredService<IServer>();
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(server.BaseAddress, "signalr/api/v2/system"), p =>
        {
            p.Transports = HttpTransportType.LongPolling;
            p.HttpMessageHandlerFactory = _ => server.CreateHandler();
            p.AccessTokenProvider = () => Task.FromResult(hosts.Api.DefaultRequestHeaders.Authorization!.Parameter);
        }).Build();
        var pushed = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        hub.On<JsonElement>("OnAudit", audit =>
        {
            if (audit.GetProperty("operatorName").GetString() == hosts.Profile) pushed.TrySetResult(audit);
        });
        await hub.StartAsync();

        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ada", lastName = "Pushed" }));
        var audit = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.True(audit.GetProperty("detailCount").GetInt32() > 0);
    }
}
