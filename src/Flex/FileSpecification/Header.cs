/*
 * Reads and writes a binary header of five characters, three single bytes and a four-byte unsigned
 * length, in one fixed order; both reader and writer pass leaveOpen true so the stream stays
 * usable.
 */
using System.IO;
using System.Text;

namespace Flex.FileSpecification
{
	public struct Header
	{
		public char[] Signature;
		public byte Format;
		public byte ExtendedFormat;
		public byte Version;
		public uint DataLength;

		public Header(Stream stream)
		{
			using(var reader = new BinaryReader(stream, new UTF8Encoding(),true))
			{
				Signature   = reader.ReadChars(5);
				Format      = reader.ReadByte();
				ExtendedFormat=reader.ReadByte();
				Version     = reader.ReadByte();
				DataLength  = reader.ReadUInt32();
			}
		}

		public void WriteToStream(Stream stream)
		{
			using (var writer = new BinaryWriter(stream, new UTF8Encoding(), true))
			{
				// Field order here must mirror the constructor's read order.
				writer.Write(Signature);
				writer.Write(Format);
				writer.Write(ExtendedFormat);
				writer.Write(Version);
				writer.Write(DataLength);
			}
		}
	}
}
