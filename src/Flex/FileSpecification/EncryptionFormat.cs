namespace Flex.FileSpecification
{
	/// <summary>
	/// Cipher of an OOFile payload, kept in the header's Format byte. Each value names one
	/// ICryptography implementation in Flex.Common.FileSpecification.Cryptography.
	/// </summary>
	public enum EncryptionFormat : byte
	{
		/// <summary>Payload stored as is.</summary>
		None = 0,
		/// <summary>DefaultCryptography (DES); only for reading old data.</summary>
		DES = 1,
		/// <summary>AesManagedCryptography (128-bit key).</summary>
		AES128 = 2,
		/// <summary>DraravanV3Cryptography; only for reading DRARAVAN2 data.</summary>
		DRARAVANV3 = 3,
		/// <summary>AesCryptography (256-bit key, no cipher padding), the FLEX standard.</summary>
		AES256_REDACTED = 4
	}
}
