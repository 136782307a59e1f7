/*
 * The tests load a sample site from a SQL script, add a site of their own under a random free site
 * number, call Flex.Api's Mercury routes through an operator client from the shared ApiHosts, and
 * check what lands in PostgreSQL, on the system hub or on the broker. xUnit builds a new instance
 * for each test, so InitializeAsync gives every test fresh keys in _keys and its own _site, and
 * DisposeAsync deletes the rows keyed to that site. Command tests read the pending
 * DRARAVANHardwareControl row through RowAsync, and the driver tests then let a Driver on the
 * hosts' pipe poll it. The access level group tests call the Mercury items service directly inside
 * WithMercuryGroupAsync, which removes what the group stored.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using DraravanDriverStandIn;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.SignalR.Client;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// Mercury through Flex.Api: its views of the driver stand-in's sample site, the command rows that
/// its handlers write for the DRARAVAN driver, its part of the hardware tree and of the access level
/// groups. The commands go to hardware of a site of the test's own.
/// </summary>
[Collection("api")]
public class MercuryTests(ApiHosts hosts) : IAsyncLifetime
{
    /// <summary>
    /// Keys of rows from sample-site.sql. They are kept as strings because the tests compare them
    /// with the string values of the API's JSON.
    /// </summary>
    const string SampleDriver = "a1000000-0000-4000-8000-000000000001";
    const string SampleController = "a1000000-0000-4000-8000-000000000101";
    const string SampleSubController = "a1000000-0000-4000-8000-000000000201";
    const string SampleFrontDoor = "a1000000-0000-4000-8000-000000000301";
    const string SampleAlways = "a1000000-0000-4000-8000-000000000811";

    int _site;
    /// <summary>
    /// One new key for each hardware name. The names also serve as the SQL parameter names in
    /// InitializeAsync and as the {name} placeholders that the command theory replaces in its
    /// routes, so a new placeholder needs an entry here.
    /// </summary>
    readonly Dictionary<string, Guid> _keys = new[] { "controller", "door", "elevator", "input", "output", "mpg", "area" }
        .ToDictionary(p => p, _ => Guid.NewGuid());

    public async Task InitializeAsync()
    {
        // The sample site as the README applies it (rows that exist stay), then the test's own site:
        // a controller of the sample's time schedule set with a door, an elevator with floor 3, an
        // input and an output of sub-controller 1, a monitor point group and a secured area.
        var sample = await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "sample-site.sql"));
        // The script uses the :'host' variable form; rewriting it to @host lets Npgsql bind this
        // machine's host name as an ordinary parameter.
        await hosts.Execute(sample.Replace(":'host'", "@host"), ("host", System.Net.Dns.GetHostName()));
        // A packed address holds sites up to 63: a free one of them.
        await using (var connection = new NpgsqlConnection(hosts.ConnectionString))
        {
            await connection.OpenAsync();
            // Site 1 belongs to the sample, so the series starts at 2. Random order keeps runs
            // from always taking the lowest free number. If every site from 2 to 63 has a
            // controller, the query returns no row and the int cast of the null result throws.
            _site = (int)await new NpgsqlCommand("""
                SELECT s FROM generate_series(2, 63) s WHERE NOT EXISTS (SELECT FROM dbo."Controllers" WHERE "Site" = s) ORDER BY random() LIMIT 1
                """, connection).ExecuteScalarAsync();
        }
        // The point values here are the ones the command theory expects in Variable2: door 1 and
        // elevator 2 (DoorID under SSP 1), input 2 and output 3 on sub-controller 1, MPG number 4
        // for the plain group and macro 5 for the secured area. MPGID is derived from the site, so
        // site 17 gives 170 and 171, and each site's two groups get ids of their own.
        await hosts.Execute("""
            INSERT INTO dbo."Controllers" ("Site", "Controller", "Description", "PollDelay", "QtyTimezones", "UniqueKey") VALUES (@site, 1, 'Mercury test controller', 100, 1, @controller);
            INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "Elevator", "Description", "DistributionMask", "DefaultMode", "UniqueKey")
            VALUES (@site, 1, 1, false, 'Mercury test door', 255, 3, @door), (@site, 1, 2, true, 'Mercury test elevator', 255, 3, @elevator);
            INSERT INTO dbo."Floor" ("Site", "SSP", "Floor", "Name", "Description") VALUES (@site, 1, 3, 'Floor 3', 'Floor 3');
            INSERT INTO dbo."InputPoints" ("Site", "Controller", "Subcontroller", "PointNumber", "PointType", "Description", "DistributionMask", "Sensitivity", "HoldTime", "LogSpec", "EntryDelay", "ExitDelay", "UniqueKey")
            VALUES (@site, 1, 1, 2, 0, 'Mercury test input', 255, 0, 0, 0, 0, 0, @input);
            INSERT INTO dbo."OutputPoints" ("Site", "Controller", "Subcontroller", "PointNumber", "PointType", "Description", "DistributionMask", "Mode", "PulseRate", "UniqueKey")
            VALUES (@site, 1, 1, 3, 0, 'Mercury test output', 255, 0, 0, @output);
            INSERT INTO dbo."MPG" ("MPGID", "Site", "Controller", "MPGNumber", "MacroID", "Description", "IsSecuredArea", "UniqueKey")
            VALUES (@site * 10, @site, 1, 4, 0, 'Mercury test group', false, @mpg), (@site * 10 + 1, @site, 1, 0, 5, 'Mercury test area', true, @area);
            """, _keys.Select(p => (p.Key, (object)p.Value)).Append(("site", _site)).ToArray());
    }

    /// <summary>
    /// Removes everything keyed to the test's site. Pending alarms are found through the site's
    /// alarm ids, so they must go before the Alarms rows they are selected by; hardware is removed
    /// from points and groups up to the controller.
    /// </summary>
    public Task DisposeAsync() => hosts.Execute("""
        DELETE FROM dbo."DRARAVANHardwareControl" WHERE "DRARAVANSite" = @site;
        DELETE FROM dbo."DRARAVANPendingAlarms" WHERE "AlarmID" IN (SELECT "AlarmID" FROM dbo."Alarms" WHERE "Site" = @site);
        DELETE FROM dbo."Alarms" WHERE "Site" = @site;
        DELETE FROM dbo."Transactions" WHERE "Site" = @site;
        DELETE FROM dbo."MPG" WHERE "Site" = @site;
        DELETE FROM dbo."OutputPoints" WHERE "Site" = @site;
        DELETE FROM dbo."InputPoints" WHERE "Site" = @site;
        DELETE FROM dbo."Floor" WHERE "Site" = @site;
        DELETE FROM dbo."Doors" WHERE "Site" = @site;
        DELETE FROM dbo."Controllers" WHERE "Site" = @site;
        """, ("site", _site));

    [Fact]
    public async Task TheMercuryViewsListTheSampleSite()
    {
        // A client signed in as an operator of the hosts; every call below goes through it.
        var api = await hosts.NewOperatorAsync();
        var floorGroup = Guid.NewGuid();
        // A ten-character random suffix makes the TransactionData value unique, so both the trace
        // query and the cleanup match only this row.
        var trace = "mercury-" + Guid.NewGuid().ToString("N")[..10];
        // Both rows sit on sample site 1. The floor group gets a random SSP number from 100 to
        // 29999 so it is unlikely to hit an existing one. The transaction's HdwUniqueKey is the
        // Always schedule's key, which the trace route below must return.
        await hosts.Execute("""
            INSERT INTO dbo."FloorGroups" ("Site", "SSP", "SSPFloorGroup", "Description", "UniqueKey") VALUES (1, 1, @number, 'Lobby floors', @key);
            INSERT INTO dbo."Transactions" ("EventDateTime", "PanelTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "PointType", "TenantID", "AntipassbackZone", "DistributionMask", "ElevatorID", "Display", "HdwAddr", "TransactionData", "HdwUniqueKey")
            VALUES (LOCALTIMESTAMP, LOCALTIMESTAMP, 1, 1, 0, 1, 15, 0, 0, 0, 0, true, '1.1.TS1', @trace, @schedule);
            """, ("number", Random.Shared.Next(100, 30000)), ("key", floorGroup), ("trace", trace), ("schedule", Guid.Parse(SampleAlways)));
        try
        {
            const string mercury = "/api/v2/hardware/mercury";
            // The controllers route is filtered by the sample driver's key; the sample controller
            // is expected with the address "1.1".
            var controllers = await ApiHosts.Data(await api.GetAsync($"{mercury}/controllers?driverKey={SampleDriver}"));
            Assert.Equal("1.1", controllers.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetString() == SampleController).GetProperty("address").GetString());
            var controller = await ApiHosts.Data(await api.GetAsync($"{mercury}/controller/{SampleController}"));
            Assert.Equal("Main Controller", controller.GetProperty("description").GetString());

            // Sub-controllers are listed by their controller's key.
            var subControllers = await ApiHosts.Data(await api.GetAsync($"{mercury}/subcontrollers?controllerKey={SampleController}"));
            Assert.Equal("Door Module 1", subControllers.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetString() == SampleSubController).GetProperty("description").GetString());

            var floorGroups = await ApiHosts.Data(await api.GetAsync($"{mercury}/floorgroups"));
            Assert.Equal("Lobby floors", floorGroups.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetGuid() == floorGroup).GetProperty("description").GetString());

            // The sample's Always schedule is expected with the description "Always" and mode 1.
            var schedule = await ApiHosts.Data(await api.GetAsync($"{mercury}/timeschedule/{SampleAlways}"));
            Assert.Equal(("Always", 1), (schedule.GetProperty("description").GetString(), schedule.GetProperty("mode").GetInt32()));

            // The where parameter is a filter expression on transaction fields and is URL-escaped.
            // Matching TransactionData to the trace should yield exactly the one seeded row, whose
            // hardwareUniqueKey is the schedule key written to HdwUniqueKey.
            var traced = await ApiHosts.Data(await api.GetAsync($"{mercury}/controller/{SampleController}/infoready/timeschedule/trace?where=" + Uri.EscapeDataString($"TransactionData == \"{trace}\"")));
            Assert.Equal(SampleAlways, Assert.Single(traced.EnumerateArray()).GetProperty("hardwareUniqueKey").GetString());
        }
        finally
        {
            // Rows seeded on the shared sample site are removed by their own key and trace, so
            // sample rows and other tests' rows stay.
            await hosts.Execute("""DELETE FROM dbo."FloorGroups" WHERE "UniqueKey" = @key; DELETE FROM dbo."Transactions" WHERE "TransactionData" = @trace""", ("key", floorGroup), ("trace", trace));
        }
    }

    /// <summary>
    /// A command of Flex.Api on the test site's hardware: the row its Mercury handler writes, with the
    /// command code, the point (Variable2) and the mode, mask or value (Variable3) that the driver reads.
    /// </summary>
    [Theory]
    [InlineData("hardware/door/{door}/mode", "\"unlocked\"", 308, 1, 2)]
    [InlineData("hardware/door/{door}/overridemode", "{\"doorMode\":\"Locked\",\"duration\":30}", 334, 1, 3)]
    [InlineData("hardware/door/{door}/mask/forced", "true", 309, 1, 1)]
    [InlineData("hardware/door/{door}/mask/held", "true", 310, 1, 1)]
    [InlineData("hardware/door/{door}/momentaryunlock", null, 311, 1, 0)]
    [InlineData("hardware/elevator/{elevator}/mode", "4", 308, 2, 4)]
    [InlineData("hardware/elevator/{elevator}/momentaryunlockfloors", "[3]", 311, 2, 0)]
    [InlineData("hardware/inputpoint/{input}/mask", "true", 306, 2, 1)]
    [InlineData("hardware/outputpoint/{output}/mode", "2", 307, 3, 2)]
    [InlineData("hardware/monitorpointgroup/{mpg}/mode", "3", 321, 4, 3)]
    [InlineData("hardware/monitorpointgroup/{area}/mode", "3", 312, 5, 3)]
    [InlineData("hardware/mercury/timeschedule/" + SampleAlways + "/mode?parentKey={controller}", "2", 314, 1, 2)]
    public async Task EachCommandWritesTheRowTheDriverReads(string route, string body, int command, int point, int value)
    {
        var api = await hosts.NewOperatorAsync();
        // Each {name} is replaced with that name's key. For example, "hardware/door/{door}/mode"
        // becomes the route of the test's door, and the schedule case puts the controller's key
        // into parentKey. Routes without placeholders pass through unchanged.
        var url = "/api/v2/" + _keys.Aggregate(route, (current, p) => current.Replace("{" + p.Key + "}", p.Value.ToString()));
        // A null body posts no content, as momentaryunlock does. Only the stored row is checked,
        // not the response data.
        await ApiHosts.Data(await api.PostAsync(url, body is null ? null : new StringContent(body, Encoding.UTF8, "application/json")));

        // The first value (DNASSP) is expected to be 1 in every case, which is controller 1 of the
        // test site.
        var row = await RowAsync(command);
        Assert.Equal((1, point, value), row);
    }

    [Fact]
    public async Task ADoorModeIsCarriedOutByTheDriverItsStatusReachesTheSystemHubAndItsEventIsStored()
    {
        var api = await hosts.NewOperatorAsync();
        var door = _keys["door"].ToString();
        await using var hub = hosts.SystemHub(api);
        // Asynchronous continuations keep the hub's callback from running the test's continuation
        // on the same thread.
        var unlocked = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        hub.On<JsonElement>("OnStatus", statuses =>
        {
            // Only this door's status with mode 2 completes the wait; 2 is the Variable3 value
            // that "unlocked" writes.
            foreach (var status in statuses.EnumerateArray().Where(p => p.GetProperty("uniqueKey").GetString() == door && p.GetProperty("mode").GetInt32() == 2))
                unlocked.TrySetResult(status);
        });
        // The hub is started before the driver polls, so the status broadcast cannot arrive before
        // the handler is listening.
        await hub.StartAsync();
        // The Driver serves only the test's site, so it sees only this test's rows.
        await using var driver = new Driver(hosts.ConnectionString, hosts.PipeName, _site);
        await driver.ConnectAsync(CancellationToken.None);
        try
        {
            await ApiHosts.Data(await api.PostAsync($"/api/v2/hardware/door/{door}/mode", new StringContent("\"unlocked\"", Encoding.UTF8, "application/json")));
            // The row must be pending (status 0) before the driver polls, because RowAsync reads
            // only pending rows.
            Assert.Equal((1, 1, 2), await RowAsync(308));

            // The poll is expected to carry out exactly the one pending row.
            Assert.Equal(1, await driver.PollAsync(CancellationToken.None));
            // Throws TimeoutException if no matching status arrives within 20 seconds.
            await unlocked.Task.WaitAsync(TimeSpan.FromSeconds(20));

            // The driver's event is stored: the event store lists it with its type and its hardware.
            var stored = Assert.Single((await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/event/mostrecent?uniqueKey={door}&page="))).EnumerateArray());
            // The event is stored with description id 10, type "0:Door" and an address of site,
            // controller and door. On site 17, for example, the address is "17.1.1".
            Assert.Equal((10, "0:Door", $"{_site}.1.1"), (stored.GetProperty("eventDescriptionId").GetInt32(), stored.GetProperty("hardwareType").GetString(), stored.GetProperty("hardwareAddress").GetString()));
        }
        finally
        {
            // Runs even when the test fails, so that a retained status for this door does not
            // reach later subscribers of the topic.
            await using var broker = await RelayTests.SubscribeAsync($"flex/0/Door/{door}/status");
            await broker.ClearRetainedAsync();
        }
    }

    [Fact]
    public async Task AnAlarmAcknowledgedThroughTheApiIsCarriedOutByTheDriverAndReachesTheSystemHub()
    {
        var api = await hosts.NewOperatorAsync();
        // An open alarm on the test door (AlarmStatus 1). RETURNING gives its id for the hub
        // filter and the final query.
        var alarm = (int)await ScalarAsync("""
            INSERT INTO dbo."Alarms" ("Site", "Controller", "Subcontroller", "RDR_PTNumber", "PointType", "Description", "AlarmPriority", "EventTypeIndex", "AlarmStatus", "HdwAddress", "HdwUniqueKey")
            VALUES (@site, 1, 0, 1, 4, 'Mercury test door', 1, 20, 1, 'test', @door) RETURNING "AlarmID"
            """, ("door", _keys["door"]));
        await using var hub = hosts.SystemHub(api);
        var changed = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Other alarms broadcast during the run are ignored; only this alarm's id completes the
        // wait.
        hub.On<JsonElement>("OnAlarm", p => { if (p.GetProperty("uniqueId").GetInt32() == alarm) changed.TrySetResult(p); });
        await hub.StartAsync();
        await using var driver = new Driver(hosts.ConnectionString, hosts.PipeName, _site);
        await driver.ConnectAsync(CancellationToken.None);

        // The text/plain body becomes the dispatch text, and the route's data is expected to be
        // true.
        Assert.True((await ApiHosts.Data(await api.PostAsync($"/api/v2/hardware/alarm/{alarm}/acknowledge", new StringContent("Guard sent", Encoding.UTF8, "text/plain")))).GetBoolean());
        // The acknowledgement reaches the alarm only after the driver polls it.
        Assert.Equal(1, await driver.PollAsync(CancellationToken.None));

        Assert.Equal(2, (await changed.Task.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("status").GetInt32());
        // The acknowledging operator's profile, the dispatch text and a set Processed time are all
        // read from one joined row. The inner join also fails the check if no pending alarm row
        // was written.
        Assert.Equal($"17|{hosts.Profile}|Guard sent|true", await ScalarAsync("""
            SELECT concat_ws('|', a."AlarmStatus", a."AckBy", a."DispatchText", (p."Processed" IS NOT NULL)::text)
            FROM dbo."Alarms" a JOIN dbo."DRARAVANPendingAlarms" p ON p."AlarmID" = a."AlarmID" WHERE a."AlarmID" = @alarm
            """, ("alarm", alarm)));
    }

    /// <summary>An event sent without a site goes to the driver of the (enabled) sample site.</summary>
    [Fact]
    public async Task AnEventSentWithoutASiteGoesToTheEnabledSitesDriver()
    {
        var api = await hosts.NewOperatorAsync();
        var description = "event-" + Guid.NewGuid().ToString("N")[..10];
        // The subscription is made before the event is sent, so the relayed message cannot be
        // missed.
        await using var broker = await RelayTests.SubscribeAsync("flex@interop/_relay/!_driver");

        // The body names no site; the event must still reach a driver.
        var sent = await api.PostAsJsonAsync("/api/v2/hardware/event", new { eventDescriptionId = 10, hardwareDescription = description, transaction = DateTime.Now });
        Assert.True(sent.IsSuccessStatusCode, await sent.Content.ReadAsStringAsync());

        // The random description picks this test's message out of any other traffic on the topic.
        var message = await broker.NextAsync(p => (string)p["Message"]?["HardwareDescription"] == description);
        Assert.Equal(SampleDriver, (string)message["Target"]);
    }

    [Fact]
    public async Task TheTreeHoldsTheSampleSiteAndANodeGivesItsChildren()
    {
        var api = await hosts.NewOperatorAsync();
        // The unfiltered tree lists drivers at its root; the sample driver is expected as type
        // "0:Driver" with the address "Driver: 1".
        var tree = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/tree"));
        var driver = tree.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetString() == SampleDriver);
        Assert.Equal(("0:Driver", "Driver: 1"), (driver.GetProperty("type").GetString(), driver.GetProperty("address").GetString()));
        // Controllers are found two levels below the driver, in the items of the driver's items.
        var controller = driver.GetProperty("items").EnumerateArray().SelectMany(p => p.GetProperty("items").EnumerateArray())
            .Single(p => p.GetProperty("uniqueKey").GetString() == SampleController);
        Assert.Equal("0:Controller", controller.GetProperty("type").GetString());

        // Asking with a type and a key returns only that node's children, grouped by type, such as
        // "0:Doors".
        var children = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/tree?type=0:Controller&uniqueKey={SampleController}"));
        var doors = children.EnumerateArray().Single(p => p.GetProperty("type").GetString() == "0:Doors");
        Assert.Contains(doors.GetProperty("items").EnumerateArray(), p => p.GetProperty("uniqueKey").GetString() == SampleFrontDoor);

        // A random filter that matches nothing must drop the sample driver from the tree.
        var filtered = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/tree?filter=no-such-hardware-" + Guid.NewGuid().ToString("N")));
        Assert.DoesNotContain(filtered.EnumerateArray(), p => p.GetProperty("uniqueKey").GetString() == SampleDriver);
    }

    /// <summary>
    /// The client finds an item's status by the tree item's unique and parent keys: the sample site's doors,
    /// elevator, time schedules (these under their controller) and, a sub-controller expanded, its inputs and
    /// outputs get statuses of the same keys.
    /// </summary>
    [Fact]
    public async Task TheStatusesCarryTheKeysOfTheTreeItems()
    {
        var api = await hosts.NewOperatorAsync();
        // The controller node gives doors, elevators and time schedules. The sub-controller node
        // gives its inputs and outputs.
        var children = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/tree?type=0:Controller&uniqueKey={SampleController}"));
        var io = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/tree?type=0:SubController&uniqueKey={SampleSubController}"));
        // Each tree item becomes a pair of unique key and parent key, which is the same shape as
        // the status pairs below.
        var items = children.EnumerateArray().Where(p => p.GetProperty("type").GetString() is "0:Doors" or "0:Elevators" or "0:TimeSchedules")
            .SelectMany(p => p.GetProperty("items").EnumerateArray()).Concat(io.EnumerateArray())
            .Select(p => (p.GetProperty("uniqueKey").GetString(), p.GetProperty("parentKey").GetString())).ToList();
        // A Driver on sample site 1, used here only to read statuses.
        await using var driver = new Driver(hosts.ConnectionString, hosts.PipeName, 1);
        // The status's controller field is paired with its key, to be compared with the tree
        // item's parent key.
        var statuses = (await driver.StatusesAsync(CancellationToken.None)).Select(p => ((string)p["uniqueKey"], (string)p["controller"])).ToList();

        // Doors have no parent key, while time schedules carry their controller's key.
        Assert.Contains((SampleFrontDoor, null), items);
        Assert.Contains((SampleAlways, SampleController), items);
        Assert.Contains(("a1000000-0000-4000-8000-000000000602", null), items);
        // Every tree pair must appear among the statuses.
        Assert.All(items, item => Assert.Contains(item, statuses));
    }

    /// <summary>
    /// An edit that moves a door to another schedule and leaves an elevator without a floor group
    /// (the elevator keeps floor group 1) changes the door and queues the controller's access level
    /// for download.
    /// </summary>
    [Fact]
    public Task AnEditWithAnElevatorWithoutAFloorGroupChangesTheDoor() => WithMercuryGroupAsync(async (group, mercury) =>
    {
        // Gives the group an access level on the test site before the edit.
        await mercury.AddItems(group, new[] { new AccessLevelGroupAddItem { UniqueKey = _keys["door"], TimeScheduleKey = Guid.Parse(SampleAlways) } }, false);
        // The elevator row (DoorID 2, TimeSchedule 1) is added by hand. The issue commands are
        // then cleared, so the count below counts only what the edit queues.
        await hosts.Execute("""
            INSERT INTO dbo."AccessLevels" ("AccessLevelID", "DoorID", "TimeSchedule", "Elevator") SELECT "AccessLevelID", 2, 1, true FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group;
            DELETE FROM dbo."DRARAVANIssueCommands" WHERE "DRARAVANSite" = @site;
            """, ("group", group.GroupId), ("site", _site));

        var businessHours = Guid.Parse("a1000000-0000-4000-8000-000000000812");
        // The elevator item carries no TimeScheduleKey.
        var edited = await mercury.EditItems(group, new[]
        {
            new AccessLevelGroupAddItem { UniqueKey = _keys["door"], TimeScheduleKey = businessHours },
            new AccessLevelGroupAddItem { UniqueKey = _keys["elevator"] }
        });

        Assert.Equal(businessHours, edited.Single(p => p.UniqueKey == _keys["door"]).TimeScheduleKey);
        // count(*) is bigint in PostgreSQL, so the boxed result is a long and is compared with 2L.
        Assert.Equal(2L, await ScalarAsync("""SELECT count(*) FROM dbo."DRARAVANIssueCommands" WHERE "DRARAVANSite" = @site"""));
    });

    [Fact]
    public async Task AGroupListsItsCardholdersCredentialsAndItsDoorsStayBehindTheLicence()
    {
        var api = await hosts.NewOperatorAsync();
        // A random group id in 100000 to 899999 keeps this group apart from existing ones. The
        // same number is reused as the keycard's KeyNumber.
        var group = Random.Shared.Next(100_000, 900_000);
        var groupKey = Guid.NewGuid();
        var personnel = Guid.NewGuid();
        var credential = Guid.NewGuid();
        // Links cardholder, keycard and group by selecting the generated UserID and KeycardID
        // through the new unique keys.
        await hosts.Execute("""
            INSERT INTO dbo."Groups" ("GroupID", "GroupName", "GroupType", "UniqueKey") VALUES (@group, 'Mercury test group', 1, @groupKey);
            INSERT INTO dbo."Personnel" ("TenantID", "LastName", "FirstName", "UniqueKey") VALUES (0, 'Member', 'Mercury', @personnel);
            INSERT INTO dbo."Keycards" ("TenantID", "KeyNumber", "UserID", "UniqueKey") SELECT 0, @group, "UserID", @credential FROM dbo."Personnel" WHERE "UniqueKey" = @personnel;
            INSERT INTO dbo."PersonnelGroupAccessLevels" ("GroupID", "KeyCardID") SELECT @group, "KeycardID" FROM dbo."Keycards" WHERE "UniqueKey" = @credential;
            """, ("group", group), ("groupKey", groupKey), ("personnel", personnel), ("credential", credential));
        try
        {
            // Exactly one member is expected, carrying the credential's key and the cardholder's
            // key.
            var member = Assert.Single((await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/accesslevel/group/{groupKey}/members"))).EnumerateArray());
            Assert.Equal((credential, personnel), (member.GetProperty("credentialKey").GetGuid(), member.GetProperty("personnelKey").GetGuid()));

            // Mercury's items of a group take part only under a licence, and this machine holds none.
            var items = await api.GetAsync($"/api/v2/hardware/accesslevel/group/{groupKey}/items");
            // The items route fails with BadRequest, and its message names the parameter
            // 'license'.
            Assert.Equal(HttpStatusCode.BadRequest, items.StatusCode);
            Assert.Contains("(Parameter 'license')", await items.Content.ReadAsStringAsync());
        }
        finally
        {
            // Deletes in the reverse order of the inserts, because the link and keycard rows were
            // built from the cardholder and group rows.
            await hosts.Execute("""
                DELETE FROM dbo."PersonnelGroupAccessLevels" WHERE "GroupID" = @group;
                DELETE FROM dbo."Keycards" WHERE "UniqueKey" = @credential;
                DELETE FROM dbo."Personnel" WHERE "UniqueKey" = @personnel;
                DELETE FROM dbo."Groups" WHERE "GroupID" = @group;
                """, ("group", group), ("personnel", personnel), ("credential", credential));
        }
    }

    /// <summary>
    /// The client adds a door with the group's default schedule and an elevator with no floor group
    /// as items without keys: the door takes the default of its controller's set, the elevator floor
    /// group 1.
    /// </summary>
    [Fact]
    public Task ItemsAddedWithoutKeysTakeTheGroupsDefaultScheduleAndFloorGroupOne() => WithMercuryGroupAsync(async (group, mercury) =>
    {
        // Items carry only keys; the service fills in the schedule and the floor group.
        var added = await mercury.AddItems(group, new[] { _keys["door"], _keys["elevator"] }.Select(p => new AccessLevelGroupAddItem { UniqueKey = p }), false);

        Assert.Equal(Guid.Parse(SampleAlways), added.Single(p => p.UniqueKey == _keys["door"]).TimeScheduleKey);
        // The elevator's access level stores floor group 1 in its TimeSchedule column.
        Assert.Equal(1, await ScalarAsync("""
            SELECT l."TimeSchedule" FROM dbo."AccessLevels" l JOIN dbo."AccessLevelGroup" g ON g."AccessLevelID" = l."AccessLevelID" WHERE g."GroupID" = @group AND l."Elevator"
            """, ("group", group.GroupId)));
    });

    /// <summary>Runs a test with a new access level group and Mercury's items service, then removes what it stored.</summary>
    async Task WithMercuryGroupAsync(Func<Flex.API.DataObjects.AccessLevelGroup, Flex.Hardware.Mercury.Services.AccessLevelGroupItemsService, Task> test)
    {
        // The group is only built here; the items service stores what it needs, and the finally
        // block removes it by GroupId and by the test's site.
        var group = new Flex.API.DataObjects.AccessLevelGroup { GroupId = Random.Shared.Next(100_000, 900_000), UniqueKey = Guid.NewGuid(), Description = "Mercury test group", RightsMask = 1 };
        try
        {
            using var scope = DoorVendors.OperatorScope(hosts, await DoorVendors.OperatorKeyAsync(hosts));
            // Single throws unless exactly one registered items service is the Mercury one.
            await test(group, scope.ServiceProvider.GetServices<IAccessLevelGroupItemsService>().OfType<Flex.Hardware.Mercury.Services.AccessLevelGroupItemsService>().Single());
        }
        finally
        {
            await hosts.Execute("""
                DELETE FROM dbo."AccessLevels" WHERE "AccessLevelID" IN (SELECT "AccessLevelID" FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group);
                DELETE FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group;
                DELETE FROM dbo."AccessLevelDescriptions" WHERE "Site" = @site;
                DELETE FROM dbo."DRARAVANIssueCommands" WHERE "DRARAVANSite" = @site;
                """, ("group", group.GroupId), ("site", _site));
        }
    }

    async Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        command.Parameters.AddWithValue("site", _site);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        return await command.ExecuteScalarAsync();
    }

    /// <summary>
    /// The controller, point and value of the pending row of the command on the test site.
    /// </summary>
    async Task<(int, int, int)> RowAsync(int command)
    {
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        // Tries up to 100 times, 100 ms apart, so it waits about ten seconds for the handler's
        // row.
        for (var i = 0; i < 100; i++)
        {
            await using var select = new NpgsqlCommand("""
                SELECT "DNASSP", "DRARAVANVariable2", "DRARAVANVariable3" FROM dbo."DRARAVANHardwareControl"
                WHERE "DRARAVANSite" = @site AND "DRARAVANCommand" = @command AND "DRARAVANStatus" = 0
                """, connection);
            select.Parameters.AddWithValue("site", _site);
            select.Parameters.AddWithValue("command", command);
            // The reader is disposed at the end of each pass, before the next command runs on the
            // same connection, which cannot run a second command while a reader is open.
            await using var reader = await select.ExecuteReaderAsync();
            // Only rows with status 0 (pending) are read; if several match, the first one read is
            // returned.
            if (await reader.ReadAsync())
                return (reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
            await Task.Delay(100);
        }
        // Names the command and the site, so a failed wait shows which row never appeared.
        throw new TimeoutException($"No row of command {command} on site {_site}");
    }
}
