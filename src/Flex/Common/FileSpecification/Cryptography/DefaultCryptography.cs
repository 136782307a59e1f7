using System.IO;
using System.Security.Cryptography;

namespace Flex.Common.FileSpecification.Cryptography
{
    /// <summary>
    /// Provides methods for symmetrically encrypting byte data using the data encryption
    /// standard.
    /// </summary>
    /// <remarks>
    /// An implementation of ICryptography which uses the <c>DES</c>
    /// class.  This class is no longer supported within the standard for data encryption
    /// within FLEX.
    /// </remarks>
    public class DefaultCryptography : ICryptography
    {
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
            byte[] salt = new byte[8];
            PasswordDeriveBytes key = new PasswordDeriveBytes(password, null);
            // generate the key based on the password
            byte[] buffer = key.CryptDeriveKey("DES", "MD5", 0, salt);

            // setup the encryption algorithm
            DES des = DES.Create();
            des.Key = buffer;
            des.IV = salt;

            // create transform for algorithm
            var cryptoTransform = cryptoStreamMode == CryptoStreamMode.Write
                ? des.CreateEncryptor()
                : des.CreateDecryptor();

            return new CryptoStream(baseStream, cryptoTransform, cryptoStreamMode);
        }
    }
}
