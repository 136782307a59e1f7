/*
 * Provides an xUnit collection fixture for the Flex.Reports tests. Flex.Identity runs on a real
 * loopback port and Flex.Reports runs on the in-process test server, with command-line settings
 * that point its authority at Identity. An operator and profile seeded in PostgreSQL sign in by
 * password grant, and the token is attached to the Reports client; DisposeAsync deletes the seeded
 * rows. Parallel test runs are turned off for the assembly because both hosts are started by
 * changing the process-wide working directory.
 */
extern alias identity;
extern alias reports;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text.Json;
using Flex.FileSpecification;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flex.Reports.Tests;

/// <summary>
/// Flex.Identity as its program starts it on a free loopback port, and Flex.Reports as its program
/// starts it (factory, ./config settings, Dust, Startup) on the in-process test server, its authority
/// pointed there and a built-in report and a per-operator table added to its settings; an operator
/// with all rights, under a profile of its own, seeded for the run and signed in.
/// </summary>
public sealed class Hosts : IAsyncLifetime
{
    const string Password = "Flex-Test-1";
    public static readonly Guid BuiltInReport = Guid.NewGuid();
    /// <summary>
    /// The profile name doubles as the operator's user name. Making it unique per run keeps the
    /// seeded rows from clashing with others and makes cleanup exact.
    /// </summary>
    public string Profile { get; } = "rp-" + Guid.NewGuid().ToString("N")[..12];
    public Guid OperatorKey { get; } = Guid.NewGuid();
    public string ConnectionString { get; private set; }
    public HttpClient Reports { get; private set; }
    public TestServer Server { get; private set; }
    public string Token { get; private set; }
    public IServiceProvider Services { get; private set; }

    public async Task InitializeAsync()
    {
        int port;
        // Binding port 0 and then closing the listener finds a port that is free at that moment;
        // Identity binds it afterwards, and nothing reserves it in between.
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        // Each host reads its settings from the current directory, so each is started from its own
        // subfolder.
        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "identity"));
        identity::Flex.Identity.Program.EnsureDefaultSettings(false);
        // Identity keeps its real listener because this fixture's own HttpClient and the Reports
        // host reach it over the network. Only the advertising services are removed.
        var signIn = new identity::Flex.WebHostServiceFactory(new[] { $"--urls=http://127.0.0.1:{port}" }, builder => builder.ConfigureTestServices(p =>
        {
            // mDNS advertising leaves this machine: not in tests.
            foreach (var advertising in p.Where(d => d.ImplementationType == typeof(identity::Flex.Identity.AdvertisingService)).ToList()) p.Remove(advertising);
        }));
        await signIn.StartAsync();

        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "reports"));
        // The index in each configuration key ("Reports:0", "Tables:0") makes an array entry,
        // which adds the built-in report and the per-operator table.
        var host = new reports::Flex.WebHostServiceFactory(new[]
        {
            $"--authority:url=http://127.0.0.1:{port}/identity",
            $"--Reports:Reports:0:UniqueId={BuiltInReport}", "--Reports:Reports:0:Name=Built-in report", "--Reports:Reports:0:Path=built-in.repx",
            "--Schema:Tables:0:Name=FlexV2.Reports", "--Schema:Tables:0:PerOperator=true"
        }, builder => builder.UseTestServer().ConfigureTestServices(p =>
        {
            // mDNS advertising leaves this machine: not in tests.
            foreach (var advertising in p.Where(d => d.ImplementationType == typeof(reports::Flex.AdvertisingService)).ToList()) p.Remove(advertising);
        }));
        await host.StartAsync();
        Services = reports::Flex.Startup.ServiceProvider;
        Server = (TestServer)Services.GetRequiredService<IServer>();
        // Setting the base address before CreateClient makes every test request a path relative to
        // api/v2/reports/.
        Server.BaseAddress = new Uri(Server.BaseAddress, "api/v2/reports/");
        Reports = Server.CreateClient();

        // The sign-in below only works if Identity reads the rows seeded here, so both hosts rely
        // on this database.
        ConnectionString = Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection");
        // Thirty-two bytes of 0xFF set every rights bit. The stored password is the "OE3" prefix
        // followed by OOFile's encryption of the plain password, which Identity must accept.
        await Execute("""
            INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, 1);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @profile, @profile, @password, false, 1);
            """, ("profile", Profile), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()), ("key", OperatorKey),
            ("password", "OE3" + OOFile.DraravanStringEncrypt(Password)));

        var token = await new HttpClient().PostAsync($"http://127.0.0.1:{port}/identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "flex.companion.desktop", ["username"] = Profile, ["password"] = Password, ["scope"] = "openid flex_api"
        }));
        // A reply without access_token throws here, so a failed sign-in fails the whole fixture
        // rather than single tests.
        Token = (await token.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString();
        Reports.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
    }

    /// <summary>
    /// A scope of the host's services for a request of the seeded operator.
    /// </summary>
    public IServiceScope OperatorScope()
    {
        // Services resolved from this scope see an HTTP request whose "sub" claim is the seeded
        // operator's key; the caller disposes the scope.
        var scope = Services.CreateScope();
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
        {
            RequestServices = scope.ServiceProvider,
            User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", OperatorKey.ToString()) }, "Bearer"))
        };
        return scope;
    }

    public async Task Execute(string sql, params (string Name, object Value)[] parameters)
    {
        // Each call opens its own connection. Parameters are bound by name, with Npgsql choosing
        // the database types from the .NET values.
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Sharing rows that point at the profile or at this operator's reports are deleted first, then
    /// the reports, then the operator and last the profile.
    /// </summary>
    public Task DisposeAsync() => Execute("""
        DELETE FROM dbo."FlexV2.Reports.Sharing" WHERE "OperatorProfile" = @profile OR "Report" IN (SELECT "UniqueKey" FROM dbo."FlexV2.Reports" WHERE "OperatorKey" = @key);
        DELETE FROM dbo."FlexV2.Reports" WHERE "OperatorKey" = @key;
        DELETE FROM dbo."DRARAVANOperators" WHERE "UniqueKey" = @key;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("key", OperatorKey), ("profile", Profile));
}

/// <summary>
/// Test classes marked [Collection("hosts")] share one Hosts instance, started once for the whole
/// collection.
/// </summary>
[CollectionDefinition("hosts")]
public class HostsCollection : ICollectionFixture<Hosts>
{
}
