/*
 * Builds the signed compact tokens that AccessTokenAuthorization checks. GenerateJwtToken reads
 * the JwtSecretKey setting and a lifetime chosen by login kind, puts the user ID, IP address and
 * login kind into a payload and hands it to Encode. Encode adds an expiration claim in UTC ticks,
 * serializes header and payload to JSON, base64url-encodes each, and appends an HMAC-SHA256
 * signature over the first two segments joined by a dot.
 */
using SyneLin.Helpers;
using SyneLin.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web;

namespace SyneLin.Filters
{
    public class JwtTokenGenerator
    {
        /// <summary>
        /// Access the CommonUtility class
        /// </summary>
        private readonly CommonUtility _commonUtility;


        public JwtTokenGenerator()
        {
            _commonUtility = new CommonUtility();
        }


        public string GenerateJwtToken(UserInfo userInfo)
        {
            Dictionary<string, object> payload = null;
            string secretKey = string.Empty;
            int expiration;
            string generatedJwtToken = string.Empty;
            try
            {
                secretKey = ConfigurationManager.AppSettings["JwtSecretKey"];

                // MobileApp logins use MobileJwtTokenLifeSpanInSec and every other kind
                // WebJwtTokenLifeSpanInSec; Convert.ToInt32 yields 0 for a missing setting, giving
                // a token that is already expired when checked.
                expiration = userInfo.LoginAs == Constants.LoginAs.MobileApp ? Convert.ToInt32(ConfigurationManager.AppSettings["MobileJwtTokenLifeSpanInSec"]) : Convert.ToInt32(ConfigurationManager.AppSettings["WebJwtTokenLifeSpanInSec"]);

                payload = new Dictionary<string, object>
                {
                    {"userId", userInfo.UserId},
                    {"ipAddress", userInfo.IpAddress},
                    {"loginAs", userInfo.LoginAs}
                };

                generatedJwtToken = this.Encode(Constants.JwtHashAlgorithm.HS256, payload, secretKey, expiration);
            }
            catch (Exception)
            {
            }

            // Any exception above is swallowed, so callers receive an empty result instead of an
            // error.
            return generatedJwtToken;
        }

        /// <summary>
        /// Encode data with JWT.
        /// Algorithm used - HMAC-SHA256
        /// </summary>
        /// <param name="algorithm">Name of the algorithm</param>
        /// <param name="payload">token payload</param>
        /// <param name="secretKey">secret key</param>
        /// <param name="expiration">expiration in seconds</param>
        /// <returns>jwt</returns>
        public string Encode(string algorithm, Dictionary<string, object> payload, string secretKey, int expiration)
        {
            // Holds the header, payload and signature segments in that order.
            List<string> segments = new List<string>(3);
            Dictionary<string, object> header = new Dictionary<string, object>();
            header.Add("typ", "JWT");
            header.Add("alg", algorithm);

            // add expiration to payload
            payload.Add("expiration", DateTime.UtcNow.Ticks + expiration * TimeSpan.TicksPerSecond);

            // add header and payload format
            byte[] headerBytes = Encoding.UTF8.GetBytes(_commonUtility.Serializer(header));
            // The payload serialized here includes the expiration key added to the caller's own
            // dictionary; a dictionary already holding that key would make that Add throw
            // ArgumentException. A 1800-second life adds 18,000,000,000 ticks to the current time.
            byte[] payloadBytes = Encoding.UTF8.GetBytes(_commonUtility.Serializer(payload));

            segments.Add(_commonUtility.Base64Encode(headerBytes));
            segments.Add(_commonUtility.Base64Encode(payloadBytes));

            // create string: header and payload
            string headerAndPayload = string.Join(".", segments.ToArray());
            // These bytes are the two base64url segments joined by a dot, the same string the
            // filter rebuilds to verify.
            byte[] payloadBytesToSign = Encoding.UTF8.GetBytes(headerAndPayload);

            // generate signature
            byte[] signatureBytes = _commonUtility.ComputeUsingH256Algorithm(Encoding.UTF8.GetBytes(secretKey), payloadBytesToSign);

            // The signature is base64url-encoded too, with padding stripped, so the token carries
            // no '=', '+' or '/'.
            segments.Add(_commonUtility.Base64Encode(signatureBytes));

            return string.Join(".", segments.ToArray());
        }
    }
}
