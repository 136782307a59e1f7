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
    /// An implementation of ICryptography which uses the <c>Aes</c>
    /// class.  This class now represents the standard for data encryption within FLEX.  It
    /// uses an encryption before padding approach to ensure the integrity of <b>all</b>
    /// encrypted data, even if the data isn't a multiple of the encryption size.
    /// </remarks>
    public class AesCryptography : ICryptography
    {
        const string IV = "@1B2c3D4e5F6g7H8";

        static byte[] EncodePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            byte[] buffer = new byte[32];
            byte[] buffer2 = Encoding.UTF8.GetBytes(password);

            Array.Copy(SHA1.Create().ComputeHash(buffer2), buffer, 20);
            Array.Copy(System.Security.Cryptography.MD5.Create().ComputeHash(buffer2), 0, buffer, 20, 12);

            return buffer;
        }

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
            aesAlgorithm.Mode = CipherMode.CBC;
            aesAlgorithm.Padding = PaddingMode.None;
            aesAlgorithm.Key = EncodePassword(password);
            aesAlgorithm.IV = Encoding.UTF8.GetBytes(IV);

            var cryptoTransform = cryptoStreamMode == CryptoStreamMode.Write
                ? aesAlgorithm.CreateEncryptor()
                : aesAlgorithm.CreateDecryptor();

            return new CryptoStream(baseStream, cryptoTransform, cryptoStreamMode);
        }
    }
}
