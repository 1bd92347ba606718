/*
 * Encrypts and decrypts strings with DES, deriving both the key and the IV from a single secret
 * string. Crypt encodes the text as UTF-16, encrypts it and returns Base64. Decrypt reverses those
 * steps, so it needs the same secret.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class KeyChainCrypto
{
	/// <summary>
	/// Builds an 8-byte key from the secret's first UTF-8 bytes, padded with its last byte. It
	/// builds an 8-byte IV from the same bytes in reverse, padded with the first byte. For example,
	/// "abc" gives the key abcccccc and the IV cbaaaaaa. An empty secret throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static void GetKeys(string secret, out byte[] key, out byte[] iv)
	{
		var bytes = Encoding.UTF8.GetBytes(secret);

		key = new byte[8];
		iv = new byte[8];

		for (var i = 0; i < key.Length; i++) {
			if (bytes.Length <= i) {
				key[i] = bytes[bytes.Length - 1];
			} else {
				key[i] = bytes[i];
			}
		}

		for (var i = 0; i < iv.Length; i++) {
			if (bytes.Length - 1 - i >= 0) {
				iv[i] = bytes[bytes.Length - 1 - i];
			} else {
				iv[i] = bytes[0];
			}
		}
	}

	public static string Crypt(string text, string secret)
	{
		byte[] key;
		byte[] IV;
		GetKeys(secret, out key, out IV);

		SymmetricAlgorithm algorithm = DES.Create();
		ICryptoTransform transform = algorithm.CreateEncryptor(key, IV);
		byte[] inputbuffer = Encoding.Unicode.GetBytes(text);
		byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

		return System.Convert.ToBase64String(outputBuffer);
	}

	public static string Decrypt(string text, string secret)
	{
		byte[] key;
		byte[] IV;
		GetKeys(secret, out key, out IV);

		SymmetricAlgorithm algorithm = DES.Create();
		ICryptoTransform transform = algorithm.CreateDecryptor(key, IV);
		byte[] inputbuffer = System.Convert.FromBase64String(text);
		byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

		return Encoding.Unicode.GetString(outputBuffer);
	}
}
