/*
 * Runs the vendor's controller and access level stores and its group items service on rows seeded
 * straight into the database, and checks both what they return and the messages they put on the
 * vendor's system queue. Each test seeds a controller through SeedControllerAsync, whose record
 * disposes the cleanup object when the test ends. It opens the queue before the call it watches
 * and takes its services from a scope built for an operator key. Queue messages are matched by
 * correlation, key or door reference.
 */
using Flex.Common.Stores;
using Flex.Hardware.Axis.DataObjects;
using Flex.Hardware.Axis.Stores.Abstraction;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// AXIS: the controller store on seeded rows, whose commands go out on the "axis-system"
/// queue through its message queue handler, and the doors of a group's AXIS levels.
/// </summary>
[Collection("api")]
public class DoorVendorAxisTests(ApiHosts hosts)
{
    [Fact]
    public async Task ControllerDownloadGoesOutOnTheAxisQueueAnsweredByItsCorrelation()
    {
        // Disposing the record disposes the controller's cleanup object when the test ends.
        await using var seeded = await SeedControllerAsync();
        var id = seeded.Id;
        // Opened before the download so its command can be awaited by correlation.
        await using var queue = await DoorVendors.QueueAsync(hosts, "axis-system");
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        var store = scope.ServiceProvider.GetRequiredService<IControllerStore>();

        // The returned string is the correlation that the queued message carries in
        // Params.CorrelationId.
        var correlation = await store.DownloadAsync(1, id, new DownloadCommand { Reset = true });

        var message = await queue.NextAsync(p => (string)p["Params"]["CorrelationId"] == correlation);
        // Both the command type and the Reset flag set in the request must arrive.
        Assert.Equal(("Command.Download", true), ((string)message["MessageType"], (bool)message["Params"]["Reset"]));
        // Under site 2 the same controller ID gives null instead of a correlation.
        Assert.Null(await store.DownloadAsync(2, id, new DownloadCommand()));
    }

    [Fact]
    public async Task UpdatedControllerIsStoredAndTheDriverTold()
    {
        await using var seeded = await SeedControllerAsync();
        var (key, id) = (seeded.Key, seeded.Id);
        await using var queue = await DoorVendors.QueueAsync(hosts, "axis-system");
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        var store = scope.ServiceProvider.GetRequiredService<IControllerStore>();
        // A name filter finds exactly the seeded controller before it is changed.
        Assert.Equal(id, Assert.Single(store.GetAll(1, $"Name == \"Axis {id}\"", null)).UniqueKey);

        // Only Description is set in the update.
        var result = await store.UpdateAsync(1, id, new Controller { Description = "Renamed" });

        Assert.Equal(StoreOperationResult.Success, result.Result);
        // The panel update names the controller by its Guid key in string form.
        var message = await queue.NextAsync(p => (string)p["Params"]["UniqueKey"] == key.ToString());
        Assert.Equal("Command.UpdatePanel", (string)message["MessageType"]);
        // The name set at seeding survives an update that gave only a description.
        Assert.Equal(("Renamed", $"Axis {id}"), ((await store.LookupAsync(1, id)).Description, (await store.LookupAsync(1, id)).Name));
    }

    [Fact]
    public async Task GroupMembersAreTheDoorsOfItsAxisLevels()
    {
        await using var seeded = await SeedControllerAsync();
        var (controller, id) = (seeded.Key, seeded.Id);
        // One random number serves as the group ID, as its access level and as the level row's ID,
        // which is how the rows below are chained.
        var (group, groupKey, door) = (Random.Shared.Next(100_000, 900_000), Guid.NewGuid(), Guid.NewGuid());
        await using var rows = new DoorVendors.Seeded(hosts, """
            DELETE FROM dbo."Axis.Levels" WHERE "ID" = @group; DELETE FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group; DELETE FROM dbo."Groups" WHERE "GroupID" = @group;
            """, ("group", group));
        // The chain runs from the group to the group's level with source system 5, then to a level
        // row of the same ID, whose linking row points at door 3 of the seeded controller; the CTE
        // hands the new level's key to that link.
        await hosts.Execute("""
            INSERT INTO dbo."Groups" ("GroupID", "GroupName", "UniqueKey") VALUES (@group, 'Axis test group', @groupKey);
            INSERT INTO dbo."AccessLevelGroup" ("GroupID", "SSPAccessLevel", "SrcSystem") VALUES (@group, @group, 5);
            INSERT INTO dbo."Axis.Doors" ("UniqueKey", "Name", "Description", "Controller", "ID") VALUES (@door, 'Axis test door', 'Axis test door', @controller, 3);
            WITH level AS (INSERT INTO dbo."Axis.Levels" ("UniqueKey", "ID") VALUES (gen_random_uuid(), @group) RETURNING "UniqueKey")
            INSERT INTO dbo."Axis.Levels.Doors" ("UniqueKey", "LevelKey", "DoorKey") SELECT gen_random_uuid(), "UniqueKey", @door FROM level;
            """, ("group", group), ("groupKey", groupKey), ("door", door), ("controller", controller));
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        var store = scope.ServiceProvider.GetRequiredService<IAccessLevelStore>();

        // Members are looked up by the group's Guid key, not its numeric ID.
        var members = store.LookupMembers(groupKey);

        // The address joins the controller ID and the door ID: controller 123456 with door 3 gives
        // "AX123456.D3".
        Assert.Equal((door, $"AX{id}.D3"), (Assert.Single(members.ReturnValue).UniqueKey, members.ReturnValue.Single().Address));
        // A key that matches no group gives NotFound rather than an empty list.
        Assert.Equal(StoreOperationResult.NotFound, store.LookupMembers(Guid.NewGuid()).Result);
    }

    /// <summary>
    /// A door added to a group through the AXIS service is among the group's doors, and removing the
    /// group's doors names that door to the driver.
    /// </summary>
    [Fact]
    public async Task AddedDoorIsAmongTheGroupsDoorsAndItsRemovalNamesIt()
    {
        await using var seeded = await SeedControllerAsync();
        var (door, schedule) = (Guid.NewGuid(), Guid.NewGuid());
        // The group is only built in memory; the cleanup covers level and group rows written under
        // its ID with source system 5.
        var group = new API.DataObjects.AccessLevelGroup { GroupId = Random.Shared.Next(100_000, 900_000), Description = "Axis test group" };
        await using var rows = new DoorVendors.Seeded(hosts, """
            DELETE FROM dbo."Axis.Levels" WHERE "ID" IN (SELECT "SSPAccessLevel" FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 5);
            DELETE FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 5; DELETE FROM dbo."TimeSchedules" WHERE "UniqueKey" = @schedule;
            """, ("group", group.GroupId), ("schedule", schedule));
        // The door hangs on the seeded controller; the time schedule row is skipped on a conflict.
        await hosts.Execute("""
            INSERT INTO dbo."Axis.Doors" ("UniqueKey", "Name", "Description", "Controller", "ID") VALUES (@door, 'Axis test door', 'Axis test door', @controller, 3);
            INSERT INTO dbo."TimeSchedules" ("TimeSchedule", "TimeScheduleSet", "Description", "UniqueKey") VALUES (1, 0, 'Axis hours', @schedule) ON CONFLICT DO NOTHING;
            """, ("door", door), ("controller", seeded.Key), ("schedule", schedule));
        await using var queue = await DoorVendors.QueueAsync(hosts, "axis-system");
        using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
        // ActivatorUtilities fills the service's constructor from the operator's scope.
        var service = ActivatorUtilities.CreateInstance<Flex.Hardware.Axis.Services.AccessLevelGroupItemsService>(scope.ServiceProvider);

        // Adding the one door yields one result.
        Assert.Single(await service.AddItems(group, new[] { new Flex.Hardware.DataObjects.AccessLevelGroupAddItem { UniqueKey = door } }, false));
        Assert.Equal(door, Assert.Single(await service.GetItems(group)).UniqueKey);
        // Deleting the group is what the queue wait below expects to see named.
        await service.Delete(group);

        // The driver is told to drop the door itself (the wait ends in a timeout otherwise).
        await queue.NextAsync(p => (string)p["MessageType"] == "Command.RemoveAccessLevel" && (string)p["Params"]["DoorReferences"]?[0] == door.ToString());
    }

    /// <summary>
    /// Bundles the seeded controller's key and ID with its cleanup so one await using covers them.
    /// </summary>
    private record AxisController(Guid Key, int Id, DoorVendors.Seeded Rows) : IAsyncDisposable
    {
        public ValueTask DisposeAsync() => Rows.DisposeAsync();
    }

    private async Task<AxisController> SeedControllerAsync()
    {
        // The random ID also names the controller, which the name filter and the address checks
        // rely on.
        var (key, id) = (Guid.NewGuid(), Random.Shared.Next(100_000, 900_000));
        await hosts.Execute("""
            INSERT INTO dbo."Axis.Controller" ("UniqueKey", "Name", "Description", "Address", "ID", "PanelType") VALUES (@key, @name, 'Axis test controller', 'http://127.0.0.1', @id, 1)
            """, ("key", key), ("name", $"Axis {id}"), ("id", id));
        // The cleanup removes the level links of the controller's doors first, then the doors,
        // then the controller itself, children before the rows they point to.
        return new AxisController(key, id, new DoorVendors.Seeded(hosts, """
            DELETE FROM dbo."Axis.Levels.Doors" WHERE "DoorKey" IN (SELECT "UniqueKey" FROM dbo."Axis.Doors" WHERE "Controller" = @key);
            DELETE FROM dbo."Axis.Doors" WHERE "Controller" = @key; DELETE FROM dbo."Axis.Controller" WHERE "UniqueKey" = @key;
            """, ("key", key)));
    }
}
