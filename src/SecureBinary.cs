using System;
using System.Security.Cryptography;

/// <summary>
/// Decrypts downloaded asset bundles: AES-CBC with PKCS7 padding of the raw bytes.
/// </summary>
public static class SecureBinary
{
    /// <summary>
    /// False, with plain null, when the data is missing or does not decrypt with this key and IV.
    /// </summary>
    public static bool Decode(byte[] data, out byte[] plain, byte[] key, byte[] iv)
    {
        try
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                plain = aes.DecryptCbc(data, iv);
                return true;
            }
        }
        catch (Exception e) when (e is CryptographicException || e is ArgumentException)
        {
            plain = null;
            return false;
        }
    }
}
