using System;
using System.Collections;

namespace System.Collections
{
    /// <summary>
    /// Alphanum Algorithm is an improved sorting algorithm for strings
    /// containing numbers.  Initially compuares strings using a numberic
    /// comparison method, and alphabetical comparison for non-numeric characters.
    /// </summary>
    public class AlphanumComparatorFast : IComparer
    {
        /// <summary>
        /// <para> Compares two string values numerically as apposed to alphabetically.</para>
        /// </summary>
        /// <param name="x">string containing numeric values.</param>
        /// <param name="y">other string containing numeric values.</param>
        /// <returns>
        /// <para>Less than 0: Y is RIGHT of X</para>
        /// <para>
        /// A Result
        /// Equals 0: Match
        /// Greater than 0: y is less than x
        /// </para>
        /// </returns>
        public int Compare(object x, object y)
        {
            // A non-string argument on either side compares as equal, so mixed or null inputs keep
            // whatever order the sort leaves them in.
            string s1 = x as string;
            if (s1 == null)
            {
                return 0;
            }
            string s2 = y as string;
            if (s2 == null)
            {
                return 0;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 >= len1)
                    {
                        break;
                    }
                    ch1 = s1[marker1];
                }
                while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 >= len2)
                    {
                        break;
                    }
                    ch2 = s2[marker2];
                }
                while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                string str2 = new string(space2);

                int result;

                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    // Digit runs of any length, for example "99999999999", are compared by their
                    // length without leading zeros, then digit by digit.
                    string thisNumericChunk = str1.Substring(0, loc1).TrimStart('0');
                    string thatNumericChunk = str2.Substring(0, loc2).TrimStart('0');
                    result = thisNumericChunk.Length != thatNumericChunk.Length
                        ? thisNumericChunk.Length.CompareTo(thatNumericChunk.Length)
                        : string.CompareOrdinal(thisNumericChunk, thatNumericChunk);
                }
                else
                {
                    // string.CompareTo is culture-sensitive, so letter chunks follow the current
                    // culture's ordering.
                    result = str1.CompareTo(str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // When every compared chunk matches, the shorter string sorts first; "a1" against
            // "a1b" gives 3 - 2 = -1.
            return len1 - len2;
        }
    }
}
