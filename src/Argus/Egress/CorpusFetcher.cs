/*
 * Downloads each five-hex-digit prefix range of the Pwned Passwords API in NTLM mode, in batches
 * of concurrent requests, and appends each range as sorted 16-byte big-endian digest records to a
 * temporary file that replaces the target only after all ranges succeed. FetchRangeAsync retries
 * transient HTTP failures per prefix, and ParseRange turns each text response into the binary
 * records.
 */
using System.Linq;
using System.Net.Http.Headers;
using Argus.Core.Logging;

namespace Argus.Egress;

/// <summary>Refreshes the Pwned Passwords corpus through the k-anonymity range API (the only host this ever contacts).</summary>
public sealed class CorpusFetcher(TextWriter announce, SafeLog log) : EgressChannel(announce, log)
{
    /// <summary>The Pwned Passwords range API base address; never a parameter and never another host.</summary>
    public static readonly Uri BaseUri = new("https://api.pwnedpasswords.com/range/");

    /// <summary>The complete 5-hex-character range space of the range API.</summary>
    public const int RangeCount = 1 << 20;
    public override string Command => "corpus fetch";

    /// <returns>The number of hash rows written.</returns>
    public async Task<long> FetchAsync(string outputPath, int parallelism, IProgress<int>? progress, CancellationToken ct, int rangeLimit = RangeCount)
    {
        Announce(BaseUri, "none beyond the 5-hex-character range prefix in each request (k-anonymity range API, mode=ntlm)");
        using var client = NewClient(TimeSpan.FromMinutes(1));
        long total = 0;
        // Writing to a .partial sibling means an interrupted or failed fetch leaves no truncated
        // file at outputPath.
        var output = new FileStream(outputPath + ".partial", FileMode.Create, FileAccess.Write, FileShare.None, 1 << 20);
        try
        {
            var window = Math.Clamp(parallelism, 1, 64);
            for (var start = 0; start < rangeLimit; start += window)
            {
                ct.ThrowIfCancellationRequested();
                // Example: rangeLimit 100 and parallelism 64 give a batch of 64 prefixes from 0,
                // then 36 from 64, with progress reported as 64 and then 100.
                var count = Math.Min(window, rangeLimit - start);
                // Task.WhenAll returns results in prefix order, so ranges are written ascending
                // and, with each range sorted, the whole file stays in ascending digest order.
                var chunks = await Task.WhenAll(Enumerable.Range(start, count).Select(p => FetchRangeAsync(client, p, ct))).ConfigureAwait(false);
                foreach (var chunk in chunks)
                {
                    await output.WriteAsync(chunk, ct).ConfigureAwait(false);
                    // Each record is 16 bytes, so this counts digests, not bytes.
                    total += chunk.Length / 16;
                }
                progress?.Report(start + count);
            }
            await output.FlushAsync(ct).ConfigureAwait(false);
            // Flushing and closing before File.Move puts every record on disk under the .partial
            // name before it takes the final path.
            output.Close();
            File.Move(outputPath + ".partial", outputPath, overwrite: true);
            Log.Info("corpus.done", ("hashes", total), ("path", outputPath));
            return total;
        }
        finally
        {
            if (output is not null)
            {
                await output.DisposeAsync();
            }
        }
    }

    private static async Task<byte[]> FetchRangeAsync(HttpClient client, int prefix, CancellationToken ct)
    {
        var hex = prefix.ToString("X5", System.Globalization.CultureInfo.InvariantCulture);
        // Attempts 0 to 3 catch HttpRequestException and wait 1, 2, 4 and 8 seconds; a failure on
        // attempt 4 propagates, so each prefix gets five tries.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                var body = await client.GetStringAsync(new Uri(BaseUri, hex + "?mode=ntlm"), ct).ConfigureAwait(false);
                return ParseRange(hex, body);
            }
            catch (HttpRequestException) when (attempt < 4)
            {
                await Task.Delay(TimeSpan.FromSeconds(1L << attempt), ct).ConfigureAwait(false);
            }
        }
    }

    /// <summary>Parses one published range response (SUFFIX:COUNT lines) into fixed binary digest records; padding counts are dropped.</summary>
    public static byte[] ParseRange(string prefix, string body)
    {
        ArgumentNullException.ThrowIfNull(body);
        var digests = new List<UInt128>();
        foreach (var line in body.Split('\n'))
        {
            var row = line.Trim();
            var colon = row.IndexOf(':', StringComparison.Ordinal);
            // The prefix is five hex digits and a full digest is 32, so a valid suffix is 27 long
            // and the colon sits at index 27; other lines and zero-count rows are skipped.
            if (colon != 27 || row[(colon + 1)..] == "0")
            {
                continue;
            }
            if (UInt128.TryParse(prefix + row[..colon], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var digest))
            {
                digests.Add(digest);
            }
        }
        digests.Sort();
        var payload = new byte[digests.Count * 16];
        for (var index = 0; index < digests.Count; index++)
        {
            System.Buffers.Binary.BinaryPrimitives.WriteUInt128BigEndian(payload.AsSpan(index * 16, 16), digests[index]);
        }
        return payload;
    }
}
