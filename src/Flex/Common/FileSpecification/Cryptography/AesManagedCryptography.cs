using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Flex.Common.FileSpecification.Cryptography
{
    /// <summary>
    /// Provides methods for symmetrically encrypting byte data using the Rijndael algorithm.
    /// </summary>
    /// <remarks>
    /// An implementation which uses the fixed (<c>AesManaged</c>) class.  This class now
    /// represents the standard for data encryption within FLEX.  It uses 128-bit encryption
    /// with the supplied password represented by the <c>Key</c>.
    /// </remarks>
    public class AesManagedCryptography : ICryptography
    {
        const string IV = "@1B2c3D4e5F6g7H8";
        private const int KEY_SIZE = 16;

        /// <summary>
        /// Gets a cryptography stream for data.
        /// </summary>
        /// <param name="baseStream">The stream to use as source or destination for data.</param>
        /// <param name="cryptoStreamMode">The mode to create the stream in.</param>
        /// <param name="password">The password to use in generation of the key.</param>
        /// <returns>A <see cref="CryptoStream"/> instance based on the password and
        /// underlying base stream.</returns>
        public CryptoStream GetCryptoStream(Stream baseStream, CryptoStreamMode cryptoStreamMode, string password)
        {
            Aes aesAlgorithm = Aes.Create();
            aesAlgorithm.Key = GetCrytoKeyBytes(password, KEY_SIZE, null);
            aesAlgorithm.IV = System.Text.Encoding.UTF8.GetBytes(IV);

            var cryptoTransform = cryptoStreamMode == CryptoStreamMode.Write
                ? aesAlgorithm.CreateEncryptor()
                : aesAlgorithm.CreateDecryptor();

            return new CryptoStream(baseStream, cryptoTransform, cryptoStreamMode);
        }

        private byte[] GetCrytoKeyBytes(string key, int size, byte[] defaultValue)
        {
            if (key != null)
            {
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(key.Trim());
                if (buffer.Length == size)
                {
                    return buffer;
                }
                byte[] buffer2 = new byte[size];
                if (buffer.Length > size)
                {
                    Buffer.BlockCopy(buffer, 0, buffer2, 0, buffer2.Length);
                    return buffer2;
                }
                Buffer.BlockCopy(buffer, 0, buffer2, 0, buffer.Length);
                return buffer2;
            }
            return defaultValue;
        }
    }
}
