/*
 * Builds the SQL and replies behind the mobile app's list screens: product lists with rating,
 * favourite flag and stock, category trees, a member's profile, invoices and orders, pin codes,
 * drop-downs, favourites, reviews, shipping addresses and sponsor checks. The static MobileLists
 * class holds query text and helpers that the CommonService methods reuse, so product,
 * sub-category and invoice queries are written once for both mobile and EncParam entry points.
 * Methods taking an EncParam first decode it with Util.GetObject into an input object and then run
 * the same query as their mobile twin. Status replies are one-row sets built by
 * MobileLists.Answer, and each method picks its own column names.
 */
using System;
using System.Data;

namespace SSDal
{
    /// <summary>SQL and steps shared by the DAL methods of CommonController.MobileLists.cs and .Support.cs.</summary>
    static class MobileLists
    {
        /// <summary>Products as the app lists them for member @fbo: rating, favourite flag and stock at the
        /// member's store (store 1 for guests). Filters: @cat (category or subcategory), @sub, @tag, @q (name or SKU).</summary>
        const string Products = @"SELECT p.ProductId, p.TradeMarks, p.DisplayName, p.MRP, p.ImgUrl, p.MasterSKU, p.CaseCreditsPerUnit,
                IFNULL((SELECT ROUND(AVG(r.Ratings), 1) FROM ProductReviews r WHERE r.ProductId = p.ProductId), 0) AS Rating,
                IF(f.ProductId IS NULL, 0, 1) AS IsFav, IFNULL(s.Qty - s.BlockedQty, 0) AS AvailQty,
                IF(IFNULL(s.Qty - s.BlockedQty, 0) > 0, 1, 0) AS IsStockAvail,
                IF(IFNULL(s.Qty - s.BlockedQty, 0) > 0, 'In Stock', 'Out of Stock') AS StockMsg, p.CategoryId, p.SubCatId
            FROM Products p
            LEFT JOIN Favorites f ON f.ProductId = p.ProductId AND f.FBONo = @fbo
            LEFT JOIN Stock s ON s.ProductId = p.ProductId AND s.StoreId = IFNULL((SELECT StoreId FROM Members WHERE FBONo = @fbo), 1)
            WHERE p.IsActive = 1 AND (@cat = '' OR p.CategoryId = @cat OR p.SubCatId = @cat) AND (@sub = '' OR p.SubCatId = @sub)
              AND (@tag = '' OR p.Tag = @tag) AND (@q = '' OR p.DisplayName LIKE CONCAT('%', @q, '%') OR p.MasterSKU = @q)";

        /// <summary>Runs <paramref name="before"/> (fixed SQL) and then the product list, filtered; <paramref name="where"/> is fixed SQL too.</summary>
        public static DataSet ProductList(string environment, string fbo, string cat = "", string sub = "", string tag = "",
            string search = "", string before = "", string where = "") =>
            Db.DataSet(environment, before + Products + where + " ORDER BY p.ProductId",
                "@fbo", fbo ?? "", "@cat", cat ?? "", "@sub", sub ?? "", "@tag", tag ?? "", "@q", search ?? "");

        /// <summary>
        /// Only root categories, those with no parent. The trailing semicolon lets the text be
        /// placed ahead of other statements in one batch, as MobGetFiltersCategory does.
        /// </summary>
        public const string TopCategories = "SELECT CategoryId AS Id, CategoryName AS Name, Image FROM Categories WHERE ParentId IS NULL ORDER BY SortOrder, CategoryId;";

        public const string SubCategories = @"SELECT c.CategoryId AS Id, c.CategoryName AS Name, p.CategoryId AS CatId, p.CategoryName AS CatName
            FROM Categories c JOIN Categories p ON p.CategoryId = c.ParentId WHERE (@cat = '' OR p.CategoryId = @cat)
            ORDER BY p.SortOrder, c.SortOrder, c.CategoryId;";

        /// <summary>A member's profile as the app shows it, found by FBO number or mobile number (@no).</summary>
        public const string FBODetails = @"SELECT m.MemberId AS FBoId, m.FirstName, m.Email, m.Mobile1, m.Mobile2, m.Address1, m.Address2,
                pc.Pincode, pc.StateId, s.CountryId, pc.CityId, co.CountryName, s.StateName, c.CityName, m.Level, m.PANNo,
                DATE_FORMAT(m.DateOfBirth, '%d-%m-%Y') AS DateOfBirth, DATE_FORMAT(m.DateOfJoin, '%d-%m-%Y') AS DateOfJoin,
                CAST((SELECT IFNULL(SUM(Amount), 0) FROM WalletTransactions WHERE FBONo = m.FBONo AND Status = 'DONE') AS DECIMAL(12,2)) AS FBOAvalBal,
                m.AadharNo AS AAdharCardNo, m.KYCStatus, m.ProfilePic AS ProfPic,
                CONCAT_WS(', ', NULLIF(m.Address1, ''), NULLIF(m.Address2, ''), c.CityName, s.StateName, pc.Pincode) AS FullAddress
            FROM Members m LEFT JOIN Pincodes pc ON pc.PinId = m.PinId LEFT JOIN Cities c ON c.CityId = pc.CityId
            LEFT JOIN States s ON s.StateId = pc.StateId LEFT JOIN Countries co ON co.CountryId = s.CountryId
            WHERE (m.FBONo = @no OR m.Mobile1 = @no)";

        /// <summary>The invoices of the orders a member (@fbo) placed or sponsored, between @from and @to (yyyy-MM-dd, '' for open).</summary>
        public static DataSet Invoices(string environment, MobGetFBOInvList_inputs obj)
        {
            // Per-order totals come from correlated subqueries on OrderLines. DeliveryCharges is
            // the amount by which the bill exceeds the line amounts, floored at zero: a bill of
            // 1050 over lines of 1000 gives 50, and 980 gives 0. The end date is compared as < @to
            // + 1 day, so invoices at any time on that day are included. EncryInvId is cast to a
            // 200-character string so it has room for the value written below.
            var ds = Db.DataSet(environment,
                @"SELECT o.OrderNo, i.InvNo AS VoucherNo, DATE_FORMAT(i.InvDate, '%d-%m-%Y') AS InvDate, IFNULL(st.StoreName, '') AS BranchName,
                    (SELECT IFNULL(SUM(Qty), 0) FROM OrderLines WHERE OrderNo = o.OrderNo) AS TotQty,
                    (SELECT IFNULL(SUM(CC), 0) FROM OrderLines WHERE OrderNo = o.OrderNo) AS TotItemsCC,
                    CAST(GREATEST(o.BillAmount - (SELECT IFNULL(SUM(Amount), 0) FROM OrderLines WHERE OrderNo = o.OrderNo), 0) AS DECIMAL(12,2)) AS DeliveryCharges,
                    i.NetAmt, IF(m.UserType = 'FBO', 'DP', 'MRP') AS InvPriceType,
                    IF(o.ShipID IS NULL, 'Store Pickup', 'Home Delivery') AS InvDeliveryType, i.DeliveryStatus AS InvDeliveryStatus,
                    o.Status AS PaymentStatusResult, IF(i.TrackNo = '', '', 'ShipWay') AS CourierName, i.TrackNo AS ReferenceNo,
                    i.InvId, CAST('' AS CHAR(200)) AS EncryInvId, CAST('' AS CHAR(200)) AS TrackURL, i.ReceiptNo, i.ReceiptNo AS ReceiptVoucherNo
                  FROM Invoices i JOIN Orders o ON o.OrderNo = i.OrderNo LEFT JOIN Members m ON m.FBONo = o.CustID
                  LEFT JOIN Stores st ON st.StoreId = o.StoreId
                  WHERE (o.CustID = @fbo OR o.FBONo = @fbo) AND (@from = '' OR i.InvDate >= @from) AND (@to = '' OR i.InvDate < @to + INTERVAL 1 DAY)
                  ORDER BY i.InvDate DESC, i.InvId DESC",
                "@fbo", obj.FBONo ?? "", "@from", obj.FromDate ?? "", "@to", obj.ToDate ?? "");
            // Each row's EncryInvId gets AESEncrytDecry.Encrypt of its InvId text. With no
            // invoices the loop is skipped and the empty table is returned.
            foreach (DataRow row in ds.Tables[0].Rows)
                row["EncryInvId"] = AESEncrytDecry.Encrypt(row["InvId"].ToString());
            return ds;
        }

        /// <summary>Whether @no (FBO number or mobile number) has this password (compared case-sensitively).</summary>
        public static bool PasswordOk(string environment, string no, string password) =>
            Db.Scalar(environment, "SELECT 1 FROM Members WHERE (FBONo = @no OR Mobile1 = @no) AND BINARY Password = @pwd",
                "@no", no ?? "", "@pwd", password ?? "") != null;

        /// <summary>A one-row answer: column name, value, name, value, ...</summary>
        public static DataSet Answer(params object[] columns) => Db.Set(Db.Row(columns));
    }

    public partial class CommonService
    {
        public DataTable UpdateFBOPaymentGateway(string environment, EncParam encInfo)
        {
            var obj = Util.GetObject<FBOInfoIn>(encInfo);
            // Counted as done only when the reported affected-row count is above zero.
            bool done = Db.Execute(environment, "UPDATE Members SET PGType = @pg WHERE FBONo = @fbo AND @pg <> ''",
                "@pg", obj.PGType ?? "", "@fbo", obj.FBONo ?? "") > 0;
            // Answer builds a DataSet. Only its single table is returned, with Res, Msg, FBONo and
            // PGType columns, and null inputs are echoed as ''.
            return MobileLists.Answer("Res", done ? "SUCCESS" : "FAILED",
                "Msg", done ? "Payment gateway updated" : "FBO not found or no payment gateway given",
                "FBONo", obj.FBONo ?? "", "PGType", obj.PGType ?? "").Tables[0];
        }

        public DataSet MobGetFiltersCategory(string environment) =>
            Db.DataSet(environment, MobileLists.TopCategories + "SELECT SizesId, SizesName FROM ProductSizes ORDER BY SizesId;" +
                MobileLists.SubCategories, "@cat", "");

        public DataSet MobLaunchDatacattag(string environment, MobLaunchDataIn obj) =>
            MobileLists.ProductList(environment, obj?.FBONo, obj?.CategoryId, obj?.SubCatId, obj?.Tag);

        /// <summary>
        /// A null input or null CategoryId becomes '', which lists the sub-categories of every
        /// parent.
        /// </summary>
        public DataSet MobGetFiltersSubCategory(string environment, MobGetFiltersSubCategoryin obj) =>
            Db.DataSet(environment, MobileLists.SubCategories, "@cat", obj?.CategoryId ?? "");

        /// <summary>
        /// A sponsor is valid only when the number belongs to an active member of UserType 'FBO'.
        /// The query itself supplies the SUCCESS columns. When no row comes back, a FAILED row with
        /// the same column names and FBOId 0 is built instead.
        /// </summary>
        public DataTable MobSponsorCheck(string environment, MobSponsorCheckInput obj)
        {
            var table = Db.Table(environment,
                @"SELECT 'SUCCESS' AS Res, 'Valid Sponsor' AS Msg, MemberId AS FBOId, FBONo, CONCAT_WS(' ', FirstName, LastName) AS Name
                  FROM Members WHERE FBONo = @no AND UserType = 'FBO' AND Status = 'Active'", "@no", obj?.SponsorNo ?? "");
            return table.Rows.Count > 0 ? table
                : MobileLists.Answer("Res", "FAILED", "Msg", "Invalid Sponsor", "FBOId", 0, "FBONo", obj?.SponsorNo ?? "", "Name", "").Tables[0];
        }

        /// <summary>The member's wallet with a new wallet OTP (also sent by SMS): balance, the part of it credited in
        /// the last nine months, and the member's name, e-mail and mobile number. No row for an unknown member.</summary>
        static DataSet WalletDesk(string environment, string fbo)
        {
            // Members is LEFT JOINed to wallet transactions and grouped by FBONo, so a member with
            // no transactions still gets one row of zero amounts. Only 'DONE' transactions count,
            // and AvlAmount and TotalBal are the same sum. NineMonthsAvl is the smaller of the
            // balance and the positive credits of the last nine months: a balance of 500 with 800
            // credited gives 500, and with 200 credited gives 200. OTP and SmsSts are typed blank
            // columns filled below.
            var ds = Db.DataSet(environment,
                @"SELECT m.MemberId AS DId, m.FBONo AS DFBOId, CONCAT_WS(' ', m.FirstName, m.LastName) AS DName, m.Email,
                    m.Mobile1 AS MobileNo, CAST('' AS CHAR(10)) AS OTP, CAST('' AS CHAR(100)) AS SmsSts,
                    CAST(IFNULL(SUM(IF(w.Status = 'DONE', w.Amount, 0)), 0) AS DECIMAL(12,2)) AS AvlAmount,
                    CAST(LEAST(IFNULL(SUM(IF(w.Status = 'DONE', w.Amount, 0)), 0),
                        IFNULL(SUM(IF(w.Status = 'DONE' AND w.Amount > 0 AND w.CreatedOn >= NOW() - INTERVAL 9 MONTH, w.Amount, 0)), 0)) AS DECIMAL(12,2)) AS NineMonthsAvl,
                    CAST(IFNULL(SUM(IF(w.Status = 'DONE', w.Amount, 0)), 0) AS DECIMAL(12,2)) AS TotalBal
                  FROM Members m LEFT JOIN WalletTransactions w ON w.FBONo = m.FBONo WHERE m.FBONo = @fbo GROUP BY m.FBONo",
                "@fbo", fbo ?? "");
            // The GROUP BY on one FBONo leaves at most one row. An unknown member yields no row,
            // so no OTP is created and no SMS is sent.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // A new WALLET OTP is issued on every call, including a plain view of the wallet.
                row["OTP"] = Otps.New(environment, fbo, "WALLET");
                // SmsSts holds whatever SmsGateway.Send returns for the message sent to Mobile1.
                row["SmsSts"] = SmsGateway.Send(row["MobileNo"].ToString(), "Your wallet OTP is " + row["OTP"] + ". It is valid for 10 minutes.");
            }
            return ds;
        }

        /// <summary>
        /// Both mobile wallet entry points run WalletDesk, so each call also issues and sends a new
        /// OTP.
        /// </summary>
        public DataSet MobFLPWalletDeskTop(string environment, MobFLPWalletDeskTopInput obj) => WalletDesk(environment, obj?.FBONo);

        /// <summary>
        /// Resending the wallet OTP is simply another WalletDesk call with the same FBO number.
        /// </summary>
        public DataSet MobFLPWalletDeskTopROTP(string environment, MobFLPWalletDeskTopROTPInput obj) => WalletDesk(environment, obj?.FBONo);

        /// <summary>
        /// Decodes the encrypted parameter into the mobile input type and runs the same wallet
        /// query.
        /// </summary>
        public DataSet FLPWalletDeskTop(string environment, EncParam encInfo) =>
            WalletDesk(environment, Util.GetObject<MobFLPWalletDeskTopInput>(encInfo).FBONo);

        /// <summary>
        /// Pincode is a prefix match, so '5600' matches every code that starts with it. A '' value
        /// for either filter switches it off, and with both blank every pin code is listed.
        /// </summary>
        public DataSet MobGetPostalCodes(string environment, MobGetPostalCodes_Inputs obj) =>
            Db.DataSet(environment,
                @"SELECT CONCAT(Pincode, ' - ', PostOffice) AS Text, PinId AS Value FROM Pincodes
                  WHERE (@pin = '' OR Pincode LIKE CONCAT(@pin, '%')) AND (@city = '' OR CityId = @city) ORDER BY Pincode, PinId",
                "@pin", obj?.Pincode ?? "", "@city", obj?.CityId ?? "");

        /// <summary>
        /// Decodes into the mobile favourites input and returns only the first table of the result.
        /// That table is either a status row or the favourites list.
        /// </summary>
        public DataTable FLPFavorites(string environment, EncParam encInfo) =>
            MobFavoritesAddandDelete(environment, Util.GetObject<MobFavoritesAddandDeleteInput>(encInfo)).Tables[0];

        /// <summary>
        /// Returns only the first table of the drop-down set, which holds the Value/Text list.
        /// </summary>
        public DataTable StpPOSGetCommonDropDowns(string environment, EncParam encInfo) =>
            MOBStpPOSGetCommonDropDowns(environment, Util.GetObject<MOBStpPOSGetCommonDropDownsin>(encInfo)).Tables[0];

        public DataSet MOBStpPOSGetCommonDropDowns(string environment, MOBStpPOSGetCommonDropDownsin obj)
        {
            string sql;
            // Type is matched case-insensitively. CITY filters by state id and PINCODE by city id,
            // both through @id. The other cases ignore @id, although it is always passed.
            switch ((obj?.Type ?? "").ToUpperInvariant())
            {
                case "STATE": sql = "SELECT StateId AS Value, StateName AS Text FROM States ORDER BY StateName"; break;
                case "CITY": sql = "SELECT CityId AS Value, CityName AS Text FROM Cities WHERE StateId = @id ORDER BY CityName"; break;
                case "PINCODE": sql = "SELECT PinId AS Value, CONCAT(Pincode, ' - ', PostOffice) AS Text FROM Pincodes WHERE CityId = @id ORDER BY Pincode"; break;
                case "RDO": sql = "SELECT StoreId AS Value, StoreName AS Text FROM Stores WHERE IsRDO = 1 AND IsActive = 1 ORDER BY StoreName"; break;
                case "CATEGORY": sql = "SELECT CategoryId AS Value, CategoryName AS Text FROM Categories WHERE ParentId IS NULL ORDER BY SortOrder"; break;
                // A fixed two-row list with values '2' and '3', built without a table.
                case "PAYMENTMODE": sql = "SELECT '2' AS Value, 'Paytm' AS Text UNION ALL SELECT '3', 'Billdesk'"; break;
                // An unknown or missing Type runs a query with WHERE FALSE. This returns an empty
                // table that still has Value and Text columns.
                default: sql = "SELECT '' AS Value, '' AS Text FROM DUAL WHERE FALSE"; break;
            }
            return Db.DataSet(environment, sql, "@id", obj?.Id ?? "");
        }

        /// <summary>
        /// A null input is replaced by a new empty input object, so Invoices can read its fields.
        /// </summary>
        public DataSet MobGetFBOInvList(string environment, MobGetFBOInvList_inputs obj) =>
            MobileLists.Invoices(environment, obj ?? new MobGetFBOInvList_inputs());

        public DataTable GetRDOAddress(string environment, EncParam encInfo)
        {
            var obj = Util.GetObject<FBOInfoIn>(encInfo);
            // StoreId is used when given. An empty StoreId falls back, through NULLIF, to the
            // member's own StoreId. If neither yields a store, no row is returned.
            return Db.Table(environment,
                @"SELECT 'SUCCESS' AS Result, st.StoreId, IFNULL(s.StateName, '') AS StateName, st.StoreName AS RDO,
                    st.StoreName AS InvHeaderLine1, st.Address AS InvHeaderLine2, CONCAT('Ph: ', st.Mobile, ', ', st.Email) AS InvHeaderLine3
                  FROM Stores st LEFT JOIN Pincodes pc ON pc.PinId = st.PinId LEFT JOIN States s ON s.StateId = pc.StateId
                  WHERE st.StoreId = IFNULL(NULLIF(@store, ''), (SELECT StoreId FROM Members WHERE FBONo = @fbo))",
                "@store", obj.StoreId ?? "", "@fbo", obj.FBONo ?? "");
        }

        /// <summary>
        /// With UserType '' every active policy is returned. Otherwise only policies for that user
        /// type, plus those marked 'All', are returned.
        /// </summary>
        public DataTable GetTorviRioPolicies(string environment, EncParam encInfo) =>
            Db.Table(environment,
                @"SELECT Pid, PolicyTypeName, UserType, PolicyDescription FROM Policies
                  WHERE IsActive = 1 AND (@type = '' OR UserType IN (@type, 'All')) ORDER BY Pid",
                "@type", Util.GetObject<FBOInfoIn>(encInfo).UserType ?? "");

        /// <summary>
        /// Action is matched case-insensitively. ADD and DELETE return a one-row Message/Status
        /// reply. Any other value, including null, returns the member's favourites as a product
        /// list.
        /// </summary>
        public DataSet MobFavoritesAddandDelete(string environment, MobFavoritesAddandDeleteInput obj)
        {
            string fbo = obj?.FBONo ?? "";
            switch ((obj?.Action ?? "").ToUpperInvariant())
            {
                case "ADD":
                    // An existing favourite is reported before inserting. This lets the insert's
                    // row count tell success apart from a missing member or product.
                    if (Db.Scalar(environment, "SELECT 1 FROM Favorites WHERE FBONo = @fbo AND ProductId = @id", "@fbo", fbo, "@id", obj.ProductId) != null)
                        return MobileLists.Answer("Message", "Product is already in your favourites", "Status", "FAILED");
                    // The INSERT … SELECT produces a row only when the member exists and the
                    // product exists and is active, so zero affected rows means one was not found.
                    // IGNORE turns errors such as a duplicate key into warnings, which leaves
                    // added false.
                    bool added = Db.Execute(environment,
                        @"INSERT IGNORE INTO Favorites (FBONo, ProductId)
                          SELECT m.FBONo, p.ProductId FROM Members m JOIN Products p ON p.ProductId = @id AND p.IsActive = 1 WHERE m.FBONo = @fbo",
                        "@fbo", fbo, "@id", obj.ProductId) > 0;
                    return added ? MobileLists.Answer("Message", "Product added to your favourites", "Status", "SUCCESS")
                        : MobileLists.Answer("Message", "Member or product not found", "Status", "FAILED");
                case "DELETE":
                    // FAILED is reported when no row matched. This covers both an unknown member
                    // and a product that was never a favourite.
                    bool removed = Db.Execute(environment, "DELETE FROM Favorites WHERE FBONo = @fbo AND ProductId = @id",
                        "@fbo", fbo, "@id", obj.ProductId) > 0;
                    return removed ? MobileLists.Answer("Message", "Product removed from your favourites", "Status", "SUCCESS")
                        : MobileLists.Answer("Message", "Product is not in your favourites", "Status", "FAILED");
                default:
                    // The extra WHERE text keeps only rows where ProductList's LEFT JOIN to
                    // Favorites on @fbo found a match, which means this member's favourites.
                    // Inactive products are left out.
                    return MobileLists.ProductList(environment, fbo, where: " AND f.ProductId IS NOT NULL");
            }
        }

        /// <summary>Stores a member's rating (1 to 5) and review of a product; a second review of the same product replaces the first.</summary>
        public DataSet MobFLPReview(string environment, MobFLPReviewinput obj)
        {
            // The range check comes before any query: a null input or a rating outside 1 to 5
            // returns FAILED without touching the database.
            if (obj == null || obj.Ratings < 1 || obj.Ratings > 5)
                return MobileLists.Answer("result", "Rating must be between 1 and 5", "status", "FAILED");
            // Inserts only when both the member and the product exist. When a key already exists,
            // ON DUPLICATE KEY UPDATE overwrites the earlier rating, texts and date, which is how
            // a second review replaces the first. Zero affected rows is read as member or product
            // not found.
            bool saved = Db.Execute(environment,
                @"INSERT INTO ProductReviews (ProductId, FBONo, Ratings, Reviews, Comments)
                  SELECT p.ProductId, m.FBONo, @rating, IFNULL(@reviews, ''), IFNULL(@comments, '')
                  FROM Members m JOIN Products p ON p.ProductId = @id WHERE m.FBONo = @fbo
                  ON DUPLICATE KEY UPDATE Ratings = VALUES(Ratings), Reviews = VALUES(Reviews), Comments = VALUES(Comments), ReviewDate = NOW()",
                "@id", obj.ProductId, "@fbo", obj.FBONo ?? "", "@rating", obj.Ratings, "@reviews", obj.Reviews, "@comments", obj.Comments) > 0;
            return saved ? MobileLists.Answer("result", "Thank you, your review is saved", "status", "SUCCESS")
                : MobileLists.Answer("result", "Member or product not found", "status", "FAILED");
        }

        /// <summary>
        /// overAllAverage is the product's average rating to one decimal and is repeated on every
        /// row. The inner join leaves out reviews whose FBONo has no member. Rows are sorted newest
        /// first, with ties broken by ReviewId, and a null input looks up ProductId 0.
        /// </summary>
        public DataSet MobRatingslist(string environment, MobRatingslistinput obj) =>
            Db.DataSet(environment,
                @"SELECT r.Ratings, r.Reviews, r.Comments,
                    (SELECT ROUND(AVG(Ratings), 1) FROM ProductReviews WHERE ProductId = r.ProductId) AS overAllAverage,
                    DATE_FORMAT(r.ReviewDate, '%d-%m-%Y') AS ReviewDate, m.FirstName
                  FROM ProductReviews r JOIN Members m ON m.FBONo = r.FBONo WHERE r.ProductId = @id
                  ORDER BY r.ReviewDate DESC, r.ReviewId DESC",
                "@id", obj?.ProductId ?? 0);

        /// <summary>Adds (ShipID 0) or changes a member's shipping address; a default address clears the member's other defaults.</summary>
        public DataSet MobShippingAddress(string environment, MobShippingAddressIn obj)
        {
            // One parameter array serves both the check and the write. Null strings become '', and
            // IsDefault is normalised to 1 or 0, so defaults are cleared only when exactly 1 was
            // sent.
            object[] values =
            {
                "@id", obj.ShipID, "@fbo", obj.FBONo ?? "", "@name", obj.Name ?? "", "@residence", obj.Residence ?? "",
                "@mobile", obj.MobileNo ?? "", "@mobile2", obj.Mobile2 ?? "", "@email", obj.Email ?? "", "@pin", obj.PINID,
                "@gstin", obj.GSTIN ?? "", "@default", obj.IsDefault == 1 ? 1 : 0
            };
            // Before writing, checks that the member and the pin code exist and, for an update,
            // that ShipID is an active address of this member. If any check fails, nothing is
            // written and ID "0" is returned.
            if (Db.Scalar(environment,
                    @"SELECT 1 FROM Members m JOIN Pincodes pc ON pc.PinId = @pin WHERE m.FBONo = @fbo
                      AND (@id = 0 OR EXISTS (SELECT 1 FROM ShippingAddresses WHERE ShipID = @id AND FBONo = @fbo AND IsActive = 1))",
                    values) == null)
                return MobileLists.Answer("MSG", "Member, address or pin code not found", "ID", "0");
            // The member's defaults are cleared first in the same batch, and then the saved row
            // gets @default, so it is the only default afterwards. The last statement yields the
            // id: LAST_INSERT_ID() for a new address, or @id itself for an update.
            object id = Db.Scalar(environment,
                "UPDATE ShippingAddresses SET IsDefault = 0 WHERE FBONo = @fbo AND @default = 1;" + (obj.ShipID == 0
                    ? @"INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Mobile2, Email, PinId, GSTIN, IsDefault)
                        VALUES (@fbo, @name, @residence, @mobile, @mobile2, @email, @pin, @gstin, @default); SELECT LAST_INSERT_ID();"
                    : @"UPDATE ShippingAddresses SET Name = @name, Residence = @residence, MobileNo = @mobile, Mobile2 = @mobile2,
                          Email = @email, PinId = @pin, GSTIN = @gstin, IsDefault = @default WHERE ShipID = @id; SELECT @id;"),
                values);
            // The message depends on whether ShipID was 0. ID is the scalar from the batch,
            // converted to text.
            return MobileLists.Answer("MSG", obj.ShipID == 0 ? "Shipping address saved" : "Shipping address updated", "ID", Convert.ToString(id));
        }

        /// <summary>
        /// FBONo may hold either an FBO number or a mobile number, because FBODetails matches both.
        /// FBOAvalBal sums only DONE wallet transactions. FullAddress uses NULLIF so blank address
        /// lines are skipped, since CONCAT_WS skips NULLs.
        /// </summary>
        public DataSet MobgetFBODetails(string environment, MobgetFBODetailsIn obj) =>
            Db.DataSet(environment, MobileLists.FBODetails, "@no", obj?.FBONo ?? "");

        /// <summary>
        /// EncParam twin of MobGetFBOInvList. The decoded object is passed on as it is.
        /// </summary>
        public DataSet GetFBOInvList(string environment, EncParam encInfo) =>
            MobileLists.Invoices(environment, Util.GetObject<MobGetFBOInvList_inputs>(encInfo));

        /// <summary>The member's bulk-quantity approval requests and their answers.</summary>
        public DataSet GetBulkApproval(string environment, EncParam encInfo) =>
            Db.DataSet(environment,
                @"SELECT b.Id AS ApprovalId, b.RequestNo, b.ProductId, p.MasterSKU, p.DisplayName, b.Qty, b.Status,
                    b.Remarks AS BulkApprovalResponse, DATE_FORMAT(b.CreatedOn, '%d-%m-%Y') AS RequestedOn
                  FROM BulkApprovals b JOIN Products p ON p.ProductId = b.ProductId WHERE b.FBONo = @fbo ORDER BY b.Id DESC",
                "@fbo", Util.GetObject<FBOInfoIn>(encInfo).FBONo ?? "");

        public DataTable GetFBOOrders(string environment, EncParam encInfo)
        {
            var obj = Util.GetObject<MobGetFBOInvList_inputs>(encInfo);
            // Returns orders placed or sponsored by the member, with the same date rules as
            // Invoices: '' leaves a bound open and the end date is inclusive. The LEFT JOIN keeps
            // orders without an invoice, which show InvNo ''.
            return Db.Table(environment,
                @"SELECT o.BillID, o.OrderNo, DATE_FORMAT(o.OrderDate, '%d-%m-%Y') AS OrderDate, o.CustID, o.BillAmount, o.WalAmt,
                    o.BalPmtAmt, o.TotalCC, o.Status, IFNULL(st.StoreName, '') AS BranchName, IFNULL(i.InvNo, '') AS InvNo
                  FROM Orders o LEFT JOIN Stores st ON st.StoreId = o.StoreId LEFT JOIN Invoices i ON i.OrderNo = o.OrderNo
                  WHERE (o.CustID = @fbo OR o.FBONo = @fbo) AND (@from = '' OR o.OrderDate >= @from) AND (@to = '' OR o.OrderDate < @to + INTERVAL 1 DAY)
                  ORDER BY o.OrderDate DESC, o.BillID DESC",
                "@fbo", obj.FBONo ?? "", "@from", obj.FromDate ?? "", "@to", obj.ToDate ?? "");
        }
    }
}
