/*
 * Posts an export payload of any content type to an https endpoint, announcing the endpoint,
 * content type and payload length first and attaching a bearer token only when one is given; a
 * non-success status is thrown as an exception.
 */
using System.Net.Http.Headers;
using System.Text;
using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>Fleet export through the vetted export service; never contacted from within the host.</summary>
public sealed class ExportChannel(TextWriter announce, SafeLog log) : EgressChannel(announce, log)
{
    public override string Command => "export";

    public async Task PostAsync(Uri endpoint, string contentType, string payload, string? bearerToken, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        RequireHttps(endpoint);
        Announce(endpoint, contentType + ", " + payload.Length + " bytes");
        using var client = NewClient(TimeSpan.FromMinutes(1));
        using var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
        {
            Content = new StringContent(payload, Encoding.UTF8, contentType),
        };
        // A null token sends the request with no Authorization header at all.
        if (bearerToken is not null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
        }
        using var response = await client.SendAsync(request, ct).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }
}
