/*
 * Checks the InfoReady door queries against rows seeded straight into the database. The tests
 * cover who has access to a door through an access level, the trace history of events at the door,
 * the next-page link of a paged trace, and the ordering when many events exist. The trace tests
 * delete their transaction rows in `finally`, keyed by the random door.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiInfoReadyTests(ApiHosts hosts)
{
    [Fact]
    public async Task DoorShowsWhoHasAccessAndItsTraceHistory()
    {
        // The upper bound is exclusive, so the site is 5000 to 8999. It also serves as the card
        // number and the key number.
        var site = Random.Shared.Next(5000, 9000);
        var (door, levelKey) = (Guid.NewGuid(), Guid.NewGuid());
        // The level's id is site * 10, so site 6123 gives 61230. The `AccessLevels` row links that
        // id to door 4 under schedule 1.
        await hosts.Execute("""
            INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "DistributionMask", "UniqueKey", "Description") VALUES (@site, 1, 4, 0, @door, 'Back door');
            INSERT INTO dbo."AccessLevelDescriptions" ("Site", "SSP", "SSPAccessLevel", "Description", "AccessLevelID", "LevelStatus", "UniqueKey")
            VALUES (@site, 1, 6, 'Back', @site * 10, 0, @level);
            INSERT INTO dbo."AccessLevels" ("AccessLevelID", "DoorID", "TimeSchedule") VALUES (@site * 10, 4, 1);
            """, ("site", site), ("door", door), ("level", levelKey));
        var lastName = "Ir" + Guid.NewGuid().ToString("N")[..10];
        var holder = await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ivy", lastName }));
        var credential = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{holder.GetProperty("uniqueKey").GetGuid()}/credential",
            new { cardNumber = (ulong)site, facilityCode = 10, cardType = 1 }))).GetProperty("uniqueKey").GetGuid();
        // Assigning the level to the credential gives the cardholder access to the door.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/credential/{credential}/accesslevels", new[] { levelKey }));

        // The empty page parameter is sent as is, and the call must still succeed.
        var access = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/infoready/door/access/{door}?page="));
        Assert.Equal(lastName, Assert.Single(access.EnumerateArray()).GetProperty("lastName").GetString());

        // The event names the door by its key and the cardholder by its user id, so the trace can
        // name the cardholder.
        await hosts.Execute("""
            INSERT INTO dbo."Transactions" ("EventDateTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone",
                "DistributionMask", "ElevatorID", "Display", "SrcSystem", "HdwAddr", "HdwUniqueKey", "UserID", "KeyNumber", "PointType", "PackedAddress")
            VALUES (LOCALTIMESTAMP, @site, 1, 0, 0, 1, 0, 0, 0, 0, true, 0, 'back', @door, @user, @site, 9, 0);
            """, ("site", site), ("door", door), ("user", holder.GetProperty("userId").GetInt32()));
        var trace = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/infoready/trace?uniqueKey={door}&page="));
        // The single trace event is reported with the cardholder's last name.
        Assert.Equal(lastName, Assert.Single(trace.EnumerateArray()).GetProperty("lastName").GetString());
    }

    [Fact]
    public async Task TraceHistoryPagesKeepTheItemsKey()
    {
        var door = Guid.NewGuid();
        await hosts.Execute("""
            INSERT INTO dbo."Transactions" ("EventDateTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone",
                "DistributionMask", "ElevatorID", "Display", "SrcSystem", "HdwUniqueKey", "PointType", "PackedAddress")
            VALUES (LOCALTIMESTAMP, 1, 1, 0, 0, 1, 0, 0, 0, 0, true, 0, @door, 9, 0), (LOCALTIMESTAMP, 1, 1, 0, 0, 1, 0, 0, 0, 0, true, 0, @door, 9, 0);
            """, ("door", door));
        try
        {
            // The raw body is parsed because `nextPageUrl` sits beside the data, not inside it.
            var paged = JsonDocument.Parse(await (await hosts.Api.GetAsync($"/api/v2/infoready/trace?uniqueKey={door}&pageSize=1")).Content.ReadAsStringAsync()).RootElement;
            // Two events with a page size of 1 leave a second page, and its link keeps the door
            // filter.
            Assert.Contains($"uniqueKey={door}", paged.GetProperty("nextPageUrl").GetString());
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."Transactions" WHERE "HdwUniqueKey" = @door""", ("door", door));
        }
    }

    [Fact]
    public async Task TraceHistoryOfMoreEventsThanItsCapStartsWithTheNewest()
    {
        var door = Guid.NewGuid();
        // Inserts 200 older events, each a day plus n minutes back, and one event stamped now, for
        // 201 in all.
        await hosts.Execute("""
            INSERT INTO dbo."Transactions" ("EventDateTime", "Site", "Controller", "Subcontroller", "RDR_PTNumber", "EventTypeIndex", "TenantID", "AntipassbackZone",
                "DistributionMask", "ElevatorID", "Display", "SrcSystem", "HdwUniqueKey", "PointType", "PackedAddress", "LastName")
            SELECT LOCALTIMESTAMP - make_interval(days => 1, mins => n), 1, 1, 0, 0, 1, 0, 0, 0, 0, true, 0, @door, 9, 0, 'Older' FROM generate_series(1, 200) n
            UNION ALL SELECT LOCALTIMESTAMP, 1, 1, 0, 0, 1, 0, 0, 0, 0, true, 0, @door, 9, 0, 'Newest';
            """, ("door", door));
        try
        {
            var first = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/infoready/trace?uniqueKey={door}&pageSize=1"));
            // With a page size of 1 the first item is the newest event, so the ordering runs
            // newest first.
            Assert.Equal("Newest", Assert.Single(first.EnumerateArray()).GetProperty("lastName").GetString());
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."Transactions" WHERE "HdwUniqueKey" = @door""", ("door", door));
        }
    }
}
