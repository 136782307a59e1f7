namespace System;

public static class ComparableExtension
{
    /// <summary>
    /// True when the value lies between low and high, the ends included when inclusive is set.
    /// </summary>
    public static bool Between<T>(this T self, T low, T high, bool inclusive = false) where T : IComparable<T> =>
        inclusive
            ? self.CompareTo(low) >= 0 && self.CompareTo(high) <= 0
            : self.CompareTo(low) > 0 && self.CompareTo(high) < 0;
}
