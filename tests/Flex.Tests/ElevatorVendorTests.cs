/*
 * Covers the elevator vendors through Flex.Api and their services. Most tests create a cardholder
 * and credential through CredentialAsync, put a vendor profile on its route and read it back. They
 * then check the stored Keycards or vendor row with ScalarAsync on a connection of their own. The
 * lookup rows a profile needs, such as floors, floor groups, call types and interfaces, are
 * inserted under random ids and deleted in finally blocks. The KONE and Schindler tests resolve
 * the vendor's service or handler from the host's container and call it directly. xUnit builds a
 * new instance of the class for each test, so the _api initializer signs in a new operator for
 * every test.
 */
using System.Net;
using System.Security.Claims;
using System.Net.Http.Json;
using System.Text.Json;
using Flex.API.Messages;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The elevator vendors on Flex.Api: the credential profiles of Otis, Mitsubishi, ThyssenKrupp,
/// Schindler and KONE, read and updated through their routes on a credential added through the API,
/// the vendors' lists on seeded rows, and KONE's DOPs of access level groups.
/// </summary>
[Collection("api")]
public class ElevatorVendorTests(ApiHosts hosts)
{
    /// <summary>An operator of its own, so the audits of these requests stay apart from the main one's.</summary>
    private readonly Task<HttpClient> _api = hosts.NewOperatorAsync();

    /// <summary>
    /// The Otis profile starts with vip false on a new credential. After the update it must read
    /// back every field that was sent, while vertigo, which was not sent, stays false.
    /// </summary>
    [Fact]
    public async Task OtisProfileIsWrittenToTheKeycardAndReadBack()
    {
        var api = await _api;
        var (key, keycard) = await CredentialAsync();
        Assert.False((await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/otis"))).GetProperty("vip").GetBoolean());

        await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/otis",
            new { defaultFloor = 3, floorSide = 0, vip = true, cimOverride = true }));

        var profile = await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/otis"));
        Assert.Equal((3, true, false, true), (profile.GetProperty("defaultFloor").GetInt32(), profile.GetProperty("vip").GetBoolean(),
            profile.GetProperty("vertigo").GetBoolean(), profile.GetProperty("cimOverride").GetBoolean()));
        // DefaultFloorType must hold floor 3 times 256, plus 1: that is 769.
        Assert.Equal(3 * 256 + 1, await ScalarAsync<int>("""SELECT "DefaultFloorType" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
    }

    /// <summary>
    /// The Mitsubishi passenger value is stored as keycard flags instead of a number of its own.
    /// </summary>
    [Fact]
    public async Task MitsubishiPassengerIsOneFlagOfTheKeycard()
    {
        var api = await _api;
        var (key, keycard) = await CredentialAsync();

        await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/mitsubishi", new { passenger = 2, defaultFloor = 7, floorSide = 1 }));

        var profile = await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/mitsubishi"));
        Assert.Equal((2, 7, 1), (profile.GetProperty("passenger").GetInt32(), profile.GetProperty("defaultFloor").GetInt32(), profile.GetProperty("floorSide").GetInt32()));
        // Passenger 2 must show as EFlag3 set with EFlag1 and EFlag2 clear.
        Assert.True(await ScalarAsync<bool>("""SELECT "EFlag3" AND NOT "EFlag1" AND NOT "EFlag2" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
    }

    [Fact]
    public async Task ThyssenKruppProfileNamesItsDefaultFloorByKey()
    {
        var api = await _api;
        // One random number serves as both the floor's FloorNo and the floor group's Id. One key
        // is shared by both rows, so each list is searched by the same key.
        var floor = Random.Shared.Next(100_000, 900_000);
        var floorKey = Guid.NewGuid();
        await hosts.Execute("""
            INSERT INTO dbo."TKE.Floors" ("FloorNo", "FloorName", "HasRear", "UniqueKey") VALUES (@floor, 'Roof', 1, @key);
            INSERT INTO dbo."TKE.FloorGroups" ("Id", "Name", "UniqueKey") VALUES (@floor, 'Upper floors', @key);
            """, ("floor", floor), ("key", floorKey));
        try
        {
            var floors = (await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/thyssenkrupp/floors"))).EnumerateArray().ToList();
            // Both floor lists put a None entry first, ahead of the database rows.
            Assert.Equal("None", floors[0].GetProperty("name").GetString());
            // HasRear 1 must come out as hasRearExit true.
            Assert.True(floors.Single(p => p.GetProperty("uniqueKey").GetGuid() == floorKey).GetProperty("hasRearExit").GetBoolean());
            var groups = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/thyssenkrupp/floorgroups"));
            // A floor group's address is its Id as text.
            Assert.Equal($"{floor}", groups.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetGuid() == floorKey).GetProperty("address").GetString());

            var (key, keycard) = await CredentialAsync();
            // Before any update, a credential has no default floor, so defaultFloorKey reads as
            // JSON null.
            Assert.Equal(JsonValueKind.Null, (await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/thyssenkrupp"))).GetProperty("defaultFloorKey").ValueKind);
            // The default floor is sent by its key.
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/thyssenkrupp",
                new { service1 = true, express = true, defaultFloorKey = floorKey, floorSide = 1, walkTime = 5 }));

            var profile = await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/thyssenkrupp"));
            Assert.Equal((floorKey, 1, 5, true, true), (profile.GetProperty("defaultFloorKey").GetGuid(), profile.GetProperty("floorSide").GetInt32(),
                profile.GetProperty("walkTime").GetInt32(), profile.GetProperty("service1").GetBoolean(), profile.GetProperty("express").GetBoolean()));
            // The keycard stores the floor's FloorNo in EVal1, not its key.
            Assert.Equal(floor, await ScalarAsync<int>("""SELECT "EVal1" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."TKE.Floors" WHERE "FloorNo" = @floor; DELETE FROM dbo."TKE.FloorGroups" WHERE "Id" = @floor""", ("floor", floor));
        }
    }

    /// <summary>
    /// KONE's call type of a credential is one row of Kone.CardCallTypes, replaced on each update;
    /// its read gives the stored call type's key (the empty key before any), and not found for an unknown credential.
    /// </summary>
    [Fact]
    public async Task KoneCallTypeOfACredentialIsItsOneCardCallTypeRow()
    {
        var api = await _api;
        // One id and one key are shared by the call type row and the floor group row.
        var id = Random.Shared.Next(100_000, 900_000);
        var callType = Guid.NewGuid();
        await hosts.Execute("""
            INSERT INTO dbo."Kone.CallTypes" ("Id", "Description", "UniqueKey") VALUES (@id, 'Freight', @key);
            INSERT INTO dbo."Kone.FloorGroups" ("Id", "Name", "DefaultTZ", "UniqueKey") VALUES (@id, 'Lobby floors', 1, @key);
            """, ("id", id), ("key", callType));
        try
        {
            var callTypes = (await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/kone/calltypes"))).EnumerateArray().ToList();
            // The call type list also opens with a None entry.
            Assert.Equal("None", callTypes[0].GetProperty("description").GetString());
            Assert.Contains(callTypes, p => p.GetProperty("uniqueKey").GetGuid() == callType);
            var groups = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/kone/floorgroups"));
            Assert.Equal($"{id}", groups.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetGuid() == callType).GetProperty("address").GetString());

            var (key, keycard) = await CredentialAsync();
            Assert.Equal(Guid.Empty, (await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/kone"))).GetProperty("callType").GetGuid());
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/kone", new { callType }));
            // The same call type is sent twice, so the second update runs against a credential
            // that already has a call type row.
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/kone", new { callType }));
            // The stored CallType is the call type's Id, found from the key that was sent.
            Assert.Equal(id, await ScalarAsync<int>("""SELECT "CallType" FROM dbo."Kone.CardCallTypes" WHERE "KeyCardId" = @id""", keycard));
            // An unknown call type key gives 404, and the read below shows the stored call type
            // unchanged.
            var unknown = await api.PutAsJsonAsync($"/api/v2/credential/{key}/kone", new { callType = Guid.NewGuid() });
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Equal(callType, (await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/kone"))).GetProperty("callType").GetGuid());
            // An unknown credential gives 404 with a message that names the credential.
            var missing = await api.GetAsync($"/api/v2/credential/{Guid.NewGuid()}/kone");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Contains("Not found: credential", await missing.Content.ReadAsStringAsync());
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."Kone.CallTypes" WHERE "Id" = @id; DELETE FROM dbo."Kone.FloorGroups" WHERE "Id" = @id""", ("id", id));
        }
    }

    /// <summary>
    /// A KONE DOP must name a known floor group; added to an access level group it becomes a row of
    /// its KONE level with its floor group, and the elevator system is told on oo.kone.cmds; removing it does both again. The
    /// service is reached as the hosts register it (without a licence the executor passes it by),
    /// as a signed-in operator of the test's own.
    /// </summary>
    [Fact]
    public async Task KoneDopOfAnAccessLevelGroupIsKeptAndTheElevatorsAreTold()
    {
        // Every derived id comes from n, which falls in 100..249. The packed door address is
        // 70000000 + n and the group number is 900000 + n.
        var n = Random.Shared.Next(100, 250);
        var (dop, door, floorGroup, operatorKey) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // The DOP's DoorId and the door row's PackedAddress share this value, which ties the DOP
        // to that door.
        var packed = 70_000_000 + n;
        // The operator is inserted under its own key, with a user name cut to 20 characters, and
        // is deleted in the finally block.
        await hosts.Execute("""
            INSERT INTO dbo."Kone.FloorGroups" ("Id", "Name", "DefaultTZ", "UniqueKey") VALUES (@n, 'Penthouse', 1, @floorGroup);
            INSERT INTO dbo."Kone.DOP" ("GroupId", "FloorId", "Id", "Description", "DoorSrc", "DoorId", "OpenTime", "HostMacro", "UniqueKey") VALUES (@n, 1, 1, 'Lobby DOP', 0, @packed, 5, 0, @dop);
            INSERT INTO dbo."Doors" ("Site", "SSP", "DoorID", "Description", "DistributionMask", "PackedAddress", "UniqueKey") VALUES (@n, 1, 1, 'Lobby DOP door', 8, @packed, @door);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorFileCheck", "OperatorEnabled") VALUES (@operator, @name, @profile, false, 1);
            """, ("n", n), ("floorGroup", floorGroup), ("packed", packed), ("dop", dop), ("door", door), ("operator", operatorKey), ("name", $"kone-{operatorKey:N}"[..20]), ("profile", hosts.Profile));
        var group = new Flex.API.DataObjects.AccessLevelGroup { GroupId = 900_000 + n, UniqueKey = Guid.NewGuid(), Description = "KONE test group" };
        try
        {
            await using var queue = await RelayTests.SubscribeAsync("oo.kone.cmds");
            using var scope = hosts.Services.CreateScope();
            // Here the user carries the operator's key as a sub claim, whereas
            // DoorVendors.OperatorScope uses NameIdentifier.
            scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
            {
                RequestServices = scope.ServiceProvider,
                User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", operatorKey.ToString()) }, "test"))
            };
            // Every IAccessLevelGroupItemsService registration is resolved, and the one KONE
            // implementation is picked from them.
            var kone = scope.ServiceProvider.GetServices<IAccessLevelGroupItemsService>().OfType<Flex.Hardware.Kone.Services.AccessLevelGroupItemsService>().Single();

            // The first DOP item names no floor group and the second names an unknown one. Each
            // must give its own refusal, in that order.
            var refused = await kone.ValidateTimeSchedules(new[]
            {
                new AccessLevelGroupAddItem { UniqueKey = dop },
                new AccessLevelGroupAddItem { UniqueKey = dop, AdditionalData = { ["FloorGroupKey"] = Guid.NewGuid().ToString() } }
            });
            Assert.Equal(new[] { "12:Kiosk requires a floor group specified", "Selected floor group is not available to '12:Kiosk'" }, refused.Select(p => p.ErrorMessage));

            var added = await kone.AddItems(group, new[] { new AccessLevelGroupAddItem { UniqueKey = dop, AdditionalData = { ["FloorGroupKey"] = floorGroup.ToString() } } }, false);
            // For n = 150, the expected address is 150.1.1 (150.1.D1).
            Assert.Equal($"{n}.1.1 ({n}.1.D1)", Assert.Single(added).Address);
            // The next message of any kind on oo.kone.cmds is taken, with no match on its content.
            Assert.Equal("UpdateFloorGroup", (string)(await queue.NextAsync(p => true))["MessageType"]);
            var item = Assert.Single(await kone.GetItems(group));
            // The floor group comes back as a string in AdditionalData.
            Assert.Equal((dop, floorGroup.ToString()), (item.UniqueKey, (string)item.AdditionalData["FloorGroupKey"]));

            Assert.Single(await kone.DeleteItems(group, new[] { dop }));
            Assert.Equal("UpdateFloorGroup", (string)(await queue.NextAsync(p => true))["MessageType"]);
            Assert.Empty(await kone.GetItems(group));
        }
        finally
        {
            // The KONE level floor groups and levels are deleted through the group rows'
            // SSPAccessLevel before those rows are deleted; source system 12 matches the 12:Kiosk
            // type. The DOP, door, floor group and operator rows are then deleted by n and the
            // operator's key.
            await hosts.Execute("""
                DELETE FROM dbo."Kone.LevelFloorGroups" WHERE "LevelKey" IN (SELECT "SSPAccessLevel" FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 12);
                DELETE FROM dbo."Kone.AccessLevel" WHERE "ID" IN (SELECT "SSPAccessLevel" FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group AND "SrcSystem" = 12);
                DELETE FROM dbo."AccessLevelGroup" WHERE "GroupID" = @group;
                DELETE FROM dbo."Kone.FloorGroups" WHERE "Id" = @n; DELETE FROM dbo."Kone.DOP" WHERE "GroupId" = @n; DELETE FROM dbo."Doors" WHERE "Site" = @n;
                DELETE FROM dbo."DRARAVANOperators" WHERE "UniqueKey" = @operator;
                """, ("group", group.GroupId), ("n", n), ("operator", operatorKey));
        }
    }

    /// <summary>
    /// Schindler's profiles replace the keycard's, and the change is queued for the vendor's
    /// interface as an ExternalSystemDownload row (source system 14); a removed credential is queued
    /// as a deletion by the handler of DeleteCredentials.
    /// </summary>
    [Fact]
    public async Task SchindlerProfilesAreQueuedForTheInterface()
    {
        var api = await _api;
        // The random interface id keys the settings, the master group and every cleanup delete.
        var interfaceId = Random.Shared.Next(100_000, 900_000);
        await hosts.Execute("""
            INSERT INTO dbo."Schindler.Settings" ("InterfaceID", "Name", "IPAddress", "Port", "DefaultMasterGroup") VALUES (@id, 'Tower', '127.0.0.1', 6050, 4);
            INSERT INTO dbo."Schindler.MasterGroup" ("GroupName", "InterfaceId") VALUES ('Tower staff', @id);
            """, ("id", interfaceId));
        try
        {
            // The where filter on InterfaceId limits each list to the rows seeded here.
            var settings = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/schindler/settings?where=InterfaceId == {interfaceId}"));
            Assert.Equal("Tower", Assert.Single(settings.EnumerateArray()).GetProperty("name").GetString());
            var groups = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/schindler/mastergroups?where=InterfaceId == {interfaceId}"));
            var group = Assert.Single(groups.EnumerateArray());
            Assert.Equal("Tower staff", group.GetProperty("description").GetString());

            var (key, keycard) = await CredentialAsync();
            // masterGroup is the id the list reported for the seeded group.
            var profiles = await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/schindler",
                new[] { new { interfaceId, masterGroup = group.GetProperty("id").GetInt32(), profileName = "Staff", status = 1 } }));
            Assert.Equal("Staff", Assert.Single(profiles.EnumerateArray()).GetProperty("profileName").GetString());
            // The update queues an ExternalSystemDownload row with Operation 1; the deletion below
            // is expected as Operation 2.
            Assert.Equal(1, await ScalarAsync<int>("""SELECT "Operation" FROM dbo."ExternalSystemDownload" WHERE "KeycardId" = @id AND "SrcSystem" = 14""", keycard));

            // Schindler's handler of DeleteCredentials, as MediatR takes it (Mercury's handler of it writes driver rows).
            await hosts.Services.CreateScope().ServiceProvider.GetServices<INotificationHandler<DeleteCredentials>>().OfType<Flex.Hardware.Schindler.Handlers.DeletedCredentialsHandler>().Single()
                .Handle(new DeleteCredentials { Credentials = new[] { new Flex.API.DataObjects.Credential { KeyCardID = keycard } } }, CancellationToken.None);
            // After the handler runs, the credential has no Schindler card, and a row with
            // Operation 2 is queued for the interface.
            Assert.Equal(0, await ScalarAsync<long>("""SELECT count(*) FROM dbo."Schindler.Cards" WHERE "KeyCardId" = @id""", keycard));
            Assert.Equal(1, await ScalarAsync<long>("""SELECT count(*) FROM dbo."ExternalSystemDownload" WHERE "KeycardId" = @id AND "SrcSystem" = 14 AND "Operation" = 2""", keycard));
        }
        finally
        {
            // The master group goes before the settings row it names.
            await hosts.Execute("""DELETE FROM dbo."Schindler.MasterGroup" WHERE "InterfaceId" = @id; DELETE FROM dbo."Schindler.Settings" WHERE "InterfaceID" = @id""", ("id", interfaceId));
        }
    }

    /// <summary>
    /// A credential changed after its first Schindler update (here its facility code) is written to
    /// its Schindler card on the next update.
    /// </summary>
    [Fact]
    public async Task SchindlerCardTakesTheCredentialsChangeOnTheNextUpdate()
    {
        var api = await _api;
        var interfaceId = Random.Shared.Next(100_000, 900_000);
        await hosts.Execute("""INSERT INTO dbo."Schindler.Settings" ("InterfaceID", "Name", "IPAddress", "Port", "DefaultMasterGroup") VALUES (@id, 'Annex', '127.0.0.1', 6050, 4)""", ("id", interfaceId));
        try
        {
            var (key, keycard) = await CredentialAsync();
            var profile = new[] { new { interfaceId, masterGroup = 4, profileName = "Staff", status = 1 } };
            // The first update writes the Schindler card while the credential still has facility
            // code 12 from CredentialAsync.
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/schindler", profile));
            // The credential itself is changed through the API, to facility code 34 with a new
            // card number.
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}", new { cardNumber = (ulong)Random.Shared.NextInt64(1_000_000, 999_999_999), facilityCode = 34, cardType = 1 }));

            // A second, identical profile update must carry the changed facility code to the card.
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/schindler", profile));
            // The card row keeps its creation date (the keycard has none of its own).
            Assert.Equal(34, await ScalarAsync<int>("""SELECT "FacilityCode" FROM dbo."Schindler.Cards" WHERE "KeyCardId" = @id AND "CreateDate" > '2000-01-01'""", keycard));
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."Schindler.Settings" WHERE "InterfaceID" = @id""", ("id", interfaceId));
        }
    }

    /// <summary>The vendors' preprocessors refuse a profile of a credential that is missing or of the empty key.</summary>
    [Theory]
    [InlineData("otis", "00000000-0000-0000-0000-000000000000", "A credential record must not be null or empty.")]
    [InlineData("mitsubishi", "00000000-0000-0000-0000-000000000000", "A credential record must not be null or empty.")]
    [InlineData("schindler", "00000000-0000-0000-0000-000000000000", "A credential record must not be null or empty.")]
    [InlineData("thyssenkrupp", "00000000-0000-0000-0000-000000000000", "A credential record must not be null or empty.")]
    [InlineData("otis", "0e1e7a70-0000-4000-8000-00000000aaaa", "A credential record must exist.")]
    [InlineData("mitsubishi", "0e1e7a70-0000-4000-8000-00000000aaaa", "A credential record must exist.")]
    [InlineData("schindler", "0e1e7a70-0000-4000-8000-00000000aaaa", "A credential record must exist.")]
    [InlineData("thyssenkrupp", "0e1e7a70-0000-4000-8000-00000000aaaa", "A credential record must exist.")]
    public async Task ProfileOfAMissingCredentialIsRefused(string vendor, string key, string message)
    {
        // Both the empty key and a fixed key that no credential has must be refused with 400 and
        // the preprocessor's message, for each vendor's GET.
        var api = await _api;
        var response = await api.GetAsync($"/api/v2/credential/{key}/{vendor}");
        var text = await response.Content.ReadAsStringAsync();
        // The body is passed as the assertion message, so a wrong status shows what the API
        // answered.
        Assert.True(response.StatusCode == HttpStatusCode.BadRequest, text);
        Assert.Contains(message, text);
    }

    [Fact]
    public async Task ThyssenKruppProfileRefusesAnUnknownFloor()
    {
        var api = await _api;
        var (key, _) = await CredentialAsync();
        // The unknown floor key is the only field sent.
        var response = await api.PutAsJsonAsync($"/api/v2/credential/{key}/thyssenkrupp", new { defaultFloorKey = Guid.NewGuid() });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("A ThyssenKrupp floor record must exist.", await response.Content.ReadAsStringAsync());
    }

    /// <summary>A ThyssenKrupp profile without a floor side, mapped onto a keycard, keeps the keycard's rear side.</summary>
    [Fact]
    public void ThyssenKruppProfileWithoutAFloorSideKeepsTheKeycardsSide()
    {
        // The keycard starts with EVal2 2. The profile sets only WalkTime, so no floor side is
        // mapped.
        var keycard = new Flex.EntityFrameworkCore.Keycard { EVal2 = 2 };
        // The profile is mapped onto the existing keycard, so fields the map leaves alone keep
        // their values. The test expects EVal2 to stay 2 and WalkTime 5 to land in EVal3.
        hosts.Services.GetRequiredService<AutoMapper.IMapper>().Map(new Flex.Hardware.ThyssenKrupp.DataObjects.CredentialProfile { WalkTime = 5 }, keycard);
        Assert.Equal((2, 5), (keycard.EVal2, keycard.EVal3));
    }

    /// <summary>A credential of a new cardholder, added through the API: its key and KeycardID.</summary>
    private async Task<(Guid Key, int Keycard)> CredentialAsync()
    {
        var api = await _api;
        // Each call adds a new cardholder, with a GUID fragment making its employee id distinct.
        var holder = (await ApiHosts.Data(await api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Eli", lastName = "Vator", employeeId = "EV" + Guid.NewGuid().ToString("N")[..10] })))
            .GetProperty("uniqueKey").GetGuid();
        // The card number is random in 1000000..999999998, with facility code 12 and card type 1.
        var number = (ulong)Random.Shared.NextInt64(1_000_000, 999_999_999);
        var key = (await ApiHosts.Data(await api.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential",
            new { cardNumber = number, facilityCode = 12, cardType = 1 }))).GetProperty("uniqueKey").GetGuid();
        // The KeycardID is looked up by the credential's key, for the direct database checks.
        return (key, await ScalarAsync<int>("""SELECT "KeycardID" FROM dbo."Keycards" WHERE "UniqueKey" = @id""", key));
    }

    /// <summary>
    /// Opens a connection of its own for each read, and binds the single parameter, always named
    /// id.
    /// </summary>
    private async Task<T> ScalarAsync<T>(string sql, object id)
    {
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        command.Parameters.AddWithValue("id", id);
        // Convert.ChangeType fits the scalar to T, for example count(*) as long. When no row
        // matches, the scalar is null and the conversion throws for value types such as int.
        return (T)Convert.ChangeType(await command.ExecuteScalarAsync(), typeof(T));
    }
}
