using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static partial class EnumerableExtension
    {
        /// <summary>
        /// Items are awaited one after another, and the loop stops at the first true without
        /// invoking func for the rest.
        /// </summary>
        public async static System.Threading.Tasks.Task<bool> AnyAsync<T>(this IEnumerable<T> source, Func<T, System.Threading.Tasks.Task<bool>> func)
        {
            foreach (var item in source)
            {
                if (await func.Invoke(item))
                {
                    return true;
                }
            }
            return false;
        }

        public static IEnumerable<T> Clone<T>(this IEnumerable<T> listToClone) where T : ICloneable
        {
            // Cloning is lazy, so each enumeration of the result calls Clone again.
            return listToClone.Select(item => (T)item.Clone());
        }

        /// <summary>
        /// An extension method that can be applied to an <see cref="IEnumerable<string>" /> that naturally sorts (i.e. Alphanumeric/Humanly).
        /// Uses <see cref="System.Globalization.CultureInfo.CurrentCulture" />
        /// </summary>
        public static IEnumerable<string> NaturalSort(this IEnumerable<string> collection)
        {
            // The culture is read when the sequence is sorted, so it is the culture of the calling
            // thread at that moment.
            return NaturalSort(collection, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// An extension method that can be applied to an <see cref="IEnumerable<string>" /> that naturally sorts (i.e. Alphanumeric/Humanly) with given culture.
        /// </summary>
        public static IEnumerable<string> NaturalSort(this IEnumerable<string> collection,
                                                      System.Globalization.CultureInfo cultureInfo)
        {
            // OrderBy is deferred and stable, and nothing is compared until the result is
            // enumerated.
            return collection.OrderBy(s => s, new NaturalComparer(cultureInfo));
        }

        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }

        /// <summary>
        /// Adds the <see cref="TSource" /> <paramref name="item">Item</paramref> if it is not null.
        /// </summary>
        /// <typeparam name="TSource">The <see cref="Type" /> of <paramref name="item">item</paramref>.</typeparam>
        /// <param name="source">The <see cref="List{T}" /> being extended.</param>
        /// <param name="item">The <see cref="TSource" /> item to be added.</param>
        public static void AddIfNotNull<TSource>(this List<TSource> source, TSource item)
        {
            if (item == null)
            {
                return;
            }
            source.Add(item);
        }

        /// <summary>
        /// <para>Inverse of the <see cref="System.Linq.Enumerable.Any{TSource}(System.Collections.Generic.IEnumerable{TSource})">Linq.Any</see> method.</para>
        /// <para>Determines whether a sequence contains no elements.</para>
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An System.Collections.Generic.IEnumerable(Of TSource) to check for elements.</param>
        /// <returns>
        /// true if the sequence contains no elements; otherwise, false.
        /// </returns>
        public static bool Empty<TSource>(this IEnumerable<TSource> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// <para>Inverse of the <see cref="System.Linq.Enumerable.Any{TSource}(System.Collections.Generic.IEnumerable{TSource})">Linq.Any</see> method.</para>
        /// <para>Determines whether a sequence contains no elements that satisfies a condition.</para>
        /// <para><remarks>Exposed because the logic <c>if (list.None(p => p.IsValid())</c> reads better than  <c>if (!list.Any(p => p.IsValid()))</c></para></para>
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An System.Collections.Generic.IEnumerable(Of TSource) whose elements to apply the predicate to.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>
        /// true if no elements of the sequence satisfies the condition; otherwise, false.
        /// </returns>
        public static bool None<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return !source.Any(predicate);
        }

        /// <summary>
        /// <para>Inverse of the <see cref="System.Linq.Enumerable.All{TSource}(System.Collections.Generic.IEnumerable{TSource},System.Func{TSource,bool})">Linq.All</see> method.</para>
        /// <para>Determines whether any element of a sequence NOT satisfies a condition.</para>
        /// <para><remarks>Exposed as the logic <c>if (list.NotAll(p => p.IsValid())</c> and <c>if (!list.All(p => p.IsValid()))</c> are often confusing. <list type="bullet"><listheader><description>List</description></listheader> <item><description><c>NotAll</c> = SOME</description></item><item><description><c>!All</c> = SOME</description></item></list></para>
        /// </remarks></para>
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <param name="source">An System.Collections.Generic.IEnumerable(Of TSource) whose elements to apply the predicate to.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns>
        /// true if any element of the source sequence doesn't satisfy the predicate; otherwise, false.
        /// </returns>
        public static bool NotAll<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            return !source.All(predicate);
        }

        /// <summary>
        /// <para>Projects each element of a sequence into a <see cref="List{T}">List</see>.</para>
        /// <para><remarks>Exposed as I don't always remember/think to call <c>.Select().ToList()</c> as opposed to just <c>.Select()</c></para>
        /// </remarks></para>
        /// </summary>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TResult">The type of the value returned by selector.</typeparam>
        /// <param name="source">A sequence of values to invoke a transform function on.</param>
        /// <param name="selector">
        /// A transform function to apply to each source element.
        /// </param>
        /// <returns>
        /// A ienumerable List{T} whose elements are the result of invoking the transform function on each element of source.
        /// </returns>
        public static List<TResult> SelectList<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
        {
            return source.Select(selector).ToList();
        }


        /// <summary>
        /// Quick check to ensure both collections have the same value
        /// </summary>
        public static bool DoesEqual<T>(this IEnumerable<T> self, IEnumerable<T> other)
        {
            // Both sides are materialised once so that each Except pass reads a fixed snapshot.
            var first = self as T[] ?? self.ToArray();
            var second = other as T[] ?? other.ToArray();

            var exceptFirst = first.Except(second).ToList();
            var exceptSecond = second.Except(first).ToList();

            // This compares sets, so duplicates and order are ignored: {1,1,2} equals {2,1}.
            return !exceptFirst.Any() && !exceptSecond.Any();
        }

        public static async System.Threading.Tasks.Task<IEnumerable<T>> Where<T>(
            this IEnumerable<T> source,
            Func<T, System.Threading.Tasks.Task<bool>> predicate)
        {
            var results = new System.Collections.Concurrent.ConcurrentQueue<T>();
            // Every predicate starts at once with no limit on how many run together.
            await System.Threading.Tasks.Task.WhenAll(source.Select(
                async p =>
                {
                    if (await predicate(p))
                    {
                        // Items are queued in the order their predicates finish, so source order
                        // is not kept.
                        results.Enqueue(p);
                    }
                }
            ));
            return results;
        }

        public static System.Threading.Tasks.Task ParallelForEachAsync<T>(this IEnumerable<T> source, Func<T, System.Threading.Tasks.Task> funcBody, int maxDoP = 4)
        {
            return System.Threading.Tasks.Task.WhenAll(
                System.Collections.Concurrent.Partitioner.Create(source).GetPartitions(maxDoP).AsParallel()
                    .Select(async partition =>
                    {
                        using (System.Collections.Generic.IEnumerator<T> enumerator = partition)
                        {
                            while (enumerator.MoveNext())
                            {
                                // Yield makes the partition's lambda return before the first body
                                // runs, so a body that blocks synchronously does not hold up the
                                // other partitions.
                                await System.Threading.Tasks.Task.Yield();
                                await funcBody(enumerator.Current);
                            }
                        }
                    })
            );
        }
    }
    public static class ListExtension
    {
        /// <summary>
        /// Inserts the given <typeparamref name="TEntity"/> into the <see cref="ICollection{T}"/> <paramref name="collection"/> if it is not already exists.
        /// </summary>
        /// <typeparam name="TEntity">The <see cref="Type"/> of the value to insert.</typeparam>
        /// <param name="collection">The <see cref="ICollection{T}"/> that the <see cref="TEntity"/> is to be inserted into.</param>
        /// <param name="entity">The <see cref="TEntity"/> to be inserted into the <see cref="ICollection{T}"/> <paramref name="collection"/> if it doesn't exist..</param>
        /// <param name="predicate">The <see cref="Func{T1,T2,TResult}"/> to use to determine if an item is the same.</param>
        public static void InsertIfNotExists<TEntity>(this ICollection<TEntity> collection, TEntity entity, Func<TEntity, TEntity, bool> predicate) where TEntity : class
        {
            // The entity is added only when predicate(existing, entity) is false for every item,
            // and an empty collection always accepts it.
            if (collection.All(p => !predicate(p, entity)))
            {
                collection.Add(entity);
            }
        }

        /// <summary>
        /// Safely adds the given collection of <see cref="List{T}"/> if collection is not null and there are elements to be added.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of <paramref name="self"/></typeparam>
        /// <param name="self">The <see cref="List{T}"/> being extended.</param>
        /// <param name="collection">The <see cref="IEnumerable{T}"/> to be added to <paramref name="self"/>.</param>
        /// <returns>The <paramref name="self"/>.</returns>
        public static List<T> SafeAddRange<T>(this List<T> self, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return self;
            }

            // The sequence is materialised once so that Any and AddRange do not enumerate it
            // twice.
            var enumerable = collection as T[] ?? collection.ToArray();
            if (enumerable.Any())
            {
                self.AddRange(enumerable);
            }
            return self;
        }

        /// <summary>
        /// Safely adds the given collection of <typeparamref name="T"/> if the range is not null and there are elements to be added.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of <paramref name="self"/> and <paramref name="range"/>.</typeparam>
        /// <param name="self">The <see cref="List{T}"/> being extended.</param>
        /// <param name="range">The <typeparamref name="T"/> to be added collection to <paramref name="self"/> if it's not null.</param>
        /// <returns>The <paramref name="self"/>.</returns>
        public static List<T> SafeAddRange<T>(this List<T> self, params T[] range)
        {
            if (range == null)
            {
                return self;
            }

            // Null items are dropped, while values of non-nullable value types such as int are
            // always kept.
            return SafeAddRange(self, range.Where(p => p != null));
        }

        /// <summary>
        /// Safely adds the given value to <see cref="List{T}"/> <paramref name="self"/> only if the value is not null.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of <paramref name="value"/>.</typeparam>
        /// <param name="self">The <see cref="List{T}"/> being extended.</param>
        /// <param name="value">The <typeparamref name="T"/> to be added into <paramref name="self"/> if it's not null.</param>
        /// <returns>The <paramref name="self"/>.</returns>
        public static List<T> SafeAdd<T>(this List<T> self, T value)
        {
            // For non-nullable value types this check is always true, so the value is always
            // added.
            if (value != null)
            {
                self.Add(value);
            }

            return self;
        }

        /// <summary>
        /// Enumerates this list from back to front.
        /// </summary>
        public static IEnumerable<T> DownTo<T>(this IList<T> self)
        {
            // Counts down from Count - 1, so an empty list yields nothing, and Count is read only
            // once.
            for (int i = self.Count - 1; i >= 0; i--)
            {
                yield return self[i];
            }
        }

    }
}
