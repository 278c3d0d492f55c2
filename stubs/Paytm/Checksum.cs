// Stand-in for Paytm's checksum library (namespaces paytm and Paytm), which no registry serves.
// It really signs: HMAC-SHA256 with the merchant key over the values (sorted by key) or the JSON body,
// plus a random salt that leads the checksum; verifying recomputes it with that salt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Paytm
{
    public static class Checksum
    {
        const int SaltLength = 4;

        public static string generateSignature(Dictionary<string, string> parameters, string key) =>
            generateSignature(Join(parameters), key);

        public static string generateSignature(string body, string key) => Sign(body, key, Salt());

        public static bool verifySignature(Dictionary<string, string> parameters, string key, string checksum) =>
            verifySignature(Join(parameters), key, checksum);

        public static bool verifySignature(string body, string key, string checksum) =>
            checksum != null && checksum.Length > SaltLength && Sign(body, key, checksum.Substring(0, SaltLength)) == checksum;

        static string Join(Dictionary<string, string> parameters) =>
            string.Join("|", parameters.Where(p => p.Key != "CHECKSUMHASH").OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Value ?? ""));

        static string Salt()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var bytes = new byte[SaltLength];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }

        static string Sign(string data, string key, string salt)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? "")))
                return salt + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data + "|" + salt)));
        }
    }
}

namespace paytm
{
    public static class CheckSum
    {
        public static string generateCheckSum(string key, Dictionary<string, string> parameters) =>
            Paytm.Checksum.generateSignature(parameters, key);

        public static bool verifyCheckSum(string key, Dictionary<string, string> parameters, string checksum) =>
            Paytm.Checksum.verifySignature(parameters, key, checksum);
    }
}
