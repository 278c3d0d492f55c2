/*
 * Runs the app's order and wallet flows against MySQL: placing an order that draws on store stock
 * and the member's wallet, refund requests, paid top-ups, balances, receipts and wallet OTPs. The
 * wallet is a ledger in WalletTransactions, and its balance is the sum of Amount over rows whose
 * Status is DONE. Debits are negative rows, and top-ups stay PENDING until a payment result
 * settles them. Writes that must succeed together run on one connection and transaction through
 * the MobileOrdersSql helpers, and the answer is read back afterwards by a separate query.
 * Spending from the wallet needs an unused wallet OTP issued earlier by GenerateWalletOTP.
 */
using System;
using System.Data;
using MySqlConnector;
using static SSDal.MobileOrdersSql;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>Places an app order: takes the lines from the store's free stock and WalAmt from the wallet (with the
        /// wallet OTP), stores the order with its lines; an order with nothing left to pay is paid at once.
        /// Tables: [0] the order, [1] its lines' product types, [2] its invoices.</summary>
        public DataSet MobGenerateOrder(string environment, MobGenerateOrderIn obj)
        {
            // orderNo and mopType are only assigned inside the transaction block. They are always
            // set when control reaches the code after Commit, because every failing path returns
            // earlier. otp stays "" unless the wallet is used, and it is echoed in the result's
            // OTP column.
            string custId = obj.CustID.ToString(), orderNo, mopType, otp = "";
            if (obj.Products == null || obj.Products.Count == 0)
                return MobOrderFailed("No products in the order", custId);
            // Every early return below leaves the using block before Commit. The transaction is
            // then disposed uncommitted, so stock already taken for earlier lines is rolled back
            // with it.
            using (var c = Db.Open(environment))
            using (var t = c.BeginTransaction())
            {
                // FOR UPDATE holds the member row until commit. Any other order or refund for the
                // same member also locks this row, so it waits, and the wallet balance checked
                // below cannot be spent twice at once.
                var member = OrderFill(c, t, "SELECT StoreId, PGType FROM Members WHERE FBONo = @fbo FOR UPDATE", "@fbo", obj.FBONo);
                if (member.Rows.Count == 0)
                    return MobOrderFailed("Invalid FBO ID", custId);
                // A positive StoreId from the request wins. Otherwise the member's own store is
                // used, and a NULL store gives 0, which then matches no Stock row and fails as out
                // of stock.
                int storeId = obj.StoreId > 0 ? obj.StoreId : member.Rows[0]["StoreId"] as int? ?? 0;
                decimal bill = 0;
                foreach (var item in obj.Products)
                {
                    var product = OrderFill(c, t, "SELECT DisplayName, Price FROM Products WHERE ProductId = @id AND IsActive = 1",
                        "@id", item.ProductId);
                    // A zero or negative quantity is refused here. This keeps the stock update
                    // from adding stock back and the bill from shrinking.
                    if (product.Rows.Count == 0 || item.Qty <= 0)
                        return MobOrderFailed("Invalid product or quantity", custId);
                    // The decrement only happens when free stock (Qty minus BlockedQty) covers the
                    // request. For example, Qty 10 with BlockedQty 7 allows at most 3. Zero
                    // affected rows therefore means short stock or no Stock row for that store.
                    if (Db.Command(c, t, "UPDATE Stock SET Qty = Qty - @qty WHERE StoreId = @store AND ProductId = @id AND Qty - BlockedQty >= @qty",
                            "@qty", item.Qty, "@store", storeId, "@id", item.ProductId).ExecuteNonQuery() == 0)
                        return MobOrderFailed("Out of stock: " + product.Rows[0]["DisplayName"], custId);
                    // The bill is the sum of price times quantity for each line. For example, 2 ×
                    // 150 plus 1 × 99 gives 399. A product listed twice is checked and counted
                    // twice.
                    bill += Convert.ToDecimal(product.Rows[0]["Price"]) * item.Qty;
                }
                // The wallet share is clamped between 0 and the bill. With a bill of 399, a WalAmt
                // of 500 gives 399 and a WalAmt of -10 gives 0, so the wallet is never asked for
                // more than the order costs.
                decimal walAmt = Math.Max(0, Math.Min(obj.WalAmt, bill));
                if (walAmt > 0)
                {
                    // The balance check comes before the OTP is used up, so a failing balance does
                    // not consume the member's OTP.
                    if (WalletBalance(c, t, obj.FBONo) < walAmt)
                        return MobOrderFailed("Insufficient wallet balance", custId);
                    if (!UseWalletOtp(c, t, obj.FBONo, obj.WalletOTP))
                        return MobOrderFailed("Invalid or expired wallet OTP", custId);
                    otp = obj.WalletOTP;
                }
                // With a bill of 399 and a wallet share of 399, balPmt is 0. MopType and PGType
                // then become "0", and the order is marked paid right after commit. Any remainder
                // gives MopType "1" and the request's gateway, or the member's stored one.
                decimal balPmt = bill - walAmt;
                mopType = balPmt == 0 ? "0" : "1";
                string pgType = balPmt == 0 ? "0" : !string.IsNullOrEmpty(obj.PGType) ? obj.PGType : Convert.ToString(member.Rows[0]["PGType"]);
                // A missing or zero ShipID is stored as NULL rather than 0, so the address join in
                // the result falls back to the member's own address.
                int shipId = obj.ShipDetails?.ShipID ?? 0;
                // UUID_SHORT() only fills OrderNo for this insert. The real number comes from the
                // auto-increment id just issued.
                var insert = Db.Command(c, t,
                    @"INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, ShipID, BillAmount, WalAmt, BalPmtAmt, MopType, PGType, POS)
                      VALUES (UUID_SHORT(), @fbo, @cust, @store, @ship, @bill, @wal, @bal, @mop, @pg, @pos)",
                    "@fbo", obj.FBONo, "@cust", custId, "@store", storeId, "@ship", shipId > 0 ? (object)shipId : null, "@bill", bill,
                    "@wal", walAmt, "@bal", balPmt, "@mop", mopType, "@pg", pgType, "@pos", obj.POS);
                insert.ExecuteNonQuery();
                // LastInsertedId 1234 gives "MO00001234". The order row is then renamed to it by
                // BillID.
                orderNo = "MO" + insert.LastInsertedId.ToString("D8");
                Db.Command(c, t, "UPDATE Orders SET OrderNo = @no WHERE BillID = @id", "@no", orderNo, "@id", insert.LastInsertedId).ExecuteNonQuery();
                // Each line is copied from Products inside the insert, so Price, Amount and CC use
                // the product's values at this moment. CC is CaseCreditsPerUnit times the
                // quantity.
                foreach (var item in obj.Products)
                    Db.Command(c, t,
                        @"INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC)
                          SELECT @no, ProductId, @qty, Price, Price * @qty, CaseCreditsPerUnit * @qty FROM Products WHERE ProductId = @id",
                        "@no", orderNo, "@qty", item.Qty, "@id", item.ProductId).ExecuteNonQuery();
                // TotalCC is the sum of the lines just written. The summary row's free-gift test
                // later compares it with promotion thresholds.
                Db.Command(c, t, "UPDATE Orders SET TotalCC = (SELECT SUM(CC) FROM OrderLines WHERE OrderNo = @no) WHERE OrderNo = @no",
                    "@no", orderNo).ExecuteNonQuery();
                // The debit is a negative DONE row that references the order number. It is written
                // only after the order exists, and it is part of the same commit.
                if (walAmt > 0)
                    WalletRow(c, t, obj.FBONo, -walAmt, "ORDER", orderNo, "DONE");
                t.Commit();
            }
            // MarkPaid runs after Commit through the environment rather than the transaction, so
            // it sees the committed order and lines.
            if (mopType == "0")
                Orders.MarkPaid(environment, orderNo);
            // Three result sets are returned: the order row, each line's product type in line
            // order, and the invoices. Address is the store's when POS is above 0, otherwise the
            // shipping residence or the member's two address lines. NewWalletBalance already
            // includes the debit.
            return Db.DataSet(environment,
                @"SELECT 'SUCCESS' AS Status, 'Order placed' AS Msg, o.BillID, o.OrderNo, o.BalPmtAmt, o.OrderDate, o.MopType, o.CustID,
                         o.PGType, o.FBONo, CONCAT(m.FirstName, ' ', m.LastName) AS FBOName, m.Email, o.POS, o.BillAmount, o.WalAmt,
                         @otp AS OTP, IF(o.POS > 0, s.Address, IFNULL(a.Residence, CONCAT(m.Address1, ', ', m.Address2))) AS Address,
                         (SELECT IFNULL(SUM(w.Amount), 0) FROM WalletTransactions w WHERE w.FBONo = o.FBONo AND w.Status = 'DONE') AS NewWalletBalance
                  FROM Orders o JOIN Members m ON m.FBONo = o.FBONo LEFT JOIN Stores s ON s.StoreId = o.StoreId
                  LEFT JOIN ShippingAddresses a ON a.ShipID = o.ShipID WHERE o.OrderNo = @no;
                  SELECT p.ProductTypeName FROM OrderLines l JOIN Products p ON p.ProductId = l.ProductId WHERE l.OrderNo = @no ORDER BY l.Id;
                  SELECT InvNo, InvUrl, ReceiptNo FROM Invoices WHERE OrderNo = @no",
                "@no", orderNo, "@otp", otp);
        }

        /// <summary>
        /// Turns the encoded parameter into a refund request and hands it to
        /// MobInsertWalletRefunds.
        /// </summary>
        public DataTable InsertWalletRefunds(string environment, EncParam encInfo) =>
            MobInsertWalletRefunds(environment, Util.GetObject<FBOWalletRefunds>(encInfo));

        /// <summary>Takes a refund request: the amount leaves the wallet (at most the balance) to be paid out.</summary>
        public DataTable MobInsertWalletRefunds(string environment, FBOWalletRefunds obj)
        {
            long walletId;
            using (var c = Db.Open(environment))
            using (var t = c.BeginTransaction())
            {
                // This is the same member-row lock as in MobGenerateOrder, so a refund and an
                // order for one member cannot both pass the balance check at once.
                if (OrderFill(c, t, "SELECT FBONo FROM Members WHERE FBONo = @fbo FOR UPDATE", "@fbo", obj.FBONumber).Rows.Count == 0)
                    return Db.Row("Result", "FAILED", "Msg", "Invalid FBO ID");
                // The amount must be above 0 and at most the settled balance. With a balance of
                // 300, a request of 300 passes, while 300.01 or 0 fails.
                if (obj.RefundAmount <= 0 || obj.RefundAmount > WalletBalance(c, t, obj.FBONumber))
                    return Db.Row("Result", "FAILED", "Msg", "The refund cannot exceed your wallet balance");
                // The refund is a negative DONE row, so the balance drops at once. Its Reference
                // is the fixed text "REFUND REQUEST".
                walletId = WalletRow(c, t, obj.FBONumber, -obj.RefundAmount, "REFUND", "REFUND REQUEST", "DONE");
                t.Commit();
            }
            // RefundAmount negates the stored debit so it reads as positive. NewWalletBalance is
            // read after the commit.
            return Db.Table(environment,
                @"SELECT 'SUCCESS' AS Result, 'Refund request registered' AS Msg, w.WalletId, w.ReceiptNo, -w.Amount AS RefundAmount,
                         (SELECT SUM(b.Amount) FROM WalletTransactions b WHERE b.FBONo = w.FBONo AND b.Status = 'DONE') AS NewWalletBalance,
                         m.Mobile1 AS MobileNumber, m.Email
                  FROM WalletTransactions w JOIN Members m ON m.FBONo = w.FBONo WHERE w.WalletId = @id",
                "@id", walletId);
        }

        /// <summary>The member's wallet balance (sum of its settled movements) with the branch's wallet settings as columns.</summary>
        public DataTable MobFboWalletDetails(string environment, MobSOLSANIXWalletDeskTopInput obj)
        {
            // The DONE filter sits in the join rather than in WHERE. A member with no settled rows
            // therefore still gets one row with AvlAmount 0. An unknown FBOId gives no rows.
            var dt = Db.Table(environment,
                @"SELECT m.FBONo AS DFBOId, m.Mobile1 AS MobileNo, CAST(IFNULL(SUM(w.Amount), 0) AS DECIMAL(12,2)) AS AvlAmount
                  FROM Members m LEFT JOIN WalletTransactions w ON w.FBONo = m.FBONo AND w.Status = 'DONE'
                  WHERE m.FBONo = @fbo GROUP BY m.FBONo, m.Mobile1",
                "@fbo", obj?.FBOId);
            // Each branch setting becomes an extra column named by its SettingName. A name that is
            // already a column makes Columns.Add throw.
            foreach (DataRow setting in GetBranchSettings(environment).Rows)
            {
                dt.Columns.Add(Convert.ToString(setting["SettingName"]));
                // With no member row the columns are still added, but they carry no values.
                if (dt.Rows.Count > 0)
                    dt.Rows[0][dt.Columns.Count - 1] = setting["SettingValue"];
            }
            return dt;
        }

        /// <summary>Records a pending top-up for each distributor under one gateway order id (settled by the payment result).</summary>
        public ResponseWallet AddingAmountInWallet(string environment, string action, FBOPaymentList obj)
        {
            var result = new ResponseWallet();
            using (var c = Db.Open(environment))
            using (var t = c.BeginTransaction())
            {
                // A non-positive amount or an unknown member throws before Commit. The whole batch
                // is then rolled back, so no pending row of the batch survives.
                foreach (var d in obj.Distributors)
                {
                    if (d.Amount <= 0)
                        throw new ArgumentException("Please enter an amount.");
                    // The first row is written with an empty reference because the group id does
                    // not exist yet. Later rows get the group id directly.
                    long id = WalletRow(c, t, d.DFBOId, (decimal)d.Amount, "TOPUP", result.OrderId ?? "", "PENDING");
                    if (id == 0)
                        throw new ArgumentException("Invalid FBO ID " + d.DFBOId);
                    if (result.OrderId == null)
                    {
                        // The first row's WalletId names the whole group: 4321 gives "WAL0004321".
                        // That row is then given the same reference, so the payment result can
                        // settle every row of the batch by this id.
                        result.OrderId = "WAL" + id.ToString("D7");
                        Db.Command(c, t, "UPDATE WalletTransactions SET Reference = @ref WHERE WalletId = @id", "@ref", result.OrderId, "@id", id).ExecuteNonQuery();
                    }
                }
                t.Commit();
            }
            return result;
        }

        /// <summary>A wallet movement by its WalletId or by its order id (a top-up's OrderId, an order's OrderNo);
        /// ReceiptType, when given, is the movement's kind (TOPUP, ORDER, REFUND).</summary>
        public DataTable GetWalletReceiptDetailsBasedOnWalletId(string environment, string receiptType, string walletId) =>
            Db.Table(environment,
                @"SELECT w.WalletId, w.ReceiptNo, w.CreatedOn AS ReceiptDate, w.FBONo, CONCAT(m.FirstName, ' ', m.LastName) AS FBOName,
                         m.Mobile1 AS MobileNo, ABS(w.Amount) AS Amount, w.Kind AS ReceiptType, w.Reference AS OrderId, w.Status
                  FROM WalletTransactions w JOIN Members m ON m.FBONo = w.FBONo
                  WHERE (CAST(w.WalletId AS CHAR) = @id OR w.Reference = @id) AND (IFNULL(@type, '') = '' OR w.Kind = @type)",
                "@id", walletId, "@type", receiptType);

        /// <summary>Makes a wallet OTP (valid 10 minutes) for the member UserId and sends it by SMS.</summary>
        public DataSet GenerateWalletOTP(string environment, MobCustLoginIn obj)
        {
            // Convert.ToString yields "" both for a member that does not exist and for a NULL
            // mobile number, and both are refused.
            string mobile = Convert.ToString(Db.Scalar(environment, "SELECT Mobile1 FROM Members WHERE FBONo = @id", "@id", obj.UserId));
            if (mobile == "")
            {
                return Db.Set(Db.Row("Res", "FAILED", "MSG", "Invalid FBO ID", "OTP", ""));
            }
            string otp = Otps.New(environment, obj.UserId, "WALLET");
            SSDal.Instance.ShoppingCartService.SendWalletSMS(environment, mobile, otp + " is the OTP for your wallet, valid for 10 minutes.",
                0, "", "", "", "", obj.UserId);
            // The row read back is the member's newest unused OTP equal to the one just issued.
            // SessionValue is its expiry time, and UserType is 1 for an FBO member and 2
            // otherwise.
            return Db.DataSet(environment,
                @"SELECT 'SUCCESS' AS Res, 'OTP sent to your registered mobile number' AS Msg, o.Id,
                         DATE_FORMAT(o.ExpiresOn, '%Y-%m-%d %H:%i:%s') AS SessionValue, m.FBONo AS UserNo, m.FirstName,
                         IF(m.UserType = 'FBO', 1, 2) AS UserType, IFNULL(p.Pincode, '') AS Pincode, o.Otp AS OTP,
                         IF(m.UserType = 'FBO', m.FBONo, IFNULL(m.SponsorNo, '')) AS FNumber, 0 AS MOBILEOTPExpired,
                         IFNULL(m.StoreId, '') AS StockRDOID
                  FROM Otps o JOIN Members m ON m.FBONo = o.UserId LEFT JOIN Pincodes p ON p.PinId = m.PinId
                  WHERE o.UserId = @id AND o.Purpose = 'WALLET' AND o.Otp = @otp AND o.Used = 0 ORDER BY o.Id DESC LIMIT 1",
                "@id", obj.UserId, "@otp", otp);
        }

        public DataTable MobGetFeatureList(string environment, string action, MobCustLoginResult obj) =>
            Db.Table(environment, "SELECT FeatureName, StatusId FROM Features ORDER BY FeatureName");

        /// <summary>
        /// These rows become the extra columns of MobFboWalletDetails.
        /// </summary>
        public DataTable GetBranchSettings(string environment) =>
            Db.Table(environment, "SELECT SettingName, SettingValue FROM BranchSettings ORDER BY SettingName");

        /// <summary>
        /// Only active gateways are listed, in their SortOrder.
        /// </summary>
        public DataTable GetPaymentGateways(string environment) =>
            Db.Table(environment, "SELECT PGType, PGName FROM PaymentGateways WHERE IsActive = 1 ORDER BY SortOrder");
    }

    /// <summary>SQL steps of the app's orders and of the wallet.</summary>
    static class MobileOrdersSql
    {
        /// <summary>
        /// The reader is disposed before the next command runs on the same connection, since
        /// MySqlConnector allows only one open reader per connection.
        /// </summary>
        internal static DataTable OrderFill(MySqlConnection c, MySqlTransaction t, string sql, params object[] parameters)
        {
            var dt = new DataTable();
            using (var reader = Db.Command(c, t, sql, parameters).ExecuteReader())
                dt.Load(reader);
            return dt;
        }

        /// <summary>Uses up the member's wallet OTP (GenerateWalletOTP, the wallet desk) when it is this one, unused and unexpired.</summary>
        internal static bool UseWalletOtp(MySqlConnection c, MySqlTransaction t, string fboNo, string otp) =>
            Db.Command(c, t, "UPDATE Otps SET Used = 1 WHERE UserId = @fbo AND Purpose = 'WALLET' AND Otp = @otp AND Used = 0 AND ExpiresOn > NOW()",
                "@fbo", fboNo, "@otp", otp).ExecuteNonQuery() > 0;

        /// <summary>
        /// PENDING top-ups and FAILED rows do not count. A member with no rows gets 0 through
        /// IFNULL.
        /// </summary>
        internal static decimal WalletBalance(MySqlConnection c, MySqlTransaction t, string fboNo) =>
            Convert.ToDecimal(Db.Command(c, t, "SELECT IFNULL(SUM(Amount), 0) FROM WalletTransactions WHERE FBONo = @fbo AND Status = 'DONE'",
                "@fbo", fboNo).ExecuteScalar());

        /// <summary>Adds a wallet movement of a known member, with its receipt number; 0 when the member is unknown.</summary>
        internal static long WalletRow(MySqlConnection c, MySqlTransaction t, string fboNo, decimal amount, string kind, string reference, string status)
        {
            // The row is selected from Members, so an unknown member inserts nothing and the
            // method returns 0 without a receipt.
            var insert = Db.Command(c, t,
                @"INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference, Status)
                  SELECT FBONo, @amount, @kind, @ref, @status FROM Members WHERE FBONo = @fbo",
                "@fbo", fboNo, "@amount", amount, "@kind", kind, "@ref", reference, "@status", status);
            if (insert.ExecuteNonQuery() == 0)
                return 0;
            // WalletId 42 gives receipt "WR0000042". This needs a second statement because the id
            // is only known after the insert.
            Db.Command(c, t, "UPDATE WalletTransactions SET ReceiptNo = CONCAT('WR', LPAD(WalletId, 7, '0')) WHERE WalletId = @id",
                "@id", insert.LastInsertedId).ExecuteNonQuery();
            return insert.LastInsertedId;
        }

        /// <summary>
        /// The failure row uses the same leading column names as the success row, so the app reads
        /// Status and Msg the same way in both cases.
        /// </summary>
        internal static DataSet MobOrderFailed(string message, string custId)
        {
            return Db.Set(Db.Row("Status", "FAILED", "Msg", message, "BillID", "", "OrderNo", "", "BalPmtAmt", "", "OrderDate", "",
                "MopType", "", "CustID", custId));
        }
    }

    public partial class ShoppingCartService
    {
        /// <summary>Sends an SMS through the gateway; answers 1 when the gateway took it, else 0.</summary>
        public int SendWalletSMS(string environment, string mobileNo, string message, int smsType, string senderId,
            string templateId, string param7, string param8, string fboNo) =>
            SmsGateway.Send(mobileNo, message, templateId, smsType, senderId).StartsWith("1701|") ? 1 : 0;
    }
}
