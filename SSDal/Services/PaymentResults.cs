/*
 * Handles payment-gateway results for shop orders, wallet top-ups and stockist requests. Each
 * handler first passes the full gateway response to PGTransLog. The Billdesk order handlers and
 * both wallet handlers then turn the gateway status into a paid or failed state, and a status they
 * don't recognise leaves the record untouched. Order results are re-read by OrderMailData for the
 * mails. Wallet results go through SettleWallet, which only moves PENDING rows that share the
 * top-up's order id. Billdesk statuses are read through BilldeskPaid and BilldeskFailed.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SSDal
{
    public partial class ShoppingCartService
    {
        /// <summary>Records a Paytm result for a shop order (PGTransLog: TXN_SUCCESS marks it paid with its invoices)
        /// and returns the order for the mails: [0] order, member and wallet, [1] product type, [2] invoices.</summary>
        public DataSet PGTransLogWithEmail(string environment, string mid, string orderNo, string txnId, string bankName, string amount,
            string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13,
            string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2,
            string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum,
            string responseText, string remarks, string billingEmail, string discount, string merAmount)
        {
            // The state change is left to PGTransLog. Its first result supplies the Msg and Status
            // shown on the mail row.
            var result = PGTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode, payMode, currency,
                gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21, param22, p23, p24,
                respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);
            return OrderMailData(environment, orderNo, result[0]);
        }

        /// <summary>Records a Billdesk result for a web order; auth_status 0300 marks it paid, 0399/0001 failed.</summary>
        public DataSet BilldeskTransLog(string environment, string mid, string orderNo, string txnId, string bankName, string amount,
            string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13,
            string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2,
            string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum,
            string responseText, string remarks, string billingEmail, string discount, string merAmount)
        {
            PGTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode, payMode, currency,
                gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21, param22, p23, p24,
                respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);
            // Only "0300" pays and only "0399" or "0001" fail the order. Any other auth_status
            // leaves it as it is, and the result is still read back.
            if (status == BilldeskPaid)
                Orders.MarkPaid(environment, orderNo);
            else if (BilldeskFailed(status))
                Orders.MarkFailed(environment, orderNo);
            // The Msg and Status of Orders.Result's first entry head the mail row.
            return OrderMailData(environment, orderNo, Orders.Result(environment, orderNo, respMsg)[0]);
        }

        /// <summary>The app's Billdesk order result: as <see cref="BilldeskTransLog"/>.</summary>
        public DataSet BDTransLogMobile(string environment, string mid, string orderNo, string txnId, string bankName, string amount,
            string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13,
            string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2,
            string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum,
            string responseText, string remarks, string billingEmail, string discount, string merAmount) =>
            BilldeskTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode, payMode, currency,
                gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21, param22, p23, p24,
                respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);

        /// <summary>Records a Paytm result for a wallet top-up: TXN_SUCCESS settles its pending wallet rows (credit),
        /// TXN_FAILURE fails them. [0]: Msg, Status and the member credited.</summary>
        public DataSet PGTransLogWallet(string environment, string mid, string orderNo, string txnId, string bankName, string amount,
            string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13,
            string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2,
            string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum,
            string responseText, string remarks, string billingEmail, string discount, string merAmount)
        {
            PGTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode, payMode, currency,
                gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21, param22, p23, p24,
                respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);
            // Paytm statuses other than TXN_SUCCESS and TXN_FAILURE change no wallet rows. The
            // current state is still reported.
            return SettleWallet(environment, orderNo, status == "TXN_SUCCESS", status == "TXN_FAILURE", respMsg);
        }

        /// <summary>Records a Billdesk result for a wallet top-up: auth_status 0300 credits, 0399/0001 fails.</summary>
        public DataSet BDTransLogWallet(string environment, string mid, string orderNo, string txnId, string bankName, string amount,
            string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12, string p13,
            string bankTxnId, string txnDate, string status, string p17, string param18, string param19, string orderNo2,
            string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27, string checksum,
            string responseText, string remarks, string billingEmail, string discount, string merAmount)
        {
            PGTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode, payMode, currency,
                gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21, param22, p23, p24,
                respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);
            return SettleWallet(environment, orderNo, status == BilldeskPaid, BilldeskFailed(status), respMsg);
        }

        const string BilldeskPaid = "0300";
        /// <summary>
        /// Billdesk failures are exactly these two codes, so a status that is neither paid nor
        /// failed leaves records pending.
        /// </summary>
        static bool BilldeskFailed(string authStatus) => authStatus == "0399" || authStatus == "0001";

        /// <summary>
        /// Selecting from the one-row (SELECT 1) with LEFT JOINs always yields exactly one first
        /// row. For an unknown order, Msg and Status are still present and the order columns are
        /// NULL.
        /// </summary>
        static DataSet OrderMailData(string environment, string orderNo, PGProcessOrderResult result) =>
            Db.DataSet(environment,
                @"SELECT @msg AS Msg, @status AS Status, o.POS, CONCAT_WS(' ', m.FirstName, m.LastName) AS FBOName, o.BillAmount,
                         CASE WHEN m.UserType = 'FBO' AND EXISTS (SELECT 1 FROM FreeGiftPromotions g WHERE g.IsActive = 1 AND o.TotalCC >= g.MinCC)
                              THEN 1 ELSE 0 END AS FBOFreeProdElgFlag,
                         o.OrderNo, o.FBONo, o.TotalCC AS FBOOrderElgCC, m.Email, o.WalAmt,
                         CASE WHEN o.POS > 0 THEN st.Address ELSE COALESCE(sh.Residence, CONCAT_WS(', ', m.Address1, m.Address2)) END AS Address,
                         (SELECT COALESCE(SUM(w.Amount), 0) FROM WalletTransactions w WHERE w.FBONo = o.FBONo AND w.Status = 'DONE') AS NewWalletBalance,
                         (SELECT t.Otp FROM Otps t WHERE t.UserId = o.FBONo AND t.Purpose = 'WALLET' ORDER BY t.Id DESC LIMIT 1) AS OTP
                  FROM (SELECT 1) one
                  LEFT JOIN Orders o ON o.OrderNo = @order
                  LEFT JOIN Members m ON m.FBONo = o.FBONo
                  LEFT JOIN Stores st ON st.StoreId = o.StoreId
                  LEFT JOIN ShippingAddresses sh ON sh.ShipID = o.ShipID;
                  SELECT p.ProductTypeName FROM OrderLines l JOIN Products p ON p.ProductId = l.ProductId WHERE l.OrderNo = @order ORDER BY l.Id LIMIT 1;
                  SELECT InvNo, InvUrl, ReceiptNo FROM Invoices WHERE OrderNo = @order ORDER BY InvId;",
                "@order", orderNo, "@msg", result.Msg, "@status", result.Status);

        static DataSet SettleWallet(string environment, string orderNo, bool paid, bool failed, string message)
        {
            // Only PENDING rows change, so a repeated callback cannot credit the same top-up twice
            // or reopen a settled group. Rows that already have a receipt number keep it.
            if (paid)
                Db.Execute(environment,
                    @"UPDATE WalletTransactions SET Status = 'DONE',
                             ReceiptNo = IF(ReceiptNo = '', CONCAT('WR', LPAD(WalletId, 7, '0')), ReceiptNo)
                      WHERE Reference = @order AND Status = 'PENDING'", "@order", orderNo);
            else if (failed)
                Db.Execute(environment, "UPDATE WalletTransactions SET Status = 'FAILED' WHERE Reference = @order AND Status = 'PENDING'",
                    "@order", orderNo);
            // The group's lowest WalletId stands for the whole group, since all of its rows move
            // together. That is the row whose id formed the WAL order id. An unknown reference
            // still yields one row, "Wallet request not found", with FAILED.
            return Db.DataSet(environment,
                @"SELECT CASE w.Status WHEN 'DONE' THEN 'Amount added to your wallet' WHEN 'PENDING' THEN @msg WHEN 'FAILED' THEN @msg
                             ELSE 'Wallet request not found' END AS Msg,
                         CASE w.Status WHEN 'DONE' THEN 'SUCCESS' WHEN 'PENDING' THEN 'PENDING' ELSE 'FAILED' END AS Status,
                         w.FBONo, m.Mobile1 AS MobileNo, CONCAT_WS(' ', m.FirstName, m.LastName) AS FBOName, m.Email
                  FROM (SELECT 1) one
                  LEFT JOIN WalletTransactions w ON w.WalletId = (SELECT MIN(WalletId) FROM WalletTransactions WHERE Reference = @order)
                  LEFT JOIN Members m ON m.FBONo = w.FBONo",
                "@order", orderNo, "@msg", message);
        }
    }

    public partial class StoresService
    {
        /// <summary>Records a Paytm result for a stockist's e-wallet or security-deposit request (StoreRequests):
        /// TXN_SUCCESS marks it paid, TXN_FAILURE failed; answers its type, state and bill id.</summary>
        public List<PGProcessOrderResult> PGTransLog(string environment, string mid, string orderNo, string txnId, string bankName,
            string amount, string cardName, string statusCode, string payMode, string currency, string gatewayName, string p12,
            string p13, string bankTxnId, string txnDate, string status, string p17, string param18, string param19,
            string orderNo2, string param21, string param22, string p23, string p24, string respCode, string respMsg, string p27,
            string checksum, string responseText, string remarks, string billingEmail, string discount, string merAmount)
        {
            // The response is recorded through the shop's PGTransLog before the stockist request
            // is touched.
            SSDal.Instance.ShoppingCartService.PGTransLog(environment, mid, orderNo, txnId, bankName, amount, cardName, statusCode,
                payMode, currency, gatewayName, p12, p13, bankTxnId, txnDate, status, p17, param18, param19, orderNo2, param21,
                param22, p23, p24, respCode, respMsg, p27, checksum, responseText, remarks, billingEmail, discount, merAmount);
            // Only a PENDING request moves. PaidOn is set to now for PAID and cleared for FAILED,
            // and any other gateway status leaves the request alone.
            if (status == "TXN_SUCCESS" || status == "TXN_FAILURE")
                Db.Execute(environment, "UPDATE StoreRequests SET Status = @new, PaidOn = IF(@new = 'PAID', NOW(), NULL) WHERE OrderNo = @order AND Status = 'PENDING'",
                    "@new", status == "TXN_SUCCESS" ? "PAID" : "FAILED", "@order", orderNo);
            var result = new List<PGProcessOrderResult>();
            // One result is returned for each request stored under the order number.
            foreach (DataRow row in Db.Table(environment, "SELECT BillID, OrderType, Status FROM StoreRequests WHERE OrderNo = @order",
                         "@order", orderNo).Rows)
            {
                // A paid request reports SUCCESS with a fixed message. Any other state is reported
                // as stored, with the gateway's message.
                bool paid = Convert.ToString(row["Status"]) == "PAID";
                result.Add(new PGProcessOrderResult
                {
                    BillID = Convert.ToString(row["BillID"]),
                    OrderType = Convert.ToString(row["OrderType"]),
                    Status = paid ? "SUCCESS" : Convert.ToString(row["Status"]),
                    Msg = paid ? "Payment received" : respMsg
                });
            }
            // With no matching request the list still has one FAILED entry, so reading [0] from it
            // is always possible.
            if (result.Count == 0)
                result.Add(new PGProcessOrderResult { BillID = "0", OrderType = "0", Status = "FAILED", Msg = "Request not found" });
            return result;
        }
    }
}
