/*
 * Round-trips OOFile through a MemoryStream for each encryption format, with and without
 * compression. A second test loads the header alone, then the payload with a format the caller
 * sets. A third checks that an encrypted file with no password available cannot be read.
 */
using System.Text;
using Flex.FileSpecification;
using Xunit;

namespace Flex.Tests;

public class OOFileTests
{
	const string Password = "unit-test-password";

	// DES (DefaultCryptography) derives its key through CryptDeriveKey, which needs Windows CAPI.
	public static IEnumerable<object[]> Formats() =>
		from format in Enum.GetValues<EncryptionFormat>()
		where format != EncryptionFormat.DES || OperatingSystem.IsWindows()
		from compressed in new[] { false, true }
		select new object[] { format, compressed };

	[Theory]
	[MemberData(nameof(Formats))]
	public void SaveAndLoad_RoundTripsThroughHeaderAndCipher(EncryptionFormat format, bool compressed)
	{
		// 10 + 37 + 11 = 58 bytes, not a multiple of 8 or 16, so the read-back length and bytes
		// also check that any block padding is removed.
		byte[] payload = Encoding.UTF8.GetBytes("<Database>" + new string('x', 37) + "</Database>");
		var file = new OOFile { Signature = "DBXML", Version = 3, IsCompressed = compressed, EncryptionFormat = format, Password = Password };
		file.Data.Write(payload);
		var stream = new MemoryStream();
		file.Save(stream);

		// The stream is rewound first, and the copy gets only the password, so signature, version,
		// flags and format must all come from the header.
		stream.Position = 0;
		var copy = new OOFile { Password = Password };
		copy.LoadFromStream(stream);

		Assert.Equal(("DBXML", (byte)3, compressed, format, (uint)payload.Length),
			(copy.Signature, copy.Version, copy.IsCompressed, copy.EncryptionFormat, copy.DataLength));
		Assert.Equal(payload, ((MemoryStream)copy.Data).ToArray());
	}

	[Fact]
	public void HeaderOnlyLoad_ThenCustomLoad_ReadsPayloadWithCallerFormat()
	{
		var file = new OOFile { Signature = "FAPIK", Version = 2, EncryptionFormat = EncryptionFormat.AES256_REDACTED, Password = Password };
		file.WriteString("{\"N\":\"key\"}", false);
		var stream = new MemoryStream();
		file.Save(stream);

		stream.Position = 0;
		var copy = new OOFile { Password = Password };
		// The true argument loads only the header and leaves Data empty; the same stream then goes
		// to LoadCustomFromStream with the format the caller sets.
		copy.LoadFromStream(stream, true);
		Assert.Equal(0, copy.Data.Length);
		copy.EncryptionFormat = EncryptionFormat.AES256_REDACTED;
		copy.LoadCustomFromStream(stream);

		Assert.Equal("{\"N\":\"key\"}", copy.ReadString((int)copy.DataLength));
	}

	[Fact]
	public void EncryptedFile_WithoutPassword_CannotBeRead()
	{
		var file = new OOFile { Signature = "FULIC", Version = 1, EncryptionFormat = EncryptionFormat.AES256_REDACTED, Password = Password };
		file.WriteString("licence", false);
		var stream = new MemoryStream();
		file.Save(stream);

		// A host started earlier in this run (the API tests) sets the default password.
		var defaultPassword = OOFile.DefaultPassword;
		// Cleared so the load finds neither an instance password nor a default one; the finally
		// block restores it, so later tests see the value the host set.
		OOFile.DefaultPassword = null;
		try
		{
			Assert.ThrowsAny<Exception>(() => new OOFile(stream.ToArray()));
		}
		finally
		{
			OOFile.DefaultPassword = defaultPassword;
		}
	}
}
