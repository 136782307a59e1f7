using System;

namespace System.Collections.Generic
{
    /// <summary>
    /// An implementation of the standard natural sort comparer. Although it would be nice to use the natural string compare
    /// method offered by the Shlwapi.dll, this only really works nicely when you control the file system.
    /// http://stackoverflow.com/questions/248603/natural-sort-order-in-c-sharp
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        private readonly System.Globalization.CultureInfo _CultureInfo;

        public NaturalComparer() : this(System.Globalization.CultureInfo.CurrentCulture)
        { }

        public NaturalComparer(System.Globalization.CultureInfo cultureInfo)
        {
            _CultureInfo = cultureInfo;
        }

        public int Compare(string x, string y)
        {
            // Reference or value equality, including both sides being null, returns 0 before any
            // scanning starts.
            if (x == y)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            int lastIndexX = 0;
            int lastIndexY = 0;

            while (lastIndexX < x.Length && lastIndexY < y.Length)
            {
                // Digit runs are compared as whole numbers, so "file2" sorts before "file10".
                if (char.IsDigit(x[lastIndexX]) && char.IsDigit(y[lastIndexY]))
                {
                    // Find the start locations
                    var startX = lastIndexX++;
                    var startY = lastIndexY++;

                    // Search for the end of the current number sequence.
                    while (lastIndexX < x.Length && char.IsDigit(x[lastIndexX])) { lastIndexX++; }
                    while (lastIndexY < y.Length && char.IsDigit(y[lastIndexY])) { lastIndexY++; }

                    string tempX = x.Substring(startX, lastIndexX - startX);
                    string tempY = y.Substring(startY, lastIndexY - startY);

                    // Ensure that the strings are the same length
                    int maxLength = Math.Max(tempX.Length, tempY.Length);
                    // Left-padding to equal length makes a character comparison agree with numeric
                    // order for any length, with no overflow; "7" and "12" become "07" and "12".
                    tempX = tempX.PadLeft(maxLength, '0');
                    tempY = tempY.PadLeft(maxLength, '0');

                    // Compare the strings
                    int comparisonResult = _CultureInfo.CompareInfo.Compare(tempX, tempY);

                    // If the numbers are not the same, return the compairson else, continue searching
                    if (comparisonResult != 0)
                    {
                        // Numbers that differ only in leading zeros, such as "007" and "7", pad to
                        // the same string and compare as equal here.
                        return comparisonResult;
                    }
                }
                else
                {
                    // Non-digit characters are compared one at a time with the given culture's
                    // rules.
                    int comparisonResult = _CultureInfo.CompareInfo.Compare(x, lastIndexX, 1, y, lastIndexY, 1);
                    if (comparisonResult != 0)
                    {
                        return comparisonResult;
                    }

                    // As we are doing a 1 character comparison, we can move the comparison location forward knowing it's the same.
                    lastIndexX++;
                    lastIndexY++;
                }
            }

            // Once one side is used up, the longer string sorts after the other.
            if (lastIndexX < x.Length)
            {
                return 1;
            } // We've reached the end of string Y and there was something left in string X
            if (lastIndexY < y.Length)
            {
                return -1;
            }
            // When both strings are used up together, such as "a01" against "a1", an ordinal
            // comparison keeps the order consistent whichever side comes first.
            return string.CompareOrdinal(x, y);
        }
    }
}
