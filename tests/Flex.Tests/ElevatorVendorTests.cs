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
/// The elevator vendors' routes on Flex.Api: the credential profiles of Otis, Mitsubishi, Schindler
/// and ThyssenKrupp, read and updated on a credential added through the API, and the vendors'
/// lists on seeded rows.
/// </summary>
[Collection("api")]
public class ElevatorVendorTests(ApiHosts hosts)
{
    /// <summary>An operator of its own, so the audits of these requests stay apart from the main one's.</summary>
    private readonly Task<HttpClient> _api = hosts.NewOperatorAsync();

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
        Assert.Equal(3 * 256 + 1, await ScalarAsync<int>("""SELECT "DefaultFloorType" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
    }

    [Fact]
    public async Task MitsubishiPassengerIsOneFlagOfTheKeycard()
    {
        var api = await _api;
        var (key, keycard) = await CredentialAsync();

        await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/mitsubishi", new { passenger = 2, defaultFloor = 7, floorSide = 1 }));

        var profile = await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/mitsubishi"));
        Assert.Equal((2, 7, 1), (profile.GetProperty("passenger").GetInt32(), profile.GetProperty("defaultFloor").GetInt32(), profile.GetProperty("floorSide").GetInt32()));
        Assert.True(await ScalarAsync<bool>("""SELECT "EFlag3" AND NOT "EFlag1" AND NOT "EFlag2" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
    }

    [Fact]
    public async Task ThyssenKruppProfileNamesItsDefaultFloorByKey()
    {
        var api = await _api;
        var floor = Random.Shared.Next(100_000, 900_000);
        var floorKey = Guid.NewGuid();
        await hosts.Execute("""
            INSERT INTO dbo."TKE.Floors" ("FloorNo", "FloorName", "HasRear", "UniqueKey") VALUES (@floor, 'Roof', 1, @key);
            INSERT INTO dbo."TKE.FloorGroups" ("Id", "Name", "UniqueKey") VALUES (@floor, 'Upper floors', @key);
            """, ("floor", floor), ("key", floorKey));
        try
        {
            var floors = (await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/thyssenkrupp/floors"))).EnumerateArray().ToList();
            Assert.Equal("None", floors[0].GetProperty("name").GetString());
            Assert.True(floors.Single(p => p.GetProperty("uniqueKey").GetGuid() == floorKey).GetProperty("hasRearExit").GetBoolean());
            var groups = await ApiHosts.Data(await api.GetAsync("/api/v2/hardware/thyssenkrupp/floorgroups"));
            Assert.Equal($"{floor}", groups.EnumerateArray().Single(p => p.GetProperty("uniqueKey").GetGuid() == floorKey).GetProperty("address").GetString());

            var (key, keycard) = await CredentialAsync();
            Assert.Equal(JsonValueKind.Null, (await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/thyssenkrupp"))).GetProperty("defaultFloorKey").ValueKind);
            await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/thyssenkrupp",
                new { service1 = true, defaultFloorKey = floorKey, floorSide = 1, walkTime = 5 }));

            var profile = await ApiHosts.Data(await api.GetAsync($"/api/v2/credential/{key}/thyssenkrupp"));
            Assert.Equal((floorKey, 1, 5, true), (profile.GetProperty("defaultFloorKey").GetGuid(), profile.GetProperty("floorSide").GetInt32(),
                profile.GetProperty("walkTime").GetInt32(), profile.GetProperty("service1").GetBoolean()));
            Assert.Equal(floor, await ScalarAsync<int>("""SELECT "EVal1" FROM dbo."Keycards" WHERE "KeycardID" = @id""", keycard));
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."TKE.Floors" WHERE "FloorNo" = @floor; DELETE FROM dbo."TKE.FloorGroups" WHERE "Id" = @floor""", ("floor", floor));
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
        var interfaceId = Random.Shared.Next(100_000, 900_000);
        await hosts.Execute("""
            INSERT INTO dbo."Schindler.Settings" ("InterfaceID", "Name", "IPAddress", "Port", "DefaultMasterGroup") VALUES (@id, 'Tower', '127.0.0.1', 6050, 4);
            INSERT INTO dbo."Schindler.MasterGroup" ("GroupName", "InterfaceId") VALUES ('Tower staff', @id);
            """, ("id", interfaceId));
        try
        {
            var settings = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/schindler/settings?where=InterfaceId == {interfaceId}"));
            Assert.Equal("Tower", Assert.Single(settings.EnumerateArray()).GetProperty("name").GetString());
            var groups = await ApiHosts.Data(await api.GetAsync($"/api/v2/hardware/schindler/mastergroups?where=InterfaceId == {interfaceId}"));
            var group = Assert.Single(groups.EnumerateArray());
            Assert.Equal("Tower staff", group.GetProperty("description").GetString());

            var (key, keycard) = await CredentialAsync();
            var profiles = await ApiHosts.Data(await api.PutAsJsonAsync($"/api/v2/credential/{key}/schindler",
                new[] { new { interfaceId, masterGroup = group.GetProperty("id").GetInt32(), profileName = "Staff", status = 1 } }));
            Assert.Equal("Staff", Assert.Single(profiles.EnumerateArray()).GetProperty("profileName").GetString());
            Assert.Equal(1, await ScalarAsync<int>("""SELECT "Operation" FROM dbo."ExternalSystemDownload" WHERE "KeycardId" = @id AND "SrcSystem" = 14""", keycard));

            // Schindler's handler of DeleteCredentials, as MediatR takes it (Mercury's handler of it writes driver rows).
            await hosts.Services.CreateScope().ServiceProvider.GetServices<INotificationHandler<DeleteCredentials>>().OfType<Flex.Hardware.Schindler.Handlers.DeletedCredentialsHandler>().Single()
                .Handle(new DeleteCredentials { Credentials = new[] { new Flex.API.DataObjects.Credential { KeyCardID = keycard } } }, CancellationToken.None);
            Assert.Equal(0, await ScalarAsync<long>("""SELECT count(*) FROM dbo."Schindler.Cards" WHERE "KeyCardId" = @id""", keycard));
            Assert.Equal(1, await ScalarAsync<long>("""SELECT count(*) FROM dbo."ExternalSystemDownload" WHERE "KeycardId" = @id AND "SrcSystem" = 14 AND "Operation" = 2""", keycard));
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."Schindler.MasterGroup" WHERE "InterfaceId" = @id; DELETE FROM dbo."Schindler.Settings" WHERE "InterfaceID" = @id""", ("id", interfaceId));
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
        var api = await _api;
        var response = await api.GetAsync($"/api/v2/credential/{key}/{vendor}");
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == HttpStatusCode.BadRequest, text);
        Assert.Contains(message, text);
    }

    [Fact]
    public async Task ThyssenKruppProfileRefusesAnUnknownFloor()
    {
        var api = await _api;
        var (key, _) = await CredentialAsync();
        var response = await api.PutAsJsonAsync($"/api/v2/credential/{key}/thyssenkrupp", new { defaultFloorKey = Guid.NewGuid() });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("A ThyssenKrupp floor record must exist.", await response.Content.ReadAsStringAsync());
    }

    /// <summary>A credential of a new cardholder, added through the API: its key and KeycardID.</summary>
    private async Task<(Guid Key, int Keycard)> CredentialAsync()
    {
        var api = await _api;
        var holder = (await ApiHosts.Data(await api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Eli", lastName = "Vator", employeeId = "EV" + Guid.NewGuid().ToString("N")[..10] })))
            .GetProperty("uniqueKey").GetGuid();
        var number = (ulong)Random.Shared.NextInt64(1_000_000, 999_999_999);
        var key = (await ApiHosts.Data(await api.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential",
            new { cardNumber = number, facilityCode = 12, cardType = 1 }))).GetProperty("uniqueKey").GetGuid();
        return (key, await ScalarAsync<int>("""SELECT "KeycardID" FROM dbo."Keycards" WHERE "UniqueKey" = @id""", key));
    }

    private async Task<T> ScalarAsync<T>(string sql, object id)
    {
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        command.Parameters.AddWithValue("id", id);
        return (T)Convert.ChangeType(await command.ExecuteScalarAsync(), typeof(T));
    }
}
