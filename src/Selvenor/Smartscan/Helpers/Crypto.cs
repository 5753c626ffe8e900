using System;
using System.Security.Cryptography;
using System.Text;

namespace Selvenor.Smartscan.Helpers
{
    /// <summary>
    /// AES encryption with a key derived from a pass phrase; the IV leads the cipher text.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// Returns the encrypted UTF-8 text in Base64.
        /// </summary>
        public static string Encrypt(string text, string passPhrase) =>
            Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), passPhrase));

        public static byte[] Encrypt(byte[] data, string passPhrase)
        {
            using (var aes = CreateAes(passPhrase))
            {
                var cipher = aes.EncryptCbc(data, aes.IV);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        public static byte[] Decrypt(byte[] data, string passPhrase)
        {
            using (var aes = CreateAes(passPhrase))
            {
                var ivLength = aes.BlockSize / 8;
                return aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength));
            }
        }

        private static Aes CreateAes(string passPhrase)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(passPhrase));
            return aes;
        }
    }
}
