using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace alvonia
{
    /// <summary>Encrypts a value with AES for storing in the user settings.</summary>
    public static class AESHelper
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(typeof(AESHelper).FullName));

        /// <summary>AES-256-CBC with a random IV written before the cipher text; Base64 out.</summary>
        public static string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            using (var output = new MemoryStream())
            {
                aes.Key = Key;
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
