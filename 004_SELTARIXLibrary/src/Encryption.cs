using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SELTARIX.Library
{
    public static class Encryption
    {
        /// <summary>
        /// The cipher is base64 of salt (16 bytes), IV (16 bytes) and the AES-256-CBC ciphertext
        /// of the UTF-8 text; the key is derived from the password with PBKDF2 (SHA-1, 10000 rounds).
        /// </summary>
        public static string DecryptMessage(string cipher, string password)
        {
            byte[] data = Convert.FromBase64String(cipher);
            byte[] salt = new byte[16], iv = new byte[16];
            Array.Copy(data, 0, salt, 0, 16);
            Array.Copy(data, 16, iv, 0, 16);
            using (var kdf = new Rfc2898DeriveBytes(password, salt, 10000))
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(kdf.GetBytes(32), iv))
            {
                byte[] plain = decryptor.TransformFinalBlock(data, 32, data.Length - 32);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
