using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Flex.Common.FileSpecification.Cryptography;

namespace Flex.FileSpecification
{
	/// <summary>
	/// A signed data file: the fixed Header (5-character signature, Format = EncryptionFormat,
	/// ExtendedFormat = flags, Version, DataLength = length of the plain data) followed by the
	/// payload. The payload is the data, deflated when IsCompressed, then encrypted with the
	/// ICryptography of EncryptionFormat after zero padding to whole cipher blocks. Reading undoes
	/// both steps and keeps DataLength bytes, which drops the padding.
	/// </summary>
	public class OOFile
	{
		/// <summary>ExtendedFormat bit set when the payload is deflated.</summary>
		const byte CompressedFlag = 0x01;
		/// <summary>Encrypted payloads are padded to a multiple of this (the AES block size).</summary>
		const int BlockSize = 16;

		public OOFile()
		{
			Signature = string.Empty;
			Data = new MemoryStream();
			Password = DefaultPassword;
		}

		public OOFile(byte[] data) : this(new MemoryStream(data))
		{
		}

		public OOFile(Stream stream) : this()
		{
			LoadFromStream(stream);
		}

		public OOFile(string path) : this()
		{
			using (var stream = File.OpenRead(path))
			{
				LoadFromStream(stream);
			}
		}

		/// <summary>
		/// Password that new instances use for encrypted payloads. None is built in: encrypted
		/// files can be read or written only once the host sets one.
		/// </summary>
		public static string DefaultPassword { get; set; }

		public string Password { get; set; }

		/// <summary>Must hold exactly 5 characters (see Header).</summary>
		public string Signature { get; set; }

		public byte Version { get; set; }

		public bool IsCompressed { get; set; }

		public EncryptionFormat EncryptionFormat { get; set; }

		/// <summary>The plain data; positioned at its start after a load.</summary>
		public Stream Data { get; private set; }

		/// <summary>Length of the plain data as read from, or last written to, the header.</summary>
		public uint DataLength { get; private set; }

		/// <summary>
		/// Reads the header and, unless headerOnly, the payload up to the end of the stream.
		/// </summary>
		public void LoadFromStream(Stream stream, bool headerOnly = false)
		{
			var header = new Header(stream);

			Signature = new string(header.Signature);
			Version = header.Version;
			IsCompressed = (header.ExtendedFormat & CompressedFlag) != 0;
			EncryptionFormat = (EncryptionFormat)header.Format;
			DataLength = header.DataLength;

			if (!headerOnly)
			{
				LoadCustomFromStream(stream);
			}
		}

		/// <summary>
		/// Reads the payload from the rest of the stream with the current EncryptionFormat,
		/// IsCompressed and DataLength (as set by the header or by the caller).
		/// </summary>
		public void LoadCustomFromStream(Stream stream)
		{
			byte[] payload;
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				payload = buffer.ToArray();
			}

			if (EncryptionFormat != EncryptionFormat.None)
			{
				payload = Transform(payload, CryptoStreamMode.Read);
			}

			if (IsCompressed)
			{
				using (var source = new MemoryStream(payload))
				using (var deflate = new DeflateStream(source, CompressionMode.Decompress))
				using (var target = new MemoryStream())
				{
					deflate.CopyTo(target);
					payload = target.ToArray();
				}
			}

			var data = new MemoryStream();
			data.Write(payload, 0, (int)Math.Min(DataLength, (uint)payload.Length));
			data.Position = 0;
			Data = data;
		}

		/// <summary>
		/// Reads length bytes of Data as UTF-8 text.
		/// </summary>
		public string ReadString(int length)
		{
			var bytes = new byte[length];
			int read = 0;
			while (read < length)
			{
				int count = Data.Read(bytes, read, length - read);
				if (count == 0)
					break;
				read += count;
			}

			return Encoding.UTF8.GetString(bytes, 0, read);
		}

		/// <summary>
		/// Writes the text to Data as UTF-8, after its byte count (4 bytes) when writeLength is set.
		/// </summary>
		public void WriteString(string value, bool writeLength)
		{
			var bytes = Encoding.UTF8.GetBytes(value);
			if (writeLength)
			{
				Data.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
			}
			Data.Write(bytes, 0, bytes.Length);
		}

		public void Save(string path)
		{
			using (var stream = File.Create(path))
			{
				Save(stream);
			}
		}

		/// <summary>
		/// Writes the header and the payload of the whole of Data.
		/// </summary>
		public void Save(Stream stream)
		{
			byte[] data;
			using (var buffer = new MemoryStream())
			{
				long position = Data.Position;
				Data.Position = 0;
				Data.CopyTo(buffer);
				Data.Position = position;
				data = buffer.ToArray();
			}

			byte[] payload = data;
			if (IsCompressed)
			{
				using (var target = new MemoryStream())
				{
					using (var deflate = new DeflateStream(target, CompressionLevel.Optimal, true))
					{
						deflate.Write(payload, 0, payload.Length);
					}
					payload = target.ToArray();
				}
			}

			if (EncryptionFormat != EncryptionFormat.None)
			{
				Array.Resize(ref payload, (payload.Length + BlockSize - 1) / BlockSize * BlockSize);
				payload = Transform(payload, CryptoStreamMode.Write);
			}

			DataLength = (uint)data.Length;

			var header = new Header
			{
				Signature = Signature.ToCharArray(),
				Format = (byte)EncryptionFormat,
				ExtendedFormat = IsCompressed ? CompressedFlag : (byte)0,
				Version = Version,
				DataLength = DataLength
			};
			header.WriteToStream(stream);
			stream.Write(payload, 0, payload.Length);
		}

		/// <summary>
		/// Passes the bytes through the cipher stream of EncryptionFormat: encrypts in Write mode,
		/// decrypts in Read mode.
		/// </summary>
		byte[] Transform(byte[] input, CryptoStreamMode mode)
		{
			var cryptography = GetCryptography(EncryptionFormat);

			if (mode == CryptoStreamMode.Write)
			{
				var target = new MemoryStream();
				using (var crypto = cryptography.GetCryptoStream(target, CryptoStreamMode.Write, Password))
				{
					crypto.Write(input, 0, input.Length);
				}
				return target.ToArray();
			}

			using (var crypto = cryptography.GetCryptoStream(new MemoryStream(input), CryptoStreamMode.Read, Password))
			using (var target = new MemoryStream())
			{
				crypto.CopyTo(target);
				return target.ToArray();
			}
		}

		static ICryptography GetCryptography(EncryptionFormat format)
		{
			switch (format)
			{
				case EncryptionFormat.DES:
					return new DefaultCryptography();
				case EncryptionFormat.AES128:
					return new AesManagedCryptography();
				case EncryptionFormat.DRARAVANV3:
					return new DraravanV3Cryptography();
				case EncryptionFormat.AES256_REDACTED:
					return new AesCryptography();
			}

			throw new NotSupportedException("Unknown encryption format: " + format);
		}

		/// <summary>
		/// Encrypts text for storage (the operators' passwords): its UTF-8 bytes, zero padded to
		/// whole blocks, through the FLEX standard cipher (AES256_REDACTED) keyed by DefaultPassword,
		/// as Base64.
		/// </summary>
		public static string DraravanStringEncrypt(string value)
		{
			var bytes = Encoding.UTF8.GetBytes(value);
			Array.Resize(ref bytes, (bytes.Length + BlockSize - 1) / BlockSize * BlockSize);

			var file = new OOFile { EncryptionFormat = EncryptionFormat.AES256_REDACTED };
			return Convert.ToBase64String(file.Transform(bytes, CryptoStreamMode.Write));
		}

		/// <summary>
		/// Reverses DraravanStringEncrypt; the zero padding is dropped.
		/// </summary>
		public static string DraravanStringDecrypt(string value)
		{
			var file = new OOFile { EncryptionFormat = EncryptionFormat.AES256_REDACTED };
			var bytes = file.Transform(Convert.FromBase64String(value), CryptoStreamMode.Read);
			return Encoding.UTF8.GetString(bytes).TrimEnd('\0');
		}
	}
}
