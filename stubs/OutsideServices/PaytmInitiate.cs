// Stand-in for Paytm's initiateTransaction API, staging (/paytm-stage) and live (/paytm):
// POST /theia/api/v1/initiateTransaction?mid=..&orderId=.. {"body": {...}, "head": {"signature": ...}}.
// The signature over the body is verified with the merchant's key (stubs/Paytm); a valid request gets a
// transaction token, the same one again for the same merchant and order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    public static class PaytmInitiate
    {
        /// <summary>The merchants this gateway knows, by mid: their keys (the local settings and the ids the code names).</summary>
        public static readonly Dictionary<string, string> MerchantKeys = new Dictionary<string, string>
        {
            ["LOCALMID0000001"] = "localmerchantkey",
            ["YOUR_STAGING_MID"] = "YOUR_STAGING_MERCHANT_KEY",
            ["YOUR_PRODUCTION_MID"] = "YOUR_PRODUCTION_MERCHANT_KEY",
        };

        /// <summary>Transactions initiated: "mid|orderId" -> (txnToken, amount).</summary>
        public static readonly ConcurrentDictionary<string, (string Token, string Amount)> Transactions =
            new ConcurrentDictionary<string, (string, string)>();

        public static void Map(Routes routes)
        {
            routes["POST /paytm-stage/theia/api/v1/initiateTransaction"] = Initiate;
            routes["POST /paytm/theia/api/v1/initiateTransaction"] = Initiate;
        }

        static Response Initiate(Request r)
        {
            var request = JsonConvert.DeserializeObject<JObject>(r.Body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            var body = (JObject)request["body"];
            string mid = (string)body?["mid"] ?? "", orderId = (string)body?["orderId"] ?? "";
            string amount = (string)body?["txnAmount"]?["value"] ?? "";
            if (mid != r.Query["mid"] || orderId != r.Query["orderId"] || orderId == "" || amount == "")
                return Answer(mid, "F", "1001", "Request parameters are not valid", null);
            if (!MerchantKeys.TryGetValue(mid, out string key)
                || !Paytm.Checksum.verifySignature(body.ToString(Formatting.None), key, (string)request["head"]?["signature"]))
                return Answer(mid, "F", "2005", "Checksum provided is invalid", null);
            var txn = Transactions.GetOrAdd(mid + "|" + orderId, _ => (Guid.NewGuid().ToString("N"), amount));
            return txn.Amount == amount
                ? Answer(mid, "S", "0000", "Success", txn.Token)
                : Answer(mid, "F", "325", "Duplicate order id", null);
        }

        static Response Answer(string mid, string status, string code, string message, string token)
        {
            var body = new Dictionary<string, object>
            {
                ["resultInfo"] = new { resultStatus = status, resultCode = code, resultMsg = message },
                ["authenticated"] = false, ["isPromoCodeValid"] = false
            };
            if (token != null) body["txnToken"] = token;
            string json = JsonConvert.SerializeObject(body);
            string signature = MerchantKeys.TryGetValue(mid, out string key) ? Paytm.Checksum.generateSignature(json, key) : "";
            return Response.Json(new
            {
                head = new { responseTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(), version = "v1", signature },
                body
            });
        }
    }
}
