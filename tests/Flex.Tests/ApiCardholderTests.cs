using System.Net.Http.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiCardholderTests(ApiHosts hosts)
{
    [Fact]
    public async Task CardholderIsAddedFoundViewedEditedAndDeleted()
    {
        var lastName = "Ch" + Guid.NewGuid().ToString("N")[..10];

        var added = await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Ada", lastName }));
        var key = added.GetProperty("uniqueKey").GetGuid();

        var found = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholders?where=LastName == \"{lastName}\""));
        Assert.Equal(key, Assert.Single(found.EnumerateArray()).GetProperty("uniqueKey").GetGuid());

        var edited = await ApiHosts.Data(await hosts.Api.PutAsJsonAsync($"/api/v2/cardholder/{key}", new { uniqueKey = key, firstName = "Ida", lastName }));
        Assert.Equal("Ida", edited.GetProperty("firstName").GetString());
        Assert.Equal("Ida", (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/{key}"))).GetProperty("firstName").GetString());

        await ApiHosts.Data(await hosts.Api.DeleteAsync($"/api/v2/cardholder/{key}"));
    }
}
