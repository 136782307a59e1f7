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
    /// class.  This implementation is designed to be compatible with implementations of the 
    /// Aes previous to the .NET 4.0 implementation.  It is the completely *WRONG* implementation
    /// however, because it does not pad using the ISO algorithm.  It is now only provided so that 
    /// data encrypted with the previous version can be read.  This isn't a format used within the 
    /// DRARAVAN3 code anymore; it's our logic to *decipher* data between DRARAVAN2 and DRARAVAN3 that uses this validation.
    /// </remarks>
    public class DraravanV3Cryptography : ICryptography
    {
        const string IV = "ECB9548C1D36C059";
        static byte[] EncodePassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return null;

            byte[] buffer = new byte[32];
            for (int i = 0; i < buffer.Length; i++)
            {
                // V3 padded with ASCII characters 00-31
                buffer[i] = (byte)i;
            }
            byte[] pwdBuffer = Encoding.ASCII.GetBytes(password);
            System.Array.Copy(pwdBuffer, buffer, pwdBuffer.Length);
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
            aesAlgorithm.Padding = PaddingMode.PKCS7;
            aesAlgorithm.Key = EncodePassword(password);
            aesAlgorithm.IV = Encoding.ASCII.GetBytes(IV);

            var cryptoTransform = cryptoStreamMode == CryptoStreamMode.Write
                ? aesAlgorithm.CreateEncryptor()
                : aesAlgorithm.CreateDecryptor();

            return new CryptoStream(baseStream, cryptoTransform, cryptoStreamMode);
        }

    }
}
