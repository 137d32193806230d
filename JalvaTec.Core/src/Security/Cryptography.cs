// Format of the encrypted texts read here (the password field of ConnectionAttribute):
//   AesCryptography: Base64 of [16-byte IV][AES-256-CBC cipher text, PKCS7], key = SHA-256 of the key string (UTF-8).
//   Cryptography:    Base64 of [8-byte IV][TripleDES-CBC cipher text, PKCS7], key = MD5 of the key string (UTF-8).
// The clear text is UTF-8.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JalvaTec.Core.Security
{
    /// <summary>AES decryption of texts in the format above.</summary>
    public static class AesCryptography
    {
        public static string Decrypt(string cipherText, string key)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                return Cryptography.Decrypt(aes, sha.ComputeHash(Encoding.UTF8.GetBytes(key)), cipherText);
            }
        }
    }

    /// <summary>TripleDES decryption of texts in the format above.</summary>
    public static class Cryptography
    {
        public static string Decrypt(string key, string cipherText)
        {
            using (TripleDES des = TripleDES.Create())
            using (MD5 md5 = MD5.Create())
            {
                return Decrypt(des, md5.ComputeHash(Encoding.UTF8.GetBytes(key)), cipherText);
            }
        }

        internal static string Decrypt(SymmetricAlgorithm algorithm, byte[] key, string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] iv = new byte[algorithm.BlockSize / 8];
            Array.Copy(data, iv, iv.Length);
            using (ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv))
            {
                byte[] clear = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(clear);
            }
        }
    }
}
