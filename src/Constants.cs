/*
 * Holds the string constants shared by the token filter and generator: login kinds compared
 * against token claims, response texts sent with 401 replies, and algorithm names written into the
 * token header.
 */
using System.Web;

namespace SyneLin
{
    public class Constants
    {
        public static class LoginAs
        {
            public const string PelleNix = "PelleNix";
            public const string MobileApp = "MobileApp";
            /// <summary>
            /// AccessTokenAuthorization compares Guest with the token's userId claim, not with its
            /// loginAs claim.
            /// </summary>
            public const string Guest = "Guest";
        }

        public static class ResponseDescription
        {
            public const string Success = "Success";
            public const string InvalidToken = "Invalid Token";
            public const string TokenExpired = "Token Expired";
            public const string GeneralFailure = "General Failure";
            public const string InvalidSignature = "Invalid Signature";
            public const string EmptyToken = "Token is Empty";
            public const string MultipleSession = "Multiple Session";
        }

        /// <summary>
        /// Only HS256 is passed to Encode by JwtTokenGenerator; the filter always verifies with
        /// HMAC-SHA256 whatever the header says.
        /// </summary>
        public static class JwtHashAlgorithm
        {
            public const string HS256 = "HS256";
            public const string HS384 = "HS384";
            public const string HS512 = "HS512";
        }
    }
}
