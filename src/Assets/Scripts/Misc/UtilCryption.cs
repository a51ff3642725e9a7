/*
 * Encrypts strings with AES in CBC mode and PKCS7 padding and wraps the cipher bytes in Base64;
 * Decrypt reverses both steps. Every call builds its own Aes through CreateAes with the same key
 * and IV, so text written by Encrypt reads back through Decrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256 (CBC, PKCS7) with a fixed key and IV; the cipher text is Base64.
/// Used for the local save and for Resources/Table/*.txt.
/// </summary>
public static class UtilCryption
{
    private static readonly byte[] m_Key = Encoding.UTF8.GetBytes("Bowl1ngK1ngTable&SaveKey#2019!ok");
    private static readonly byte[] m_IV = Encoding.UTF8.GetBytes("StrikeSpare#IV16");
    /// <summary>
    /// Strict UTF-8 without a BOM: invalid bytes throw, and Decrypt turns that into an empty
    /// string.
    /// </summary>
    private static readonly UTF8Encoding m_Utf8 = new UTF8Encoding(false, true);

    public static string Encrypt(string plain)
    {
        // Null is encrypted like an empty string.
        if (plain == null)
        {
            plain = string.Empty;
        }

        using (Aes aes = CreateAes())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            byte[] bytes = m_Utf8.GetBytes(plain);
            byte[] cipher = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
            return Convert.ToBase64String(cipher);
        }
    }

    /// <summary>Returns "" when the text can't be decrypted.</summary>
    public static string Decrypt(string cipher)
    {
        if (string.IsNullOrEmpty(cipher))
        {
            return string.Empty;
        }

        try
        {
            // Trim drops whitespace such as a trailing newline before Base64 decoding; bad Base64,
            // bad padding or bad UTF-8 all end in the catch.
            byte[] bytes = Convert.FromBase64String(cipher.Trim());
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] plain = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                return m_Utf8.GetString(plain);
            }
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = m_Key;
        aes.IV = m_IV;
        return aes;
    }
}
