using System.Runtime.CompilerServices;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet.Extensions.ManagedClient;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// What the door vendors' tests share: a recording subscriber of a vendor's queue once the host's
/// relay listens, and an operator of their own, signed in or as a request's scope.
/// </summary>
internal static class DoorVendors
{
    /// <summary>
    /// Rows a test seeded, deleted when it ends: the vendors' handlers reach every controller the
    /// database holds (a credential download goes to each Isonas controller).
    /// </summary>
    public sealed class Seeded(ApiHosts hosts, string delete, params (string Name, object Value)[] parameters) : IAsyncDisposable
    {
        public ValueTask DisposeAsync() => new(hosts.Execute(delete, parameters));
    }

    /// <summary>
    /// Subscribes to the queue once the host's client (which hands the queued commands on) is connected.
    /// </summary>
    public static async Task<RelayTests.Subscriber> QueueAsync(ApiHosts hosts, string queue)
    {
        var client = hosts.Services.GetRequiredService<IManagedMqttClient>();
        for (var i = 0; i < 100 && !client.IsConnected; i++)
            await Task.Delay(100);
        return await RelayTests.SubscribeAsync(queue);
    }

    private static readonly ConditionalWeakTable<ApiHosts, Task<(HttpClient Api, Guid Key)>> Operators = new();

    /// <summary>
    /// The door vendors' own operator of the hosts' profile (every right), so that their audits are
    /// apart from those of the other tests: signed in for the API, and its key for a scope.
    /// </summary>
    private static Task<(HttpClient Api, Guid Key)> OperatorAsync(ApiHosts hosts) => Operators.GetValue(hosts, async h =>
    {
        var key = Guid.NewGuid();
        await h.Execute("""
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @name, @profile, '', false, 1)
            """, ("key", key), ("name", "doors-" + key.ToString("N")[..10]), ("profile", h.Profile));
        return (await h.NewOperatorAsync(), key);
    });

    public static async Task<HttpClient> ApiAsync(ApiHosts hosts) => (await OperatorAsync(hosts)).Api;

    public static async Task<Guid> OperatorKeyAsync(ApiHosts hosts) => (await OperatorAsync(hosts)).Key;

    /// <summary>
    /// A scope of the host as a request of the operator holds it (set here, not in an async method,
    /// so that the request stays the caller's).
    /// </summary>
    public static IServiceScope OperatorScope(ApiHosts hosts, Guid key)
    {
        var scope = hosts.Services.CreateScope();
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
        {
            RequestServices = scope.ServiceProvider,
            User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.NameIdentifier, key.ToString()) }, "test"))
        };
        return scope;
    }
}

/// <summary>
/// The door vendors' tree builders keep their licence check: without a licence file their branch of
/// the hardware tree stays empty, whatever doors the database holds.
/// </summary>
[Collection("api")]
public class DoorVendorTreeTests(ApiHosts hosts)
{
    [Fact]
    public async Task TreeHasNoDoorVendorBranchWithoutALicence()
    {
        var name = "tree-" + Guid.NewGuid().ToString("N")[..10];
        await using var seeded = new DoorVendors.Seeded(hosts, """
            DELETE FROM dbo."Isonas.Controller" WHERE "Name" = @name; DELETE FROM dbo."Axis.Controller" WHERE "Name" = @name;
            DELETE FROM dbo."DSR.DSR" WHERE "Description" = @name; DELETE FROM dbo."Engage.Sites" WHERE "SiteName" = @name;
            """, ("name", name));
        await hosts.Execute("""
            INSERT INTO dbo."Isonas.Controller" ("Site", "ID", "Name", "Description", ip_packet_timeout) VALUES (1, @id, @name, @name, 0);
            INSERT INTO dbo."Axis.Controller" ("UniqueKey", "Name", "Description", "ID") VALUES (gen_random_uuid(), @name, @name, @id);
            INSERT INTO dbo."DSR.DSR" ("Description", "Status", "Version") VALUES (@name, 0, '1.0');
            INSERT INTO dbo."Engage.Sites" ("SiteNumber", "SiteKey", "SiteName", "SiteReference") VALUES (@id, 'tree', @name, @name);
            """, ("id", Random.Shared.Next(100_000, 900_000)), ("name", name));

        var tree = await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).GetAsync($"/api/v2/hardware/tree?filter={name}"));

        Assert.Empty(tree.EnumerateArray());
    }
}
