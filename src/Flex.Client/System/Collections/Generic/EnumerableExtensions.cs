namespace System.Collections.Generic;

public static class EnumerableExtensions
{
    /// <summary>The number of items; none for a null sequence.</summary>
    public static int SafeCount<T>(this IEnumerable<T> items) => items?.Count() ?? 0;
}
