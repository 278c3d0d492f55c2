// Stand-in for Infobip's e-mail validation API (POST {base}/email/2/validation {"to": address}).
// The syntax is checked by pattern; a mailbox is valid when the syntax is and its domain is not under the
// reserved top-level domain .invalid (RFC 2606: no such domain holds a mailbox).
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    public static class Infobip
    {
        public static void Map(Routes routes)
        {
            routes["POST /infobip/email/2/validation"] = r =>
            {
                if (!(r.Headers["Authorization"] ?? "").StartsWith("App "))
                    return new Response { Status = 401, Body = "{\"requestError\":{\"serviceException\":{\"messageId\":\"UNAUTHORIZED\"}}}" };
                string to = (string)JObject.Parse(r.Body)["to"] ?? "";
                bool syntax = Regex.IsMatch(to, @"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$");
                bool mailbox = syntax && !to.ToLowerInvariant().EndsWith(".invalid");
                return Response.Json(new { to, validMailbox = mailbox, validSyntax = syntax, catchAll = false, disposable = false,
                    roleBased = false, reason = mailbox ? "" : syntax ? "INVALID_DOMAIN" : "INVALID_SYNTAX" });
            };
        }
    }
}
