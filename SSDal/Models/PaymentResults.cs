/*
 * Shapes for payment-gateway transaction results and requests, plus a two-field action/value pair.
 * Property names keep each gateway's own spelling, upper case for the Paytm result and lower snake
 * case for Billdesk. Serialized JSON uses exactly those keys, while Newtonsoft reads them
 * case-insensitively. Every field is a string, amounts and dates included, so callers parse them
 * before comparing with an order's decimal amount.
 */
namespace SSDal
{
    public class EncDec_input
    {
        /// <summary>
        /// Both fields are lowercase strings, and this shape places no limit on which action values
        /// occur.
        /// </summary>
        public string action { get; set; }
        public string value { get; set; }
    }

    /// <summary>A Paytm transaction result as the app posts it.</summary>
    public class PaymentPGWResponse
    {
        public string ORDERID { get; set; }
        public string MID { get; set; }
        public string TXNID { get; set; }
        /// <summary>
        /// TXNAMOUNT is text, so a value such as "100.00" must be parsed before it is compared with
        /// a decimal amount.
        /// </summary>
        public string TXNAMOUNT { get; set; }
        public string PAYMENTMODE { get; set; }
        public string CURRENCY { get; set; }
        public string TXNDATE { get; set; }
        public string STATUS { get; set; }
        public string RESPCODE { get; set; }
        public string RESPMSG { get; set; }
        public string GATEWAYNAME { get; set; }
        public string BANKTXNID { get; set; }
        public string BANKNAME { get; set; }
        public string CHECKSUMHASH { get; set; }
    }

    /// <summary>A Billdesk transaction (the JWS payload of its answers, and what the app posts).</summary>
    public class BilldeskTransaction
    {
        public string orderid { get; set; }
        public string mercid { get; set; }
        public string transactionid { get; set; }
        /// <summary>
        /// amount and transaction_date are text and keep whatever format the gateway payload uses.
        /// </summary>
        public string amount { get; set; }
        public string payment_method_type { get; set; }
        public string currency { get; set; }
        public string transaction_date { get; set; }
        public string auth_status { get; set; }
        public string transaction_error_code { get; set; }
        public string transaction_error_type { get; set; }
        public string itemcode { get; set; }
        public string bankid { get; set; }
        public string bank_ref_no { get; set; }
    }

    /// <summary>Billdesk get-transaction request payload.</summary>
    public class BilldeskTransReq
    {
        /// <summary>
        /// Only the merchant id and order id are sent, under these exact lowercase keys.
        /// </summary>
        public string mercid { get; set; }
        public string orderid { get; set; }
    }
}
