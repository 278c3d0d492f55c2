// Stand-in for Paytm's v3 order-status API (PaytmStagingURL / PaytmLiveURL + "/v3/order/status"). It checks the
// request's head.signature over the body JSON with the merchant's key, then answers TXN_SUCCESS only for an order a
// test marked paid (State.Paid), PENDING otherwise; the answer's body is signed the same way. Merchants and the
// amounts of initiated transactions are those PaytmInitiate holds.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutsideServices
{
    public static class PaytmStatus
    {
        public static void Map(Routes routes)
        {
            routes["POST /paytm-stage/v3/order/status"] = Status;
            routes["POST /paytm/v3/order/status"] = Status;
        }

        static Response Status(Request r)
        {
            var request = JObject.Parse(r.Body);
            string body = request["body"].ToString(Formatting.None);
            string mid = (string)request["body"]["mid"], orderId = (string)request["body"]["orderId"];
            object result;
            if (!PaytmInitiate.MerchantKeys.TryGetValue(mid ?? "", out var key) ||
                !Paytm.Checksum.verifySignature(body, key, (string)request["head"]?["signature"]))
                result = new { resultInfo = Info("F", "2005", "Checksum provided is invalid") };
            else if (orderId != null && State.Paid.ContainsKey(orderId))
                result = new
                {
                    resultInfo = Info("TXN_SUCCESS", "01", "Txn Success"), txnId = "PT" + TxnIds.Hash(orderId), bankTxnId = "BK" + TxnIds.Hash("bank" + orderId),
                    orderId, mid, txnAmount = PaytmInitiate.Transactions.TryGetValue(mid + "|" + orderId, out var txn) ? txn.Amount : null, txnType = "SALE", gatewayName = "HDFC", bankName = "HDFC Bank", paymentMode = "NB", refundAmt = "0.00",
                    txnDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.f")
                };
            else
                result = new { resultInfo = Info("PENDING", "402", "Looks like the payment is not complete."), orderId, mid };
            string signed = JsonConvert.SerializeObject(result);
            return Response.Json(new
            {
                head = new { responseTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString(), version = "v1",
                    signature = key == null ? "" : Paytm.Checksum.generateSignature(signed, key) },
                body = result
            });
        }

        static object Info(string status, string code, string msg) => new { resultStatus = status, resultCode = code, resultMsg = msg };
    }

    /// <summary>Ids derived from a value, so the same order always gets the same transaction ids.</summary>
    static class TxnIds
    {
        public static string Hash(string value)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value))).Replace("-", "").Substring(0, 12);
        }
    }
}
