/*
 * Packs text as UTF-8, gzip and base64 for storage; Decompress undoes those steps in reverse, so
 * it reads only strings that Compress produced.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Text packed for storage: UTF-8, gzip, then base64, and back.
/// </summary>
public static class CompressionHelper
{
	public static string Compress(string text)
	{
		// Null text is packed as empty, so it comes back as an empty string.
		byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		using (MemoryStream output = new MemoryStream())
		{
			using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
			{
				gzip.Write(bytes, 0, bytes.Length);
			}
			// Read only after the gzip stream is disposed, which flushes its last bytes into
			// output.
			return Convert.ToBase64String(output.ToArray());
		}
	}

	public static string Decompress(string compressed)
	{
		byte[] bytes = Convert.FromBase64String(compressed);
		using (MemoryStream input = new MemoryStream(bytes))
		using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
		{
			return reader.ReadToEnd();
		}
	}
}
