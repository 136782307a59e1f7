/*
 * Drives the reports service end to end over HTTP: reports saved through DevExpress's storage
 * extension must show up in its listing, and sharing and deletion must change what the listing
 * returns. Dashboards are covered too: one may be added, listed and loaded, and another operator's
 * private dashboard must stay closed. Every test runs against the shared "hosts" fixture. That
 * fixture supplies the signed-in `Reports` client, the operator scope, the profile name and direct
 * database access. Rows inserted straight into the database are removed again in `finally` blocks,
 * so a failing assertion still cleans up.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Reports.Tests;

[Collection("hosts")]
public class ReportsTests(Hosts hosts)
{
    /// <summary>
    /// `GetFromJsonAsync` throws on a non-success status. A call through this helper therefore also
    /// asserts success before the body is parsed.
    /// </summary>
    async Task<JsonElement> Json(string path) => await hosts.Reports.GetFromJsonAsync<JsonElement>(path);

    /// <summary>
    /// Keeps the server's own order and drops entries not named in `keys`. The other operators'
    /// reports in the listing cannot disturb the order check that follows.
    /// </summary>
    JsonElement[] Listed(JsonElement list, params Guid[] keys) =>
        list.GetProperty("data").EnumerateArray().Where(p => keys.Contains(p.GetProperty("uniqueKey").GetGuid())).ToArray();

    [Fact]
    public async Task SavedReportsAreListedAfterTheBuiltInOnesSharedWithAProfileAndDeleted()
    {
        string first, second;
        using (var scope = hosts.OperatorScope())
        {
            var storage = scope.ServiceProvider.GetRequiredService<ReportStorageWebExtension>();
            // The names are chosen so that plain string order and natural order disagree. As
            // strings, "Report 10" sorts before "Report 9" because '1' < '9'. In natural order 9
            // comes before 10, which is what the listing must follow.
            first = storage.SetNewData(new XtraReport { DisplayName = "Report 10 " + hosts.Profile }, null);
            second = storage.SetNewData(new XtraReport { DisplayName = "Report 9 " + hosts.Profile }, null);
            Assert.Contains("Report 9 ", Encoding.UTF8.GetString(storage.GetData(second)));
        }
        // `SetNewData` returns the new report's id as a string, and it parses as a Guid.
        var (report, other) = (Guid.Parse(first), Guid.Parse(second));

        // Built-in first, then the saved ones in natural order, the operator's own and private.
        var listed = Listed(await Json(""), Hosts.BuiltInReport, report, other);
        Assert.Equal(new[] { Hosts.BuiltInReport, other, report }, listed.Select(p => p.GetProperty("uniqueKey").GetGuid()));
        // The built-in report is listed as type 0 with `isOwner` false, and both saved reports as
        // type 1 owned by this operator.
        Assert.Equal(new[] { (0, false), (1, true), (1, true) }, listed.Select(p => (p.GetProperty("type").GetInt32(), p.GetProperty("isOwner").GetBoolean())));

        // The test's profile must be offered as a sharing target before the report is shared with
        // it.
        Assert.Contains(hosts.Profile, (await Json("operatorProfiles")).EnumerateArray().Select(p => p.GetString()));
        (await hosts.Reports.PostAsJsonAsync($"SharedWith/{report}", new[] { new { Name = hosts.Profile, CanEdit = true } })).EnsureSuccessStatusCode();
        var sharing = Assert.Single((await Json($"SharedWith/{report}")).EnumerateArray());
        Assert.Equal((hosts.Profile, true), (sharing.GetProperty("name").GetString(), sharing.GetProperty("canEdit").GetBoolean()));

        (await hosts.Reports.PostAsJsonAsync("sharing", new { Id = report, Type = 2 })).EnsureSuccessStatusCode();
        // Posting Type 2 to "sharing" changes the type that the listing reports for the same id.
        Assert.Equal(2, Listed(await Json(""), report)[0].GetProperty("type").GetInt32());

        (await hosts.Reports.DeleteAsync($"{report}")).EnsureSuccessStatusCode();
        // Deleting the report also removes its sharing entries, so `SharedWith` comes back empty
        // and not as an error.
        Assert.Empty(Listed(await Json(""), report));
        Assert.Empty((await Json($"SharedWith/{report}")).EnumerateArray());
    }

    [Fact]
    public async Task AnUnknownIdIsAnsweredWithNoReportAndNoTokenIsRefused()
    {
        // An unknown id is not an error status. It is a JSend success whose data is null.
        var unknown = await Json($"{Guid.NewGuid()}");
        Assert.Equal(("success", JsonValueKind.Null), (unknown.GetProperty("status").GetString(), unknown.GetProperty("data").ValueKind));

        // A new client from the test server carries none of the `Reports` client's headers.
        var refused = await hosts.Server.CreateClient().GetAsync("");
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }

    [Fact]
    public async Task AnotherOperatorsPrivateDashboardIsNeitherLoadedNorOverwritten()
    {
        var key = Guid.NewGuid();
        // The random owner key makes the dashboard belong to some other operator. Shared false
        // keeps it private.
        await hosts.Execute("""INSERT INTO dbo."FlexV2.Reports" ("UniqueKey", "OperatorKey", "Name", "Data", "Shared", "Type") VALUES (@key, @owner, 'Private board', '<Dashboard />', false, 0)""",
            ("key", key), ("owner", Guid.NewGuid()));
        try
        {
            // The dashboard id travels as a single-quoted object, for example
            // {'Id':'<key>','Type':1}, escaped for the query string.
            var id = Uri.EscapeDataString($"{{'Id':'{key}','Type':1}}");
            Assert.Equal(HttpStatusCode.NotFound, (await hosts.Reports.GetAsync("dashboard/Dashboard?id=" + id)).StatusCode);

            (await hosts.Reports.PostAsync("dashboard/Save?id=" + id, new StringContent("<Dashboard><Title Text=\"Mine\" /></Dashboard>", Encoding.UTF8, "application/xml"))).EnsureSuccessStatusCode();
            await using var connection = new Npgsql.NpgsqlConnection(hosts.ConnectionString);
            await connection.OpenAsync();
            await using var data = new Npgsql.NpgsqlCommand("""SELECT "Data" FROM dbo."FlexV2.Reports" WHERE "UniqueKey" = @key""", connection);
            data.Parameters.AddWithValue("key", key);
            // Reading the row directly shows that the save left the stored XML untouched.
            Assert.Equal("<Dashboard />", await data.ExecuteScalarAsync());
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."FlexV2.Reports" WHERE "UniqueKey" = @key""", ("key", key));
        }
    }

    [Fact]
    public async Task DashboardIsAddedListedAndLoadedWithTheOperatorsCopyOfItsPerOperatorTable()
    {
        // A minimal dashboard with one SQL data source whose query reads the table
        // "FlexV2.Reports".
        var dashboard = new XElement("Dashboard", new XElement("DataSources", new XElement("SqlDataSource", new XAttribute("Name", "Flex Database"),
            new XElement("Connection", new XAttribute("Name", "DefaultConnection")),
            new XElement("Query", new XAttribute("Type", "SelectQuery"), new XAttribute("Name", "Reports"),
                new XElement("Tables", new XElement("Table", new XAttribute("Name", "FlexV2.Reports")))))));
        // In the query string '+' decodes as a space, so the dashboard is listed as "Board
        // <profile>".
        var added = await hosts.Reports.PostAsync("dashboard/Add?name=Board+" + hosts.Profile, new StringContent(dashboard.ToString(), Encoding.UTF8, "application/xml"));
        var id = await added.Content.ReadAsStringAsync();
        // The response body is the new id. It doubles as the failure message, so a rejected add
        // shows the server's reason.
        Assert.True(added.IsSuccessStatusCode, id);

        var listed = (await Json("dashboard/Dashboards")).EnumerateArray().Single(p => p.GetProperty("name").GetString() == "Board " + hosts.Profile);
        var loaded = XElement.Parse(await hosts.Reports.GetStringAsync("dashboard/Dashboard?id=" + Uri.EscapeDataString(listed.GetProperty("id").GetString())));

        var table = loaded.Descendants("Table").Single();
        // On load the table is renamed to the operator's copy, "FlexV2.Reports_" plus the profile,
        // and the original name is kept as its alias.
        Assert.Equal(("FlexV2.Reports_" + hosts.Profile, "FlexV2.Reports"), ((string)table.Attribute("Name"), (string)table.Attribute("Alias")));
        // The id returned by Add uses the same single-quoted form as the dashboard ids, with type
        // 1.
        Assert.Contains("'Type':1", id);
    }
}
