/*
 * Runs the adx-entra collector end to end and checks its usage error. The first test starts a
 * StandIn server over HTTPS with a freshly made certificate and loads it from sample-tenant.json.
 * It then runs the collector's dll as a child process with its authority host and Graph base URI
 * pointed at that server and the certificate trusted through SSL_CERT_FILE. It types the client
 * secret at the prompt and checks the exit code, the console transcript and the JSON file written
 * to --out. The second test calls Program.Main in-process without --out and expects exit code 1.
 */
using System.Diagnostics;
using System.Text.Json;
using EntraGraphStandIn;
using Xunit;

namespace Argus.Tests;

public class EntraCollectorTests
{
    private const string Tenant = "7f3c1a52-0b8e-4d6a-9c2e-1a2b3c4d5e6f";
    private const string ClientId = "c0ffee00-0000-4000-8000-00000000a001";

    [Fact]
    public async Task AdxEntraCollectsTheStandInTenantAndReportsMissingRoles()
    {
        var work = Directory.CreateTempSubdirectory("adx-entra").FullName;
        using var cert = StandIn.CreateCertificate();
        var pem = Path.Combine(work, "standin.pem");
        await File.WriteAllTextAsync(pem, cert.ExportCertificatePem());
        // Port 0 lets the server pick a free port, so the real address is read from Urls only
        // after StartAsync.
        await using var standIn = StandIn.Create(TenantStore.Load(Path.Combine(AppContext.BaseDirectory, "sample-tenant.json")), cert, "https://127.0.0.1:0");
        await standIn.StartAsync();
        var url = standIn.Urls.First() + "/";
        var output = Path.Combine(work, "entra.json");

        // --secret-prompt reads keys from a terminal, so the program runs under script(1)'s pty.
        var start = new ProcessStartInfo("script", ["-qec", $"dotnet \"{Path.Combine(AppContext.BaseDirectory, "adx-entra.dll")}\" --tenant {Tenant} --client-id {ClientId} --secret-prompt --out \"{output}\"", "/dev/null"])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["AZURE_AUTHORITY_HOST"] = url, ["ADX_GRAPH_BASE_URI"] = url, ["SSL_CERT_FILE"] = pem },
        };
        using var process = Process.Start(start)!;
        // Reading starts before the secret is written and before the wait, so the child never
        // stalls on a full output pipe while the test waits for it to exit.
        var transcript = process.StandardOutput.ReadToEndAsync();
        // The pause gives the program time to reach its prompt; "\r" ends the line as Enter does
        // on a terminal.
        await Task.Delay(1500);
        await process.StandardInput.WriteAsync("lab-only-secret-7Qx\r");
        await process.StandardInput.FlushAsync();
        // WaitAsync throws TimeoutException after two minutes, so a program still waiting at its
        // prompt fails the test instead of hanging it.
        await process.WaitForExitAsync().WaitAsync(TimeSpan.FromMinutes(2));

        Assert.Equal(0, process.ExitCode);
        Assert.Contains("Missing Graph permissions (dependent checks will report Unknown): AgentIdentity.Read.All, AuditLog.Read.All", await transcript);
        using var json = JsonDocument.Parse(await File.ReadAllTextAsync(output));
        var root = json.RootElement;
        // These counts and values come from sample-tenant.json as served by the StandIn server.
        Assert.Equal(4, root.GetProperty("roleAssignments").GetArrayLength());
        Assert.Equal(5, root.GetProperty("servicePrincipals").GetArrayLength()); // paged two at a time
        Assert.Equal(2, root.GetProperty("applications")[1].GetProperty("ownerCount").GetInt32());
        Assert.True(root.GetProperty("consentPolicy").GetProperty("allowUserConsentRisky").GetBoolean());
        Assert.False(root.TryGetProperty("agentIdentities", out _)); // 403: unknown, not empty
        Assert.False(root.TryGetProperty("legacyAuthSignIns", out _));
    }

    [Fact]
    public async Task AdxEntraWithoutOutPrintsUsageAndFails() =>
        Assert.Equal(1, await Argus.Collectors.Entra.Program.Main(["--tenant", Tenant, "--client-id", ClientId, "--secret-prompt"]));
}
