/*
 * Extension methods turn byte sequences into text as hex, Base64 or Ascii85, and hash byte arrays
 * with MD5. Encode picks one of the three encoders by EncodingFormat and uses hex for its
 * parameterless form and for any format value it does not list. Each method reads its input and
 * keeps no state between calls.
 */
namespace Flex.Common
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    internal static class ByteArrayExtension
    {
        /// <summary>
        /// Writes each byte as two lowercase hex digits with no separator, so { 0x0A, 0xFF } gives
        /// "0aff" and an empty sequence gives an empty string.
        /// </summary>
        public static string ToHexString(this IEnumerable<byte> self)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in self)
            {
                sb.Append(b.ToString("x2").ToLower());
            }
            return sb.ToString();
        }

        public static string ToBase64String(this byte[] self)
        {
            return Convert.ToBase64String(self);
        }

        public static string ToAscii85String(this byte[] self)
        {
            Ascii85 ascii = new Ascii85();
            ascii.EnforceMarks = false;

            return ascii.Encode(self);
        }

        /// <summary>
        /// A format value that matches no case falls through the switch to the hex return, so the
        /// result is never null for a non-null array.
        /// </summary>
        public static string Encode(this byte[] self, EncodingFormat format)
        {
            switch (format)
            {
                case EncodingFormat.Ascii85:
                    return self.ToAscii85String();
                case EncodingFormat.Base64:
                    return self.ToBase64String();
                case EncodingFormat.Hex:
                    return self.ToHexString();
            }

            return self.ToHexString();
        }

        public static string Encode(this byte[] self)
        {
            return self.Encode(EncodingFormat.Hex);
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest of the whole array.
        /// </summary>
        public static byte[] Md5(this byte[] self)
        {
            return MD5.Create().ComputeHash(self);
        }
    }
}
