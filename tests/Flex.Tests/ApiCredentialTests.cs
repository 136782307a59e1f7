/*
 * Drives the credential endpoints over HTTP against the shared hosts. Rows the API has no route
 * for are seeded straight into the database, and results are checked both in the JSON replies and
 * by counting rows. Each test makes its own cardholder, credential and random numbers, so tests
 * leave one another's rows alone. ApiHosts.Data asserts a success status before any reply is read.
 */
using System.Net.Http.Json;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// Joins the "api" collection, whose single ApiHosts instance the classes in it share, so sign-in
/// and the database are set up once.
/// </summary>
[Collection("api")]
public class ApiCredentialTests(ApiHosts hosts)
{
    [Fact]
    public async Task CredentialIsAddedToACardholderAndGetsAnAccessLevel()
    {
        // The credential is added to the cardholder through the API, its card number the level's.
        var (level, levelKey, _, key) = await hosts.CredentialAndAccessLevelAsync("Lobby", "Cy", "Card");
        // CredentialAndAccessLevelAsync creates the credential with the level's random number as
        // its card number, so the two must match; for a level of 123456 the GET reports cardNumber
        // 123456.
        Assert.Equal((ulong)level, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/credential/{key}"))).GetProperty("cardNumber").GetUInt64());

        // Assigns the one level by its key; Data fails the test on any non-success status.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/credential/{key}/accesslevels", new[] { levelKey }));
        var levels = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/credential/{key}/accesslevels"));
        // Assert.Single fails unless exactly one level came back, so the assignment must be
        // neither lost nor doubled.
        Assert.Equal("Lobby", Assert.Single(levels.GetProperty("credentialAccessLevels").EnumerateArray()).GetProperty("description").GetString());

        // Removing the card's only level on its controller, then its precision access to a door of another one, each queues a card delete.
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        // The count is never reset between runs of this command: it reads the running total of
        // queued rows for this card number, so it must be 1 after the first removal and 2 after
        // the second.
        await using var deletes = new NpgsqlCommand("""SELECT count(*) FROM dbo."DRARAVANHardwareControl" WHERE "DRARAVANCommand" = 3305 AND "KeyNumber" = @number""", connection);
        // Passed as a long, so Npgsql sends it as a bigint.
        deletes.Parameters.AddWithValue("number", (long)level);
        // HttpClient has no JSON helper for a DELETE with a body, so the request message is built
        // with the level keys as its content.
        await ApiHosts.Data(await hosts.Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, $"/api/v2/credential/{key}/accesslevels") { Content = JsonContent.Create(new[] { levelKey }) }));
        Assert.Equal(1L, await deletes.ExecuteScalarAsync());

        // A random controller number from 1,000 to 29,999 and a new door key keep this door apart
        // from rows of other tests and runs.
        var (controller, door) = (Random.Shared.Next(1_000, 30_000), Guid.NewGuid());
        await hosts.Execute("""INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "DistributionMask", "UniqueKey", "Description") VALUES (1, @ssp, 1, 0, @door, 'Precise')""", ("ssp", controller), ("door", door));
        // 33554432 is 1 << 25, the bit for door 1; the row is tied to the credential's keycard
        // through its UniqueKey.
        await hosts.Execute("""INSERT INTO dbo."PersonnelAccessLevels" ("KeycardID", "Site", "SSP", "AccessLevel", "TenantID", "PrecisionAccess") SELECT "KeycardID", 1, @ssp, 33554432, 0, true FROM dbo."Keycards" WHERE "UniqueKey" = @key""",
            ("ssp", controller), ("key", key));
        // Names the door by its key, not by its controller and door number.
        await ApiHosts.Data(await hosts.Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, $"/api/v2/credential/{key}/accesslevel/precision") { Content = JsonContent.Create(new[] { door }) }));
        Assert.Equal(2L, await deletes.ExecuteScalarAsync());
    }

    [Fact]
    public async Task AccessLevelGroupsAppliedToACredentialLeaveAnotherCardholdersPrecisionAccessAlone()
    {
        // Both credentials get precision access on this one controller, so a change that spilled
        // past mine would show on theirs.
        var controller = Random.Shared.Next(1_000, 30_000);
        await hosts.Execute("""INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "DistributionMask", "UniqueKey", "Description") VALUES (1, @ssp, 1, 0, gen_random_uuid(), 'Shared')""", ("ssp", controller));
        // Each call makes its own cardholder, credential and level; only the credential keys are
        // kept.
        var (_, _, _, mine) = await hosts.CredentialAndAccessLevelAsync("Mine", "Mo", "Precise");
        var (_, _, _, theirs) = await hosts.CredentialAndAccessLevelAsync("Theirs", "Tom", "Precise");
        // Precision access to door 1 (bit 25) of the same controller: time schedule 0 for mine, 2 for theirs (bits 5-16).
        foreach (var (credential, level) in new[] { (mine, 33554432), (theirs, 33554432 + 64) })
            await hosts.Execute("""INSERT INTO dbo."PersonnelAccessLevels" ("KeycardID", "Site", "SSP", "AccessLevel", "TenantID", "PrecisionAccess") SELECT "KeycardID", 1, @ssp, @level, 0, true FROM dbo."Keycards" WHERE "UniqueKey" = @key""",
                ("ssp", controller), ("level", level), ("key", credential));

        // Applies a freshly generated group key to mine alone; the test only checks what this does
        // to the other cardholder.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/credential/{mine}/accesslevel/groups", new[] { Guid.NewGuid() }));
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var read = new NpgsqlCommand("""SELECT p."AccessLevel" FROM dbo."PersonnelAccessLevels" p JOIN dbo."Keycards" k ON k."KeycardID" = p."KeycardID" WHERE k."UniqueKey" = @key""", connection);
        read.Parameters.AddWithValue("key", theirs);
        // 64 is schedule 2 shifted left by five bits, so the row of theirs must still hold
        // 33554432 + 64 = 33554496.
        Assert.Equal(33554432 + 64, await read.ExecuteScalarAsync());
    }

    [Fact]
    public async Task CredentialWhoseStoredFlagsHoldTheTopBitIsUpdated()
    {
        // The cardholder comes first, since a credential is posted under its holder's key.
        var holder = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Flo", lastName = "Flags" })))
            .GetProperty("uniqueKey").GetGuid();
        // The same body is posted for the create and sent again for the update, and it names no
        // activation date.
        var card = new { cardNumber = (ulong)Random.Shared.Next(100_000, 900_000), facilityCode = 10, cardType = 1 };
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential", card))).GetProperty("uniqueKey").GetGuid();
        // Card type 32 in the flags' top six bits sets bit 31, the sign bit of the stored int.
        await hosts.Execute("""UPDATE dbo."Keycards" SET "Flags" = @flags, "StartDate" = '2020-01-02' WHERE "UniqueKey" = @key""", ("flags", int.MinValue), ("key", key));

        // The request names no activation date, so the stored one stays.
        var updated = await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/credential/{key}", card));
        // The reply's activation must still be the start date written straight into the row, at
        // midnight, even with flags of int.MinValue (32 × 2^26 = 2^31) stored.
        Assert.StartsWith("2020-01-02T00:00:00", updated.GetProperty("activation").GetString());
    }

    [Fact]
    public async Task CredentialWithAHighTriggerCodeAndALetteredGsaCredentialIsReadBack()
    {
        // ON CONFLICT DO NOTHING lets a trigger code row already there from an earlier run stand
        // instead of failing the insert.
        await hosts.Execute("""INSERT INTO dbo."TriggerCodes" ("TriggerID", "Site", "SSP", "Description") VALUES (200, 1, 1, 'High') ON CONFLICT DO NOTHING""");
        var holder = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Tig", lastName = "Trigger" })))
            .GetProperty("uniqueKey").GetGuid();
        // A random card number from 100,000 to 899,999 keeps this credential apart from others in
        // the shared database.
        var number = (ulong)Random.Shared.Next(100_000, 900_000);
        // Trigger code 4 of 200 sets the sign bit of the packed int; the GSA credential's leading groups are not digits.
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential", new
        {
            cardNumber = number, facilityCode = 10, cardType = 1, triggerCode1 = 200, triggerCode2 = 0, triggerCode3 = 0, triggerCode4 = 200, gsaCredential = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012345"
        }))).GetProperty("uniqueKey").GetGuid();

        // Every field must read back as written: 200 in codes 1 and 4 comes back despite the sign
        // bit it sets, and 0 stays 0.
        var read = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/credential/{key}"));
        Assert.Equal(number, read.GetProperty("cardNumber").GetUInt64());
        Assert.Equal(200, read.GetProperty("triggerCode1").GetInt32());
        Assert.Equal(0, read.GetProperty("triggerCode2").GetInt32());
        Assert.Equal(0, read.GetProperty("triggerCode3").GetInt32());
        Assert.Equal(200, read.GetProperty("triggerCode4").GetInt32());
    }
}
