/*
 * Builds a braced, uppercase string by cutting substrings from StringExtension.Reverse's result at
 * the positions where a reversed B-format Guid holds its hex groups.
 */
namespace Flex.Common
{
    using System;
    using System.Linq;

    internal static class GuidExtension
    {
        internal static  string Flip(this Guid self)
        {
            var reversedGuid = License.StringExtension.Reverse(self.ToString("B"));
            var reversed = $"{reversedGuid.Substring(1, 8)}{'-'}{reversedGuid.Substring(9, 4)}{'-'}{reversedGuid.Substring(14, 4)}{'-'}{reversedGuid.Substring(19, 4)}{'-'}{reversedGuid.Substring(24, 4) + reversedGuid.Substring(29, 8)}";
            return "{" + reversed.ToUpperInvariant() + "}";
        }
    }
}
