// Stand-in for the third-party "Argus" utility library (Argus.Extensions, Argus.Network,
// Argus.Memory) that FlexibleAssistant calls: ForEach over a sequence, a WebClient with a timeout
// in seconds, and a pool of StringBuilders.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Argus.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}

namespace Argus.Network
{
    /// <summary>
    /// Downloads through HttpClient; Timeout is in seconds.
    /// </summary>
    public class WebClient : IDisposable
    {
        private readonly HttpClient _client = new();

        public int Timeout { get; set; } = 100;

        public async Task<byte[]> DownloadDataTaskAsync(string address)
        {
            using var cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(Timeout));
            return await _client.GetByteArrayAsync(address, cancel.Token);
        }

        public void Dispose() => _client.Dispose();
    }
}

namespace Argus.Memory
{
    public static class StringBuilderPool
    {
        private static readonly ConcurrentBag<StringBuilder> Pool = new();

        /// <summary>
        /// A cleared builder from the pool (or a new one) holding the given text.
        /// </summary>
        public static StringBuilder Take(string value = null)
        {
            var builder = Pool.TryTake(out var pooled) ? pooled : new StringBuilder();
            return builder.Append(value);
        }

        public static void Return(StringBuilder builder)
        {
            builder.Clear();
            Pool.Add(builder);
        }
    }
}
