/*
 * Encrypts and decrypts text with AES, using a 256-bit key derived by PBKDF2 from a fixed
 * passphrase and salt, so any instance can read what another wrote. Encrypt returns Base64 of a
 * random IV followed by the ciphertext, and Decrypt splits that same layout back apart.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelnoDor.Helpers
{
    /// <summary>
    /// Cifra e decifra (AES) gli script del mansionario esportato; la chiave è la stessa su ogni installazione.
    /// </summary>
    public class EncryptionHandler
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("PelnoDor.Mansionario");
        private readonly byte[] _key;

        public EncryptionHandler()
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("ALRARO PelnoDor", Salt, 1000))
            {
                // 32 bytes make the key AES-256 once assigned to Aes.Key.
                _key = derive.GetBytes(32);
            }
        }

        public string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            using (MemoryStream ms = new MemoryStream())
            {
                aes.Key = _key;
                aes.GenerateIV();
                // The IV goes in clear ahead of the ciphertext; Decrypt reads the first block-size
                // bytes (16 for AES) back as the IV.
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    cs.Write(data, 0, data.Length);
                }
                // ToArray runs only after the CryptoStream is disposed, because disposing flushes
                // the last padded block; reading the stream earlier would lose it.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                // Input shorter than one block makes Array.Copy throw before any decryption
                // starts.
                Array.Copy(data, iv, iv.Length);
                aes.Key = _key;
                aes.IV = iv;
                using (CryptoStream cs = new CryptoStream(new MemoryStream(data, iv.Length, data.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cs, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
