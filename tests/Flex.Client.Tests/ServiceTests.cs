/*
 * Tests the client's HTTP and data layer against FakeHandler. The JSend extensions turn any reply
 * into a JSend response and build paged request URLs. UserInfo reads rights and claims from its
 * JSON. WidgetPollingProvider polls the dashboard endpoints and publishes a WidgetEvent on the Hub
 * that holds only the widgets whose content changed.
 */
extern alias client;
using System.Net;
using client::Flex.Client.DataObjects.Dashboard.Widgets;
using client::Flex.Client.DataObjects.Hardware;
using client::Flex.Client.DataObjects.Privileges;
using client::Flex.Client.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Xunit;
using Hub = client::Flex.Common.PubSub.Services.Hub;
using JSendExtensions = client::System.Net.Http.HttpClientJSendExtensions;

namespace Flex.Client.Tests;

/// <summary>The client's calls to the API and how it reads what comes back.</summary>
public class ServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the client's JSON defaults are set before
    /// every test.
    /// </summary>
    public ServiceTests() => ClientProgram.Configure();

    /// <summary>
    /// The base address lets the relative paths used below resolve.
    /// </summary>
    private static HttpClient Client(FakeHandler handler) => new(handler) { BaseAddress = new Uri("http://127.0.0.1:5000/") };

    /// <summary>
    /// JSend bodies keep their own status and carry no code. An empty 401 reply and an HTML 502
    /// reply become "error" with the HTTP status as the code.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.OK, "{\"status\":\"success\",\"data\":[1,2]}", "success", null)]
    [InlineData(HttpStatusCode.BadRequest, "{\"status\":\"fail\",\"message\":\"Validation Failed\",\"data\":[]}", "fail", null)]
    [InlineData(HttpStatusCode.Unauthorized, "", "error", 401)]
    [InlineData(HttpStatusCode.BadGateway, "<html>proxy error</html>", "error", 502)]
    public async Task JSendRepliesAndOtherRepliesBecomeJSendResponses(HttpStatusCode status, string body, string expected, int? code)
    {
        var handler = new FakeHandler(_ => (status, body));

        var response = await JSendExtensions.PostJSendAsync(Client(handler), "/api/v2/cardholder", new { LastName = "Doe" });

        Assert.Equal(expected, response.Status);
        Assert.Equal(code, response.Code);
        // The property name stays "LastName" in the request body, which shows how the serializer
        // settings write names.
        Assert.Equal("{\"LastName\":\"Doe\"}", handler.Requests.Single().Body);
    }

    [Fact]
    public async Task PagedCallsAskForThePageAndReadThePaging()
    {
        var handler = new FakeHandler(_ => (HttpStatusCode.OK,
            "{\"status\":\"success\",\"data\":[{\"uniqueId\":7}],\"totalNumberOfPages\":3,\"nextPageUrl\":\"/next\"}"));

        var response = await JSendExtensions.GetPagedJsendAsync(Client(handler), "/api/v2/hardware/alarms?sort=priority", 2, 50);

        // The page and page size are joined with & because the URL already has a query string.
        Assert.Equal("/api/v2/hardware/alarms?sort=priority&page=2&pageSize=50", handler.Requests.Single().Request.RequestUri!.PathAndQuery);
        Assert.Equal(3, response.TotalNumberOfPages);
        // The lower-case "uniqueId" in the reply still fills UniqueId.
        Assert.Equal(7, response.Deserialize<Alarm[]>().Single().UniqueId);
    }

    [Fact]
    public void RightsAreReadByNameAndPriority()
    {
        var user = JsonConvert.DeserializeObject<UserInfo>(
            "{\"name\":\"Operator\",\"allowWebUse\":true,\"rights\":[" +
            "{\"right\":\"ViewHardware\",\"type\":\"boolean\",\"value\":true}," +
            "{\"right\":\"ALLOWACK3\",\"type\":\"boolean\",\"value\":true}," +
            "{\"right\":\"PersonnelField2\",\"type\":\"readWrite\",\"value\":1}]," +
            "\"claims\":[{\"type\":\"email\",\"value\":\"op@example.org\"}]}")!;

        Assert.True(user[UserRights.ViewHardware]);
        Assert.False(user[UserRights.ViewPersonnel]);
        // A readWrite right with value 1 reads as ReadOnly.
        Assert.Equal(UserInfo.ReadWriteState.ReadOnly, user[UserRights.PersonnelField2].AsState());
        // Priority 3 must land on a granted right, and ALLOWACK3 is the only acknowledge right
        // granted; priority 2 lands on one that is missing.
        Assert.True(user[new Alarm { Priority = 3 }.PriorityToRight(UserRights.ALLOWACK1)]);
        Assert.False(user[new Alarm { Priority = 2 }.PriorityToRight(UserRights.ALLOWACK1)]);
        // The string indexer returns the claims of that type.
        Assert.Equal("op@example.org", user["email"].Single().Value);
    }

    [Fact]
    public async Task PollingPublishesOnlyTheWidgetsThatChanged()
    {
        var alarms = "[{\"uniqueId\":1,\"priority\":1}]";
        // The lambda captures the local variable alarms, so assigning it again further down
        // changes what later polls receive. The databaseSize path gets a plain string and every
        // other path gets two widgets.
        var handler = new FakeHandler(request => request.RequestUri!.AbsolutePath.EndsWith("databaseSize")
            ? (HttpStatusCode.OK, FakeHandler.Success("\"small\""))
            : (HttpStatusCode.OK, FakeHandler.Success($"[{{\"name\":\"RecentAlarms\",\"alarms\":{alarms}}},{{\"name\":\"DirectCommands\",\"commands\":[]}}]")));
        var hub = new Hub();
        var published = new List<WidgetEvent>();
        hub.Subscribe<WidgetEvent>(this, e => published.Add(e));
        using var provider = new WidgetPollingProvider(new Factory(handler), hub, NullLogger<WidgetPollingProvider>.Instance);

        provider.StartPolling("0:Door", Guid.NewGuid(), null);
        await WaitFor(() => published.Count == 1);
        // The first poll has nothing to compare against, so both widgets are published.
        Assert.Equal(2, published[0].Widgets!.Length);

        // Only the alarm list changes; the DirectCommands widget stays the same, so the next event
        // must carry RecentAlarms alone.
        alarms = "[{\"uniqueId\":1,\"priority\":1},{\"uniqueId\":2,\"priority\":4}]";
        await WaitFor(() => published.Count == 2);
        Assert.Equal("RecentAlarms", published[1].Widgets!.Single().Name);
        await provider.StopPolling();
    }

    private static async Task WaitFor(Func<bool> condition)
    {
        // Waits up to 100 × 50 ms, about five seconds, and then asserts, so a condition that is
        // never met fails instead of hanging.
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    private sealed class Factory : IHttpClientFactory
    {
        private readonly FakeHandler _handler;
        public Factory(FakeHandler handler) => _handler = handler;
        /// <summary>
        /// false keeps the shared handler alive when the provider disposes a client it created, so
        /// later polls still reach it and its recorded requests.
        /// </summary>
        public HttpClient CreateClient(string name) => new(_handler, false) { BaseAddress = new Uri("http://127.0.0.1:5000/") };
    }
}
