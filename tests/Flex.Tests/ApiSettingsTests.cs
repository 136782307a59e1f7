/*
 * Reads global and per-station settings through the API and writes one station setting. The change
 * is then followed into the audit trail. The write test posts a random facility code for a station
 * name never used before and reads it back. It then takes the last Edit audit of the run's
 * operator, looks for the code among that audit's fields, and finally resets the value to 0. A
 * second test checks that a station-scoped setting posted without a station gets a 400 answer.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiSettingsTests(ApiHosts hosts)
{
    [Fact]
    public async Task GlobalAndStationSettingsAreReadAndAChangeIsStoredAndAudited()
    {
        var global = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/settings/global"));
        Assert.True(global.GetProperty("cardholder").GetProperty("allowBlankEmployeeId").GetBoolean());
        var selected = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/settings/global?customSelect=WaveLynx.OemCode"));
        Assert.Equal("OO", selected.GetProperty("WaveLynx").GetProperty("OemCode").GetString());

        var station = "St" + Guid.NewGuid().ToString("N")[..10];
        // A station name that has never been stored still comes back with a debug object, so
        // defaults are returned for unknown stations.
        var debug = (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/settings/station/{station}"))).GetProperty("station").GetProperty("debug");
        Assert.Equal(JsonValueKind.Object, debug.ValueKind);

        // Next(1000, 60000) yields a value from 1000 to 59999, so a rerun is unlikely to post the
        // value already stored, and the audit match below finds this change.
        var code = Random.Shared.Next(1000, 60000);
        var sent = await hosts.Api.PostAsJsonAsync($"/api/v2/settings?station={station}", new { newCredential = new { defaultFacilityCode = code } });
        await ApiHosts.Data(sent);
        var stored = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/settings/station/{station}"));
        Assert.Equal(code, stored.GetProperty("newCredential").GetProperty("defaultFacilityCode").GetInt32());

        var audits = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/audits?page=&where=OperatorName == \"{hosts.Profile}\""));
        // Last takes the final Edit in the order the audits are returned.
        var change = audits.EnumerateArray().Last(p => p.GetProperty("auditAction").GetString() == "Edit");
        var fields = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/audit/{change.GetProperty("uniqueKey").GetGuid()}/fields"));
        Assert.Contains(fields.EnumerateArray(), p => p.ToString().Contains(code.ToString()));

        // Back to the default, which removes the stored row.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/settings", new { newCredential = new { defaultFacilityCode = 0 } }));
    }

    [Fact]
    public async Task AStationSettingSentWithoutAStationIsNotReportedAsSaved()
    {
        // With no station the new row has no station name, which the table refuses.
        var sent = await hosts.Api.PostAsJsonAsync("/api/v2/settings", new { station = new { debug = new { fileName = "Cap" + Guid.NewGuid().ToString("N")[..8] } } });
        Assert.Equal(HttpStatusCode.BadRequest, sent.StatusCode);
    }
}
