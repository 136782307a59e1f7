using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using Flex.Hardware.Messages;
using MediatR;
using Microsoft.AspNetCore.SignalR.Client;
using MQTTnet;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The hardware core through Flex.Api: statuses from the broker on the system hub, the door
/// commands it publishes, direct commands, time schedules, card formats and access level groups. Each
/// test signs in an operator of its own, whose audited requests are not the other tests' latest.
/// </summary>
[Collection("api")]
public class HardwareTests(ApiHosts hosts)
{
    [Fact]
    public async Task AStatusOnTheBrokerReachesTheSystemHubAsOnStatus()
    {
        // A new operator per test keeps its audited requests apart from the other tests'.
        var api = await hosts.NewOperatorAsync();
        // A fresh key lets the handler pick this test's status out of anything else pushed on the
        // hub.
        var key = Guid.NewGuid();
        await using var hub = hosts.SystemHub(api);
        // Running continuations asynchronously keeps the test's code after the await off the hub's
        // callback thread.
        var pushed = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // OnStatus carries an array of statuses. TrySetResult lets a later push with the same key
        // pass without throwing.
        hub.On<JsonElement>("OnStatus", statuses =>
        {
            foreach (var status in statuses.EnumerateArray().Where(p => p.GetProperty("uniqueKey").GetString() == key.ToString()))
                pushed.TrySetResult(status);
        });
        // The connection is started before publishing, so the push made for this message reaches
        // the handler.
        await hub.StartAsync();

        // The type "0:Door" repeats the topic's source and hardware parts.
        await PublishAsync($"flex/0/Door/{key}/status", $"{{\"type\":\"0:Door\",\"uniqueKey\":\"{key}\",\"mode\":4}}");

        // WaitAsync throws TimeoutException after 20 seconds if no matching status arrived.
        Assert.Equal(4, (await pushed.Task.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("mode").GetInt32());
        // Reading the status back by key shows it was kept as well as pushed. The answer is an
        // array, and its first entry is read.
        var held = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/status/{key}"));
        Assert.Equal("0:Door", held[0].GetProperty("type").GetString());
    }

    /// <summary>The relay's alarm and event topics: its type's parts, then the hardware key.</summary>
    [Theory]
    [InlineData("flex/0/Door/{0}/alarm", "OnAlarm")]
    [InlineData("flex/Unknown/{0}/event", "OnEvent")]
    public async Task AnAlarmOrEventOnTheBrokerReachesTheSystemHub(string topic, string method)
    {
        // The topics differ in how many type parts come before the key: "0/Door" for the alarm,
        // "Unknown" alone for the event.
        var api = await hosts.NewOperatorAsync();
        var key = Guid.NewGuid();
        await using var hub = hosts.SystemHub(api);
        var pushed = new TaskCompletionSource<JsonElement>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Unlike OnStatus, these methods push one object, so it is matched directly.
        hub.On<JsonElement>(method, transaction =>
        {
            if (transaction.GetProperty("hardwareUniqueKey").GetString() == key.ToString()) pushed.TrySetResult(transaction);
        });
        await hub.StartAsync();

        // The payload uses PascalCase names, while the hub's payload is read with camelCase ones.
        await PublishAsync(string.Format(topic, key), $"{{\"UniqueId\":7,\"HardwareUniqueKey\":\"{key}\",\"HardwareDescription\":\"Front Door\"}}");

        Assert.Equal("Front Door", (await pushed.Task.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("hardwareDescription").GetString());
    }

    [Fact]
    public async Task DoorModesArePublishedToTheVendorsAsDoorModeMessages()
    {
        // Both posts must return true before the published messages are read.
        var api = await hosts.NewOperatorAsync();
        var door = Guid.NewGuid();
        // The mode is posted as a bare JSON string.
        Assert.True((await ApiHosts.Data(await api.PostAsJsonAsync($"/api/v2/hardware/door/{door}/mode", "unlocked"))).GetBoolean());
        // The override sends "Locked" capitalised; the published message is expected as "locked".
        Assert.True((await ApiHosts.Data(await api.PostAsJsonAsync($"/api/v2/hardware/door/{door}/overridemode", new { doorMode = "Locked", duration = 30 }))).GetBoolean());

        // Messages come out of the channel in the order they were written, so the plain mode is
        // read before the override.
        var mode = await DoorModeRecorder.NextAsync(door);
        // A plain mode carries AcrMode and a duration of 0; the override carries AcrModeOverride
        // and the 30 that was posted.
        Assert.Equal(("unlocked", Flex.API.Enumerations.CommandCode.AcrMode, 0), (mode.Mode, mode.CommandCode, mode.Duration));
        var overridden = await DoorModeRecorder.NextAsync(door);
        Assert.Equal(("locked", Flex.API.Enumerations.CommandCode.AcrModeOverride, 30), (overridden.Mode, overridden.CommandCode, overridden.Duration));
    }

    [Fact]
    public async Task ADirectCommandIsListedAndItsExecutionIsARowForTheDriver()
    {
        var api = await hosts.NewOperatorAsync();
        // Next's upper bound is exclusive, so the id is from 1 to 64.
        var id = Random.Shared.Next(1, 65);
        var key = Guid.NewGuid();
        // The title is "hw-" plus ten hex digits of the key, unique enough to find in the listing.
        var title = "hw-" + key.ToString("N")[..10];
        // If a row with this id exists, ON CONFLICT overwrites its title and key, so the lookups
        // below by title and by key still work.
        await hosts.Execute("""
            INSERT INTO dbo."DRARAVANDirectCommands" ("DirectCommandID", "ProfileName", "ValidStation", "DirectCommandSize", "RightsMask", "UsesParameter1", "UsesParameter2", "UsesParameter3", "UsesParameter4", "UsesParameter5", "UsesParameter6",
                "UsesLine1", "UsesLine2", "UsesLine3", "UsesLine4", "DirectComandTitle", "DirCmdSpareTxt1", "DirCmdSpareTxt2", "DirCmdSpareVal1", "DirCmdSpareVal2", "DirCmdSpareVal3", "DirCmdSpareVal4", "UniqueKey", "Category")
            VALUES (@id, '', 0, 0, 0, false, false, false, false, false, false, false, false, false, false, @title, '', '', 0, 0, 0, 0, @key, 'Doors')
            ON CONFLICT ("DirectCommandID") DO UPDATE SET "DirectComandTitle" = @title, "UniqueKey" = @key
            """, ("id", id), ("title", title), ("key", key));
        try
        {
            var listed = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/directcommands"));
            // The listing returns the command's title under "name".
            Assert.Contains(listed.EnumerateArray(), p => p.GetProperty("name").GetString() == title);

            Assert.True((await ApiHosts.Data(await api.PostAsync($"/api/v2/hardware/directcommand/{key}/execute", null))).GetBoolean());
            // The execution must write exactly one row with command 99999 and the command's id as
            // its first variable, with audit text starting "Exec DC". count(*) comes back as a
            // long, hence 1L.
            Assert.Equal(1L, await Scalar("""SELECT count(*) FROM dbo."DRARAVANHardwareControl" WHERE "DRARAVANCommand" = 99999 AND "DRARAVANVariable1" = @id AND "AuditText" LIKE 'Exec DC%'""", ("id", id)));

            // An unknown key is answered with the store's failure, and nothing is written.
            var unknown = await api.PostAsync($"/api/v2/hardware/directcommand/{Guid.NewGuid()}/execute", null);
            // The missing key gives 404 with a "fail" status instead of true.
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Equal("fail", (await unknown.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("status").GetString());
        }
        finally
        {
            // Control rows go before the command row, and both are matched by this test's id and
            // key.
            await hosts.Execute("""
                DELETE FROM dbo."DRARAVANHardwareControl" WHERE "DRARAVANCommand" = 99999 AND "DRARAVANVariable1" = @id;
                DELETE FROM dbo."DRARAVANDirectCommands" WHERE "UniqueKey" = @key;
                """, ("id", id), ("key", key));
        }
    }

    [Fact]
    public async Task TheTimeSchedulesOfASetAreListedCountedAndLookedUp()
    {
        var api = await hosts.NewOperatorAsync();
        // A random set number from 1000 to 29999 keeps this set apart from others in the database.
        var set = Random.Shared.Next(1000, 30000);
        var (setKey, scheduleKey) = (Guid.NewGuid(), Guid.NewGuid());
        // Two schedules in the set, and one interval on schedule 1 only.
        await hosts.Execute("""
            INSERT INTO dbo."TimeScheduleSet" ("TimeScheduleSet", "SetDescription", "UniqueKey") VALUES (@set, 'Hardware test set', @setKey);
            INSERT INTO dbo."TimeSchedules" ("TimeSchedule", "TimeScheduleSet", "Description", "Mode", "UniqueKey") VALUES (1, @set, 'Night shift', 0, @scheduleKey), (2, @set, 'Day shift', 0, gen_random_uuid());
            INSERT INTO dbo."TimeScheduleIntervals" ("TimeScheduleSet", "TimeSchedule", "Interval", "BeginMPM", "EndMPM", "Monday", "UniqueKey") VALUES (@set, 1, 1, 1320, 1439, true, gen_random_uuid());
            """, ("set", set), ("setKey", setKey), ("scheduleKey", scheduleKey));
        try
        {
            var listed = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/timeschedules?timeScheduleSetKey={setKey}"));
            // Day shift is expected first though Night shift is schedule 1, so the listing is not
            // in schedule-number order.
            Assert.Equal(new[] { "Day shift", "Night shift" }, listed.EnumerateArray().Select(p => p.GetProperty("description").GetString()));
            // The where filter is a query parameter, here Description == "Night shift", so the
            // count is 1.
            Assert.Equal(1, (await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/timeschedules/count?timeScheduleSetKey={setKey}&where=Description == \"Night shift\""))).GetInt32());

            var schedule = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/timeschedule/{scheduleKey}"));
            // "set" holds the set's UniqueKey, not its number; "intervals" holds schedule 1's
            // single interval.
            Assert.Equal((setKey, 1), (schedule.GetProperty("set").GetGuid(), schedule.GetProperty("intervals").GetArrayLength()));
            // The second argument gives the status Data must find, here 404 for a key no schedule
            // has.
            await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/timeschedule/{Guid.NewGuid()}"), HttpStatusCode.NotFound);
        }
        finally
        {
            // Intervals and schedules are deleted before the set row they name.
            await hosts.Execute("""
                DELETE FROM dbo."TimeScheduleIntervals" WHERE "TimeScheduleSet" = @set;
                DELETE FROM dbo."TimeSchedules" WHERE "TimeScheduleSet" = @set;
                DELETE FROM dbo."TimeScheduleSet" WHERE "TimeScheduleSet" = @set;
                """, ("set", set));
        }
    }

    [Fact]
    public async Task CardFormatsAreListedAfterTheNoneFormat()
    {
        var api = await hosts.NewOperatorAsync();
        // A fresh description lets the where filter match only this row.
        var description = "hw-" + Guid.NewGuid().ToString("N")[..10];
        await hosts.Execute("""
            INSERT INTO dbo."ExtCardFormats" ("CredentialType", "Description", "MaxCardValue", "MaxFacValue", "DefFacCode") VALUES (1, @description, 65535, 255, 17)
            """, ("description", description));
        try
        {
            var formats = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/cardformats?where=Description == \"{description}\""));
            // "None" is listed first even though the filter matches only the seeded description.
            Assert.Equal(new[] { "None", description }, formats.EnumerateArray().Select(p => p.GetProperty("description").GetString()));
            // DefFacCode 17 comes back as defaultFacilityCode and MaxFacValue 255 as
            // maxFacilityCode.
            Assert.Equal((17, 255), (formats[1].GetProperty("defaultFacilityCode").GetInt32(), formats[1].GetProperty("maxFacilityCode").GetInt32()));
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."ExtCardFormats" WHERE "Description" = @description""", ("description", description));
        }
    }

    /// <summary>
    /// A group as an installation holds it is listed and edited; making, filling and deleting one go
    /// through the vendors' item services, which refuse without a licence.
    /// </summary>
    [Fact]
    public async Task AnAccessLevelGroupIsListedAndEditedAndItsItemsWaitForTheLicence()
    {
        var api = await hosts.NewOperatorAsync();
        var (key, name) = (Guid.NewGuid(), "hw-" + Guid.NewGuid().ToString("N")[..10]);
        // The row is written straight into the table, so the group exists without going through
        // the create endpoint.
        await hosts.Execute("""
            INSERT INTO dbo."Groups" ("GroupName", "GroupDescription", "GroupType", "SubGroupType", "RightsMask", "UniqueKey") VALUES (@name, 'Held by the installation', 1, 0, 1048577, @key)
            """, ("name", name), ("key", key));
        try
        {
            var listed = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/accesslevel/groups"));
            // Single also proves the key appears exactly once in the listing.
            Assert.True(listed.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetGuid() == key).GetProperty("canAssign").GetBoolean());

            // Only the description is sent, and the answer keeps the seeded name.
            var edited = await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/hardware/accesslevel/group/{key}", new { description = "Edited by the hardware tests" }));
            Assert.Equal((name, "Edited by the hardware tests"), (edited.GetProperty("name").GetString(), edited.GetProperty("description").GetString()));

            // The three requests are awaited in order while the array is built (create, add items,
            // delete), and only then checked.
            foreach (var refused in new[]
                     {
                         await api.PostAsJsonAsync("/api/v2/hardware/accesslevel/group", new { name = name + "b", securityLevel = 1 }),
                         await api.PostAsJsonAsync($"/api/v2/hardware/accesslevel/group/{key}/items", new[] { new { uniqueKey = Guid.NewGuid() } }),
                         await api.DeleteAsync($"/api/v2/hardware/accesslevel/group/{key}")
                     })
            {
                // Each one fails with 500, and its body names "license" as the parameter.
                Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
                Assert.Contains("\"ParamName\":\"license\"", await refused.Content.ReadAsStringAsync());
            }
        }
        finally
        {
            // The row is removed here, since the delete endpoint was refused.
            await hosts.Execute("""DELETE FROM dbo."Groups" WHERE "UniqueKey" = @key""", ("key", key));
        }
    }

    /// <summary>A module that does not list a group's credentials is skipped; the other modules' items are kept.</summary>
    [Fact]
    public void AModuleWithoutACredentialListIsSkipped()
    {
        var item = new Flex.Hardware.DataObjects.AccessLevelPersonnelCredentialItem();
        // The first module's GetItems throws, so the single item can only come from the second.
        var executor = new Flex.Hardware.Services.AccessLevelPersonnelCredentialListServiceExecutor(new[] { new CredentialList(1, null), new CredentialList(2, item) });
        // Single requires exactly one item, and Same requires it to be the instance that was
        // given.
        Assert.Same(item, Assert.Single(executor.GetItems(Guid.NewGuid())));
    }

    /// <summary>
    /// With a null item, GetItems throws NotImplementedException, the case the executor is expected
    /// to skip.
    /// </summary>
    private class CredentialList(int order, Flex.Hardware.DataObjects.AccessLevelPersonnelCredentialItem item) : Flex.Hardware.Services.Abstractions.IAccessLevelPersonnelCredentialListService
    {
        public int Order => order;
        public IEnumerable<Flex.Hardware.DataObjects.AccessLevelPersonnelCredentialItem> GetItems(Guid groupKey) => item is null ? throw new NotImplementedException() : new[] { item };
    }


    /// <summary>
    /// Each publish opens its own client, connects with default options and disposes the client
    /// when done.
    /// </summary>
    private static async Task PublishAsync(string topic, string payload)
    {
        using var broker = new MqttClientFactory().CreateMqttClient();
        await broker.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build());
        await broker.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).Build());
    }

    /// <summary>
    /// Opens its own connection and returns the first column of the first row. Parameter names are
    /// passed without the "@" that the SQL uses.
    /// </summary>
    private async Task<object> Scalar(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        return await command.ExecuteScalarAsync();
    }
}

/// <summary>
/// Takes the door mode messages that the API publishes, as a vendor's handler would.
/// </summary>
public class DoorModeRecorder : INotificationHandler<DoorMode>
{
    /// <summary>
    /// Static, so whatever instance MediatR hands a notification to, the static NextAsync reads the
    /// same queue. Being unbounded, a write never waits for a reader.
    /// </summary>
    private static readonly Channel<DoorMode> Published = Channel.CreateUnbounded<DoorMode>();

    public Task Handle(DoorMode notification, CancellationToken cancellationToken) => Published.Writer.WriteAsync(notification, cancellationToken).AsTask();

    /// <summary>
    /// Reads and drops messages for other doors until one for this door arrives. If none comes
    /// within 10 seconds, ReadAsync throws OperationCanceledException.
    /// </summary>
    public static async Task<DoorMode> NextAsync(Guid door)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (true)
        {
            var message = await Published.Reader.ReadAsync(timeout.Token);
            if (message.DoorKey == door)
                return message;
        }
    }
}
