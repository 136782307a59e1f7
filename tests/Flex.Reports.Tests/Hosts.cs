extern alias reports;
using System.Security.Claims;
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
/// Flex.Reports as its program starts it (factory, ./config settings, Dust, Startup) on the
/// in-process test server, with a built-in report and a per-operator table in its settings, and an
/// operator with all rights, under a profile of its own, seeded for the run.
/// </summary>
public sealed class Hosts : IAsyncLifetime
{
    public static readonly Guid BuiltInReport = Guid.NewGuid();
    public string Profile { get; } = "rp-" + Guid.NewGuid().ToString("N")[..12];
    public Guid OperatorKey { get; } = Guid.NewGuid();
    public string ConnectionString { get; private set; }
    public HttpClient Reports { get; private set; }
    public IServiceProvider Services { get; private set; }

    public async Task InitializeAsync()
    {
        Directory.SetCurrentDirectory(Path.Combine(AppContext.BaseDirectory, "reports"));
        var host = new reports::Flex.WebHostServiceFactory(new[]
        {
            $"--Reports:Reports:0:UniqueId={BuiltInReport}", "--Reports:Reports:0:Name=Built-in report", "--Reports:Reports:0:Path=built-in.repx",
            "--Schema:Tables:0:Name=FlexV2.Reports", "--Schema:Tables:0:PerOperator=true"
        }, builder => builder.UseTestServer().ConfigureTestServices(p =>
        {
            // mDNS advertising leaves this machine: not in tests.
            foreach (var advertising in p.Where(d => d.ImplementationType == typeof(reports::Flex.AdvertisingService)).ToList()) p.Remove(advertising);
        }));
        await ((Task<Task>)host.StartAsync()).Unwrap();
        Services = reports::Flex.Startup.ServiceProvider;
        Reports = ((TestServer)Services.GetRequiredService<IServer>()).CreateClient();
        Reports.BaseAddress = new Uri(Reports.BaseAddress, "api/v2/reports/");

        ConnectionString = Services.GetRequiredService<IConfiguration>().GetConnectionString("DefaultConnection");
        await Execute("""
            INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, 1);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @profile, @profile, false, 1);
            """, ("profile", Profile), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()), ("key", OperatorKey));
    }

    /// <summary>
    /// A scope of the host's services for a request of the seeded operator.
    /// </summary>
    public IServiceScope OperatorScope()
    {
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
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    public Task DisposeAsync() => Execute("""
        DELETE FROM dbo."FlexV2.Reports.Sharing" WHERE "OperatorProfile" = @profile OR "Report" IN (SELECT "UniqueKey" FROM dbo."FlexV2.Reports" WHERE "OperatorKey" = @key);
        DELETE FROM dbo."FlexV2.Reports" WHERE "OperatorKey" = @key;
        DELETE FROM dbo."DRARAVANOperators" WHERE "UniqueKey" = @key;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("key", OperatorKey), ("profile", Profile));
}

[CollectionDefinition("hosts")]
public class HostsCollection : ICollectionFixture<Hosts>
{
}
