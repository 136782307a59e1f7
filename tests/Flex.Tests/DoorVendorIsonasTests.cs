/*
 * Covers the Isonas door vendor from the API to the isonas-system queue, and its tree builder.
 * Each queue test seeds one Isonas.Controller row at a random site number through SeedAsync and
 * subscribes before it calls a route. It then waits for the message whose Params.Site is that
 * number. Disposing the IsonasDoor deletes the row by its UniqueKey. The tree test needs no rows:
 * it calls TreeBuilderService in an operator scope with controllers built in memory.
 */
using System.Net.Http.Json;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Isonas.Services;
using Npgsql;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Door = Flex.Hardware.Isonas.TreeBuilder.Door;
using IsonasController = Flex.EntityFrameworkCore.IsonasController;

namespace Flex.Tests;

/// <summary>
/// Isonas: door commands and the client's maintenance routes on the "isonas-system" queue,
/// and its tree of doors.
/// </summary>
[Collection("api")]
public class DoorVendorIsonasTests(ApiHosts hosts)
{
    /// <summary>
    /// Isonas messages carry the controller's ID (1 from SeedAsync) as UniqueKey rather than its
    /// GUID, so the tests match them on the random site instead.
    /// </summary>
    [Theory]
    [InlineData("Locked", "Command.LockDoor")]
    [InlineData("unlock", "Command.UnlockDoor")]
    [InlineData("cardonly", "Command.CardOnlyMode")]
    [InlineData("removelockdown", "Command.RemoveLockDown")]
    public async Task DoorModeGoesOutOnTheIsonasQueue(string mode, string command)
    {
        await using var door = await SeedAsync();
        var (key, site) = (door.Key, door.Site);
        await using var queue = await DoorVendors.QueueAsync(hosts, "isonas-system");

        await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsJsonAsync($"/api/v2/hardware/door/{key}/mode", mode));

        // The int? cast turns a message without a Site into null, so it is skipped rather than
        // failing the cast.
        var message = await queue.NextAsync(p => (int?)p["Params"]["Site"] == site);
        Assert.Equal(command, (string)message["MessageType"]);
        Assert.Equal(1, (int)message["Params"]["UniqueKey"]);
    }

    [Fact]
    public async Task RebootRouteGoesOutOnTheIsonasQueue()
    {
        await using var door = await SeedAsync();
        var (key, site) = (door.Key, door.Site);
        await using var queue = await DoorVendors.QueueAsync(hosts, "isonas-system");

        // The reboot route is posted with no body.
        await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsync($"/api/v2/hardware/isonas/door/{key}/reboot", null));

        Assert.Equal("Command.RebootController", (string)(await queue.NextAsync(p => (int?)p["Params"]["Site"] == site))["MessageType"]);
    }

    [Fact]
    public async Task DecommissionedDoorIsToldAndMarked()
    {
        await using var door = await SeedAsync();
        var (key, site) = (door.Key, door.Site);
        await using var queue = await DoorVendors.QueueAsync(hosts, "isonas-system");

        // The flag true is posted as the JSON body, and the route must answer true.
        Assert.True((await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsJsonAsync($"/api/v2/hardware/isonas/door/{key}/decommission", true))).GetBoolean());

        var message = await queue.NextAsync(p => (int?)p["Params"]["Site"] == site);
        Assert.Equal(("Command.DecommissionDoor", true), ((string)message["MessageType"], (bool)message["Params"]["Decommission"]));
        // The mark is checked in the database itself: the controller's DeCommissioned column must
        // hold 1 after the call.
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand("""SELECT "DeCommissioned" FROM dbo."Isonas.Controller" WHERE "UniqueKey" = @key""", connection);
        command.Parameters.AddWithValue("key", key);
        Assert.Equal(1, await command.ExecuteScalarAsync());
    }

    /// <summary>
    /// Behind its licence check: the enabled doors that the operator's filtering allows, under a
    /// driver while the filter takes one, or flat; none for another hardware type.
    /// </summary>
    [Fact]
    public async Task TreeHoldsTheAllowedEnabledDoorsThatTheFilterTakes()
    {
        // The operator scope lets the service run as the door vendors' operator without an HTTP
        // request.
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        var service = ActivatorUtilities.CreateInstance<TreeBuilderService>(scope.ServiceProvider);
        // Both controllers are at site 1 and only the lobby's key is allowed, so the dock must be
        // filtered out.
        IsonasController lobby = new() { Site = 1, ID = 1, Name = "Lobby", UniqueKey = Guid.NewGuid() }, dock = new() { Site = 1, ID = 2, Name = "Dock", UniqueKey = Guid.NewGuid() };
        var allowed = new[] { new FilteredItem { UniqueKey = lobby.UniqueKey } };

        var doors = await service.FilterDoorsAsync(new[] { lobby, dock }, allowed, Guid.Empty, null);

        // The one door left is the lobby; from its Site 1 and ID 1 its address reads 1.IS.D1.
        Assert.Equal("1.IS.D1", Assert.Single(doors).Address);
        // With the filter term lob and an empty type, the door comes back under a single driver
        // node. With type 9:door and the last argument true, it comes back as the tree's only
        // node.
        var driver = Assert.IsType<Flex.Hardware.Isonas.TreeBuilder.Driver>(Assert.Single(service.BuildTree(doors, new HashSet<string> { "lob" }, "", false)));
        Assert.Single(driver.Items);
        Assert.IsType<Door>(Assert.Single(service.BuildTree(doors, new HashSet<string> { "lob" }, "9:door", true)));
        // The term dock only matches the controller FilterDoorsAsync already dropped, so the tree
        // is empty.
        Assert.Empty(service.BuildTree(doors, new HashSet<string> { "dock" }, "", false));
        // Even with no filter terms, the type 0:door gives an empty tree.
        Assert.Empty(service.BuildTree(doors, new HashSet<string>(), "0:door", false));
    }

    private record IsonasDoor(Guid Key, int Site, DoorVendors.Seeded Rows) : IAsyncDisposable
    {
        public ValueTask DisposeAsync() => Rows.DisposeAsync();
    }

    private async Task<IsonasDoor> SeedAsync()
    {
        // The site number, in 100000..899999, keeps this controller's messages apart from other
        // tests' messages.
        var (key, site) = (Guid.NewGuid(), Random.Shared.Next(100_000, 900_000));
        await hosts.Execute("""
            INSERT INTO dbo."Isonas.Controller" ("Site", "ID", "Name", "Description", strike_time, ip_packet_timeout, "UniqueKey")
            VALUES (@site, 1, 'Isonas test door', 'Isonas test door', 5, 0, @key)
            """, ("site", site), ("key", key));
        // Cleanup deletes by UniqueKey, so only this test's controller is removed.
        return new IsonasDoor(key, site, new DoorVendors.Seeded(hosts, """DELETE FROM dbo."Isonas.Controller" WHERE "UniqueKey" = @key""", ("key", key)));
    }
}
