/*
 * Lets list endpoints page query results through the HTTP Range header and filter rows by a
 * modification time. Both methods compose further LINQ operators onto the query and do not run it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System.Linq;

namespace System.Linq
{
    //Content-Range: bytes 0-0/2662094
    //https://en.wikipedia.org/wiki/Byte_serving
    public static class IQueryableExtensions
    {
        private const string EntityRangeUnit = "x-entity";
        public static IQueryable<TSource> EnableRangeByHeader<TSource>(this IQueryable<TSource> source, HttpContext context)
        {
            var rangeHeader = context.Request.GetTypedHeaders().Range;
            if (rangeHeader == null) return source;

            // Only the first range is used; any further ranges in the header are ignored.
            var firstRange = rangeHeader.Ranges.First();
            var rangeStart = firstRange.From;
            var rangeEnd = firstRange.To;

            context.Response.Headers.Add("content-range", new StringValues($"{EntityRangeUnit} {rangeStart}-{rangeEnd?.ToString() ?? "*"}/{"*"}"));

            var result = source;
            if(rangeStart.HasValue)
                result = result.Skip((int)rangeStart.Value);
            // A range with only an end and no start leaves the query untrimmed, though the header
            // and the 206 status are still set.
            if (rangeEnd.HasValue && rangeStart.HasValue)
                result = result.Take((int)rangeEnd.Value - (int)rangeStart.Value + 1);

            context.Response.StatusCode = 206;
            return result;
        }

        public static IQueryable<TSource> IfModifiedSince<TSource,TKey>(this IQueryable<TSource> source, DateTimeOffset? modifiedSince, System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector)
        {
            // modifiedSince must have a value, since .Value throws on null.
            // DateTimeOffset.DateTime drops the offset, so 10:00+02:00 is compared as 10:00. The
            // selected key's type must support > against DateTime for the expression to build.
            return source.Where(System.Linq.Expressions.Expression.Lambda<Func<TSource, bool>>(System.Linq.Expressions.Expression.GreaterThan(
                System.Linq.Expressions.Expression.Invoke(keySelector, keySelector.Parameters.ToArray()),
                System.Linq.Expressions.Expression.Constant(modifiedSince.Value.DateTime)
                ),keySelector.Parameters
            ));
        }
    }
}
