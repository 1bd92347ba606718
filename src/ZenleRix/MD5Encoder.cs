/*
 * Hashes text with MD5 and writes the 16-byte digest as hex text.
 */
namespace ZenleRix
{
    using System.Security.Cryptography;
    using System.Text;

    public static class MD5Encoder
    {
        /// <summary>
        /// MD5 of the text's UTF-8 bytes as 32 lowercase hex digits.
        /// </summary>
        public static string Md5Sum(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // A null text is hashed as the empty string.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    // "x2" pads each byte to two lowercase digits, so 0x0A gives "0a" and the
                    // result is 32 characters long.
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
