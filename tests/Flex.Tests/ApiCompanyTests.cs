/*
 * Covers companies and cardholder categories through the API. A new company must return its
 * details and list a cardholder assigned to it. A title entry must appear in the filtered title
 * list and be gone after its DELETE.
 */
using System.Net.Http.Json;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiCompanyTests(ApiHosts hosts)
{
    [Fact]
    public async Task CompanyIsAddedAndListsItsCardholder()
    {
        // "Co" plus 10 random hex characters. It serves as both the company name and the
        // cardholder's last name, so the member can be recognised.
        var name = "Co" + Guid.NewGuid().ToString("N")[..10];
        var company = await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/company", new { name, city = "Oslo" }));
        var id = company.GetProperty("uniqueId").GetInt32();
        // Passing the company's `uniqueId` assigns the cardholder to it.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName = "Mo", lastName = name, company = id }));

        Assert.Equal("Oslo", (await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/company/{id}"))).GetProperty("city").GetString());
        var members = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/company/{id}/members"));
        Assert.Contains(name, Assert.Single(members.EnumerateArray()).GetProperty("fullName").GetString());
    }

    [Fact]
    public async Task CardholderCategoryEntryIsAddedListedAndDeleted()
    {
        var title = "Ti" + Guid.NewGuid().ToString("N")[..10];
        var entry = new { description = title, category = "Title" };

        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/cardholder/category", entry));
        // The where filter matches titles whose Value equals the new description exactly.
        var titles = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/titles?where=Value == \"{title}\""));
        Assert.Single(titles.EnumerateArray());

        // `DeleteAsync` takes no body, so the DELETE is sent as a request message carrying the
        // entry as JSON.
        await ApiHosts.Data(await hosts.Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "/api/v2/cardholder/category") { Content = JsonContent.Create(entry) }));
        titles = await ApiHosts.Data(await hosts.Api.GetAsync($"/api/v2/cardholder/titles?where=Value == \"{title}\""));
        Assert.Empty(titles.EnumerateArray());
    }
}
