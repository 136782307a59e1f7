using System;
using System.Collections.Generic;

namespace MoreLinq
{
    /// <summary>
    /// Holds only Pairwise here.
    /// </summary>
    internal static class MoreEnumerable
    {
        /// <summary>
        /// Returns a sequence of results by applying a selector function to
        /// pairs of adjacent and consecutive items in <paramref name="source"/>;
        /// i.e. the first and second, second and third, third and fourth, etc.
        /// </summary>
        /// <typeparam name="TSource">Type of source elements</typeparam>
        /// <typeparam name="TResult">Type of result elements</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="resultSelector">Function to select result elements
        /// given two consecutive elements</param>
        /// <returns>Sequence of results</returns>

        public static IEnumerable<TResult> Pairwise<TSource, TResult>(this IEnumerable<TSource> source,
                                                                      Func<TSource, TSource, TResult> resultSelector)
        {
            // Arguments are checked eagerly, before the deferred iterator starts, so bad input
            // fails at the call and not on first enumeration.
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (resultSelector == null) throw new ArgumentNullException(nameof(resultSelector));

            return Impl();

            IEnumerable<TResult> Impl()
            {
                using (var first = source.GetEnumerator())
                {
                    // Empty or single-item input yields nothing; three items yield two results,
                    // (1,2) and (2,3).
                    if (!first.MoveNext()) yield break;

                    var a = first.Current;

                    while (first.MoveNext())
                    {
                        var b = first.Current;
                        yield return resultSelector(a, b);
                        // Keeps the previous item so each element is read once and the source is
                        // enumerated only a single time.
                        a = b;
                    }
                }
            }
        }
    }
}
