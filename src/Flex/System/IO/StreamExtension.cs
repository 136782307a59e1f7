/*
 * Copies a stream from its current position to its end into a byte array, reading 32 KB at a time.
 */
namespace System.IO;

public static class StreamExtension
{
	public static byte[] ToByteArray(this Stream stream)
	{
		byte[] buffer = new byte[32768];
		using MemoryStream ms = new MemoryStream();
		while (true)
		{
			int read = stream.Read(buffer, 0, buffer.Length);
			if (read <= 0)
				return ms.ToArray();
			ms.Write(buffer, 0, read);
		}
	}
}
