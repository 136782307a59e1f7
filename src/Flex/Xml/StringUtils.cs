/*
 * Splits a name-value string at the first delimiter, trimming the name but not the value.
 */
using System;

namespace Flex.Xml
{
    internal static class StringUtils
    {
        public static void SplitNameValueString(string aString, out string name, out string value)
        {
            SplitNameValueString(aString, out name, out value, '=');
        }

        public static void SplitNameValueString(string aString, out string name, out string value, char delimiter)
        {
            name = string.Empty;
            value = string.Empty;
            var tokens = new string[]{};
            int index = aString.IndexOf(delimiter);
            // A missing delimiter, or one at position 0, throws. For example, "a = b=c" gives name
            // a and value " b=c", "x=" gives x and an empty value, and "=x" throws.
            if (index > 0)
            {
                tokens = new[] { aString.Substring(0, index).Trim(), aString.Substring(index+1)};
            }

            if (tokens.Length > 2 || tokens.Length == 0)
            {
                throw new Exception("Invalid name value string: " + aString);
            }

            //At least 1 token is guaranteed.
            name = tokens[0];
            if (tokens.Length == 2)
            {
                value = tokens[1];
            }
        }
    }
}
