// Stand-in for Z.EntityFramework.Plus (not served here): the query cache keeps query results in an
// IMemoryCache keyed by the query's SQL and parameter values; tags expire groups of entries.
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;

namespace Z.EntityFramework.Plus
{
    public static class QueryCacheManager
    {
        private static readonly ConcurrentDictionary<string, CancellationTokenSource> Tags = new();

        public static IMemoryCache Cache { get; set; } = new MemoryCache(new MemoryCacheOptions());

        public static MemoryCacheEntryOptions DefaultMemoryCacheEntryOptions { get; set; } = new();

        /// <summary>Removes every cached query that was stored under one of the tags.</summary>
        public static void ExpireTag(params string[] tags)
        {
            foreach (var tag in tags)
                if (Tags.TryRemove(tag, out var source))
                    source.Cancel();
        }

        private static CancellationTokenSource _all = new();

        /// <summary>Removes every cached query.</summary>
        public static void ExpireAll() => Interlocked.Exchange(ref _all, new CancellationTokenSource()).Cancel();

        internal static IChangeToken AllToken() => new CancellationChangeToken(_all.Token);

        internal static IChangeToken TagToken(string tag) =>
            new CancellationChangeToken(Tags.GetOrAdd(tag, _ => new CancellationTokenSource()).Token);

        internal static string Key<T>(IQueryable<T> query, string[] tags)
        {
            string text;
            try { text = query.ToQueryString(); }
            catch (Exception) { text = query.Expression.ToString(); }
            return typeof(T).FullName + ";" + string.Join(";", tags) + ";" + text;
        }
    }

    public static class QueryCacheExtensions
    {
        public static Task<IEnumerable<T>> FromCacheAsync<T>(this IQueryable<T> query, params string[] tags) =>
            query.FromCacheAsync(QueryCacheManager.DefaultMemoryCacheEntryOptions, tags);

        public static async Task<IEnumerable<T>> FromCacheAsync<T>(this IQueryable<T> query, MemoryCacheEntryOptions options, params string[] tags)
        {
            var key = QueryCacheManager.Key(query, tags);
            if (QueryCacheManager.Cache.TryGetValue(key, out List<T> cached))
                return cached;

            var items = query is IAsyncEnumerable<T> ? await query.ToListAsync() : query.ToList();
            var entry = new MemoryCacheEntryOptions
            {
                AbsoluteExpiration = options.AbsoluteExpiration,
                AbsoluteExpirationRelativeToNow = options.AbsoluteExpirationRelativeToNow,
                SlidingExpiration = options.SlidingExpiration
            };
            entry.AddExpirationToken(QueryCacheManager.AllToken());
            // A tag that is null (a scope that was not asked for) tags nothing.
            foreach (var tag in tags.Where(p => p != null))
                entry.AddExpirationToken(QueryCacheManager.TagToken(tag));
            QueryCacheManager.Cache.Set(key, items, entry);
            return items;
        }
    }

    public static class BatchDeleteExtensions
    {
        /// <summary>Deletes the rows that the query selects in one statement and returns their count.</summary>
        public static Task<int> DeleteAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) where T : class =>
            query.ExecuteDeleteAsync(cancellationToken);

        /// <summary>The older name of <see cref="DeleteAsync{T}"/>.</summary>
        public static Task<int> BatchDeleteAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) where T : class =>
            query.ExecuteDeleteAsync(cancellationToken);

        /// <summary>The name of <see cref="DeleteAsync{T}"/> in the library's extensions.</summary>
        public static Task<int> DeleteFromQueryAsync<T>(this IQueryable<T> query, CancellationToken cancellationToken = default) where T : class =>
            query.ExecuteDeleteAsync(cancellationToken);
    }
}
