extern alias identity;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using Flex.FileSpecification;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

// The hosts of these tests change the process's working directory as they start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flex.Tests;

/// <summary>
/// Flex.Identity as its program starts it on a free loopback port, and Flex.Api as its program
/// starts it (factory, ./config settings, Dust, Startup) on the in-process test server with its
/// authority pointed there; an operator with every right, under a profile of its own, seeded for the
/// run and signed in with a token of Flex.Identity's token endpoint.
/// </summary>
public sealed class ApiHosts : IAsyncLifetime
{
    const string Password = "Flex-Test-1";
    public string Profile { get; } = "api-" + Guid.NewGuid().ToString("N")[..12];
    public Guid OperatorKey { get; } = Guid.NewGuid();
    /// <summary>The relay's pipe for the DRARAVAN driver, of this run alone.</summary>
    public string PipeName { get; } = "api-test-" + Guid.NewGuid().ToString("N");
    public string ConnectionString { get; private set; }
    int _identityPort;
    public IServiceProvider Services { get; private set; }
    /// <summary>Signed in as the seeded operator.</summary>
    public HttpClient Api { get; private set; }
    /// <summary>Not signed in.</summary>
    public HttpClient Anonymous { get; private set; }

    public async Task InitializeAsync()
    {
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            _identityPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "identity"));
        identity::Flex.Identity.Program.EnsureDefaultSettings(false);
        var signIn = new identity::Flex.WebHostServiceFactory(new[] { $"--urls=http://127.0.0.1:{_identityPort}" }, builder => builder.ConfigureTestServices(p =>
        {
            // mDNS advertising leaves this machine: not in tests.
            foreach (var advertising in p.Where(d => d.ImplementationType == typeof(identity::Flex.Identity.AdvertisingService)).ToList()) p.Remove(advertising);
        }));
        await signIn.StartAsync();

        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        // The tests' own observers of the notifications that the API publishes (MediatR handlers of this assembly).
        var api = new WebHostServiceFactory(new[] { $"--authority:url=http://127.0.0.1:{_identityPort}/identity", $"--Relay:PipeName={PipeName}" }, builder => builder.UseTestServer()
            .ConfigureTestServices(p => p.AddMediatR(c => c.RegisterServicesFromAssembly(typeof(ApiHosts).Assembly))));
        await api.StartAsync();
        Services = Startup.ServiceProvider;
        var server = (TestServer)Services.GetRequiredService<IServer>();
        Api = server.CreateClient();
        Anonymous = server.CreateClient();

        ConnectionString = Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection");
        await Execute("""INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, 1)""",
            ("profile", Profile), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()));
        Api.DefaultRequestHeaders.Authorization = await SignInAsync(Profile, OperatorKey);
    }

    /// <summary>A client signed in as a new operator of the profile.</summary>
    public async Task<HttpClient> NewOperatorAsync()
    {
        var client = ((TestServer)Services.GetRequiredService<IServer>()).CreateClient();
        client.DefaultRequestHeaders.Authorization = await SignInAsync("op-" + Guid.NewGuid().ToString("N")[..10], Guid.NewGuid());
        return client;
    }

    /// <summary>Seeds an operator of the profile and signs it in at Flex.Identity's token endpoint.</summary>
    async Task<AuthenticationHeaderValue> SignInAsync(string userName, Guid key)
    {
        await Execute("""
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @name, @profile, @password, false, 1);
            """, ("key", key), ("name", userName), ("profile", Profile), ("password", "OE3" + OOFile.DraravanStringEncrypt(Password)));

        var token = await new HttpClient().PostAsync($"http://127.0.0.1:{_identityPort}/identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "flex.companion.desktop", ["username"] = userName, ["password"] = Password, ["scope"] = "openid flex_api"
        }));
        return new AuthenticationHeaderValue("Bearer", (await token.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString());
    }

    /// <summary>A connection to the system hub (/signalr/api/v2/system) on the test server, signed in as the client's operator.</summary>
    public HubConnection SystemHub(HttpClient api)
    {
        var server = (TestServer)Services.GetRequiredService<IServer>();
        return new HubConnectionBuilder().WithUrl(new Uri(server.BaseAddress, "signalr/api/v2/system"), p =>
        {
            p.Transports = HttpTransportType.LongPolling;
            p.HttpMessageHandlerFactory = _ => server.CreateHandler();
            p.AccessTokenProvider = () => Task.FromResult(api.DefaultRequestHeaders.Authorization!.Parameter);
        }).Build();
    }

    /// <summary>
    /// An access level of site 1 (its id and SSP level a random number, with this description) and a
    /// cardholder with a credential whose card number is that number.
    /// </summary>
    public async Task<(int Level, Guid LevelKey, Guid Holder, Guid Credential)> CredentialAndAccessLevelAsync(string description, string firstName, string lastName)
    {
        var level = Random.Shared.Next(100_000, 900_000);
        var levelKey = Guid.NewGuid();
        await Execute("""
            INSERT INTO dbo."AccessLevelDescriptions" ("Site", "SSP", "SSPAccessLevel", "Description", "AccessLevelID", "LevelStatus", "UniqueKey")
            VALUES (1, 1, @level, @description, @level, 0, @key);
            """, ("level", level), ("description", description), ("key", levelKey));
        var holder = (await Data(await Api.PostAsJsonAsync("/api/v2/cardholder", new { firstName, lastName }))).GetProperty("uniqueKey").GetGuid();
        var credential = (await Data(await Api.PostAsJsonAsync($"/api/v2/cardholder/{holder}/credential",
            new { cardNumber = (ulong)level, facilityCode = 10, cardType = 1 }))).GetProperty("uniqueKey").GetGuid();
        return (level, levelKey, holder, credential);
    }

    public async Task Execute(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    public Task DisposeAsync() => Execute("""
        DELETE FROM dbo."DRARAVANOperators" WHERE "OperatorProfileName" = @profile;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("profile", Profile));

    /// <summary>The data of a response's JSend body; the status is a success one unless given.</summary>
    public static async Task<JsonElement> Data(HttpResponseMessage response, HttpStatusCode? status = null)
    {
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(status == null ? response.IsSuccessStatusCode : status == response.StatusCode, $"{(int)response.StatusCode} {response.RequestMessage?.RequestUri}: {text}");
        return JsonDocument.Parse(text).RootElement.GetProperty("data");
    }
}

[CollectionDefinition("api")]
public class ApiHostsCollection : ICollectionFixture<ApiHosts>
{
}
