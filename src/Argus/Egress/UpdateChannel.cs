using System.Security.Cryptography;
using System.Text;
using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>
/// The only script-distribution path. Contract: a manual operator pull (never automatic), verified against the pinned HTTPS manifest key — the request
/// itself carries no payload.
/// </summary>
public sealed class UpdateChannel(TextWriter announce, SafeLog log) : EgressChannel(announce, log)
{
    public override string Command => "update --check";

    /// <summary>Manifest format: version + Base64 signature over the UTF-8 version line.</summary>
    public async Task<string?> CheckAsync(Uri manifestUrl, byte[] pinnedPublicKeySpki, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(manifestUrl);
        RequireHttps(manifestUrl);
        Announce(manifestUrl, "no payload; response is a signed version manifest");
        using var client = NewClient(TimeSpan.FromSeconds(20));
        var body = await client.GetStringAsync(manifestUrl, ct).ConfigureAwait(false);
        var lines = body.Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        // The prefix lengths 8 and 10 strip "version=" and "signature="; the first matching line
        // wins.
        var version = lines.FirstOrDefault(l => l.StartsWith("version=", StringComparison.Ordinal))?[8..];
        var signature = lines.FirstOrDefault(l => l.StartsWith("signature=", StringComparison.Ordinal))?[10..];
        // A manifest missing either field returns null, the same result as a bad signature.
        if (version is null || signature is null)
        {
            return null;
        }
        using var key = ECDsa.Create();
        key.ImportSubjectPublicKeyInfo(pinnedPublicKeySpki, out _);
        // The signed bytes are the reconstructed "version=" line, so surrounding whitespace
        // trimmed by Split does not affect verification. A malformed Base64 signature throws
        // rather than returning null.
        return key.VerifyData(Encoding.UTF8.GetBytes("version=" + version), Convert.FromBase64String(signature), HashAlgorithmName.SHA256) ? version : null;
    }
}
