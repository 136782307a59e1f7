using System.Text.Json;
using App.Metrics;
using Flex.Metrics.Services.Abstractions;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The metrics as Flex.Api registers them: a flush of the reporters sends the snapshot to the
/// clients of the system hub and keeps it in the metrics cache.
/// </summary>
[Collection("api")]
public class MetricsTests(ApiHosts hosts)
{
    [Fact]
    public async Task TheReporterSendsTheMetricsToTheSystemHub()
    {
        await using var hub = hosts.SystemHub(hosts.Api);
        var received = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        hub.On<JsonElement>("OnMetrics", p => received.TrySetResult(p));
        await hub.StartAsync();
        // A request is timed by the tracking middleware, so the snapshot has a context.
        await hosts.Api.GetAsync("/api/v2/settings/global");

        await Task.WhenAll(hosts.Services.GetRequiredService<IMetricsRoot>().ReportRunner.RunAllAsync());

        var snapshot = await received.Task.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Contains(snapshot.GetProperty("contexts").EnumerateArray(), p => p.GetProperty("context").GetString() == "Application.HttpRequests");
        Assert.Contains(hosts.Services.GetRequiredService<IMetricCache>().Cache, p => p.Name == "Application.HttpRequests" && p.Timers.Any(t => t.Name.StartsWith("Transactions")));
    }
}
