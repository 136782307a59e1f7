/*
 * Runs the mobile credential flow of the API against a local cloud server. A free loopback port is
 * found first, and the server is started there with a generated account. The API's settings are
 * pointed at that server, and a credential confirmed by phone number must then appear in the
 * fetched credential list. The `finally` block posts fixed settings back whatever the outcome.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using WaveLynxStandIn;
using Xunit;

namespace Flex.Tests;

[Collection("api")]
public class ApiAcreTests(ApiHosts hosts)
{
    [Fact]
    public async Task MobileCredentialIsConfirmedAndFetchedThroughTheWaveLynxCloud()
    {
        int port;
        // Binding port 0 lets the OS pick a free port. The listener is released so that the local
        // cloud can listen on that port.
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }
        // The issuer gets 8 random hex characters. The signing key is two N-format GUIDs, so 64
        // hex characters.
        var account = new Account("issuer-" + Guid.NewGuid().ToString("N")[..8], "kid-1", Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"));
        await using var cloud = StandIn.Create(account, $"http://127.0.0.1:{port}");
        await cloud.StartAsync();
        // The API's credential URL now points at the local server's /mc/v1 path.
        await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/settings",
            new { waveLynx = new { account.Issuer, account.Kid, account.SignKey, credentialUrl = $"http://127.0.0.1:{port}/mc/v1" } }));
        try
        {

            var confirmed = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/acremobile/confirm/phone/5550100"));
            var fetched = await ApiHosts.Data(await hosts.Api.GetAsync("/api/v2/acremobile/credentials"));
            // A fetched entry must match the confirmed uuid and credential number and must carry a
            // creation time.
            Assert.Contains(fetched.EnumerateArray(), p => p.GetProperty("uuid").GetString() == confirmed.GetProperty("uuid").GetString()
                                                            && p.GetProperty("credential").GetDecimal() == confirmed.GetProperty("credential").GetDecimal()
                                                            && p.GetProperty("Created_at").GetString() != null);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see these settings and not the
            // local server's.
            await ApiHosts.Data(await hosts.Api.PostAsJsonAsync("/api/v2/settings", new
            {
                waveLynx = new { issuer = "YOUR_ISSUER_ID", kid = "YOUR_KEY_ID", signKey = "YOUR_SIGN_KEY", credentialUrl = "https://credential.fluidplatform.com/mc/v1" }
            }));
        }
    }
}
