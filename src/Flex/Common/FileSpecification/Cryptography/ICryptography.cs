using System.IO;
using System.Security.Cryptography;

namespace Flex.Common.FileSpecification.Cryptography
{
    /// <summary>
    /// Provides a symmetric cipher stream over a base stream, keyed from a password.
    /// </summary>
    public interface ICryptography
    {
        /// <summary>
        /// Gets a cryptography stream for data.
        /// </summary>
        /// <param name="baseStream">The stream to use as source or destination for data.</param>
        /// <param name="cryptoStreamMode">The mode to create the stream in.</param>
        /// <param name="password">The password to use in generation of the key.</param>
        CryptoStream GetCryptoStream(Stream baseStream, CryptoStreamMode cryptoStreamMode, string password);
    }
}
