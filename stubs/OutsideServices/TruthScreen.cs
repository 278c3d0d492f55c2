// Stand-in for TruthScreen's ID search (setting TruthScreenURL): POST /truthscreen/api/v2.2/idsearch with header
// "username" and body {"requestData": enc({"transID","docType","docNumber"})}; answers {"responseData": enc(...)}
// with {"status":1,"msg":{"Name",...}} for a PAN (docType 2) in the records it holds, else status 0 and a message.
// enc() is the account token's scheme: AES-CBC, key = the first 16 hex digits of SHA-512(token), a 16-character
// IV; "base64(cipher):base64(iv)".
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    /// <summary>
    /// Maps the username header to a token, decrypts requestData with it, looks up docNumber among
    /// the held PANs only when docType is "2", and encrypts the JSON answer with that token.
    /// Encrypt builds its 16-byte IV from the first 16 characters of the Base64 of 16 random bytes
    /// and sends it after the colon, where Decrypt reads it back.
    /// </summary>
    public static class TruthScreen
    {
        static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>
        {
            ["production@shop.example"] = "TRUTHSCREEN_TOKEN_PLACEHOLDER",
        };

        // The income-tax PAN register as far as this stand-in knows it: PAN -> holder's name.
        static readonly Dictionary<string, string> Pans = new Dictionary<string, string>
        {
            ["ABCDE1234F"] = "RAVI KUMAR",
            ["PQRSX6789K"] = "ASHA RAO",
            ["AFGPM4321L"] = "MEENA KRISHNAN",
            ["BNZPS7788Q"] = "SURESH PATIL",
        };

        public static void Map(Routes routes)
        {
            routes["POST /truthscreen/api/v2.2/idsearch"] = r =>
            {
                string user = (r.Headers["username"] ?? "").Trim();
                if (!Tokens.TryGetValue(user, out var token))
                    return new Response { Status = 401, Body = JsonConvert.SerializeObject(new { status = 0, msg = "Invalid username" }) };
                var request = JObject.Parse(Decrypt((string)JObject.Parse(r.Body)["requestData"], token));
                string pan = (string)request["docNumber"];
                object answer = (string)request["docType"] != "2"
                    ? new { status = 0, transId = (string)request["transID"], msg = "Invalid document type" }
                    : Pans.TryGetValue(pan ?? "", out var name)
                        ? (object)new { status = 1, transId = (string)request["transID"], msg = new { Name = name, PANNumber = pan, Status = "Active" } }
                        : new { status = 0, transId = (string)request["transID"], msg = "No Record Found" };
                return Response.Json(new { responseData = Encrypt(JsonConvert.SerializeObject(answer), token) });
            };
        }

        static RijndaelManaged Cipher(string token, byte[] iv)
        {
            using (var sha = SHA512.Create())
            {
                string hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(token))).Replace("-", "").ToLower();
                return new RijndaelManaged { Key = Encoding.UTF8.GetBytes(hash.Substring(0, 16)), IV = iv, Mode = CipherMode.CBC };
            }
        }

        static string Encrypt(string text, string token)
        {
            var iv = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(iv);
            iv = Encoding.UTF8.GetBytes(Convert.ToBase64String(iv).Substring(0, 16));
            var bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(Cipher(token, iv).CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length)) + ":" + Convert.ToBase64String(iv);
        }

        static string Decrypt(string text, string token)
        {
            var parts = text.Split(':');
            var data = Convert.FromBase64String(parts[0]);
            return Encoding.UTF8.GetString(Cipher(token, Convert.FromBase64String(parts[1])).CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}
