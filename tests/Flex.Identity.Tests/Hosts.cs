/*
 * Starts Flex.Identity on a free loopback port and Flex.Api in process with its authority pointed
 * there, then seeds an operator and a profile for the tests of the "hosts" collection.
 * InitializeAsync runs in a fixed order: pick a port, start identity, start the API, read the
 * connection string, insert the rows. DisposeAsync deletes the same rows by operator key and
 * profile name. Parallel test runs are turned off for the assembly, and setup changes the
 * process-wide current directory.
 */
extern alias api;
using System.Net;
using System.Net.Sockets;
using Flex.FileSpecification;
using Flex.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flex.Identity.Tests;

/// <summary>
/// Flex.Identity as its program starts it (factory, ./config settings, Dust, Kestrel) on a free
/// loopback port, and Flex.Api in process with its authority pointed there; an operator with a
/// profile seeded for the run.
/// </summary>
public sealed class Hosts : IAsyncLifetime
{
    /// <summary>
    /// The seeded operator stores this password through OOFile.DraravanStringEncrypt, so tests can
    /// sign in with it.
    /// </summary>
    public const string Password = "Flex-Test-1";
    /// <summary>
    /// A new name on each run, also used as the profile name, so the seeded rows cannot clash with
    /// rows from other runs.
    /// </summary>
    public string UserName { get; } = "op-" + Guid.NewGuid().ToString("N")[..12];
    public Guid OperatorKey { get; } = Guid.NewGuid();
    public string ConnectionString { get; private set; }
    public HttpClient Identity { get; private set; }
    public HttpClient Api { get; private set; }

    public async Task InitializeAsync()
    {
        int port;
        // Port 0 lets the OS choose a free port; disposing the listener releases it for the
        // identity host to bind.
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        // The identity program works relative to the current directory, so the directory is set
        // before EnsureDefaultSettings and the factory run.
        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "identity"));
        Program.EnsureDefaultSettings(false);
        var identity = new WebHostServiceFactory(new[] { $"--urls=http://127.0.0.1:{port}" },
            builder => builder.ConfigureTestServices(p =>
            {
                // mDNS advertising leaves this machine: not in tests.
                foreach (var advertising in p.Where(d => d.ImplementationType == typeof(AdvertisingService)).ToList()) p.Remove(advertising);
            }));
        await identity.StartAsync();
        Identity = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/identity/") };

        // The directory changes again before the API host starts, so the API reads its own
        // settings from the api folder.
        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "api"));
        // UseTestServer makes the API reachable only through the TestServer client below.
        // AddApplicationPart brings in ProtectedController from this test assembly.
        var flexApi = new api::Flex.WebHostServiceFactory(new[] { $"--authority:url=http://127.0.0.1:{port}/identity" }, builder => builder
            .UseTestServer()
            .ConfigureServices(p => p.AddControllers().AddApplicationPart(typeof(ProtectedController).Assembly)));
        await flexApi.StartAsync();
        // The client comes from the TestServer that the API's static Startup.ServiceProvider holds
        // as its IServer.
        Api = ((TestServer)api::Flex.Startup.ServiceProvider.GetRequiredService<IServer>()).CreateClient();

        // Read from the identity settings file only after EnsureDefaultSettings has run.
        ConnectionString = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "identity", "config", "settings.json")).Build()
            .GetConnectionString("DefaultConnection");
        // Both rows go in with one command: the profile gets admin level 1 and rights of 32 bytes
        // of 0xFF, and the operator is enabled with file check false.
        await Execute("""
            INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, 1);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @name, @profile, @password, false, 1);
            """, ("profile", UserName), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()), ("key", OperatorKey), ("name", UserName),
            ("password", "OE3" + OOFile.DraravanStringEncrypt(Password)));
    }

    /// <summary>
    /// Opens a new connection on each call and binds each named tuple as a parameter, so tests can
    /// run further statements against the same database.
    /// </summary>
    public async Task Execute(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Deletes the operator before its profile, the reverse of the insert order.
    /// </summary>
    public Task DisposeAsync() => Execute("""
        DELETE FROM dbo."DRARAVANOperators" WHERE "UniqueKey" = @key;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("key", OperatorKey), ("profile", UserName));
}

/// <summary>
/// Tests in the "hosts" collection share one Hosts instance, started before the first of them and
/// disposed after the last.
/// </summary>
[CollectionDefinition("hosts")]
public class HostsCollection : ICollectionFixture<Hosts>
{
}

/// <summary>
/// A path of Flex.Api behind its "Dynamic" policy: the operator that the authorization part's rights store reads for
/// the request's token.
/// </summary>
[AutoAuthorize]
[Route("test/protected")]
public class ProtectedController : ControllerBase
{
    /// <summary>
    /// Returns the operator's user name, admin level and client id when LoadProfileInfo finds a
    /// profile for the request's token, and "no profile" otherwise.
    /// </summary>
    [HttpGet]
    public string Get([FromServices] Flex.Authorization.IOperatorRightsStore rights) =>
        rights.LoadProfileInfo() ? $"{rights.Username} {rights.AdminLevel} {rights.ClientId}" : "no profile";
}
