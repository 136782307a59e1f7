/*
 * Covers the Engage door vendor from the API and its services down to the engage-system queue.
 * Each test except the unknown-door test gets its own site, gateway and door from SeedAsync, with
 * a random site number. Queue tests subscribe through DoorVendors.QueueAsync before they call a
 * route, then wait for the message whose Params.UniqueKey (or first DoorReferences entry) matches
 * the seeded key or site reference. Disposing the EngageDoor deletes every row of that site
 * number. The access level tests call AccessLevelGroupItemsService directly, either in an operator
 * scope or in a plain host scope.
 */
using System.Net;
using System.Net.Http.Json;
using Flex.Common.Validation;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Engage.Services;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// Engage: door commands and requests on the "engage-system" queue, the group's doors of its
/// levels, and the time schedule rules of its items.
/// </summary>
[Collection("api")]
public class DoorVendorEngageTests(ApiHosts hosts)
{
    /// <summary>
    /// The modes are given in mixed case and don't always echo the command's name: for example,
    /// lockcardonly must come out as Command.LockDoor. Each message must also carry the seeded site
    /// number.
    /// </summary>
    [Theory]
    [InlineData("lockcardonly", "Command.LockDoor")]
    [InlineData("Unlocked", "Command.UnlockDoor")]
    [InlineData("lockdown", "Command.LockDown")]
    [InlineData("removelockdown", "Command.RemoveLockDown")]
    public async Task DoorModeGoesOutOnTheEngageQueue(string mode, string command)
    {
        // await using deletes the seeded rows when the test ends, even when an assertion throws
        // first.
        await using var door = await SeedAsync();
        await using var queue = await DoorVendors.QueueAsync(hosts, "engage-system");

        await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsJsonAsync($"/api/v2/hardware/door/{door.Key}/mode", mode));

        // The message is picked out by the door's key rather than taken as the next one, so other
        // messages on the queue are passed over.
        var message = await queue.NextAsync(p => (string)p["Params"]["UniqueKey"] == door.Key.ToString());
        Assert.Equal(command, (string)message["MessageType"]);
        Assert.Equal(door.Site, (int)message["Params"]["Site"]);
    }

    /// <summary>
    /// The momentary unlock is posted with no body, so the duration has to come from the door row:
    /// SeedAsync gives it MaxStrike 7, the value asserted below.
    /// </summary>
    [Fact]
    public async Task MomentaryUnlockTakesTheDoorsStrikeTime()
    {
        await using var door = await SeedAsync();
        await using var queue = await DoorVendors.QueueAsync(hosts, "engage-system");

        await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsync($"/api/v2/hardware/door/{door.Key}/momentaryunlock", null));

        var message = await queue.NextAsync(p => (string)p["Params"]["UniqueKey"] == door.Key.ToString());
        Assert.Equal("Command.MomentaryUnlock", (string)message["MessageType"]);
        Assert.Equal(7, (int)message["Params"]["Duration"]);
    }

    /// <summary>
    /// The client's routes: a door's download as the client names it, a gateway's firmware (found by
    /// its device reference) and its site's status (sent to the site reference, as a door's download of all is).
    /// </summary>
    [Theory]
    [InlineData("door", "download", "doorSettings", "Command.DownloadDoorSettings")]
    [InlineData("door", "download", "timeSchedules", "Command.DownloadTimeSchedules")]
    [InlineData("door", "download", "all", "Command.RefreshSiteStatus")]
    [InlineData("gateway", "updatelockfirmware", null, "Command.UpgradeFirmware")]
    [InlineData("gateway", "refreshsitestatus", null, "Command.RefreshSiteStatus")]
    public async Task ClientRouteSendsItsRequestOnTheEngageQueue(string item, string action, string body, string command)
    {
        await using var door = await SeedAsync();
        // Door routes name the door by its key and gateway routes name the gateway by its key;
        // SeedAsync also stores each key as that device's DeviceReference.
        var key = item == "door" ? door.Key : door.Gateway;
        await using var queue = await DoorVendors.QueueAsync(hosts, "engage-system");

        // The body is the download name as a JSON string for the door rows and JSON null for the
        // gateway rows.
        await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).PostAsJsonAsync($"/api/v2/hardware/engage/{item}/{key}/{action}", body));

        // RefreshSiteStatus is addressed to the site reference, whether it comes from a door's
        // download of all or from the gateway route; every other command is addressed to the key
        // used in the route. For example, the all row waits for UniqueKey equal to SiteReference,
        // not the door key.
        var reference = command == "Command.RefreshSiteStatus" ? door.SiteReference : key.ToString();
        var message = await queue.NextAsync(p => (string)p["Params"]["UniqueKey"] == reference);
        Assert.Equal(command, (string)message["MessageType"]);
        // Only the firmware request has its flags checked: lock firmware on, gateway firmware off.
        if (action == "updatelockfirmware")
            Assert.Equal((true, false), ((bool)message["Params"]["UpdateLockFirmware"], (bool)message["Params"]["UpdateGatewayFirmware"]));
    }

    [Fact]
    public async Task UnknownDoorIsNotFound()
    {
        // A fresh random key names no door row, so the download route must answer 404.
        var response = await (await DoorVendors.ApiAsync(hosts)).PostAsJsonAsync($"/api/v2/hardware/engage/door/{Guid.NewGuid()}/download", "all");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }

    /// <summary>
    /// A door added to a group that has no Engage level yet gets one, is downloaded to it and is then
    /// among the group's doors, with its time schedule.
    /// </summary>
    [Fact]
    public async Task AddedDoorIsDownloadedAndIsAmongTheGroupsDoors()
    {
        await using var door = await SeedAsync();
        // The group number falls in 100000..899999 and the test never inserts the group itself;
        // the finally block removes whatever rows AddItems writes under that number with source
        // system 13.
        var group = new API.DataObjects.AccessLevelGroup { GroupId = Random.Shared.Next(100_000, 900_000), Description = "Engage test group" };
        var schedule = Guid.NewGuid();
        // The schedule goes into the set that SeedAsync gives the door (its site number), so the
        // door's Rows also deletes it.
        await hosts.Execute("""INSERT INTO dbo."TimeSchedules" ("TimeSchedule", "TimeScheduleSet", "Description", "UniqueKey") VALUES (2, @set, 'Engage hours', @schedule)""",
            ("set", door.Site), ("schedule", schedule));
        await using var queue = await DoorVendors.QueueAsync(hosts, "engage-system");
        try
        {
            // The service is built with ActivatorUtilities from a scope whose HttpContext carries
            // the door vendors' operator, so it runs as that operator outside any HTTP request.
            // The scope is disposed right after AddItems returns its one result.
            using (var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts)))
                Assert.Single(await ActivatorUtilities.CreateInstance<AccessLevelGroupItemsService>(scope.ServiceProvider)
                    .AddItems(group, new[] { new AccessLevelGroupAddItem { UniqueKey = door.Key, TimeScheduleKey = schedule } }, false));

            // The download is matched on the first DoorReferences entry, which is the door's key
            // because SeedAsync uses the key as its device reference. The ?[0] turns a message
            // without that array into null instead of throwing.
            var message = await queue.NextAsync(p => (string)p["Params"]["DoorReferences"]?[0] == door.Key.ToString());
            Assert.Equal("Command.DownloadAccessLevel", (string)message["MessageType"]);
            // A second operator scope reads the group back after the first one has been disposed.
            using (var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts)))
            {
                var item = Assert.Single(await ActivatorUtilities.CreateInstance<AccessLevelGroupItemsService>(scope.ServiceProvider).GetItems(group));
                // The item type carries source system 13, the same number the cleanup uses as
                // SrcSystem. The schedule description comes from the TimeSchedules row inserted
                // above.
                Assert.Equal((door.Key, "13:Door", schedule, "Engage hours", true), (item.UniqueKey, item.Type, item.TimeScheduleKey.Value, item.TimeScheduleDescription, item.CanAssign));
            }
        }
        finally
        {
            // The deletes run children first. Level doors go by the door reference, then the
            // Engage levels found through the group rows' SSPAccessLevel, then the group rows. The
            // group rows must go last, or the subquery would find nothing.
            await hosts.Execute("""
                DELETE FROM dbo."Engage.Levels.Doors" WHERE "DoorReference" = @reference;
                DELETE FROM dbo."Engage.Levels" WHERE "ID" IN (SELECT "SSPAccessLevel" FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 13);
                DELETE FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 13;
                """, ("group", group.GroupId), ("reference", door.Key.ToString()));
        }
    }

    /// <summary>
    /// An item without a time schedule is refused; an item whose door another item of the request
    /// holds under another schedule asks to sync them.
    /// </summary>
    [Fact]
    public async Task TimeSchedulesOfTheItemsAreRequiredAndKeptInSync()
    {
        // The first item has no time schedule. The second and third both list the same door, under
        // the first and second schedules.
        Guid door = Guid.NewGuid(), first = Guid.NewGuid(), second = Guid.NewGuid();
        using var scope = hosts.Services.CreateScope();
        var items = new[]
        {
            new AccessLevelGroupAddItem { UniqueKey = Guid.NewGuid() },
            new AccessLevelGroupAddItem { UniqueKey = door, TimeScheduleKey = first, SupportedTimeScheduleKeys = new[] { new AccessLevelGroupItemTimeSchedule { DoorKey = door, TimeScheduleKey = first } } },
            new AccessLevelGroupAddItem { UniqueKey = Guid.NewGuid(), TimeScheduleKey = second, SupportedTimeScheduleKeys = new[] { new AccessLevelGroupItemTimeSchedule { DoorKey = door, TimeScheduleKey = second } } },
        };

        // The results are cast to FluentValidation's ValidationFailure so their severity, error
        // code and arguments can be read.
        var failures = (await ActivatorUtilities.CreateInstance<AccessLevelGroupItemsService>(scope.ServiceProvider).ValidateTimeSchedules(items)).Cast<ValidationFailure>().ToArray();

        // Exactly two failures are expected, in order: an Error with no code for the schedule-less
        // item, then an Info with code TimeScheduleSync for the door held under two schedules.
        Assert.Equal(new[] { (Severity.Error, (string)null), (Severity.Info, "TimeScheduleSync") }, failures.Select(p => (p.Severity, p.ErrorCode)));
        // The sync failure's argument is the first schedule, the one the door was first listed
        // with.
        Assert.Equal(first, failures[1].FormattedMessageArguments);
    }

    /// <summary>
    /// Holds the seeded door's key, site number, gateway key and site reference. Rows is filled in
    /// after the insert through the with expression in SeedAsync.
    /// </summary>
    private record EngageDoor(Guid Key, int Site, Guid Gateway, string SiteReference) : IAsyncDisposable
    {
        public DoorVendors.Seeded Rows { get; init; }

        public ValueTask DisposeAsync() => Rows.DisposeAsync();
    }

    /// <summary>
    /// A site of its own with a gateway and a door on it; the door's and the gateway's device
    /// references are their keys.
    /// </summary>
    private async Task<EngageDoor> SeedAsync()
    {
        // The site number, in 100000..899999, is also the door's TimeScheduleSet and the key of
        // every cleanup delete. The site reference is a random GUID string.
        var door = new EngageDoor(Guid.NewGuid(), Random.Shared.Next(100_000, 900_000), Guid.NewGuid(), Guid.NewGuid().ToString());
        // The batch inserts the site, then the gateway, then the door. The gateway's ID 1 is the
        // door's GatewayID, and MaxStrike 7 is the duration the momentary unlock test expects.
        await hosts.Execute("""
            INSERT INTO dbo."Engage.Sites" ("SiteNumber", "SiteKey", "SiteName", "SiteReference") VALUES (@site, 'test', 'Engage test site', @siteReference);
            INSERT INTO dbo."Engage.Gateway" ("Site", "ID", "Name", "DaylightSavings", host_protocol, ssh_enable, interface_id, interface_enable, addressing_method, keep_alive_time, "SiteReference", "DeviceReference", "UniqueKey")
            VALUES (@site, 1, 'Engage test gateway', false, 0, false, 0, false, 0, 0, @siteReference, @gatewayReference, @gateway);
            INSERT INTO dbo."Engage.Door" ("UniqueKey", "Site", "GatewayID", "DeviceID", "DoorId", "Name", "Description", "TimeScheduleSet", "ExtendedMode", "MaxStrike",
                first_man_in, batt_fail_state, blink_int_led_locked, privacy_rapid_blink, "DaylightSavings", wifi_alert_enable, wifi_alert_selection, dpos_enable, reader_sensitivity,
                beeper_enable, hid_enable, casi_enable, ge4001_enable, ge4002_enable, awid_enable, mifare_uid_enable, mifare_enable, mifare_plus_enable, mifare_noc_enable,
                iclass_uid_enable, iclass_uid40bit_enable, "iclass_64bitCSN_enable", "SiteReference", "DeviceReference", "DatabaseUnsorted", "Wifi")
            VALUES (@door, @site, 1, 1, 1, 'Engage test door', 'Engage test door', @site, 0, 7,
                false, 0, false, false, false, 0, 0, false, 0, false, false, false, false, false, false, false, false, false, false, false, false, 0, @siteReference, @reference, false, false);
            """, ("site", door.Site), ("siteReference", door.SiteReference), ("gateway", door.Gateway), ("gatewayReference", door.Gateway.ToString()),
            ("door", door.Key), ("reference", door.Key.ToString()));
        // Rows deletes in the reverse order, door, gateway, site, plus the time schedules of the
        // site's set, which covers the schedule the added-door test inserts.
        return door with
        {
            Rows = new DoorVendors.Seeded(hosts, """
                DELETE FROM dbo."Engage.Door" WHERE "Site" = @site; DELETE FROM dbo."Engage.Gateway" WHERE "Site" = @site; DELETE FROM dbo."Engage.Sites" WHERE "SiteNumber" = @site;
                DELETE FROM dbo."TimeSchedules" WHERE "TimeScheduleSet" = @site;
                """, ("site", door.Site))
        };
    }
}
