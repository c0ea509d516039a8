/*
 * Encrypts and decrypts text with AES in CBC mode, with base64 on the cipher side. Each call
 * builds and disposes a fresh Aes object through Create, whose Fit sizes the key and IV. The class
 * also offers a truncated SHA-256 hex digest and a random alphanumeric string generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace welleDex.Shared.Crypto
{
    // AES-256-CBC with PKCS7 padding and base64 text, compatible with the CryptLib used by the other apps
    // that write the same fields: key and IV are the UTF-8 bytes of the given strings (32 and 16 bytes).
    public class CryptLib
    {
        public string encrypt(string plainText, string key, string iv)
        {
            using (var aes = Create(key, iv))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                // The base64 result carries no IV, so decrypt needs the same key and iv strings
                // passed again.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public string decrypt(string cipherText, string key, string iv)
        {
            using (var aes = Create(key, iv))
            using (var decryptor = aes.CreateDecryptor())
            {
                // Invalid base64 throws FormatException here. A wrong key or IV either throws a
                // CryptographicException over the padding or returns garbled text.
                byte[] cipher = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes Create(string key, string iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Fit(key, 32);
            aes.IV = Fit(iv, 16);
            return aes;
        }

        /// <summary>
        /// Copies the UTF-8 bytes into a zero-filled array of the given length, padding short input
        /// and cutting long input. For example, a 20-byte key gets 12 trailing zero bytes, and two
        /// keys that differ only after byte 32 act as the same key.
        /// </summary>
        private static byte[] Fit(string text, int length)
        {
            byte[] bytes = new byte[length];
            byte[] source = Encoding.UTF8.GetBytes(text);
            Array.Copy(source, bytes, Math.Min(source.Length, length));
            return bytes;
        }

        // SHA-256 of the text as lower-case hex, cut to length characters
        public static string getHashSha256(string text, int length)
        {
            using (var sha = SHA256.Create())
            {
                var hash = new StringBuilder();
                foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hash.Append(b.ToString("x2"));
                string hex = hash.ToString();
                // SHA-256 gives 64 hex digits, so length 32 keeps the first 32, and any length of
                // 64 or more returns all 64.
                return hex.Length > length ? hex.Substring(0, length) : hex;
            }
        }

        /// <summary>
        /// Picks one of the 62 letters and digits per random byte, by remainder. The result is
        /// ASCII, so length 16 yields exactly the 16 UTF-8 bytes Fit uses for an IV.
        /// </summary>
        public static string GenerateRandomIV(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            var iv = new StringBuilder(length);
            foreach (byte b in bytes)
                iv.Append(chars[b % chars.Length]);
            return iv.ToString();
        }
    }
}
