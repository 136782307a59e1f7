// Stand-in for the Entra ID token endpoint and Microsoft Graph v1.0: a small https server on
// 127.0.0.1 that serves the tenant held in a JSON file (see sample-tenant.json).
using System.Security.Cryptography.X509Certificates;

namespace EntraGraphStandIn;

public static class Program
{
    /// <summary>
    /// entra-graph-standin [--tenant-file sample-tenant.json] [--urls https://127.0.0.1:5443] [--cert-out standin-cert.pem]
    /// The server makes its own certificate for 127.0.0.1/localhost at start and writes its public
    /// PEM to --cert-out, so a client can trust it (SSL_CERT_FILE) without touching the machine's
    /// trust store.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        string Get(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
        var tenantFile = Get("--tenant-file", Path.Combine(AppContext.BaseDirectory, "sample-tenant.json"));
        var url = Get("--urls", "https://127.0.0.1:5443");
        var certOut = Get("--cert-out", Path.GetFullPath("standin-cert.pem"));

        using var certificate = StandIn.CreateCertificate();
        await File.WriteAllTextAsync(certOut, certificate.ExportCertificatePem());
        var app = StandIn.Create(TenantStore.Load(tenantFile), certificate, url);
        await app.StartAsync();
        Console.WriteLine("Entra/Graph stand-in for " + tenantFile + " on " + string.Join(", ", app.Urls) + "; certificate: " + certOut);
        Console.WriteLine("  AZURE_AUTHORITY_HOST=" + app.Urls.First() + "/  ADX_GRAPH_BASE_URI=" + app.Urls.First() + "/  SSL_CERT_FILE=" + certOut);
        await app.WaitForShutdownAsync();
        return 0;
    }
}
