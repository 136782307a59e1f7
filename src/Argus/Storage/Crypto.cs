using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace Argus.Storage;

/// <summary>Where the key that wraps a tenant store's data key comes from.</summary>
public abstract record PassphraseSource
{
    private PassphraseSource()
    {
    }

    /// <summary>An operator passphrase; the wrapping key is derived with PBKDF2.</summary>
    public sealed record Passphrase(string Value) : PassphraseSource
    {
        // The passphrase never appears in logs or exception text through ToString.
        public override string ToString() => "Passphrase { Value = <redacted> }";
    }

    /// <summary>Machine-scope DPAPI (Windows only) with extra entropy kept in a file.</summary>
    public sealed record DpapiMachine(string EntropyFile) : PassphraseSource;
}

/// <summary>
/// The store's crypto. Sealed blobs are AES-256-GCM: nonce (12) | ciphertext | tag (16), with a
/// caller-given context string bound as associated data, so a blob can't be opened under another
/// purpose. Wrapping keys come from PBKDF2-HMAC-SHA256.
/// </summary>
public static class Crypto
{
    public const int KeySize = 32;
    private const int NonceSize = 12;
    private const int TagSize = 16;

    /// <summary>A fresh random 256-bit key.</summary>
    public static byte[] NewKey() => RandomNumberGenerator.GetBytes(KeySize);

    public static byte[] Seal(byte[] key, ReadOnlySpan<byte> plaintext, ReadOnlySpan<byte> context)
    {
        ArgumentNullException.ThrowIfNull(key);
        var output = new byte[NonceSize + plaintext.Length + TagSize];
        var nonce = output.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(key, TagSize);
        aes.Encrypt(nonce, plaintext, output.AsSpan(NonceSize, plaintext.Length), output.AsSpan(NonceSize + plaintext.Length), context);
        return output;
    }

    /// <summary>Opens a sealed blob; a wrong key, context or any tampering throws a <see cref="CryptographicException"/>.</summary>
    public static byte[] Open(byte[] key, byte[] sealedData, ReadOnlySpan<byte> context)
    {
        ArgumentNullException.ThrowIfNull(key);
        ArgumentNullException.ThrowIfNull(sealedData);
        if (sealedData.Length < NonceSize + TagSize)
        {
            throw new CryptographicException("Sealed data is truncated.");
        }
        var length = sealedData.Length - NonceSize - TagSize;
        var plaintext = new byte[length];
        using var aes = new AesGcm(key, TagSize);
        aes.Decrypt(sealedData.AsSpan(0, NonceSize), sealedData.AsSpan(NonceSize, length), sealedData.AsSpan(NonceSize + length), plaintext, context);
        return plaintext;
    }

    public static byte[] SealString(byte[] key, string plaintext, string context) =>
        Seal(key, Encoding.UTF8.GetBytes(plaintext), Encoding.UTF8.GetBytes(context));

    public static string OpenString(byte[] key, byte[] sealedData, string context) =>
        Encoding.UTF8.GetString(Open(key, sealedData, Encoding.UTF8.GetBytes(context)));

    /// <summary>The key-encryption key for a passphrase: PBKDF2-HMAC-SHA256 over the UTF-8 passphrase.</summary>
    public static byte[] DeriveKek(string passphrase, byte[] salt, int iterations)
    {
        ArgumentNullException.ThrowIfNull(passphrase);
        return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passphrase), salt, iterations, HashAlgorithmName.SHA256, KeySize);
    }

    [SupportedOSPlatform("windows")]
    public static byte[] DpapiMachineProtect(byte[] data, byte[] entropy) =>
        ProtectedData.Protect(data, entropy, DataProtectionScope.LocalMachine);

    [SupportedOSPlatform("windows")]
    public static byte[] DpapiMachineUnprotect(byte[] data, byte[] entropy) =>
        ProtectedData.Unprotect(data, entropy, DataProtectionScope.LocalMachine);
}
