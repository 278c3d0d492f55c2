/*
 * Logs each payment-gateway call and settles the order it names. PGTransLog stores the fields it
 * is given, hands a TXN_SUCCESS to Orders.MarkPaid and a TXN_FAILURE to Orders.MarkFailed, and
 * ends every call with Orders.Result to report the order's state. MarkPaid changes an order only
 * when it is not already PAID, and MarkFailed only when it is PENDING, so a repeated callback does
 * not settle an order twice.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SSDal
{
    public partial class ShoppingCartService
    {
        /// <summary>Records a gateway request or result. A result whose status is TXN_SUCCESS marks the order
        /// paid and raises its invoice; TXN_FAILURE marks it failed. Answers the order's state.</summary>
        public List<PGProcessOrderResult> PGTransLog(string environment, string PaytmChecksum = "", string OrderNo = "",
            string txn_id = "", string bank_name = "", string txn_amount = "", string card_name = "", string status_code = "",
            string mopType = "", string currency = "", string PayMode = "", string resp_code = "", string resp_desc = "",
            string bank_txn_id = "", string txn_date = "", string status = "", string param17 = "", string CustID = "",
            string param19 = "", string trans_order_id = "", string post_url = "", string param22 = "", string param23 = "",
            string param24 = "", string response_code = "", string response_msg = "", string BClientInfo = "",
            string BTinyBdOrderid = "", string response_text = "", string remarks = "", string billing_email = "",
            string discount_value = "", string mer_amount = "")
        {
            // Every call is logged first, whatever its status. response_code and response_msg are
            // used over resp_code and resp_desc when they are not empty, and the checksum column
            // takes BTinyBdOrderid, else BClientInfo.
            Db.Execute(environment,
                @"INSERT INTO PGTransactions (OrderNo, MerchantId, TxnId, Amount, PayMode, GatewayName, BankTxnId, Status,
                      RespCode, RespMsg, CustID, RequestText, Checksum, ClientInfo, ResponseText)
                  VALUES (@order, @mid, @txn, @amount, @mode, @gateway, @banktxn, @status, @code, @msg, @cust, @request,
                      @checksum, @client, @response)",
                "@order", OrderNo, "@mid", PaytmChecksum, "@txn", txn_id, "@amount", txn_amount, "@mode", mopType,
                "@gateway", PayMode, "@banktxn", bank_txn_id, "@status", status, "@code", response_code != "" ? response_code : resp_code,
                "@msg", response_msg != "" ? response_msg : resp_desc, "@cust", CustID, "@request", post_url,
                "@checksum", BTinyBdOrderid != "" ? BTinyBdOrderid : BClientInfo, "@client", BClientInfo, "@response", response_text);
            // Any other status is only logged and leaves the order as it was.
            if (status == "TXN_SUCCESS")
                Orders.MarkPaid(environment, OrderNo);
            else if (status == "TXN_FAILURE")
                Orders.MarkFailed(environment, OrderNo);
            // The gateway message is passed to Result, which shows it unless the order is already
            // paid.
            return Orders.Result(environment, OrderNo, response_msg != "" ? response_msg : resp_desc);
        }
    }

    /// <summary>Order steps shared by the services that take and settle orders.</summary>
    public static class Orders
    {
        /// <summary>Marks a pending order paid and raises its invoice (and receipt number).</summary>
        public static void MarkPaid(string environment, string orderNo)
        {
            // Zero updated rows means the order is missing or already PAID, so no second invoice
            // is raised.
            if (Db.Execute(environment, "UPDATE Orders SET Status = 'PAID', PaidOn = NOW() WHERE OrderNo = @order AND Status <> 'PAID'",
                    "@order", orderNo) == 0)
                return;
            // The invoice, receipt and link numbers all come from BillID: BillID 42 gives
            // INV0000042, RC0000042 and Invoice/0000042. The invoice amount is the order's
            // BillAmount.
            Db.Execute(environment,
                @"INSERT INTO Invoices (InvNo, OrderNo, NetAmt, ReceiptNo, InvUrl)
                  SELECT CONCAT('INV', LPAD(BillID, 7, '0')), OrderNo, BillAmount, CONCAT('RC', LPAD(BillID, 7, '0')),
                         CONCAT('Invoice/', LPAD(BillID, 7, '0'))
                  FROM Orders WHERE OrderNo = @order",
                "@order", orderNo);
        }

        /// <summary>Marks a pending order failed and gives back, once, what it took: its lines' stock (the blocked stock of a
        /// temporary order) and its wallet part.</summary>
        public static void MarkFailed(string environment, string orderNo)
        {
            // The status change, stock return and wallet reversal run in one transaction. Lines
            // are summed per product first. A TMP order held its quantities as blocked stock, so
            // BlockedQty drops, while any other order adds its quantities back to Qty. The order's
            // wallet entries in DONE become FAILED.
            using (var connection = Db.Open(environment))
            using (var tx = connection.BeginTransaction())
            {
                // Only a PENDING order moves to FAILED. When no row changes, the return step is
                // skipped, so stock and wallet go back at most once.
                if (Db.Command(connection, tx, "UPDATE Orders SET Status = 'FAILED' WHERE OrderNo = @order AND Status = 'PENDING'",
                        "@order", orderNo).ExecuteNonQuery() > 0)
                    Db.Command(connection, tx,
                        @"UPDATE Stock s JOIN Orders o ON o.OrderNo = @order AND o.StoreId = s.StoreId
                          JOIN (SELECT ProductId, SUM(Qty) AS Qty FROM OrderLines WHERE OrderNo = @order GROUP BY ProductId) l ON l.ProductId = s.ProductId
                          SET s.Qty = s.Qty + IF(o.OrderNo LIKE 'TMP%', 0, l.Qty), s.BlockedQty = s.BlockedQty - IF(o.OrderNo LIKE 'TMP%', l.Qty, 0);
                          UPDATE WalletTransactions SET Status = 'FAILED' WHERE Reference = @order AND Kind = 'ORDER' AND Status = 'DONE'",
                        "@order", orderNo).ExecuteNonQuery();
                // The commit also runs when nothing changed, and the transaction then holds no
                // writes.
                tx.Commit();
            }
        }

        /// <summary>The order's state as the payment pages report it.</summary>
        public static List<PGProcessOrderResult> Result(string environment, string orderNo, string message)
        {
            var result = new List<PGProcessOrderResult>();
            // Each matching order row adds one result.
            foreach (DataRow row in Db.Table(environment, "SELECT BillID, OrderType, Status FROM Orders WHERE OrderNo = @order",
                         "@order", orderNo).Rows)
            {
                // PAID is reported as SUCCESS with a fixed message. Every other status keeps its
                // own name and carries the gateway message.
                string status = Convert.ToString(row["Status"]);
                result.Add(new PGProcessOrderResult
                {
                    BillID = Convert.ToString(row["BillID"]),
                    OrderType = Convert.ToString(row["OrderType"]),
                    Status = status == "PAID" ? "SUCCESS" : status,
                    Msg = status == "PAID" ? "Payment received, order confirmed" : message
                });
            }
            // An unknown order still gets one FAILED entry, so the returned list is never empty.
            if (result.Count == 0)
                result.Add(new PGProcessOrderResult { BillID = "0", OrderType = "0", Status = "FAILED", Msg = "Order not found" });
            return result;
        }
    }
}
