/*
 * Runs the registration, stock-check and KYC steps against MySQL through the shared Db helpers and
 * the RegistrationHelpers class. Registration sends mobile and e-mail OTPs only when neither value
 * belongs to a member yet, then checks both codes and marks them used. Stock goes one of two ways.
 * It is either checked or blocked straight from the input, or written by GenerateOrderTemp as a
 * TEMP order that BlockAvailStockTemp later blocks and turns PENDING. StockRows builds the
 * per-item rows that each of these paths reads or changes. The KYC methods store document files
 * per type and report each type's state, and the rest read or update one member's settings and
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySqlConnector;
using R = SSDal.RegistrationHelpers;

namespace SSDal
{
    // Registration OTPs and checks, stock checks and blocks, KYC, and the app member's account (CommonController.RegistrationOtpAndStock, .MobileKycAndProfile).
    public partial class CommonService
    {
        /// <summary>Sends new mobile and e-mail OTPs to an applicant whose mobile and e-mail are not registered yet.</summary>
        public DataSet MOBRegistationOTP(string environment, MOBRegistationOTPInput input)
        {
            // A non-null text means the mobile or the e-mail already belongs to a member. It
            // becomes both the result and the Msg, and no OTP is made.
            string taken = R.Registered(environment, input.MobileNo, input.Email);
            if (taken != null)
                return Db.Set(Db.Row("result", taken, "OTP", "", "SMSMessage", "", "MobileNo", "", "Msg", taken, "EmailOTP", ""));
            // The mobile OTP is made and sent by SMS before the e-mail OTP is made, and both last
            // RegistrationOtpMinutes.
            string sms = R.MobileOtpSms(environment, input.MobileNo, out string otp);
            string emailOtp = Otps.New(environment, input.Email, "REGEMAIL", R.RegistrationOtpMinutes);
            return Db.Set(Db.Row("result", "SUCCESS", "OTP", otp, "SMSMessage", sms, "MobileNo", input.MobileNo,
                "Msg", "OTP sent to your mobile number and e-mail", "EmailOTP", emailOtp));
        }

        /// <summary>Sends a new e-mail OTP (Type "Emailotp") or mobile OTP (any other Type).</summary>
        public DataSet MOBRegistationOTPEmail(string environment, MOBRegistationOTPInput input)
        {
            // Type is compared case-sensitively, so only the exact text "Emailotp" takes the
            // e-mail path. Any other value, null included, gets a mobile OTP.
            if (input.Type == "Emailotp")
                return Db.Set(Db.Row("result", "SUCCESS", "SMSMessage", "", "MobileNo", input.MobileNo ?? "", "Msg", "OTP sent to your e-mail",
                    "EmailOTP", Otps.New(environment, input.Email, "REGEMAIL", R.RegistrationOtpMinutes), "OTP", ""));
            string sms = R.MobileOtpSms(environment, input.MobileNo, out string otp);
            return Db.Set(Db.Row("result", "SUCCESS", "SMSMessage", sms, "MobileNo", input.MobileNo, "Msg", "OTP sent to your mobile number",
                "EmailOTP", "", "OTP", otp));
        }

        /// <summary>Checks the applicant's mobile and e-mail OTPs (and that neither is registered); uses them up when both are right.</summary>
        public DataTable MOBRegCheckInputs(string environment, MOBRegCheckInputs input)
        {
            string result = R.Registered(environment, input.MobileNo, input.Email);
            // The checks stop at the first problem. The mobile OTP is checked only when neither
            // value is registered, and the e-mail OTP only when the mobile one passed. A skipped
            // check leaves its text empty.
            string mobile = result == null ? R.CheckOtp(environment, input.MobileNo, "REGMOBILE", input.MobileOTP, "Mobile") : "";
            string email = result == null && mobile == "" ? R.CheckOtp(environment, input.Email, "REGEMAIL", input.EmailOTP, "E-mail") : "";
            // For example, registered null, mobile "" and email "E-mail OTP expired" give that
            // e-mail text as the result. Only when all three are empty or null is the result
            // SUCCESS.
            result = result ?? (mobile != "" ? mobile : email != "" ? email : "SUCCESS");
            // Marking every unused OTP of both purposes as used stops a passed pair from being
            // accepted a second time.
            if (result == "SUCCESS")
                Db.Execute(environment,
                    "UPDATE Otps SET Used = 1 WHERE Used = 0 AND ((UserId = @mobile AND Purpose = 'REGMOBILE') OR (UserId = @email AND Purpose = 'REGEMAIL'))",
                    "@mobile", input.MobileNo, "@email", input.Email);
            // CheckOtp ends its text in "expired" only for a code that matched but ran out, so an
            // invalid code leaves its flag at 0.
            return Db.Row("result", result, "MOBILEOTPExpired", mobile.EndsWith("expired") ? "1" : "0",
                "EMAILOTPExpired", email.EndsWith("expired") ? "1" : "0", "MailingDispatch", input.MailingDispatch ?? "");
        }

        /// <summary>
        /// Decodes the encrypted parameter into the same input type and runs the plain check.
        /// </summary>
        public DataTable CheckAvailStock(string environment, EncParam encInfo) =>
            MobCheckAvailStock(environment, Util.GetObject<MobCheckAvailStock>(encInfo));

        /// <summary>One row per item: price, taxes and whether the store has the quantity (Qty - BlockedQty) free.</summary>
        public DataTable MobCheckAvailStock(string environment, MobCheckAvailStock input)
        {
            // Reads without a transaction or row locks, so the answer can change by the time stock
            // is blocked.
            using (var connection = Db.Open(environment))
                return R.StockRows(connection, null, R.StoreOf(environment, input), input.Pincode, input.Items, false);
        }

        /// <summary>A temporary order (Status TEMP) of the items at the store's prices, to be blocked by BlockAvailStockTemp.</summary>
        public DataTable GenerateOrderTemp(string environment, EncParam encInfo)
        {
            var input = Util.GetObject<MobCheckAvailStock>(encInfo);
            int store = R.StoreOf(environment, input);
            using (var connection = Db.Open(environment))
            using (var tx = connection.BeginTransaction())
            {
                // Rows are read without locks. Only an unknown product or a bad quantity stops the
                // order here, and a short stock is left for the block step to catch.
                var rows = R.StockRows(connection, tx, store, input.Pincode, input.Items, false);
                var wrong = rows.Rows.Cast<DataRow>().FirstOrDefault(r => (string)r["msg"] == "Unknown product" || (string)r["msg"] == "Invalid quantity");
                // An empty item list gives a table with no rows and the answer "No items".
                // Returning before Commit leaves the transaction to roll back when it is disposed.
                if (rows.Rows.Count == 0 || wrong != null)
                    return Db.Row("result", "FAILED", "OrderNo", "", "msg", wrong == null ? "No items" : (string)wrong["msg"]);
                // The bill is the sum of each line's price times quantity. For example, lines of
                // 118.00 and 59.00 give 177.00, which is also stored as the balance still to pay.
                decimal amount = rows.Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["netAmt"]));
                decimal cc = rows.Rows.Cast<DataRow>().Sum(r => Convert.ToDecimal(r["invoiceCCtotal"]));
                // The row is first stored under a unique placeholder number, then renamed from its
                // own auto-increment BillID: BillID 42 gives TMP0000042. MarkFailed tells
                // temporary orders apart by this TMP prefix.
                R.Exec(connection, tx,
                    @"INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, BillAmount, BalPmtAmt, TotalCC, Status)
                      VALUES (CONCAT('T', UUID_SHORT()), @fbo, @fbo, @store, @amount, @amount, @cc, 'TEMP');
                      UPDATE Orders SET OrderNo = CONCAT('TMP', LPAD(BillID, 7, '0')) WHERE BillID = LAST_INSERT_ID()",
                    "@fbo", input.FBONo ?? "", "@store", store, "@amount", amount, "@cc", cc);
                // LAST_INSERT_ID is kept per connection, so this reads back the order inserted
                // just above on this connection.
                string orderNo = Convert.ToString(Db.Command(connection, tx, "SELECT OrderNo FROM Orders WHERE BillID = LAST_INSERT_ID()").ExecuteScalar());
                // Lines keep the input order, and repeated items of one product stay separate
                // lines.
                foreach (DataRow r in rows.Rows)
                    R.Exec(connection, tx, "INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES (@order, @product, @qty, @price, @amount, @cc)",
                        "@order", orderNo, "@product", r["productId"], "@qty", r["saleQty"], "@price", r["whpPrice"], "@amount", r["netAmt"], "@cc", r["invoiceCCtotal"]);
                // The order and its lines commit together, and no stock is blocked yet.
                tx.Commit();
                return Db.Row("result", "SUCCESS", "OrderNo", orderNo, "BillAmount", amount, "TotalCC", cc, "msg", "Order created");
            }
        }

        public DataTable BlockAvailStock(string environment, EncParam encInfo) =>
            MobBlockAvailStock(environment, Util.GetObject<MobCheckAvailStock>(encInfo));

        /// <summary>
        /// Blocks straight from the input items with no order attached, so a success changes only
        /// stock.
        /// </summary>
        public DataTable MobBlockAvailStock(string environment, MobCheckAvailStock input) =>
            R.Block(environment, R.StoreOf(environment, input), input.Pincode, input.Items, null);

        /// <summary>Blocks the stock of a temporary order's lines; the order then waits for payment (PENDING).</summary>
        public DataTable BlockAvailStockTemp(string environment, EncParam encInfo)
        {
            var input = Util.GetObject<MobCheckAvailStock>(encInfo);
            // Only an order still in TEMP qualifies. An order already blocked (PENDING) or settled
            // gets "Order not found".
            var order = Db.Table(environment, "SELECT StoreId FROM Orders WHERE OrderNo = @order AND Status = 'TEMP'", "@order", input.OrderNo ?? "");
            if (order.Rows.Count == 0)
                return Db.Row("result", "FAILED", "msg", "Order not found");
            // The quantities to block come from the stored lines, not from the input, so they
            // match what the order was priced at.
            var items = Db.Table(environment, "SELECT ProductId, Qty FROM OrderLines WHERE OrderNo = @order", "@order", input.OrderNo).Rows
                .Cast<DataRow>().Select(r => new StockItem { ProductId = Convert.ToInt32(r["ProductId"]), Qty = Convert.ToInt32(r["Qty"]) }).ToList();
            // Passing the order number lets Block move the order to PENDING in the same
            // transaction as the stock change.
            return R.Block(environment, Convert.ToInt32(order.Rows[0]["StoreId"]), input.Pincode, items, input.OrderNo);
        }

        /// <summary>The accepted proofs of address.</summary>
        public DataTable GetAddressProof(string environment, GetAddressProofinput input) =>
            Db.Table(environment, R.ProofSql("Address"));

        /// <summary>Records the KYC documents (already saved under the names in the input); the member's KYC then waits for checking.</summary>
        public DataTable GetMobFBOKYC(string environment, GetMobFBOKYCIN input)
        {
            // An unknown FBO number stops the method before any document is written.
            if (Db.Scalar(environment, "SELECT FBONo FROM Members WHERE FBONo = @fbo", "@fbo", input.FBOID ?? "") == null)
                return Db.Row("result", "FAILED", "Msg", "Invalid FBO number");
            // Each entry holds the KYC type id (1 address, 2 age, 3 scan copy), the proof id, the
            // front file and the back file. The scan copy has no proof id and no back file.
            var documents = new[]
            {
                new object[] { 1, input.AddressProofId, input.ImageAddressAliasName, input.ImageAddressAliasNameback },
                new object[] { 2, input.AgeProofId, input.ImageAgeAliasName, input.ImageAgeAliasNameback },
                new object[] { 3, null, input.Imagescancopy, "" }
            };
            int saved = 0;
            // Only entries with a front file name are stored. REPLACE overwrites a row that shares
            // a unique key, and StatusId 1 sets that item back to Submitted.
            foreach (var d in documents.Where(d => !string.IsNullOrEmpty((string)d[2])))
                saved += Db.Execute(environment,
                    "REPLACE INTO KYCDocuments (FBONo, TypeId, ProofId, FrontFile, BackFile, StatusId) VALUES (@fbo, @type, @proof, @front, @back, 1)",
                    "@fbo", input.FBOID, "@type", d[0], "@proof", string.IsNullOrEmpty((string)d[1]) ? null : d[1], "@front", d[2], "@back", d[3] ?? "");
            // saved counts affected rows, not documents, so it only tells whether anything was
            // written.
            if (saved == 0)
                return Db.Row("result", "FAILED", "Msg", "No KYC document received");
            // The member's status changes only after at least one document row was written.
            Db.Execute(environment, "UPDATE Members SET KYCStatus = 'Submitted' WHERE FBONo = @fbo", "@fbo", input.FBOID);
            return Db.Row("result", "SUCCESS", "Msg", "KYC documents uploaded successfully");
        }

        /// <summary>
        /// Several post offices can share one pin code, so this can return several rows, ordered by
        /// post office name.
        /// </summary>
        public DataTable Getstatecitypostal(string environment, GetstatecitypostalIn input) =>
            Db.Table(environment,
                @"SELECT s.StateName, c.CityName, p.PostOffice AS PostalName FROM Pincodes p
                  JOIN Cities c ON c.CityId = p.CityId JOIN States s ON s.StateId = p.StateId
                  WHERE p.Pincode = @pincode ORDER BY p.PostOffice",
                "@pincode", input.Pincode ?? "");

        /// <summary>Proofs of address, proofs of age, and the state of each KYC item of the member.</summary>
        public DataSet MOBGetAddressAgeProof(string environment, MOBGetAddressAgeProof input) =>
            Db.DataSet(environment, R.ProofSql("Address") + R.ProofSql("Age") +
                @"SELECT 'SUCCESS' AS Result, t.TypeName AS Msg, t.TypeId, COALESCE(ks.Name, 'Not Submitted') AS KYCItemStatus,
                         COALESCE(k.StatusId, 0) AS KYCItemStatusId, m.KYCStatus, COALESCE(k.Remarks, '') AS Remarks, t.TypeName
                  FROM Members m
                  JOIN (SELECT 1 AS TypeId, 'Address Proof' AS TypeName UNION ALL SELECT 2, 'Age Proof' UNION ALL SELECT 3, 'Scan Copy') t
                  LEFT JOIN KYCDocuments k ON k.FBONo = m.FBONo AND k.TypeId = t.TypeId
                  LEFT JOIN (SELECT 1 AS Id, 'Submitted' AS Name UNION ALL SELECT 2, 'Approved' UNION ALL SELECT 3, 'Rejected') ks ON ks.Id = k.StatusId
                  WHERE m.FBONo = @fbo ORDER BY t.TypeId",
                "@fbo", input.FBONo ?? "");

        /// <summary>
        /// Returns one row per term, in TermsId order.
        /// </summary>
        public DataTable MObAleoStrPolicie(string environment) =>
            Db.Table(environment, "SELECT PolicyDescription FROM JoiningTerms ORDER BY TermsId");

        public DataTable MobSecuAnswer(string environment, MobSecuAnswer input)
        {
            var rows = Db.Table(environment,
                "SELECT 'SUCCESS' AS result, QuestionId, Question, Answer FROM MemberSecurityAnswers WHERE FBONo = @fbo", "@fbo", input.FBONo ?? "");
            // The fallback row has the same columns with empty values, so callers read one shape
            // either way, and its result column carries the reason.
            return rows.Rows.Count > 0 ? rows : Db.Row("result", "No security question found", "QuestionId", "", "Question", "", "Answer", "");
        }

        /// <summary>
        /// Zero affected rows gives FAILED.
        /// </summary>
        public DataTable MobUpdateProfilePic(string environment, MobProfilePic input) =>
            Db.Execute(environment, "UPDATE Members SET ProfilePic = @pic WHERE FBONo = @fbo", "@pic", input.ImageData, "@fbo", input.FBONo) > 0
                ? Db.Row("Result", "SUCCESS", "Message", "Profile picture updated")
                : Db.Row("Result", "FAILED", "Message", "Invalid FBO number");

        /// <summary>Stores the user's app-notification setting.</summary>
        public DataTable MobUpdateAppNot(string environment, CustLogin_Input input)
        {
            // The user id must match a member's FBO number before the setting is stored.
            if (Db.Scalar(environment, "SELECT FBONo FROM Members WHERE FBONo = @user", "@user", input.UserId) == null)
                return Db.Row("Result", "FAILED", "Msg", "Invalid user");
            // REPLACE writes the value whether or not a row exists, and a null setting is stored
            // as an empty string.
            Db.Execute(environment, "REPLACE INTO AppNotifications (UserId, AppNotification) VALUES (@user, @value)",
                "@user", input.UserId, "@value", input.AppNotification ?? "");
            return Db.Row("Result", "SUCCESS", "Msg", "App notification updated");
        }

        /// <summary>Ends the user's app session on the device.</summary>
        public DataTable MobCustLogout(string environment, MobCustLogoutIn input) =>
            Db.Execute(environment, "UPDATE UserSessions SET IsActive = 0 WHERE UserId = @user AND IpAddress = @device AND LoginAs = @loginAs AND IsActive = 1",
                "@user", input.UserId ?? "", "@device", input.DeviceId ?? "", "@loginAs", input.LoginAs) > 0
                ? Db.Row("Result", "SUCCESS", "Msg", "Logged out successfully")
                : Db.Row("Result", "FAILED", "Msg", "No active session");
    }

    /// <summary>Helpers of the registration, stock and KYC methods of CommonService.</summary>
    static class RegistrationHelpers
    {
        /// <summary>
        /// Used both as the lifetime of each registration OTP and in the SMS text, so the two
        /// always agree.
        /// </summary>
        internal const int RegistrationOtpMinutes = 10;

        /// <summary>
        /// Gives the reason text, or null when neither value belongs to any member.
        /// </summary>
        internal static string Registered(string environment, string mobile, string email)
        {
            // The <> '' guards make an empty or null value match nothing, so a blank e-mail never
            // counts as registered.
            var row = Db.Table(environment,
                "SELECT (SELECT COUNT(*) FROM Members WHERE @mobile <> '' AND Mobile1 = @mobile) AS Mobiles, (SELECT COUNT(*) FROM Members WHERE @email <> '' AND Email = @email) AS Emails",
                "@mobile", mobile ?? "", "@email", email ?? "").Rows[0];
            // When both are taken, the registered mobile is reported rather than the e-mail.
            return Convert.ToInt32(row["Mobiles"]) > 0 ? "Mobile number already registered"
                : Convert.ToInt32(row["Emails"]) > 0 ? "E-mail already registered" : null;
        }

        /// <summary>
        /// Returns the SMS text and passes the code back through otp, so callers can put both in
        /// their answers.
        /// </summary>
        internal static string MobileOtpSms(string environment, string mobile, out string otp)
        {
            otp = Otps.New(environment, mobile, "REGMOBILE", RegistrationOtpMinutes);
            string sms = otp + " is your OTP for FBO registration. It is valid for " + RegistrationOtpMinutes + " minutes.";
            SmsGateway.Send(mobile, sms);
            return sms;
        }

        /// <summary>"" when the OTP is the user's current one; otherwise why not.</summary>
        internal static string CheckOtp(string environment, string userId, string purpose, string otp, string what)
        {
            // Only the newest unused code for this user and purpose counts. An older code sent
            // before it fails as invalid even if it has not expired.
            var rows = Db.Table(environment,
                "SELECT Otp, ExpiresOn < NOW() AS Expired FROM Otps WHERE UserId = @user AND Purpose = @purpose AND Used = 0 ORDER BY Id DESC LIMIT 1",
                "@user", userId ?? "", "@purpose", purpose).Rows;
            // A wrong code is reported as invalid before expiry is looked at, so "expired" always
            // means the code matched.
            if (rows.Count == 0 || Convert.ToString(rows[0]["Otp"]) != otp) return "Invalid " + what + " OTP";
            return Convert.ToInt32(rows[0]["Expired"]) == 1 ? what + " OTP expired" : "";
        }

        /// <summary>Blocks every item's quantity, or none of them when one is short (also when lines of one product add up past its stock).</summary>
        internal static DataTable Block(string environment, int store, string pincode, List<StockItem> items, string tempOrderNo)
        {
            // Reading with locks and updating in one transaction stops the free stock from
            // changing between the check and the block.
            using (var connection = Db.Open(environment))
            using (var tx = connection.BeginTransaction())
            {
                var rows = StockRows(connection, tx, store, pincode, items, true);
                // An empty row set makes all false, so nothing is blocked and the transaction
                // rolls back.
                bool all = rows.Rows.Count > 0 && rows.Rows.Cast<DataRow>().All(r => (string)r["result"] == "SUCCESS");
                // The guard in the UPDATE catches repeated lines of one product, which each read
                // the same free quantity. For example, with 5 free and two lines of 3, both rows
                // read SUCCESS. The first update leaves 2 free and the second matches no row, so
                // that line fails and all becomes false. The remaining updates are then skipped.
                foreach (DataRow r in rows.Rows)
                    if (all && Exec(connection, tx,
                            "UPDATE Stock SET BlockedQty = BlockedQty + @qty WHERE StoreId = @store AND ProductId = @product AND Qty - BlockedQty >= @qty",
                            "@qty", r["saleQty"], "@store", store, "@product", r["productId"]) == 0)
                    {
                        all = false;
                        r["result"] = "FAILED";
                        r["msg"] = "Not enough stock for all the lines of this product";
                    }
                // This second pass rewrites each row from the final outcome. On success, availQty
                // drops by the line's own quantity. On failure, every row becomes FAILED, and
                // lines that were fine say that another item was short.
                foreach (DataRow r in rows.Rows)
                {
                    if (all)
                    {
                        r["availQty"] = Convert.ToInt64(r["availQty"]) - Convert.ToInt64(r["saleQty"]);
                        r["msg"] = "Stock blocked";
                    }
                    else
                    {
                        if ((string)r["result"] == "SUCCESS") r["msg"] = "Not blocked: another item is short";
                        r["result"] = "FAILED";
                    }
                }
                if (all && tempOrderNo != null)
                    Exec(connection, tx, "UPDATE Orders SET Status = 'PENDING' WHERE OrderNo = @order", "@order", tempOrderNo);
                // Rollback undoes any updates made before a line failed, so a failed block leaves
                // stock as it was.
                if (all) tx.Commit(); else tx.Rollback();
                return rows;
            }
        }

        /// <summary>The store asked for, else the member's own store.</summary>
        internal static int StoreOf(string environment, MobCheckAvailStock input) =>
            int.TryParse(input.StoreId, out int store) ? store
                : Convert.ToInt32(Db.Scalar(environment, "SELECT StoreId FROM Members WHERE FBONo = @fbo", "@fbo", input.FBONo ?? "") ?? 0);

        /// <summary>Prices include 18% GST (CGST 9% + SGST 9%).</summary>
        internal static DataTable StockRows(MySqlConnection connection, MySqlTransaction tx, int store, string pincode, List<StockItem> items, bool lockStock)
        {
            // Parameters go as name, value pairs, and every item adds its own @p and @q pair.
            var parameters = new List<object> { "@store", store, "@pincode", pincode ?? "" };
            var lines = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                // Each item becomes one SELECT row of a derived table, and Sno keeps the input
                // order for the ORDER BY. For example, two items give SELECT 0 … UNION ALL SELECT
                // 1 ….
                lines.Add("SELECT " + i + " AS Sno, @p" + i + " AS ProductId, @q" + i + " AS Qty");
                parameters.AddRange(new object[] { "@p" + i, items[i].ProductId, "@q" + i, items[i].Qty });
            }
            // With no items there is nothing to query, so an empty table with no columns is
            // returned.
            if (lines.Count == 0) return new DataTable();
            // Products join only when active, so an unknown or inactive product has a null
            // productName and 0 free stock. result is SUCCESS only for a known product with a
            // positive quantity that the free stock covers. Prices are treated as tax-inclusive:
            // netAmt 118.00 gives grossAmt 100.00 and gstAmt 18.00, and MRP 200 with price 150
            // gives discountPer 25.00. With lockStock, the selected rows stay locked until the
            // transaction ends.
            var command = Db.Command(connection, tx,
                @"SELECT x.*, CASE WHEN productName IS NOT NULL AND saleQty > 0 AND availQty >= saleQty THEN 'SUCCESS' ELSE 'FAILED' END AS result,
                         CASE WHEN productName IS NULL THEN 'Unknown product' WHEN saleQty <= 0 THEN 'Invalid quantity'
                              WHEN availQty >= saleQty THEN 'Available' ELSE CONCAT('Only ', availQty, ' in stock') END AS msg,
                         CASE WHEN availQty >= saleQty THEN 'AVAILABLE' ELSE 'OUT OF STOCK' END AS saleStatus,
                         ROUND(netAmt * 100 / 118, 2) AS grossAmt, netAmt - ROUND(netAmt * 100 / 118, 2) AS gstAmt, netAmt AS finalNetAmt
                  FROM (SELECT @pincode AS pincode, '1' AS delvid, i.ProductId AS buyProductID, i.ProductId AS productId,
                         p.DisplayName AS productName, p.MasterSKU AS actualproductSKUNo, p.MasterSKU AS productSKUNo, p.ProductId AS skuId,
                         st.StoreName AS baseBranch, @store AS branchID, p.CaseCreditsPerUnit AS caseCreditsPerUnit,
                         COALESCE(s.Qty - s.BlockedQty, 0) AS availQty, i.Qty AS saleQty, 0 AS prdUsedQty, 0 AS prdSaleLimit,
                         p.MRP AS ncpmrp, p.Price AS whpPrice, p.MRP * i.Qty AS totalMRP, ROUND((p.MRP - p.Price) * 100 / p.MRP, 2) AS discountPer,
                         (p.MRP - p.Price) * i.Qty AS discountAmt, 9 AS cgstPer, 9 AS sgstPer, 0 AS igstPer, p.Price * i.Qty AS netAmt,
                         p.CaseCreditsPerUnit * i.Qty AS invoiceCCtotal, 0 AS deliveryCharges, UUID() AS aS_NEWGUID, '0' AS sales_NCPFlag,
                         '1' AS deliveryTypeID, '0.00' AS invoiceMinValue, '0.00' AS bulkPurchaseApprovedBy, '0.00' AS bulkPurchaseCCLimitPM,
                         '0.00' AS maximumCCAllowedPM, '0.00' AS currentMonthCCs, p.ProductTypeName AS prdType, p.ImgUrl AS imgUrl,
                         p.ProductTypeName AS posProductType, '' AS posProductOfferName, '0' AS isSaleLimit, '0' AS offerGen,
                         '' AS offerItemSno, '' AS offerTypeID, '0' AS offerDiscountPer, '0' AS offerDiscountAmt, '1' AS isCart,
                         '' AS ActualOfferName, '' AS pgName, 'Veg' AS IsSaleVegType, '' AS ASHSNCode, '0' AS MBLFBOOfferGen,
                         '0' AS MaxOrdLmt, '' AS MaxOrdLmtMsg, '' AS DeliveryChargeName, '0' AS AddDeliveryCharges, 'HOME' AS Delv_Type,
                         0 AS CESSPer, 0 AS CESSAmt, i.Sno
                        FROM (" + string.Join(" UNION ALL ", lines) + @") i
                        LEFT JOIN Products p ON p.ProductId = i.ProductId AND p.IsActive = 1
                        LEFT JOIN Stock s ON s.StoreId = @store AND s.ProductId = i.ProductId
                        LEFT JOIN Stores st ON st.StoreId = @store) x
                  ORDER BY Sno" + (lockStock ? " FOR UPDATE" : ""), parameters.ToArray());
            var table = new DataTable();
            using (var adapter = new MySqlDataAdapter(command)) adapter.Fill(table);
            // Sno is used only to order the rows, so it is dropped before the table is returned.
            table.Columns.Remove("Sno");
            // Columns are made writable because Block rewrites result, msg and availQty in place.
            foreach (DataColumn column in table.Columns) column.ReadOnly = false;
            return table;
        }

        /// <summary>
        /// Proof types marked Both appear in both the address and age lists. The trailing semicolon
        /// lets these be joined into one batch, and the id column is named AddressProofId for
        /// either type.
        /// </summary>
        internal static string ProofSql(string type) =>
            "SELECT ProofId AS AddressProofId, Name, Type FROM ProofTypes WHERE Type IN ('" + type + "', 'Both') ORDER BY ProofId;";

        /// <summary>
        /// Returns the affected row count, which Block reads as 0 to detect a guarded update that
        /// failed.
        /// </summary>
        internal static int Exec(MySqlConnection connection, MySqlTransaction tx, string sql, params object[] parameters) =>
            Db.Command(connection, tx, sql, parameters).ExecuteNonQuery();
    }
}
