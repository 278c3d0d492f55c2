using System;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;

namespace SyneLin.Helpers
{
    public class CommonUtility
    {
        public string Serializer(object obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(obj);
        }

        /// <summary>
        /// Base64url without padding, e.g. "ab+/cA==" becomes "ab-_cA".
        /// </summary>
        public string Base64Encode(byte[] input)
        {
            string s = Convert.ToBase64String(input);
            s = s.TrimEnd('=');
            s = s.Replace('+', '-');
            s = s.Replace('/', '_');

            return s;
        }

        public byte[] Base64Decode(string input)
        {
            string s = input;
            s = s.Replace('-', '+'); // 62nd char of encoding
            s = s.Replace('_', '/'); // 63rd char of encoding

            // A length of 1 mod 4 cannot come from base64url, so it throws; e.g. a 6-character
            // segment gets "==".
            switch (s.Length % 4) // Pad with trailing '='s
            {
                case 0:
                    break; // No padding 
                case 2:
                    s += "=="; // Two pad chars
                    goto case 0;
                case 3:
                    s += "="; // One pad char
                    goto case 0;
                default:
                    throw new System.FormatException("Illegal base64url string!");
            }

            return Convert.FromBase64String(s);
        }

        public byte[] ComputeUsingH256Algorithm(byte[] key, byte[] bytesToSign)
        {
            // HMAC accepts a key of any length, including an empty one.
            using (HMACSHA256 sha = new HMACSHA256(key))
            {
                return sha.ComputeHash(bytesToSign);
            }
        }

        /// <summary>Whether the third part of a split compact token is the HS256 signature of "first.second" under the key.</summary>
        public bool HasSignature(string[] parts, string key)
        {
            byte[] signature = ComputeUsingH256Algorithm(System.Text.Encoding.UTF8.GetBytes(key), System.Text.Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]));
            // Throws FormatException when the third part has an invalid base64url length.
            return Convert.ToBase64String(Base64Decode(parts[2])) == Convert.ToBase64String(signature);
        }
    }
}
