/*
 * Drives the v2 cardholder REST API through the shared ApiHosts fixture. The tests add, search,
 * edit and delete cardholders, and work with photos, groups, types and bulk access levels. Each
 * response passes through ApiHosts.Data, and the tests read properties from the JSON value it
 * returns. Names carry random GUID fragments so that where-filters match only the current test's
 * rows. Rows are left in place unless a test deletes them itself.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiCardholderTests(ApiHosts hosts)
{
    [Fact]
    public async Task CardholderIsAddedFoundViewedEditedAndDeleted()
    {
        // "Ch" plus ten hex digits makes a last name no other row has.
        var lastName = "Ch" + Guid.NewGuid().ToString("N")[..10];

        var added = await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ada", lastName }));
        var key = added.GetProperty("uniqueKey").GetGuid();

        // The search filter is an expression string in the where query parameter, with the name in
        // double quotes.
        var found = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholders?where=LastName == \"{lastName}\""));
        Assert.Equal(key, Assert.Single(found.EnumerateArray()).GetProperty("uniqueKey").GetGuid());

        // The edit sends the key both in the path and in the body.
        var edited = await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/cardholder/{key}", new { uniqueKey = key, firstName = "Ida", lastName }));
        Assert.Equal("Ida", edited.GetProperty("firstName").GetString());
        Assert.Equal("Ida", (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}"))).GetProperty("firstName").GetString());

        // The number lies between 100000 and 2e9 and is cast to ulong so it compares with
        // cardNumber read back as UInt64.
        var number = (ulong)Random.Shared.Next(100_000, 2_000_000_000);
        var card = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{key}/credential",
            new { cardNumber = number, facilityCode = 10, cardType = 1 }))).GetProperty("keyCardID").GetInt32();

        await ApiHosts.Data(await hosts.Api.DeleteAsync($"/api/v2/cardholder/{key}"));
        // After deletion the same search finds nothing.
        Assert.Empty((await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholders?where=LastName == \"{lastName}\""))).EnumerateArray());
        // The deleted cardholder's card is kept among its deleted credentials; a key that names no cardholder is not found.
        var deleted = Assert.Single((await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}/credentials/deleted"))).EnumerateArray());
        // The credential keeps both its keyCardID and its card number after its cardholder is
        // deleted.
        Assert.Equal((card, number), (deleted.GetProperty("keyCardID").GetInt32(), deleted.GetProperty("cardNumber").GetUInt64()));
        // A random key names no cardholder, so the deleted-credentials route answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await hosts.Api.GetAsync($"/api/v2/cardholder/{Guid.NewGuid()}/credentials/deleted")).StatusCode);
    }

    [Fact]
    public async Task CardholderGetsAPhotoAndAGroup()
    {
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Pia", lastName = "Photo" })))
            .GetProperty("uniqueKey").GetGuid();

        // The image is read from the test output's Database folder and sent as the multipart field
        // "file".
        var picture = new ByteArrayContent(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Database", "photo.png")));
        picture.Headers.ContentType = new MediaTypeHeaderValue("image/png");
        var upload = new MultipartFormDataContent { { picture, "file", "photo.png" } };
        await ApiHosts.Data(await hosts.Api.PostAsync($"/api/v2/cardholder/{key}/upload", upload));
        var photo = Assert.Single((await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}/photos"))).EnumerateArray());
        // A cardholder's first and only photo is made the default.
        Assert.True(photo.GetProperty("default").GetBoolean());

        var groupName = "Gr" + Guid.NewGuid().ToString("N")[..10];
        var group = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder/group", new { name = groupName })))
            .GetProperty("uniqueKey").GetGuid();
        // Groups are posted as a JSON array of group keys.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{key}/groups", new[] { group }));
        var memberOf = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}/memberof"));
        Assert.Equal(groupName, Assert.Single(memberOf.EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task GroupAddsAndRemovesMembers()
    {
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Max", lastName = "Member" })))
            .GetProperty("uniqueKey").GetGuid();
        var group = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder/group", new { name = "Gr" + Guid.NewGuid().ToString("N")[..10] })))
            .GetProperty("uniqueKey").GetGuid();
        // Re-reads the group each time, so every count reflects the server's current state.
        async Task<int> MembersAsync() => (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/group/{group}"))).GetProperty("memberCount").GetInt32();

        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/group/{group}/members", new[] { key }));
        Assert.Equal(1, await MembersAsync());
        // DeleteAsync cannot send a body, so the key list goes in an explicit request message.
        await ApiHosts.Data(await hosts.Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, $"/api/v2/cardholder/group/{group}/members") { Content = JsonContent.Create(new[] { key }) }));
        Assert.Equal(0, await MembersAsync());

        // The same membership, made and ended from the cardholder's side.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/cardholder/{key}/groups", new[] { group }));
        Assert.Equal(1, await MembersAsync());
        await ApiHosts.Data(await hosts.Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, $"/api/v2/cardholder/{key}/groups") { Content = JsonContent.Create(new[] { group }) }));
        Assert.Equal(0, await MembersAsync());
    }

    [Fact]
    public async Task PhotoMadeDefaultTakesTheDefaultFromTheCardholdersOtherPhoto()
    {
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Dora", lastName = "Default" })))
            .GetProperty("uniqueKey").GetGuid();
        // Two uploads: the first becomes default, so exactly one of the two is not.
        for (var i = 0; i < 2; i++)
        {
            var picture = new ByteArrayContent(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Database", "photo.png")));
            picture.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            await ApiHosts.Data(await hosts.Api.PostAsync($"/api/v2/cardholder/{key}/upload", new MultipartFormDataContent { { picture, "file", "photo.png" } }));
        }
        async Task<Dictionary<Guid, bool>> DefaultsAsync() => (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}/photos"))).EnumerateArray()
            .ToDictionary(p => p.GetProperty("uniqueKey").GetGuid(), p => p.GetProperty("default").GetBoolean());
        // Assert.Single requires exactly one non-default photo and picks that one.
        var first = Assert.Single(await DefaultsAsync(), p => !p.Value).Key;

        // Setting flags to 1 makes this photo the default.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/photo/{first}", new { flags = 1 }));
        var defaults = await DefaultsAsync();
        Assert.True(defaults[first]);
        // Only one default remains, so the other photo lost it.
        Assert.Single(defaults, p => p.Value);

        // An update with the Badge bit gives that bit back.
        Assert.Equal(16, (await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/photo/{first}", new { flags = 16 }))).GetProperty("flags").GetInt32());
    }

    [Fact]
    public async Task CardholderTypeIsStoredOnAddAndEditAndKeptByAnEditWithoutIt()
    {
        var lastName = "Ty" + Guid.NewGuid().ToString("N")[..10];
        // Type 4 is sent on add and read back by a separate GET.
        var key = (await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Cora", lastName, cardholderType = 4 })))
            .GetProperty("uniqueKey").GetGuid();
        Assert.Equal(4, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}"))).GetProperty("cardholderType").GetInt32());

        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/cardholder/{key}", new { uniqueKey = key, firstName = "Cora", lastName, cardholderType = 5 }));
        Assert.Equal(5, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}"))).GetProperty("cardholderType").GetInt32());

        // An edit that sends no type keeps the stored one.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/cardholder/{key}", new { uniqueKey = key, firstName = "Cora", lastName, title = "Dr" }));
        Assert.Equal(5, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}"))).GetProperty("cardholderType").GetInt32());
    }

    [Fact]
    public async Task BulkAccessLevelsWithOnlyStandardLevelsAreApplied()
    {
        // The helper's first tuple element is not needed. The others are an access level key, a
        // cardholder key and a credential key.
        var (_, levelKey, holder, credential) = await hosts.CredentialAndAccessLevelAsync("Bulk", "Bo", "Bulk");

        // The bulk call replaces the cardholder's levels with this one standard level. The result
        // is read back through the credential.
        await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/cardholder/{holder}/accesslevels/bulk", new { accessLevels = new[] { levelKey } }));
        var levels = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/credential/{credential}/accesslevels"));
        Assert.Equal("Bulk", Assert.Single(levels.GetProperty("credentialAccessLevels").EnumerateArray()).GetProperty("description").GetString());
    }
}
