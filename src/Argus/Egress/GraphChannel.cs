using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>
/// Microsoft Graph read-only collector. Contract: the only host is graph.microsoft.com, the nextLink host is validated for HTTPS origin match,
/// and the tenant and exact query are announced before any request.
/// </summary>
public sealed class GraphChannel : EgressChannel, IDisposable
{
    /// <summary>
    /// The Graph root; the ADX_GRAPH_BASE_URI environment variable replaces it (a lab or test
    /// Graph). Every page stays pinned to this host over https.
    /// </summary>
    public static readonly Uri BaseUri = new(Environment.GetEnvironmentVariable("ADX_GRAPH_BASE_URI") is { Length: > 0 } graphBase ? graphBase : "https://graph.microsoft.com/");
    public static readonly string Host = BaseUri.Host;
    private readonly HttpClient client;
    private readonly Func<CancellationToken, ValueTask<string>> accessToken;
    /// <summary>
    /// Stays false until AnnounceTenant runs; GetAllAsync refuses to connect before then.
    /// </summary>
    private bool announced;
    public override string Command => "collect --entra";

    public GraphChannel(TextWriter announce, SafeLog log, Func<CancellationToken, ValueTask<string>> accessToken) : base(announce, log)
    {
        this.accessToken = accessToken;
        // One client is kept for the channel's lifetime and released in Dispose.
        client = NewClient(TimeSpan.FromSeconds(100));
    }

    public void AnnounceTenant(string tenantId)
    {
        Announce(BaseUri, "read-only Graph v1.0 queries for tenant " + tenantId);
        announced = true;
    }

    /// <summary>A paged GET; returns the "value" array concatenated across pages (nextLink host-validated each time).</summary>
    public async Task<List<JsonElement>?> GetAllAsync(string relative, CancellationToken ct, int maxPages = 200)
    {
        if (!announced)
        {
            throw new InvalidOperationException("Announce the tenant before connecting.");
        }
        var results = new List<JsonElement>();
        var next = new Uri(BaseUri, relative);
        for (var page = 0; next is not null && page < maxPages; page++)
        {
            // Every page, including the first built from the relative path, is checked, so a
            // relative value or nextLink pointing elsewhere or over plain http throws before the
            // token is attached.
            if (!string.Equals(next.Host, Host, StringComparison.OrdinalIgnoreCase) || next.Scheme != Uri.UriSchemeHttps)
            {
                throw new InvalidOperationException("Refusing to follow a nextLink outside graph.microsoft.com.");
            }
            using var request = new HttpRequestMessage(HttpMethod.Get, next);
            // The token delegate is invoked for each page, so a refreshed token is picked up
            // during long paging.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await accessToken(ct).ConfigureAwait(false));
            // ConsistencyLevel eventual is sent on every page for Graph's advanced query support.
            request.Headers.Add("ConsistencyLevel", "eventual");
            using var response = await client.SendAsync(request, ct).ConfigureAwait(false);
            // 403, 404 and 400 mean the data is unavailable to this tenant or query; null is
            // returned, discarding pages already collected, while other failures throw.
            if (response.StatusCode is HttpStatusCode.Forbidden or HttpStatusCode.NotFound or HttpStatusCode.BadRequest)
            {
                Log.Warn("graph.unavailable", ("path", relative), ("status", (int)response.StatusCode));
                return null;
            }
            response.EnsureSuccessStatusCode();
            using var document = JsonDocument.Parse(await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
            if (document.RootElement.TryGetProperty("value", out var value) && value.ValueKind == JsonValueKind.Array)
            {
                // Elements are cloned because the JsonDocument is disposed at the end of each
                // iteration.
                results.AddRange(value.EnumerateArray().Select(v => v.Clone()));
            }
            else
            {
                // A response without a "value" array is a single object and is kept whole.
                results.Add(document.RootElement.Clone());
            }
            // Paging stops when nextLink is absent or null, or after maxPages pages, returning
            // what was gathered so far.
            next = document.RootElement.TryGetProperty("@odata.nextLink", out var link)
                && link.GetString() is { } raw
                ? new Uri(raw)
                : null;
        }
        return results;
    }

    public void Dispose() => client.Dispose();
}
