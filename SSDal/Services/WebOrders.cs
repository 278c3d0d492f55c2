using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using Newtonsoft.Json;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>Places a web order: checks the stock of the store, the wallet balance and the wallet OTP, stores the order with its lines
        /// and wallet use (an order with nothing left to pay is paid at once). Answers the order row (Tables[0]), the first
        /// line's product type (Tables[1]) and the invoices (Tables[2]); a refused order gives one row with Status FAILED.</summary>
        public DataSet GenerateOrder(string environment, EncParam encInfo)
        {
            var order = Util.GetObject<WebOrderIn>(encInfo);
            string orderNo;
            decimal balPmtAmt;
            // Every early return inside this block disposes the transaction uncommitted, which
            // rolls back the stock already taken for earlier lines.
            using (var connection = Db.Open(environment))
            using (var tx = connection.BeginTransaction())
            {
                // Locking the member's row keeps two orders of one member from spending the same wallet balance.
                var member = Row(connection, tx, "SELECT StoreId, PGType FROM Members WHERE FBONo = @f FOR UPDATE", "@f", order.FBONo);
                if (member == null)
                    return OrderFailed("Member not found");
                // An empty order is refused before any stock is touched.
                if (order.Items.Count == 0)
                    return OrderFailed("The order has no items");
                // The store named in the order wins when positive. Otherwise the member's store is
                // used, and 0 when that is null.
                int storeId = order.StoreId > 0 ? order.StoreId : member["StoreId"] == DBNull.Value ? 0 : Convert.ToInt32(member["StoreId"]);

                decimal billAmount = 0, totalCC = 0;
                var lines = new List<object[]>();
                foreach (var item in order.Items)
                {
                    var product = Row(connection, tx, "SELECT DisplayName, Price, CaseCreditsPerUnit FROM Products WHERE ProductId = @p AND IsActive = 1",
                        "@p", item.ProductId);
                    if (product == null)
                        return OrderFailed("Product " + item.ProductId + " not found");
                    // This check must come before the stock update. With a negative quantity the
                    // guarded UPDATE would pass and add stock instead of taking it.
                    if (item.Qty <= 0)
                        return OrderFailed("Invalid quantity for " + product["DisplayName"]);
                    // Checks and takes stock in one statement. It only succeeds when available
                    // stock (Qty minus BlockedQty) covers the quantity. Zero rows means the stock
                    // is short or the store has no row for the product. A product listed twice is
                    // checked the second time against what the first line left.
                    if (Db.Command(connection, tx, "UPDATE Stock SET Qty = Qty - @q WHERE StoreId = @s AND ProductId = @p AND Qty - BlockedQty >= @q",
                            "@q", item.Qty, "@s", storeId, "@p", item.ProductId).ExecuteNonQuery() == 0)
                        return OrderFailed(product["DisplayName"] + " is out of stock for the quantity ordered");
                    // Case credits scale with quantity: 2 per unit at qty 3 gives 6.
                    decimal price = Convert.ToDecimal(product["Price"]), cc = Convert.ToDecimal(product["CaseCreditsPerUnit"]) * item.Qty;
                    billAmount += price * item.Qty;
                    totalCC += cc;
                    // The element order (ProductId, Qty, Price, Amount, CC) is read by index when
                    // the lines are inserted.
                    lines.Add(new object[] { item.ProductId, item.Qty, price, price * item.Qty, cc });
                }

                // The wallet use is clamped to 0..billAmount. On a bill of 750, a request of 1000
                // uses 750 and a request of -50 uses 0, so balPmtAmt is never negative.
                decimal walAmt = Math.Min(Math.Max(order.WalAmt, 0), billAmount);
                // The balance is read inside the transaction, after the member row is locked.
                if (walAmt > MobileOrdersSql.WalletBalance(connection, tx, order.FBONo))
                    return OrderFailed("Insufficient wallet balance");
                // The OTP is only needed, and only consumed, when the wallet pays part of the
                // order.
                if (walAmt > 0 && !MobileOrdersSql.UseWalletOtp(connection, tx, order.FBONo, order.OTP))
                    return OrderFailed("Invalid or expired wallet OTP");
                balPmtAmt = billAmount - walAmt;

                // The row goes in under a temporary number unique to this connection, because the
                // real number needs BillID. POS orders get no ShipID. Otherwise a ShipID of 0
                // falls back to the member's default active address. An order with nothing left to
                // pay gets MopType and PGType "0"; otherwise PGType is the one given, or the
                // member's.
                Db.Command(connection, tx,
                    @"INSERT INTO Orders (OrderNo, FBONo, CustID, StoreId, ShipID, BillAmount, WalAmt, BalPmtAmt, TotalCC, MopType, PGType, POS)
                      VALUES (CONCAT('TMP', CONNECTION_ID()), @f, @f, @store,
                              IF(@pos > 0, NULL, COALESCE(NULLIF(@ship, 0), (SELECT ShipID FROM ShippingAddresses WHERE FBONo = @f AND IsDefault = 1 AND IsActive = 1 LIMIT 1))),
                              @bill, @wal, @bal, @cc, @mop, @pg, @pos)",
                    "@f", order.FBONo, "@store", storeId, "@ship", order.ShipID, "@bill", billAmount, "@wal", walAmt, "@bal", balPmtAmt,
                    "@cc", totalCC, "@mop", balPmtAmt == 0 ? "0" : "1",
                    "@pg", balPmtAmt == 0 ? "0" : string.IsNullOrEmpty(order.PGType) ? Convert.ToString(member["PGType"]) : order.PGType,
                    "@pos", order.POS).ExecuteNonQuery();
                // LAST_INSERT_ID is per connection, so this targets the row just inserted. BillID
                // 42 becomes WEB0000042. The UPDATE yields no result set, so the scalar is the
                // SELECT's OrderNo.
                orderNo = Convert.ToString(Db.Command(connection, tx,
                    "UPDATE Orders SET OrderNo = CONCAT('WEB', LPAD(BillID, 7, '0')) WHERE BillID = LAST_INSERT_ID(); SELECT OrderNo FROM Orders WHERE BillID = LAST_INSERT_ID()")
                    .ExecuteScalar());
                // The lines need the final order number, so they are written only after it is set.
                foreach (var line in lines)
                    Db.Command(connection, tx, "INSERT INTO OrderLines (OrderNo, ProductId, Qty, Price, Amount, CC) VALUES (@o, @p, @q, @price, @amount, @cc)",
                        "@o", orderNo, "@p", line[0], "@q", line[1], "@price", line[2], "@amount", line[3], "@cc", line[4]).ExecuteNonQuery();
                // The wallet debit is stored as a negative amount so that balances are plain sums
                // of Amount.
                if (walAmt > 0)
                    Db.Command(connection, tx, "INSERT INTO WalletTransactions (FBONo, Amount, Kind, Reference) VALUES (@f, @amount, 'ORDER', @o)",
                        "@f", order.FBONo, "@amount", -walAmt, "@o", orderNo).ExecuteNonQuery();
                tx.Commit();
            }
            // Runs after commit and outside the transaction, so a refused order never reaches it.
            if (balPmtAmt == 0)
                Orders.MarkPaid(environment, orderNo);

            // Read after MarkPaid so that Msg reflects the PAID status. Address is the store's for
            // POS orders and the shipping residence otherwise.
            return Db.DataSet(environment,
                @"SELECT 'SUCCESS' AS Status, IF(o.Status = 'PAID', 'Order placed and paid', 'Order placed, awaiting payment') AS Msg,
                         o.BillID, o.OrderNo, o.BalPmtAmt, o.OrderDate, o.MopType, o.CustID, o.FBONo, o.PGType, o.POS,
                         m.Mobile1 AS PGMobile, m.Email AS EMail, CONCAT(m.FirstName, ' ', m.LastName) AS FBOName, o.BillAmount,
                         COALESCE(IF(o.POS > 0, st.Address, s.Residence), '') AS Address, o.WalAmt,
                         (SELECT COALESCE(SUM(Amount), 0) FROM WalletTransactions w WHERE w.FBONo = o.FBONo AND w.Status = 'DONE') AS NewWalletBalance,
                         @otp AS OTP
                  FROM Orders o JOIN Members m ON m.FBONo = o.FBONo
                  LEFT JOIN Stores st ON st.StoreId = o.StoreId LEFT JOIN ShippingAddresses s ON s.ShipID = o.ShipID
                  WHERE o.OrderNo = @o;
                  SELECT p.ProductTypeName FROM OrderLines l JOIN Products p ON p.ProductId = l.ProductId WHERE l.OrderNo = @o ORDER BY l.Id LIMIT 1;
                  SELECT InvNo, InvUrl, ReceiptNo FROM Invoices WHERE OrderNo = @o ORDER BY InvId;",
                "@o", orderNo, "@otp", order.OTP ?? "");
        }

        /// <summary>
        /// The columns mirror the first columns of the success row, so callers read Status and Msg
        /// by the same names. Only those two are filled; the rest are DBNull. A refusal has a
        /// single table, not three.
        /// </summary>
        static DataSet OrderFailed(string message)
        {
            var table = new DataTable();
            foreach (var column in new[] { "Status", "Msg", "BillID", "OrderNo", "BalPmtAmt", "OrderDate", "MopType", "CustID", "FBONo", "PGMobile", "EMail" })
                table.Columns.Add(column);
            table.Rows.Add("FAILED", message);
            return Db.Set(table);
        }

        /// <summary>
        /// Runs on the caller's transaction. It answers the first row, or null when there is none.
        /// </summary>
        static DataRow Row(MySqlConnection connection, MySqlTransaction tx, string sql, params object[] parameters)
        {
            var table = new DataTable();
            using (var reader = Db.Command(connection, tx, sql, parameters).ExecuteReader())
                table.Load(reader);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>The shop's filters as JSON: categories, tags, brands and the price range.</summary>
        public string Getfilters(string environment)
        {
            // Each parent is followed by its children: rows group on the parent's id, the parent
            // row sorts first, then SortOrder.
            var ds = Db.DataSet(environment,
                @"SELECT CategoryId, CategoryName, ParentId FROM Categories ORDER BY COALESCE(ParentId, CategoryId), ParentId IS NOT NULL, SortOrder;
                  SELECT DISTINCT Tag FROM Products WHERE IsActive = 1 AND Tag <> '' ORDER BY Tag;
                  SELECT DISTINCT TradeMarks FROM Products WHERE IsActive = 1 AND TradeMarks <> '' ORDER BY TradeMarks;
                  SELECT MIN(MRP) AS MinPrice, MAX(MRP) AS MaxPrice FROM Products WHERE IsActive = 1;");
            // The names are given by position, so they must follow the order of the four queries.
            // They become the keys of the JSON object.
            string[] names = { "Categories", "Tags", "Brands", "PriceRange" };
            for (int i = 0; i < names.Length; i++)
                ds.Tables[i].TableName = names[i];
            return JsonConvert.SerializeObject(ds);
        }

        /// <summary>The member's active shipping addresses, the default first.</summary>
        public DataTable GetShippingDetails(string environment, EncParam encInfo) =>
            Db.Table(environment,
                @"SELECT s.ShipID, s.Name, s.Residence, s.MobileNo, s.Mobile2, s.Email, st.StateId, st.StateName, c.CityId, c.CityName,
                         p.PinId AS PINID, p.Pincode, p.PinId AS PostOfficeId, p.PostOffice, s.GSTIN, s.IsDefault
                  FROM ShippingAddresses s LEFT JOIN Pincodes p ON p.PinId = s.PinId LEFT JOIN Cities c ON c.CityId = p.CityId
                  LEFT JOIN States st ON st.StateId = p.StateId
                  WHERE s.FBONo = @f AND s.IsActive = 1 ORDER BY s.IsDefault DESC, s.ShipID",
                "@f", Util.GetObject<FBODetailsIn>(encInfo).FBONo);

        /// <summary>The banners shown today on a page (all pages when none is named).</summary>
        public DataTable GetBannerDisplay(string environment, EncParam encInfo) =>
            Db.Table(environment,
                @"SELECT BannerId, Page, Title, BannerImage, LinkUrl FROM WebBanners
                  WHERE IsActive = 1 AND (@page = '' OR Page = @page) AND CURDATE() BETWEEN FromDate AND ToDate ORDER BY Page, SortOrder",
                "@page", Util.GetObject<FBODetailsIn>(encInfo).Page ?? "");

        // Reviews live in ProductReviews (the app's review table, one per member and product), read with the app's review input.
        const string ReviewList =
            @"SELECT r.ReviewId, r.ProductId, r.FBONo, CONCAT(m.FirstName, ' ', m.LastName) AS Name, r.Ratings, r.Reviews, r.Comments, r.ReviewDate
              FROM ProductReviews r JOIN Members m ON m.FBONo = r.FBONo WHERE r.ProductId = @p ORDER BY r.ReviewDate DESC, r.ReviewId DESC";

        /// <summary>Stores a member's review of a product (a rating of 1 to 5 from a known member on a known product; a second
        /// review replaces the first) and answers the product's reviews, newest first.</summary>
        public DataTable SOLSANIXReviewDetails(string environment, EncParam encInfo)
        {
            var review = Util.GetObject<MobFLPReviewinput>(encInfo);
            // A rating outside 1..5, including an unset 0, stores nothing but still answers the
            // list. The INSERT…SELECT writes nothing when the product or the member is unknown. A
            // repeat also refreshes ReviewDate.
            if (review.Ratings >= 1 && review.Ratings <= 5)
                Db.Execute(environment,
                    @"INSERT INTO ProductReviews (ProductId, FBONo, Ratings, Reviews, Comments)
                      SELECT p.ProductId, m.FBONo, @rating, @reviews, @comments FROM Products p JOIN Members m ON m.FBONo = @f WHERE p.ProductId = @p
                      ON DUPLICATE KEY UPDATE Ratings = VALUES(Ratings), Reviews = VALUES(Reviews), Comments = VALUES(Comments), ReviewDate = NOW()",
                    "@p", review.ProductId, "@f", review.FBONo, "@rating", review.Ratings, "@reviews", review.Reviews ?? "", "@comments", review.Comments ?? "");
            return Db.Table(environment, ReviewList, "@p", review.ProductId);
        }

        /// <summary>A product's review summary (Tables[0]) and its reviews (Tables[1]).</summary>
        public DataSet SOLSANIXGetReviewDetailsByID(string environment, EncParam encInfo) =>
            Db.DataSet(environment,
                @"SELECT p.ProductId, p.DisplayName, COUNT(r.ReviewId) AS ReviewCount, COALESCE(ROUND(AVG(r.Ratings), 1), 0) AS AvgRating
                  FROM Products p LEFT JOIN ProductReviews r ON r.ProductId = p.ProductId WHERE p.ProductId = @p GROUP BY p.ProductId, p.DisplayName;
                  " + ReviewList,
                "@p", Util.GetObject<MobRatingslistinput>(encInfo).ProductId);

        /// <summary>An invoice as printed: one row per order line with the invoice, member and delivery details.</summary>
        public DataTable GetFBOInvPrint(string environment, EncParam encInfo) =>
            Db.Table(environment,
                @"SELECT i.InvNo, i.InvDate, i.ReceiptNo, o.OrderNo, o.OrderDate, o.FBONo, CONCAT(m.FirstName, ' ', m.LastName) AS FBOName,
                         st.StoreName AS BranchName, COALESCE(IF(o.POS > 0, st.Address, s.Residence), '') AS Address,
                         p.MasterSKU, p.DisplayName, l.Qty, l.Price, l.Amount, l.CC, o.BillAmount, o.WalAmt, o.BalPmtAmt, i.NetAmt
                  FROM Invoices i JOIN Orders o ON o.OrderNo = i.OrderNo JOIN Members m ON m.FBONo = o.FBONo
                  JOIN OrderLines l ON l.OrderNo = o.OrderNo JOIN Products p ON p.ProductId = l.ProductId
                  LEFT JOIN Stores st ON st.StoreId = o.StoreId LEFT JOIN ShippingAddresses s ON s.ShipID = o.ShipID
                  WHERE i.InvNo = @inv ORDER BY l.Id",
                "@inv", Util.GetObject<FBODetailsIn>(encInfo).InvNo);

        /// <summary>The member's profile with address names and wallet balance.</summary>
        public DataTable getFBODetails(string environment, EncParam encInfo) =>
            Db.Table(environment,
                @"SELECT m.FBONo AS FBoId, m.FirstName, m.LastName, m.Email, m.Mobile1, m.Mobile2, m.Address1, m.Address2,
                         CONCAT_WS(', ', NULLIF(m.Address1, ''), NULLIF(m.Address2, ''), c.CityName, s.StateName, p.Pincode) AS FullAddress,
                         p.Pincode, c.CityId, c.CityName, s.StateId, s.StateName, co.CountryId, co.CountryName, m.PANNo,
                         m.AadharNo AS AAdharCardNo, m.KYCStatus, m.Level, DATE_FORMAT(m.DateOfBirth, '%d-%m-%Y') AS DateOfBirth,
                         DATE_FORMAT(m.DateOfJoin, '%d-%m-%Y') AS DateOfJoin, m.ProfilePic AS ProfPic,
                         (SELECT COALESCE(SUM(Amount), 0) FROM WalletTransactions w WHERE w.FBONo = m.FBONo AND w.Status = 'DONE') AS FBOAvalBal
                  FROM Members m LEFT JOIN Pincodes p ON p.PinId = m.PinId LEFT JOIN Cities c ON c.CityId = p.CityId
                  LEFT JOIN States s ON s.StateId = p.StateId LEFT JOIN Countries co ON co.CountryId = s.CountryId
                  WHERE m.FBONo = @f",
                "@f", Util.GetObject<FBODetailsIn>(encInfo).FBONo);

        /// <summary>Changes the contact details given (e-mail, second mobile, address, pin code); answers Status and Msg as JSON.</summary>
        public string UpdateFBODetails(string environment, EncParam encInfo)
        {
            var details = Util.GetObject<FBODetailsIn>(encInfo);
            // Stays null when no pin code is given, so COALESCE keeps the stored PinId.
            object pinId = null;
            // An unknown pin code refuses the whole update before anything is changed.
            if (!string.IsNullOrEmpty(details.Pincode) &&
                (pinId = Db.Scalar(environment, "SELECT PinId FROM Pincodes WHERE Pincode = @pin LIMIT 1", "@pin", details.Pincode)) == null)
                return JsonConvert.SerializeObject(new { Status = "FAILED", Msg = "Unknown pin code" });
            // A null field keeps its stored value. An empty string is not null and is stored as
            // given.
            int updated = Db.Execute(environment,
                @"UPDATE Members SET Email = COALESCE(@email, Email), Mobile2 = COALESCE(@mobile2, Mobile2), Address1 = COALESCE(@a1, Address1),
                         Address2 = COALESCE(@a2, Address2), PinId = COALESCE(@pin, PinId)
                  WHERE FBONo = @f",
                "@email", details.Email, "@mobile2", details.Mobile2, "@a1", details.Address1, "@a2", details.Address2, "@pin", pinId, "@f", details.FBONo);
            return JsonConvert.SerializeObject(updated > 0
                ? new { Status = "SUCCESS", Msg = "Details updated" }
                : new { Status = "FAILED", Msg = "Member not found" });
        }
    }
}
