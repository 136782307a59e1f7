/*
 * Helpers that add dictionary entries only when the value is usable, and merge two dictionaries
 * with the second one's values taking precedence.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static class IDictionaryExtensions
    {
        [System.Diagnostics.DebuggerStepThrough]
        public static void AddIfNotNanOrInfinity(this IDictionary<string, object> values, string key, double value)
        {
            if (!double.IsNaN(value) && !double.IsInfinity(value))
            {
                // Add throws if the key already exists, so each key can be added only once.
                values.Add(key, value);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void AddIfPresent(this IDictionary<string, object> values, string key, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                values.Add(key, value);
            }
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static IDictionary<TKey, TValue> MergeDifference<TKey, TValue>(this IDictionary<TKey, TValue> first, IDictionary<TKey, TValue> second)
        {
            // When one side is null, the other is returned as the same instance, not a copy.
            if (first == null)
                return second;

            if (second == null)
                return first;

            // Entries from second come first, so First() keeps the value from second on a shared
            // key; first {a:1, b:2} merged with second {b:3} gives {b:3, a:1} in a new dictionary.
            return second.Concat(first)
                         .GroupBy(k => k.Key, v => v.Value)
                         .ToDictionary(d => d.Key, d => d.First());
        }
    }
}
