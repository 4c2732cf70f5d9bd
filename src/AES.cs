using System;
using System.Security.Cryptography;
using System.Text;

namespace SecurityAES
{
    /// <summary>
    /// AES-CBC with PKCS7 padding over Base64 text. A key "KEY/IV" gives the cipher key and IV as
    /// the ASCII bytes of its two parts; a key without '/' is the cipher key itself, and its first
    /// 16 characters are the IV.
    /// </summary>
    public class AES
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public AES(string key)
        {
            string[] parts = key.Split('/');
            this.key = Encoding.ASCII.GetBytes(parts[0]);
            this.iv = Encoding.ASCII.GetBytes(parts.Length > 1 ? parts[1] : key.Substring(0, Math.Min(16, key.Length)));
        }

        public string Encode(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), iv));
            }
        }

        /// <summary>
        /// Empty text, and text that does not decode with this key, give "".
        /// </summary>
        public string Decode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = key;
                    byte[] plain = aes.DecryptCbc(Convert.FromBase64String(text), iv);
                    return new UTF8Encoding(false, true).GetString(plain);
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return "";
            }
        }
    }
}
