/*
 * Exercises the operator and operator-profile endpoints of the shared API host, unwrapping every
 * response with ApiHosts.Data. One test reads the privileges tree and the default rights, creates
 * a profile with those rights, puts a new operator on it and checks the profile's member list,
 * then deletes the operator before the profile. The other test signs in an operator with a
 * lower-level profile. That operator can neither delete an operator on the run's profile nor move
 * it to its own profile, yet it can still update its own record.
 */
using System.Net.Http.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiOperatorTests(ApiHosts hosts)
{
    [Fact]
    public async Task OperatorProfileWithRightsOfThePrivilegesTreeGetsAnOperator()
    {
        // Both the tree and the default rights must be non-empty, because the rights array read
        // here is sent back unchanged as the new profile's rights.
        var tree = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/operatorprofile/tree"));
        Assert.NotEmpty(tree.EnumerateArray());
        var rights = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/operatorprofile/defaultrights"));
        Assert.NotEmpty(rights.EnumerateArray());

        // The "N" format gives 32 hex digits, and the first ten make names such as "Pr" plus ten
        // digits, so runs of the test don't collide on a profile name.
        var profile = "Pr" + Guid.NewGuid().ToString("N")[..10];
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/operatorprofile", new { name = profile, rights }));
        var stored = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/operatorprofile/{profile}"));
        Assert.Equal(profile, stored.GetProperty("name").GetString());

        var username = "Op" + Guid.NewGuid().ToString("N")[..10];
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/operator", new { username, name = "Olga", email = $"{username}@example.com", profile, enabled = true }));
        Assert.Equal(profile, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/operator/{username}"))).GetProperty("profile").GetString());
        // Single holds because the fresh profile has exactly one member, the operator just
        // created.
        Assert.Single((await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/operatorprofile/{profile}/members"))).EnumerateArray());

        // The operator is deleted first, so the profile has no members left when it is deleted.
        await ApiHosts.Data(await hosts.Api.DeleteAsync($"/api/v2/operator/{username}"));
        await ApiHosts.Data(await hosts.Api.DeleteAsync($"/api/v2/operatorprofile/{profile}"));
    }

    [Fact]
    public async Task OperatorOfALowerLevelNeitherDeletesNorDemotesOneOfAHigherLevel()
    {
        // A profile of stored level 2 (Regional), below the run's operator (stored 1, System).
        await using var low = await UIOperator.SignInAsync(hosts, adminLevel: 2);
        var username = "Op" + Guid.NewGuid().ToString("N")[..10];
        // The target is created through the run's own client on the run's profile, so it sits
        // above the signed-in low-level operator.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/operator", new { username, email = $"{username}@example.com", profile = hosts.Profile, enabled = true }));

        Assert.False((await low.Client.DeleteAsync($"/api/v2/operator/{username}")).IsSuccessStatusCode);
        Assert.False((await low.Client.PutAsJsonAsync($"/api/v2/operator/{username}", new { username, email = $"{username}@example.com", profile = low.Profile, enabled = true })).IsSuccessStatusCode);
        // Reading the record back through the run's client shows that the refused PUT left the
        // profile unchanged.
        Assert.Equal(hosts.Profile, (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/operator/{username}"))).GetProperty("profile").GetString());
        // Its own record it still edits.
        await ApiHosts.Data(await low.Client.PutAsJsonAsync($"/api/v2/operator/{low.Name}", new { username = low.Name, name = "Lea", email = $"{low.Name}@example.com", profile = low.Profile, enabled = true }));

        await ApiHosts.Data(await hosts.Api.DeleteAsync($"/api/v2/operator/{username}"));
    }
}
