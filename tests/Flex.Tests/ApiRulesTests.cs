/*
 * Exercises the API's request rules end to end. It covers validator and preprocessor refusals as
 * JSend fails, the ValidateOnly header, a rule driven by stored settings, cardholder paging,
 * filtering and ordering, and settings kept per station and per operator. Bodies are sent as raw
 * JSON strings so the rules see exactly the text given. A test that changes a shared setting puts
 * it back, and settings rows left by the tests are deleted at the end.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Npgsql;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiRulesTests(ApiHosts hosts)
{
    /// <summary>The validators and preprocessors refuse with a JSend fail that names the rule.</summary>
    [Theory]
    [InlineData("POST", "/api/v2/cardholder/group", """{"name":""}""", "'Name' must not be empty.")]
    [InlineData("POST", "/api/v2/cardholder/group", """{"name":"Snow \u2603"}""", "'Name' must contain only ANSI characters")]
    [InlineData("POST", "/api/v2/cardholder/group", """{"name":"Snowy","description":"Snow \u2603"}""", "'Description' must contain only ANSI characters")]
    [InlineData("PUT", "/api/v2/cardholder/00000000-0000-0000-0000-00000000aaaa", """{"lastName":"Nobody"}""", "A personnel record does not exists containing the supplied unique key")]
    [InlineData("PUT", "/api/v2/credential/00000000-0000-0000-0000-00000000aaaa/accesslevels", "[]", "Cannot apply a list of empty access levels")]
    public async Task RequestIsRefusedWithTheRulesMessage(string method, string url, string body, string message)
    {
        // The method comes from a string so one theory covers POST and PUT, and the raw body lets
        // empty names, non-ANSI characters and an empty array reach the rules unchanged.
        var response = await hosts.Api.SendAsync(new HttpRequestMessage(new HttpMethod(method), url) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
        var text = await response.Content.ReadAsStringAsync();
        // The reply text is the assertion message, so a failure shows what the API answered.
        Assert.True(response.StatusCode == HttpStatusCode.BadRequest, text);
        // A JSend refusal carries the status "fail", as opposed to "success" or "error".
        Assert.Contains("\"fail\"", text);
        Assert.Contains(message, text);
    }

    /// <summary>A ValidateOnly request that fails the rules gets their refusal, not the success reply.</summary>
    [Fact]
    public async Task ValidateOnlyRequestIsRefusedWithTheRulesMessage()
    {
        var request = new HttpRequestMessage(HttpMethod.Post, "/api/v2/cardholder/group") { Content = new StringContent("""{"name":""}""", Encoding.UTF8, "application/json") };
        // With ValidateOnly set, an empty name must still get the 400 and the rule's message.
        request.Headers.Add("ValidateOnly", "true");
        var response = await hosts.Api.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == HttpStatusCode.BadRequest, text);
        Assert.Contains("'Name' must not be empty.", text);
    }

    /// <summary>The cardholder preprocessor follows the settings: a blank employee ID is refused once they ask for one.</summary>
    [Fact]
    public async Task EmployeeIdIsRequiredWhenTheSettingsSaySo()
    {
        // Turns blank employee IDs off for the whole shared host, which any later cardholder post
        // in the collection would also see.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/settings", new { cardholder = new { allowBlankEmployeeId = false } }));
        try
        {
            var refused = await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Eve", lastName = "Blank" });
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("An Employee ID is required.", await refused.Content.ReadAsStringAsync());
        }
        finally
        {
            // Restores the setting even when an assertion fails, since other tests post
            // cardholders with no employee ID.
            await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/settings", new { cardholder = new { allowBlankEmployeeId = true } }));
        }
    }

    [Fact]
    public async Task CardholdersArePagedFilteredAndOrdered()
    {
        // A unique last name confines the where filter to the three cardholders made here.
        var lastName = "Pg" + Guid.NewGuid().ToString("N")[..10];
        foreach (var firstName in new[] { "Ann", "Bea", "Cal" })
            await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName, lastName }));

        // Ordered by first name descending, the three are Cal, Bea, Ann; page 2 with a page size
        // of 1 is the second of these, Bea.
        var response = await hosts.Api.GetAsync($"/api/v2/cardholders?page=2&pageSize=1&where=LastName == \"{lastName}\"&orderBy=FirstName desc");
        // The root is parsed apart from Data because the paging fields sit beside data, not inside
        // it.
        var paged = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        Assert.Equal("Bea", Assert.Single((await ApiHosts.Data(response)).EnumerateArray()).GetProperty("firstName").GetString());
        // totalNumberOfRecords counts every match of the filter, 3, not the one record on the
        // page.
        Assert.Equal(3, paged.GetProperty("totalNumberOfRecords").GetInt32());
        // From page 2 the links point to pages 3 and 1 and keep the page size of 1.
        Assert.Contains("page=3&pageSize=1", paged.GetProperty("nextPageUrl").GetString());
        Assert.Contains("page=1&pageSize=1", paged.GetProperty("previousPageUrl").GetString());

        // A where clause naming no field of the cardholder gets a 500, not a 400.
        var wrong = await hosts.Api.GetAsync("/api/v2/cardholders?page=1&where=NoSuchField == 1");
        Assert.Equal(HttpStatusCode.InternalServerError, wrong.StatusCode);
    }

    /// <summary>A station's setting is stored and read for that station alone; its default removes the row.</summary>
    [Fact]
    public async Task StationSettingsAreStoredPerStation()
    {
        // Two unique station names, so neither collides with rows of other runs.
        var (first, second) = ("Sa" + Guid.NewGuid().ToString("N")[..10], "Sb" + Guid.NewGuid().ToString("N")[..10]);
        foreach (var station in new[] { first, second })
            await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/settings?station={station}", new { station = new { debug = new { fileName = station + ".cap" } } }));
        // Setting the first station back to the default value removes its row, as the count below
        // checks.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync($"/api/v2/settings?station={first}", new { station = new { debug = new { fileName = "DRARAVANCapture" } } }));

        foreach (var (station, fileName) in new[] { (first, "DRARAVANCapture"), (second, second + ".cap") })
        {
            // Each station reads its own value: the first gets the default, the second its own
            // file name.
            var read = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/settings/station/{station}"));
            Assert.Equal(fileName, read.GetProperty("station").GetProperty("debug").GetProperty("fileName").GetString());
        }
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        // count(*) comes back as a bigint, hence the long 0L it is compared with.
        await using var rows = new NpgsqlCommand("""SELECT count(*) FROM dbo."DRARAVANSettings" WHERE "StationName" = @first""", connection) { Parameters = { new("first", first) } };
        Assert.Equal(0L, await rows.ExecuteScalarAsync());
        // The second station keeps a non-default row, so it is deleted here by hand.
        await hosts.Execute("""DELETE FROM dbo."DRARAVANSettings" WHERE "StationName" = @second""", ("second", second));
    }

    /// <summary>An operator's own setting is stored for that operator alone.</summary>
    [Fact]
    public async Task OperatorSettingsAreStoredPerOperator()
    {
        // A second operator under the same profile; its client is disposed when the test ends.
        using var other = await hosts.NewOperatorAsync();
        foreach (var api in new[] { hosts.Api, other })
            await ApiHosts.Data(await api.PostAsJsonAsync("/api/v2/settings", new { @operator = new { darkMode = true } }));

        // The shared FROM and WHERE text picks the DarkMode rows of operators under this run's
        // profile, for both the count and the delete.
        const string stored = """
            FROM dbo."DRARAVANSettings" s JOIN dbo."DRARAVANOperators" o ON o."UniqueKey" = s."OperatorKey"
            WHERE o."OperatorProfileName" = @profile AND s."SettingName" = 'DarkMode'
            """;
        await using var connection = new NpgsqlConnection(hosts.ConnectionString);
        await connection.OpenAsync();
        await using var rows = new NpgsqlCommand("SELECT count(DISTINCT s.\"OperatorKey\") " + stored, connection) { Parameters = { new("profile", hosts.Profile) } };
        // Two distinct operator keys prove each operator got a row of its own rather than one
        // shared row.
        Assert.Equal(2L, await rows.ExecuteScalarAsync());
        // Deletes the same rows by SettingID through a subquery on the shared text, so the
        // profile's operators keep no setting.
        await hosts.Execute("DELETE FROM dbo.\"DRARAVANSettings\" WHERE \"SettingID\" IN (SELECT s.\"SettingID\" " + stored + ")", ("profile", hosts.Profile));
    }
}
