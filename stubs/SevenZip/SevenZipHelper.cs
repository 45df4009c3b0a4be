// Stand-in for the LZMA helper the game was built with (not that helper itself): it hands on to
// SharpCompress's LZMA. The format: the 5 bytes of LZMA properties, the uncompressed length as 8
// bytes little-endian, then the LZMA stream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public static class SevenZipHelper
	{
		public static byte[] Compress(byte[] input)
		{
			using (MemoryStream output = new MemoryStream())
			{
				byte[] properties;
				using (MemoryStream body = new MemoryStream())
				{
					using (LzmaStream encoder = new LzmaStream(new LzmaEncoderProperties(), false, body))
					{
						encoder.Write(input, 0, input.Length);
						properties = encoder.Properties;
					}
					output.Write(properties, 0, properties.Length);
					output.Write(BitConverter.GetBytes((long)input.Length), 0, 8);
					body.WriteTo(output);
				}
				return output.ToArray();
			}
		}

		/// <summary>Bytes that are not this format give null.</summary>
		public static byte[] Decompress(byte[] input)
		{
			if (input == null || input.Length < 13 || input[0] >= 9 * 5 * 5) return null;
			long length = BitConverter.ToInt64(input, 5);
			if (length < 0 || length > 64L * 1024 * 1024) return null;
			byte[] properties = new byte[5];
			Array.Copy(input, properties, 5);
			try
			{
				using (MemoryStream body = new MemoryStream(input, 13, input.Length - 13))
				using (LzmaStream decoder = new LzmaStream(properties, body, input.Length - 13, length))
				{
					byte[] output = new byte[length];
					int total = 0, read;
					while (total < length && (read = decoder.Read(output, total, (int)length - total)) > 0) total += read;
					return total == length ? output : null;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
