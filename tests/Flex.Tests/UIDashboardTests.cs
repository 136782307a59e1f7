/*
 * Each test signs in its own operator before it runs and disposes it afterwards, seeds rows under
 * new keys, reads the UI dashboard routes and deletes its rows in a finally block. Door widgets
 * are computed from the transactions, alarms and audits of one hardware key. Dashboard widgets
 * follow the settings that the test posts before reading them.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The dashboard of the UI as Flex.Api serves it: the widgets of a door and of the dashboard,
/// computed from seeded rows, and an operator's saved widget settings. The operator signs in under a
/// profile of its own, because the cached widgets are kept per profile.
/// </summary>
[Collection("api")]
public class UIDashboardTests(ApiHosts hosts) : IAsyncLifetime
{
    /// <summary>
    /// Owns the signed-in client in _ui and is disposed after each test.
    /// </summary>
    UIOperator _operator;
    HttpClient _ui;

    /// <summary>
    /// The assignment sets _operator first and then takes its client for _ui.
    /// </summary>
    public async Task InitializeAsync() => _ui = (_operator = await UIOperator.SignInAsync(hosts)).Client;

    public async Task DisposeAsync() => await _operator.DisposeAsync();

    [Fact]
    public async Task DoorWidgetsAreComputedFromItsRows()
    {
        var door = Guid.NewGuid();
        var audit = Guid.NewGuid();
        // ON CONFLICT DO NOTHING leaves existing event descriptions in place, so the cleanup does
        // not delete them. The three transactions are two of 52 ('Access granted') and one of 49
        // ('Access denied'). The audit reaches the door only through its HardwareKey detail, which
        // holds the door key as text.
        await hosts.Execute("""
            INSERT INTO dbo."EventDescriptions" ("EventTypeIndex", "TransactionDescription", "Group", "SubGroup", "LOG", "Display", "RTN", "Alarm")
            VALUES (52, 'Access granted', 0, 0, true, true, false, false), (49, 'Access denied', 0, 0, true, true, false, false) ON CONFLICT DO NOTHING;
            INSERT INTO dbo."Transactions" ("EventDateTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone",
                "DistributionMask", "ElevatorID", "Display", "SrcSystem", "HdwUniqueKey", "PointType", "PackedAddress")
            VALUES (@now, 1, 1, 0, 0, 52, 0, 0, 0, 0, true, 0, @door, 4, 0), (@now, 1, 1, 0, 0, 52, 0, 0, 0, 0, true, 0, @door, 4, 0),
                   (@now, 1, 1, 0, 0, 49, 0, 0, 0, 0, true, 0, @door, 4, 0);
            INSERT INTO dbo."Alarms" ("Site", "Controller", "Subcontroller", "RDR_PTNumber", "PointType", "Description", "AlarmPriority", "SSPDateTime",
                "Source", "EventTypeIndex", "AlarmStatus", "SrcSystem", "HdwUniqueKey")
            VALUES (1, 1, 0, 0, 4, 'Door forced open', 1, @now, 0, 20, 1, 0, @door);
            INSERT INTO dbo."FlexV2.Audits" ("UniqueKey", "AuditDateTime", "AuditAction", "Source", "AuditArea") VALUES (@audit, @now, 1, 'UI test', 4);
            INSERT INTO dbo."FlexV2.AuditDetails" ("UniqueKey", "Name", "Value", "PropertyType") VALUES (@audit, 'HardwareKey', @doorText, 5);
            """, ("now", DateTime.Now), ("door", door), ("doorText", door.ToString()), ("audit", audit));
        // The finally block removes the seeded rows even when an assertion fails.
        try
        {
            // Widgets are keyed by name, and a duplicate name would throw here.
            var widgets = (await ApiHosts.Data(await _ui.GetAsync($"/UI/Dashboard/Widgets/0:Door/{door}"))).EnumerateArray()
                .ToDictionary(p => p.GetProperty("name").GetString());

            // Order() sorts the names, so the widget order of the response does not matter.
            Assert.Equal(new[] { "AuditEvent", "DoorTimeframe", "RecentAccess", "RecentAlarms", "TransactionHistory" }, widgets.Keys.Order());
            var slots = widgets["DoorTimeframe"].GetProperty("datasets").EnumerateArray().ToList();
            // The timeframe has 7 × 4 = 28 slots. The seeded rows must sum to 3 in total, 2
            // granted (event 52) and 1 denied (event 49).
            Assert.Equal((7 * 4, 3, 2, 1), (slots.Count, slots.Sum(p => p.GetProperty("total").GetInt32()),
                slots.Sum(p => p.GetProperty("granted").GetInt32()), slots.Sum(p => p.GetProperty("denied").GetInt32())));
            Assert.Equal(3, widgets["TransactionHistory"].GetProperty("traceHistory").GetArrayLength());
            // Sorted, the ids of the three seeded transactions give 49, 52, 52.
            Assert.Equal(new[] { 49, 52, 52 }, widgets["RecentAccess"].GetProperty("events").EnumerateArray().Select(p => p.GetProperty("eventDescriptionId").GetInt32()).Order());
            Assert.Equal("Door forced open", Assert.Single(widgets["RecentAlarms"].GetProperty("alarms").EnumerateArray()).GetProperty("hardwareDescription").GetString());
            // The single audit is the one whose detail names this door.
            Assert.Equal(audit, Assert.Single(widgets["AuditEvent"].GetProperty("datasets").EnumerateArray()).GetProperty("uniqueKey").GetGuid());
        }
        finally
        {
            await hosts.Execute("""
                DELETE FROM dbo."Transactions" WHERE "HdwUniqueKey" = @door;
                DELETE FROM dbo."Alarms" WHERE "HdwUniqueKey" = @door;
                DELETE FROM dbo."FlexV2.AuditDetails" WHERE "UniqueKey" = @audit;
                DELETE FROM dbo."FlexV2.Audits" WHERE "UniqueKey" = @audit;
                """, ("door", door), ("audit", audit));
        }
    }

    [Fact]
    public async Task EachDoorGetsItsOwnRecentAccess()
    {
        // The series gives six rows: i = 0 goes to the first door and i = 1 to 5 go to the second,
        // so the doors have 1 and 5 events.
        var (first, second) = (Guid.NewGuid(), Guid.NewGuid());
        await hosts.Execute("""
            INSERT INTO dbo."EventDescriptions" ("EventTypeIndex", "TransactionDescription", "Group", "SubGroup", "LOG", "Display", "RTN", "Alarm")
            VALUES (52, 'Access granted', 0, 0, true, true, false, false) ON CONFLICT DO NOTHING;
            INSERT INTO dbo."Transactions" ("EventDateTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone",
                "DistributionMask", "ElevatorID", "Display", "SrcSystem", "HdwUniqueKey", "PointType", "PackedAddress")
            SELECT @now, 1, 1, 0, 0, 52, 0, 0, 0, 0, true, 0, CASE WHEN i = 0 THEN @first ELSE @second END, 4, 0 FROM generate_series(0, 5) i ORDER BY i;
            """, ("now", DateTime.Now), ("first", first), ("second", second));
        try
        {
            // The second door is asked for right after the first, while the first door's widgets are cached;
            // its five newer events, as many as the widget's count, do not crowd out the first door's one.
            foreach (var (door, count) in new[] { (first, 1), (second, 5) })
            {
                // Each door gets its own widgets call, and the call for the second door follows
                // the first at once.
                var widget = (await ApiHosts.Data(await _ui.GetAsync($"/UI/Dashboard/Widgets/0:Door/{door}"))).EnumerateArray().Single(p => p.GetProperty("name").GetString() == "RecentAccess");
                Assert.Equal(count, widget.GetProperty("events").GetArrayLength());
            }
        }
        finally
        {
            // Both doors' transactions are removed by their keys.
            await hosts.Execute("""DELETE FROM dbo."Transactions" WHERE "HdwUniqueKey" IN (@first, @second)""", ("first", first), ("second", second));
        }
    }

    [Fact]
    public async Task DashboardWidgetsFollowTheOperatorsSavedSettings()
    {
        // The id is random from 1 to 64. On a clash, the upsert rewrites the title and key, so the
        // row always carries this test's key.
        var (id, command) = (Random.Shared.Next(1, 65), Guid.NewGuid());
        await hosts.Execute("""
            INSERT INTO dbo."DRARAVANDirectCommands" ("DirectCommandID", "ProfileName", "ValidStation", "DirectCommandSize", "RightsMask", "UsesParameter1", "UsesParameter2", "UsesParameter3", "UsesParameter4", "UsesParameter5", "UsesParameter6",
                "UsesLine1", "UsesLine2", "UsesLine3", "UsesLine4", "DirectComandTitle", "DirCmdSpareTxt1", "DirCmdSpareTxt2", "DirCmdSpareVal1", "DirCmdSpareVal2", "DirCmdSpareVal3", "DirCmdSpareVal4", "UniqueKey", "Category")
            VALUES (@id, '', 0, 0, 0, false, false, false, false, false, false, false, false, false, false, 'Lock all doors', '', '', 0, 0, 0, 0, @key, 'Doors')
            ON CONFLICT ("DirectCommandID") DO UPDATE SET "DirectComandTitle" = 'Lock all doors', "UniqueKey" = @key
            """, ("id", id), ("key", command));
        try
        {
            // Saves the operator's settings before the widgets are read, because the widgets are
            // built from them.
            await ApiHosts.Data(await _ui.PostAsJsonAsync("/UI/Dashboard/DirectCommands", new { commands = new[] { command } }));
            await ApiHosts.Data(await _ui.PostAsJsonAsync("/UI/Dashboard/EventsTimeframe", new { hours = 1, interval = 30 }));

            var widgets = (await ApiHosts.Data(await _ui.GetAsync("/UI/Dashboard/Widgets"))).EnumerateArray()
                .ToDictionary(p => p.GetProperty("name").GetString());

            // The system monitoring widget watches Windows services: none off Windows.
            Assert.Equal(new[] { "AuditEvent", "DirectCommands", "EventsTimeframe", "RecentAccess", "RecentAlarms" }, widgets.Keys.Order());
            // The System widget's data is a JSON null.
            Assert.Equal(JsonValueKind.Null, (await ApiHosts.Data(await _ui.GetAsync("/UI/Dashboard/Widget/System"))).ValueKind);
            // The only saved direct command is the one seeded above.
            Assert.Equal(command, Assert.Single(widgets["DirectCommands"].GetProperty("commands").EnumerateArray()).GetProperty("uniqueKey").GetGuid());
            var events = widgets["EventsTimeframe"];
            // The saved hours (1) and interval (30) come back, and the widget holds (1 + 1) × 2 +
            // 1 = 5 datasets.
            Assert.Equal((1, 30, (1 + 1) * 2 + 1), (events.GetProperty("settings").GetProperty("hours").GetInt32(),
                events.GetProperty("settings").GetProperty("interval").GetInt32(), events.GetProperty("datasets").GetArrayLength()));
        }
        finally
        {
            // The direct command is removed by the key the test gave it.
            await hosts.Execute("""DELETE FROM dbo."DRARAVANDirectCommands" WHERE "UniqueKey" = @key""", ("key", command));
        }
    }
}
