// Stand-in for the Rebrandly link shortener (RebrandlyURL + "/v1/links"): needs an apikey header and answers a short
// link, derived from the destination, on the domain the request names.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    public static class Rebrandly
    {
        public static void Map(Routes routes)
        {
            routes["POST /rebrandly/v1/links"] = r =>
            {
                if (string.IsNullOrEmpty(r.Headers["apikey"]))
                    return new Response { Status = 401, Body = JsonConvert.SerializeObject(new { code = "Unauthorized" }) };
                var link = JObject.Parse(r.Body);
                string destination = (string)link["destination"], code = TxnIds.Hash(destination ?? "").Substring(0, 7).ToLowerInvariant();
                return Response.Json(new { id = code, slashtag = code, destination, shortUrl = ((string)link["domain"]?["fullName"] ?? "rebrand.ly") + "/" + code });
            };
        }
    }
}
