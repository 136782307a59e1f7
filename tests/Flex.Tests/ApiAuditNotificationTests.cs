/*
 * Connects to the system hub as the test operator and creates a cardholder through the API. The
 * audit of that change must then be pushed to the hub within 20 seconds.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiAuditNotificationTests(ApiHosts hosts)
{
    [Fact]
    public async Task AnAuditedChangeIsPushedToTheSystemHub()
    {
        await using var hub = hosts.SystemHub(hosts.Api);
        var pushed = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        hub.On<JsonElement>("OnAudit", audit =>
        {
            // Audits of other operators can arrive on the same hub and are ignored.
            if (audit.GetProperty("operatorName").GetString() == hosts.Profile) pushed.TrySetResult(audit);
        });
        // The connection is started before the change, so the push cannot be missed.
        await hub.StartAsync();

        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ada", lastName = "Pushed" }));
        var audit = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(20));
        // The pushed audit must carry at least one detail.
        Assert.True(audit.GetProperty("detailCount").GetInt32() > 0);
    }
}
