/*
 * Tests of the UI endpoints against the shared ApiHosts fixture. Most tests sign in a UI operator
 * through UIOperator.SignInAsync and use its client to add cardholders and credentials through
 * /api/v2. They then read them back through the UI routes. ApiHosts.Data unwraps each JSON
 * response before the asserts. The settings and licence test instead uses the fixture's anonymous
 * client.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// The UI's endpoints as Flex.Api serves them: the cardholder search of UI/Personnel on
/// cardholders added through API v2, and the client's settings and the licence, which need no sign-in.
/// </summary>
[Collection("api")]
public class UIPersonnelTests(ApiHosts hosts)
{
    /// <summary>
    /// In each row, {0} in the search template becomes the run's suffix and {1} the card number.
    /// Expected is the matching first names with the suffix removed, sorted and comma-joined. For
    /// example, last name "Love"+suffix matches both cardholders, giving "Ada,Alan".
    /// </summary>
    [Theory]
    [InlineData("last", "Love{0}", "Ada,Alan")]
    [InlineData("first", "Alan{0}", "Alan")]
    [InlineData("full", "Ada{0}", "Ada")]
    [InlineData("department", "Engines{0}", "Alan")]
    [InlineData("card", "{1}", "Ada")]
    [InlineData("unknown", "Love{0}", "")]
    public async Task PersonnelSearchFindsCardholdersAddedThroughTheApi(string field, string search, string expected)
    {
        await using var ui = await UIOperator.SignInAsync(hosts);
        // Eight hex characters from a new Guid make each row's names unique, so cardholders left
        // by earlier rows never match. Random.Next excludes its upper bound, so the card stays
        // within int range before the cast to ulong.
        var (suffix, card) = (Guid.NewGuid().ToString("N")[..8], Random.Shared.Next(100_000, 2_000_000_000));
        var ada = await ApiHosts.Data(await ui.Client.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ada" + suffix, lastName = "Love" + suffix }));
        await ApiHosts.Data(await ui.Client.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Alan" + suffix, lastName = "Love" + suffix, department = "Engines" + suffix }));
        // The credential goes to Ada only, so the "card" row expects just "Ada".
        await ApiHosts.Data(await ui.Client.PostAsJsonAsync($"/api/v2/cardholder/{ada.GetProperty("uniqueKey").GetGuid()}/credential",
            new { cardNumber = (ulong)card, facilityCode = 10, cardType = 1 }));

        var found = await ApiHosts.Data(await ui.Client.GetAsync($"/UI/Personnel?field={field}&search={string.Format(search, suffix, card)}"));

        // A field that names no search finds nobody: an empty page.
        var data = found.GetProperty("result").GetProperty("data");
        // The response echoes the requested field as searchType, even for "unknown".
        Assert.Equal(field, found.GetProperty("searchType").GetString());
        // Stripping the suffix and ordering the names makes the comparison independent of the
        // order the page returns.
        Assert.Equal(expected, data.ValueKind == JsonValueKind.Null ? "" : string.Join(",", data.EnumerateArray()
            .Select(p => p.GetProperty("firstName").GetString()!.Replace(suffix, "")).Order()));
    }

    [Fact]
    public async Task AnOperatorWithEveryRightHasEverySearch()
    {
        await using var ui = await UIOperator.SignInAsync(hosts);
        var searches = await ApiHosts.Data(await ui.Client.GetAsync("/UI/Personnel/AvailableSearches"));

        // The tokens must match these seven in exactly this order.
        Assert.Equal(new[] { "full", "first", "last", "location", "department", "card", "expiration" },
            searches.EnumerateArray().Select(p => p.GetProperty("token").GetString()));
    }

    /// <summary>A cardholder's and a credential's audit lists find the audits of their changes through API v2 (added, edited).</summary>
    [Fact]
    public async Task CardholderAndCredentialAuditsListTheirChanges()
    {
        await using var ui = await UIOperator.SignInAsync(hosts);
        var holder = (await ApiHosts.Data(await ui.Client.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Audited", lastName = "Holder" }))).GetProperty("uniqueKey").GetGuid();
        var card = new { cardNumber = (ulong)Random.Shared.Next(100_000, 2_000_000_000), facilityCode = 10, cardType = 1 };
        var credential = (await ApiHosts.Data(await ui.Client.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential", card))).GetProperty("uniqueKey").GetGuid();
        // Putting the same card body back edits the credential, so both an Add and an Edit audit
        // can exist for it.
        await ApiHosts.Data(await ui.Client.PutAsJsonAsync($"/api/v2/credential/{credential}", card));

        foreach (var path in new[] { $"/ui/audit/cardholder/{holder}", $"/ui/audit/credential/{credential}" })
        {
            var found = 0;
            // Each audit list is polled up to 20 times until the filtered list is non-empty. The
            // loop waits 250 ms after every try, about five seconds at most.
            for (var tries = 0; found == 0 && tries < 20; tries++, await Task.Delay(250))
            {
                // Repeating auditAction in the query asks for Add and Edit audits together.
                found = (await ApiHosts.Data(await ui.Client.GetAsync(path + "?auditAction=Add&auditAction=Edit"))).GetArrayLength();
            }
            // The path is the assert message, so a failure shows which list stayed empty.
            Assert.True(found > 0, path);
            // With no auditAction filter, every action is listed.
            Assert.True((await ApiHosts.Data(await ui.Client.GetAsync(path))).GetArrayLength() >= found, path);
        }
    }

    [Theory]
    [InlineData("/appsettings.json", HttpStatusCode.OK, """{"BackgroundWorker":false}""")]
    [InlineData("/License", HttpStatusCode.NotFound, "Unable to load license")]
    public async Task ClientSettingsAndLicenceNeedNoSignIn(string path, HttpStatusCode status, string body)
    {
        var response = await hosts.Anonymous.GetAsync(path);

        // Comparing status and body as one tuple makes a failure report both values.
        Assert.Equal((status, body), (response.StatusCode, await response.Content.ReadAsStringAsync()));
    }
}
