using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>
/// Base for every outbound destination. Contract: before a request leaves, the channel announces the exact destination and payload on the operator's stream and the log;
/// the HTTP clients accept system proxy configuration; there is no telemetry channel.
/// </summary>
public abstract class EgressChannel
{
    private readonly TextWriter announce;

    protected EgressChannel(TextWriter announce, SafeLog log)
    {
        this.announce = announce;
        Log = log;
    }

    public abstract string Command { get; }
    protected SafeLog Log { get; }

    /// <summary>
    /// Every subclass must call this before its first request; it writes to the operator stream and
    /// the log.
    /// </summary>
    protected void Announce(Uri destination, string payload)
    {
        ArgumentNullException.ThrowIfNull(destination);
        // GetLeftPart(Path) drops the query and fragment, so query strings are not echoed to the
        // operator stream.
        announce.WriteLine("EGRESS " + Command + " -> " + destination.GetLeftPart(UriPartial.Path) + " (" + payload + ")");
        Log.Info("egress.announce", ("command", Command), ("host", destination.Host), ("payload", payload));
    }

    protected static HttpClient NewClient(TimeSpan timeout)
    {
        // Redirects are disabled so a request cannot be moved to a host other than the one
        // announced.
        var client = new HttpClient(new SocketsHttpHandler { UseProxy = true, PooledConnectionLifetime = TimeSpan.FromMinutes(2), AllowAutoRedirect = false })
        {
            Timeout = timeout,
        };
        client.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue("AdArgusAssess", "0.1"));
        return client;
    }

    /// <summary>
    /// Scheme comparison is case-insensitive; any non-https destination throws before anything is
    /// sent.
    /// </summary>
    protected static void RequireHttps(Uri uri)
    {
        if (!string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("Egress destinations must use https: " + uri.GetLeftPart(UriPartial.Authority));
        }
    }
}
