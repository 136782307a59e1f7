using System.Runtime.CompilerServices;
using System.Security.Claims;
using Flex.Hardware.Services;
using Flex.Hardware.Services.Abstractions;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using MQTTnet.Extensions.ManagedClient;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// What the door vendors' tests share: a recording subscriber of a vendor's queue once the host's
/// relay listens, the host's services in a scope of their own, and a vendor service made as the
/// host makes it with the hardware core's filtering.
/// </summary>
internal static class DoorVendors
{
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

    public static async Task PublishAsync(ApiHosts hosts, INotification notification)
    {
        using var scope = hosts.Services.CreateScope();
        await scope.ServiceProvider.GetRequiredService<IMediator>().Publish(notification);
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

    /// <summary>
    /// A vendor's service of the scope, given the hardware core's filtering.
    /// </summary>
    public static T Create<T>(IServiceScope scope)
    {
        var filtering = ActivatorUtilities.CreateInstance<Filtering>(scope.ServiceProvider);
        return ActivatorUtilities.CreateInstance<T>(scope.ServiceProvider, filtering);
    }
}

/// <summary>
/// The door vendors' tree builders keep their licence check: without a licence file their branch of
/// the tree stays empty, whatever doors the database holds.
/// </summary>
[Collection("api")]
public class DoorVendorTreeTests(ApiHosts hosts)
{
    [Theory]
    [InlineData(typeof(Flex.Hardware.Engage.Services.TreeBuilderService))]
    [InlineData(typeof(Flex.Hardware.Isonas.Services.TreeBuilderService))]
    [InlineData(typeof(Flex.Hardware.Axis.Services.TreeBuilderService))]
    [InlineData(typeof(Flex.Hardware.Assa.Services.TreeBuilderService))]
    public async Task TreeBuilderGivesNoBranchWithoutALicence(Type builder)
    {
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        var service = (ITreeBuilderService)ActivatorUtilities.CreateInstance(scope.ServiceProvider, builder, ActivatorUtilities.CreateInstance<Filtering>(scope.ServiceProvider));

        Assert.Empty(await service.BuildTreeAsync(new HashSet<string>(), false, "", Guid.Empty, new QueryCollection()));
    }
}
