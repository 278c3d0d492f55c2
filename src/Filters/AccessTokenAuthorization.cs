/*
 * Web API authorization filter that checks an HMAC-SHA256 signed compact token from the
 * Authorization header before an action runs. OnAuthorization gets the token through
 * GetBearerToken and GetAuthToken, splits it into three dot-separated segments, decodes the middle
 * one into a claim dictionary and recomputes the signature with the JwtSecretKey app setting. When
 * the IsTokenCheck setting is true, a non-guest token's signature must also equal the session
 * token SSDal returns for the environment, IP address, user and login kind. Rejected requests get
 * a 401 from HandleUnauthorized, while returning without setting a response lets the action run.
 */
using SyneLin.Helpers;
using SyneLin.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Net.Http;
using System.Text;


namespace SyneLin.Filters
{
   
    public class AccessTokenAuthorization : AuthorizationFilterAttribute
    { 
        private readonly CommonUtility _commonUtility;

        public string GetEnvironment
        {
            get;
            set;
        }

        private bool _enableAuthentication = true;

        /// <summary>
        /// Passing false makes the filter a pass-through; that test comes before any header
        /// parsing.
        /// </summary>
        public AccessTokenAuthorization(bool enableAuthentication = true)
        {
            // AppSettings returns null for a missing key, so ToString throws here when no
            // Environment setting exists.
            GetEnvironment = ConfigurationManager.AppSettings["Environment"].ToString();

            _enableAuthentication = enableAuthentication;
            _commonUtility = new CommonUtility();
        }

        public override void OnAuthorization(HttpActionContext actionContext)
        {
              // Convert.ToBoolean gives false for a missing setting, so session-token checks stay
              // off unless IsTokenCheck is set to true.
              bool istokenDBCheck = Convert.ToBoolean(ConfigurationManager.AppSettings["IsTokenCheck"]);

            //allow for unauthorized request
            if (!_enableAuthentication)
            {
                return;
            }

            HttpRequestHeaders headers = actionContext.Request.Headers;
            string token = GetBearerToken(headers);

            if (!string.IsNullOrEmpty(token))
            {
                var parts = token.Split('.');

                // Only a header.payload.signature token with exactly three segments is examined;
                // anything else gets a plain 401.
                if (parts.Length == 3)
                {
                    object userId, ipAddress, loginAs;
                    string sessionToken = string.Empty;
                    // The payload is base64url-decoded and parsed as JSON; a segment whose length
                    // mod 4 is 1 makes Base64Decode throw FormatException, which is not caught
                    // here.
                    Dictionary<string, object> payloadDictionary = GetDecodedDictionary(parts[1]);

                    // Extract client signature using Base64 decoded passed in request header
                    string clientSignature = Convert.ToBase64String(_commonUtility.Base64Decode(parts[2]));

                    // Concatenate the payload (Request Header + Payload) and generate appSignature to compare with clientSignature
                    string headerAndPayload = parts[0] + "." + parts[1];
                    // The signed bytes are the first two segments exactly as received, joined by a
                    // dot, which is the same string JwtTokenGenerator.Encode signs.
                    byte[] bytesToSign = Encoding.UTF8.GetBytes(headerAndPayload);

                    string jwtAuthSecretKey = ConfigurationManager.AppSettings["JwtSecretKey"];

                    // The key is the UTF-8 bytes of the secret, matching the generator, so both
                    // sides produce the same 32-byte HMAC.
                    byte[] signatureBytes = _commonUtility.ComputeUsingH256Algorithm(Encoding.UTF8.GetBytes(jwtAuthSecretKey), bytesToSign);
                    // Both signatures are compared as standard Base64: the client's URL-safe
                    // segment was decoded and re-encoded above so padding and the +/ characters
                    // line up.
                    string appSignature = Convert.ToBase64String(signatureBytes);

                    // The raw URL-safe segment is kept because the stored session token is
                    // compared with it in that form.
                    string signature = parts[2];

                    // The session lookup needs all three claims; a payload missing any of them
                    // skips it and leaves sessionToken empty.
                    if (payloadDictionary.TryGetValue("userId", out userId) && payloadDictionary.TryGetValue("ipAddress", out ipAddress) && payloadDictionary.TryGetValue("loginAs", out loginAs))
                    {
                        // The single & evaluates both sides without short-circuit; the lookup runs
                        // only for a non-guest userId with IsTokenCheck on.
                        if ((string)userId != Constants.LoginAs.Guest & istokenDBCheck)
                        {
                            sessionToken = SSDal.SSDal.Instance.CommonService.GetSessionToken(GetEnvironment, (string)ipAddress, (string)userId, (string)loginAs);
                        }
                    }

                    // Ensure both the signatures are same and request passed is not tampered!
                    if (clientSignature == appSignature)
                    {
                        if ((string)userId != Constants.LoginAs.Guest)
                        {
                            // With IsTokenCheck off this is always true; with it on, the token's
                            // signature must equal the stored session token.
                            if (istokenDBCheck?sessionToken == signature:true)
                            {
                                object exp;
                                // A missing or null expiration claim is rejected with the default
                                // Unauthorized text.
                                if (!payloadDictionary.TryGetValue("expiration", out exp) || exp == null)
                                {
                                    HandleUnauthorized(actionContext);
                                    return;
                                }
                                // The claim holds UTC DateTime ticks written by Encode; a token
                                // issued at tick T with a 3600-second life carries T +
                                // 36,000,000,000 and passes until UtcNow.Ticks reaches that value.
                                long ticks = Convert.ToInt64(exp);
                                long currentTicks = DateTime.UtcNow.Ticks;

                                if (currentTicks < ticks)
                                {
                                    return;
                                }

                                HandleUnauthorized(actionContext, Constants.ResponseDescription.TokenExpired);
                                return;
                            }
                        }

                        // Under IsTokenCheck, a stored session token that differs from this
                        // token's signature is answered with the MultipleSession text.
                        if ((string)userId != Constants.LoginAs.Guest & istokenDBCheck && sessionToken != signature)
                        {
                            HandleUnauthorized(actionContext, Constants.ResponseDescription.MultipleSession);
                            return;
                        }

                        // A guest with a valid signature passes without expiry or session checks.
                        if ((string)userId == Constants.LoginAs.Guest)
                        {
                            return;
                        }

                        HandleUnauthorized(actionContext);
                        return;
                    }
                    else
                    {
                        HandleUnauthorized(actionContext);
                        return;
                    }
                }
                else
                {
                    HandleUnauthorized(actionContext);
                    return;
                }
            }

            // A missing Authorization header or an empty token ends here.
            HandleUnauthorized(actionContext);
        }

        /// <summary>
        /// Decodes a Jwt segment and constructs the Dictionary
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        private Dictionary<string, object> GetDecodedDictionary(string part)
        {
            byte[] bytes = _commonUtility.Base64Decode(part);
            string decoded = Encoding.UTF8.GetString(bytes);
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(decoded);
        }

        /// <summary>
        /// Return Unauthorized message to the client
        /// </summary>
        /// <param name="actionContext">HttpActionContext</param>
        private void HandleUnauthorized(HttpActionContext actionContext, string unAuthorizedMessage = "Unauthorized")
        {
            // Setting Response in an authorization filter stops the pipeline, so the action never
            // runs and the message becomes the body.
            actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, unAuthorizedMessage);
            actionContext.Response.Headers.Add("www-Authenticate", "ValidateToken Failed");
        }

        /// <summary>
        /// Get Bearer Token from request header
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        public string GetBearerToken(HttpRequestHeaders headers)
        {
            string token = GetAuthToken(headers);

            // The test uses Contains while Substring drops the first seven characters, so the
            // value is expected to begin with "Bearer "; a value without it is returned unchanged.
            if (!string.IsNullOrWhiteSpace(token) && token.Contains("Bearer "))
            {
                token = token.Substring("Bearer ".Length).Trim();
            }

            return token;
        }

        /// <summary>
        /// Get Authorization token from request headers
        /// </summary>
        /// <param name="headers"></param>
        /// <returns></returns>
        public string GetAuthToken(HttpRequestHeaders headers)
        {
            string token = null;

            IEnumerable<string> headerValues = null;

            // Header names match without regard to case, and only the first authorization value is
            // used.
            if (headers != null && headers.TryGetValues("authorization", out headerValues))
            {
                token = headerValues.FirstOrDefault();
            }

            return token;
        }
    }
}
