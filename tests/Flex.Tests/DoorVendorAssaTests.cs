/*
 * Checks that the door vendor's card format route puts a fixed "None" entry with id 0 ahead of the
 * formats its where clause selects, using a format row seeded for this test alone.
 */
using Xunit;

namespace Flex.Tests;

/// <summary>
/// ASSA: the card formats of its door service routers through the client's route.
/// </summary>
[Collection("api")]
public class DoorVendorAssaTests(ApiHosts hosts)
{
    [Fact]
    public async Task CardFormatsRouteGivesNoneFirstThenTheFormatsTheCriteriaTake()
    {
        var type = Random.Shared.Next(100_000, 900_000);
        // Carries the DELETE for the seeded format type and is disposed when the test ends.
        await using var seeded = new DoorVendors.Seeded(hosts, """DELETE FROM dbo."DSR.CardFormats" WHERE "DSRCredentialType" = @type""", ("type", type));
        await hosts.Execute("""
            INSERT INTO dbo."DSR.CardFormats" ("DSRCredentialType", "Description", "MaxCardValue", "MaxFacValue", "DefFacCode") VALUES (@type, @description, 65535, 255, 12)
            """, ("type", type), ("description", $"Assa {type}"));

        var formats = await ApiHosts.Data(await (await DoorVendors.ApiAsync(hosts)).GetAsync($"/api/v2/hardware/assa/cardformats?where=Description == \"Assa {type}\""));

        // For a seeded type of 123456, the list must be exactly (0, "None", 0) then (123456, its
        // description, 12); the filter on the description still leaves "None" first.
        Assert.Equal(new[] { (0, "None", 0), (type, $"Assa {type}", 12) },
            formats.EnumerateArray().Select(p => (p.GetProperty("id").GetInt32(), p.GetProperty("description").GetString(), p.GetProperty("defaultFacilityCode").GetInt32())));
    }
}
