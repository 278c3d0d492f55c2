/*
 * Turns a client's Base64 AES ciphertext back into a typed object. Util.GetObject takes
 * EncParam.Info, Base64-decodes and decrypts it through AESEncrytDecry, then hands the UTF-8 JSON
 * to Newtonsoft. Each Encrypt or Decrypt call builds its own Aes instance from the two app
 * settings, so no cipher state is shared between calls. Both directions must read the same
 * settings for a round trip to succeed.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace SSDal
{
    /// <summary>What web clients send: the request's JSON encrypted by <see cref="AESEncrytDecry.Encrypt"/>.</summary>
    public class EncParam
    {
        public string Info { get; set; }
    }

    /// <summary>AES (CBC, PKCS7) with the key and IV of the AESKey and AESIV app settings; Base64 text.</summary>
    public static class AESEncrytDecry
    {
        /// <summary>
        /// Setting Key throws unless AESKey's UTF-8 bytes number 16, 24 or 32. Setting IV throws
        /// unless AESIV gives 16 bytes. A missing setting makes GetBytes throw
        /// ArgumentNullException.
        /// </summary>
        static Aes Create()
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["AESKey"]);
            aes.IV = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["AESIV"]);
            return aes;
        }

        public static string Encrypt(string plainText)
        {
            using (var aes = Create())
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(plainText);
                // Default PKCS7 padding turns 5 plaintext bytes into one 16-byte block, which
                // Base64 writes as 24 characters.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string Decrypt(string cipherText)
        {
            using (var aes = Create())
            using (var decryptor = aes.CreateDecryptor())
            {
                // Non-Base64 text throws FormatException here. A wrong key or altered bytes
                // usually fails padding removal with CryptographicException.
                var bytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }

    public static class Util
    {
        /// <summary>
        /// A null encParam or Info throws before any JSON is read, while the JSON text null yields
        /// default(T).
        /// </summary>
        public static T GetObject<T>(EncParam encParam) =>
            JsonConvert.DeserializeObject<T>(AESEncrytDecry.Decrypt(encParam.Info));
    }
}
