using System;
using System.IO;
using System.IO.Compression;

namespace Flex.Common.Compression
{
    /// <summary>
    /// Packs byte data for a claim: deflated, then as Base64 text.
    /// </summary>
    public static class ByteArrayExtension
    {
        public static byte[] Compress(this byte[] self)
        {
            using var target = new MemoryStream();
            using (var deflate = new DeflateStream(target, CompressionLevel.Optimal, true))
            {
                deflate.Write(self, 0, self.Length);
            }
            return target.ToArray();
        }

        public static string ToBase64(this byte[] self) => Convert.ToBase64String(self);
    }
}
