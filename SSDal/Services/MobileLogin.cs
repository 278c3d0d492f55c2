/*
 * Handles mobile login and the data behind the app's launch and registration screens. MobCustLogin
 * loads the active member once and then branches on Type to issue an OTP, verify it, change the
 * password or check the password. Only the paths that reach its end store the token as a session.
 * LoginResult shapes every login reply as the member row plus status columns. MobLaunchData builds
 * one multi-statement batch whose tables depend on Action, from shared column and join fragments.
 * MOBRegInput returns either proof-type lists or the state, cities and offices for a pin code.
 */
using System;
using System.Data;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>
        /// OTP lifetime in seconds. It is passed to Otps.New as 300 / 60 = 5, shown as 5 minutes in
        /// the SMS text, and returned as MOBILEOTPExpired.
        /// </summary>
        const int MobileOtpSeconds = 300;

        /// <summary>Mobile login by Type: 1 and 5 issue a login OTP (sent by SMS), 2 checks it, 3 changes the
        /// password, 6 renews the session of a logged-in user, any other checks the password.
        /// A successful login stores the token as the user's session on this device.</summary>
        public DataSet MobCustLogin(string environment, MobCustLoginIn obj, string token)
        {
            // The member is looked up by FBONo only, and only if active. UserType becomes 1 for
            // FBO and 2 otherwise, and cc totals TotalCC over the member's PAID orders. Password
            // is read for the checks below and removed by LoginResult before the reply.
            var member = Db.Table(environment,
                @"SELECT m.MemberId AS Id, m.FBONo AS UserNo, m.FirstName, m.LastName, IF(m.UserType = 'FBO', 1, 2) AS UserType,
                         COALESCE(p.Pincode, '') AS Pincode, IF(m.UserType = 'FBO', m.FBONo, COALESCE(m.SponsorNo, '')) AS FNumber,
                         COALESCE(m.StoreId, '') AS StockRDOID, m.Mobile1 AS MobileNo, m.Email,
                         (SELECT COALESCE(SUM(o.TotalCC), 0) FROM Orders o WHERE o.FBONo = m.FBONo AND o.Status = 'PAID') AS cc,
                         m.Password
                  FROM Members m LEFT JOIN Pincodes p ON p.PinId = m.PinId
                  WHERE m.FBONo = @userId AND m.Status = 'Active'",
                "@userId", obj.UserId);
            // An unknown or inactive member fails every Type with the same message as a wrong
            // password.
            if (member.Rows.Count == 0)
                return LoginResult(null, "FAILED", "Invalid User Id or Password");
            var row = member.Rows[0];

            // Types 1 and 5 end here. They return the member row with the OTP and SMS text but
            // store no session.
            if (obj.Type == 1 || obj.Type == 5)
            {
                string otp = Otps.New(environment, obj.UserId, "MobLogin", MobileOtpSeconds / 60);
                var issued = LoginResult(row, "SUCCESS", "OTP sent to your registered mobile number");
                // LoginResult returns a single row, and the OTP columns are filled on it
                // afterwards.
                var r = issued.Tables[0].Rows[0];
                r["OTP"] = otp;
                r["SMSMessage"] = "Your OTP for login is " + otp + ". It is valid for " + MobileOtpSeconds / 60 + " minutes.";
                r["MOBILEOTPExpired"] = MobileOtpSeconds;
                return issued;
            }
            if (obj.Type == 2)
            {
                // Only the newest unused MobLogin OTP counts, so an older code no longer matches
                // once a newer one is issued. Expired is computed in SQL against the database
                // clock.
                var last = Db.Table(environment,
                    "SELECT Id, Otp, ExpiresOn < NOW() AS Expired FROM Otps WHERE UserId = @userId AND Purpose = 'MobLogin' AND Used = 0 ORDER BY Id DESC LIMIT 1",
                    "@userId", obj.UserId);
                // A mismatch is checked before expiry, so a wrong code reports Invalid OTP even
                // when the latest code has also expired.
                if (last.Rows.Count == 0 || last.Rows[0]["Otp"].ToString() != obj.OTP)
                    return LoginResult(null, "FAILED", "Invalid OTP");
                if (Convert.ToInt32(last.Rows[0]["Expired"]) == 1)
                    return LoginResult(null, "FAILED", "OTP Expired");
                // Marks the OTP used so it cannot match again, then falls through to the session
                // step.
                Db.Execute(environment, "UPDATE Otps SET Used = 1 WHERE Id = @id", "@id", last.Rows[0]["Id"]);
            }
            else if (obj.Type == 3)
            {
                // The current password must match the stored one and a new password must be given.
                // One message covers both failures.
                if (row["Password"].ToString() != obj.Password || string.IsNullOrEmpty(obj.NewPassword))
                    return LoginResult(null, "FAILED", "Invalid current password");
                Db.Execute(environment, "UPDATE Members SET Password = @password WHERE FBONo = @userId",
                    "@password", obj.NewPassword, "@userId", obj.UserId);
                // A password change returns SUCCESS without storing a session or returning a
                // token.
                return LoginResult(row, "SUCCESS", "Password changed successfully");
            }
            else if (obj.Type != 6 && row["Password"].ToString() != obj.Password)
                return LoginResult(null, "FAILED", "Invalid User Id or Password");

            // This point is reached by a verified OTP (Type 2), by Type 6 with no password check,
            // or by a matching password. With a null token no session is stored, but the login
            // still succeeds with SessionValue ''.
            if (token != null)
                Sessions.Store(environment, obj.UserId, obj.DeviceId ?? "", "MobileApp", token);
            var ok = LoginResult(row, "SUCCESS", "Login successful");
            ok.Tables[0].Rows[0]["SessionValue"] = token ?? "";
            return ok;
        }

        static DataSet LoginResult(DataRow member, string res, string msg)
        {
            // Clone copies only the member table's structure, so values are copied column by
            // column below. On failure the table holds only the six status columns.
            var table = member == null ? new DataTable() : member.Table.Clone();
            // Columns added by name only are string columns, so MOBILEOTPExpired holds "0" or
            // "300" as text.
            foreach (var column in new[] { "Res", "Msg", "OTP", "SMSMessage", "SessionValue", "MOBILEOTPExpired" })
                table.Columns.Add(column);
            var row = table.NewRow();
            if (member != null)
                foreach (DataColumn column in member.Table.Columns) row[column.ColumnName] = member[column];
            row["Res"] = res;
            row["Msg"] = msg;
            // OTP defaults to '' and MOBILEOTPExpired to 0. SMSMessage and SessionValue stay
            // DBNull unless the caller sets them.
            row["OTP"] = "";
            row["MOBILEOTPExpired"] = 0;
            table.Rows.Add(row);
            // Password is removed after the row is added, so it never reaches the caller.
            if (member != null) table.Columns.Remove("Password");
            return Db.Set(table);
        }

        /// <summary>
        /// Column list shared by the product tables in MobLaunchData, so they carry the same
        /// fields. Here IsFav and IsStockAvail are the text '0' or '1'.
        /// </summary>
        const string ProductColumns =
            @"p.ProductId, p.TradeMarks, p.DisplayName, p.MRP, p.ImgUrl, p.MasterSKU, p.CaseCreditsPerUnit, p.Rating,
              IF(f.ProductId IS NULL, '0', '1') AS IsFav, COALESCE(s.Qty, 0) AS AvailQty,
              IF(COALESCE(s.Qty, 0) > 0, '1', '0') AS IsStockAvail, IF(COALESCE(s.Qty, 0) > 0, 'In Stock', 'Out of Stock') AS StockMsg,
              p.CategoryId, p.SubCatId, p.ProductTypeName AS ProductypeName";

        // Stock at the member's store (every store for a guest) and the member's favourites.
        const string ProductJoins =
            @" LEFT JOIN (SELECT ProductId, SUM(Qty - BlockedQty) AS Qty FROM Stock WHERE @store IS NULL OR StoreId = @store GROUP BY ProductId) s ON s.ProductId = p.ProductId
               LEFT JOIN Favorites f ON f.ProductId = p.ProductId AND f.FBONo = @fbo ";

        const string ProductList = "SELECT " + ProductColumns + " FROM Products p" + ProductJoins + "WHERE p.IsActive = 1 ";

        /// <summary>Launch screens by Action. "All" and "BestSellerOnly": products (new arrivals / best sellers),
        /// banners, categories, favourites, best sellers, the last order's status. "Product": the product, its images,
        /// related products, its attribute options. Otherwise: products of a category, sub-category or tag.</summary>
        public DataSet MobLaunchData(string environment, MobLaunchDataIn obj)
        {
            // A guest or unknown FBO gives a null store, so ProductJoins sums stock across every
            // store.
            object store = Db.Scalar(environment, "SELECT StoreId FROM Members WHERE FBONo = @fbo", "@fbo", obj.FBONo);
            string sql;
            // "Product" yields four tables. The first is the product, repeated once per option
            // through the LEFT JOIN to ProductOptions. Then come its image, the other active
            // products in its category, and the options of every product in its option group. In
            // that last table, IsSelect marks this product and IsDisable marks products with no
            // free stock.
            if (obj.Action == "Product")
                sql = @"SELECT p.DisplayName AS ProductName, p.DisplayName, p.Description AS ShortDescription, p.Description AS LongDescription,
                               p.MasterSKU, p.SubCatId AS SubCatID, p.ProductId AS `Product.ProductId`, p.DisplayName AS `Product.ProductName`,
                               p.MasterSKU AS `Product.Code`, p.CategoryId AS `Product.CategoryId`, c.CategoryName AS `Product.CategoryName`,
                               p.SubCatId AS `Product.SubCategoryId`, sc.CategoryName AS `Product.SubCategoryName`, p.MRP,
                               p.ImgUrl AS `Product.ImgUrl`, p.NETContent AS `Product.NETContent`, p.CaseCreditsPerUnit AS `Product.CaseCreditsPerUnit`,
                               p.IsVegetarian AS `Product.IsVegetarian`, p.GSTPer, p.ProductId AS SKUId, p.Rating,
                               IF(f.ProductId IS NULL, '0', '1') AS IsFav, o.OptionID, COALESCE(s.Qty, 0) AS AvailQty,
                               IF(COALESCE(s.Qty, 0) > 0, '1', '0') AS IsStockAvail, IF(COALESCE(s.Qty, 0) > 0, 'In Stock', 'Out of Stock') AS StockMsg,
                               p.ProductTypeName AS ProductType, p.InstructionForUse
                        FROM Products p JOIN Categories c ON c.CategoryId = p.CategoryId LEFT JOIN Categories sc ON sc.CategoryId = p.SubCatId
                             LEFT JOIN ProductOptions o ON o.ProductId = p.ProductId" + ProductJoins + @"WHERE p.ProductId = @pid AND p.IsActive = 1;
                        SELECT ImgUrl AS ImageUrl FROM Products WHERE ProductId = @pid AND IsActive = 1;
                        " + ProductList + @"AND p.ProductId <> @pid AND p.CategoryId = (SELECT CategoryId FROM Products WHERE ProductId = @pid);
                        SELECT o.AttributeID, o.AttributeCode, o.AttributeName, o.OptionID, o.OptionCode, o.OptionValue, o.ProductId,
                               IF(o.ProductId = @pid, '1', '0') AS IsSelect, p.MasterSKU AS Pcode, IF(COALESCE(s.Qty, 0) > 0, '0', '1') AS IsDisable
                        FROM ProductOptions o JOIN ProductOptions mine ON mine.GroupId = o.GroupId AND mine.ProductId = @pid
                             JOIN Products p ON p.ProductId = o.ProductId" + ProductJoins + "ORDER BY o.OptionID;";
            else if (obj.Action == "All" || obj.Action == "BestSellerOnly")
                sql = ProductList + (obj.Action == "All" ? "AND p.Tag = 'New' ORDER BY p.ProductId DESC;" : "AND p.IsBestSeller = 1 ORDER BY p.ProductId;") + @"
                      SELECT BannerImage FROM Banners WHERE IsActive = 1 ORDER BY SortOrder;
                      SELECT CategoryId, CategoryName AS Name FROM Categories WHERE ParentId IS NULL ORDER BY SortOrder;
                      SELECT " + ProductColumns + " FROM Favorites fv JOIN Products p ON p.ProductId = fv.ProductId" + ProductJoins + @"
                      WHERE fv.FBONo = @fbo AND p.IsActive = 1 ORDER BY p.ProductId;
                      " + ProductList + @"AND p.IsBestSeller = 1 ORDER BY p.ProductId;
                      SELECT Status AS Orderstatus FROM Orders WHERE FBONo = @fbo ORDER BY BillID DESC LIMIT 1;";
            else
                sql = ProductList + @"AND (@cat IS NULL OR p.CategoryId = @cat) AND (@sub IS NULL OR p.SubCatId = @sub)
                      AND (@tag IS NULL OR p.Tag = @tag) ORDER BY p.ProductId;";
            // "All" leads with new arrivals (tag 'New', newest id first) and "BestSellerOnly" with
            // best sellers. Both then add banners, root categories, favourites, best sellers and
            // the last order status, six tables in all. Any other Action yields one table. Every
            // parameter is passed whichever branch runs.
            return Db.DataSet(environment, sql, "@store", store, "@fbo", obj.FBONo ?? "", "@pid", obj.ProductId,
                "@cat", Blank(obj.CategoryId), "@sub", Blank(obj.SubCatId), "@tag", Blank(obj.Tag));
        }

        /// <summary>
        /// Maps both null and '' to null, so the IS NULL tests in the category, sub-category and
        /// tag query switch that filter off.
        /// </summary>
        static string Blank(string value) => string.IsNullOrEmpty(value) ? null : value;

        /// <summary>"StateCities": the pincode's state, cities and offices (RDOs); "AgeAddressPrfs": the address and age proof documents.</summary>
        public DataSet MOBRegInput(string environment, MOBRegInputIn obj)
        {
            // Two tables: address proofs, then age proofs. Both alias the id as AddressProofId.
            if (obj.Action == "AgeAddressPrfs")
                return Db.DataSet(environment,
                    @"SELECT ProofId AS AddressProofId, Name AS name FROM RegProofTypes WHERE IsAddress = 1 ORDER BY ProofId;
                      SELECT ProofId AS AddressProofId, Name AS name FROM RegProofTypes WHERE IsAge = 1 ORDER BY ProofId;");
            // Three tables. The first always has exactly one row, because it starts from SELECT 1
            // and left-joins the pin code; an unknown pin gives Msg 'Invalid Pincode' with zeros
            // and blanks. For a known pin one active RDO is chosen, preferring one in the same
            // state and then the lowest StoreId. The same state gives '2-3 days', otherwise '5-7
            // days'. The other tables list the cities of the pin's state and the active RDOs in
            // it.
            return Db.DataSet(environment,
                @"SELECT IF(p.PinId IS NULL, 'Invalid Pincode', 'SUCCESS') AS Msg, COALESCE(p.StateId, 0) AS Stateid,
                         COALESCE(st.StateName, '') AS StateName, COALESCE(p.PinId, 0) AS PinId, COALESCE(r.StoreId, '') AS StockRDOID,
                         CASE WHEN p.PinId IS NULL THEN '' WHEN r.SameState = 1 THEN '2-3 days' ELSE '5-7 days' END AS Est_Delivery
                  FROM (SELECT 1) one LEFT JOIN Pincodes p ON p.Pincode = @pin LEFT JOIN States st ON st.StateId = p.StateId
                       LEFT JOIN (SELECT s.StoreId, sp.StateId = (SELECT StateId FROM Pincodes WHERE Pincode = @pin LIMIT 1) AS SameState
                                  FROM Stores s JOIN Pincodes sp ON sp.PinId = s.PinId WHERE s.IsRDO = 1 AND s.IsActive = 1
                                  ORDER BY SameState DESC, s.StoreId LIMIT 1) r ON p.PinId IS NOT NULL
                  LIMIT 1;
                  SELECT c.CityId, c.CityName FROM Cities c JOIN Pincodes p ON p.StateId = c.StateId AND p.Pincode = @pin ORDER BY c.CityName;
                  SELECT s.StoreId AS OfficeId, s.StoreName AS name FROM Stores s JOIN Pincodes sp ON sp.PinId = s.PinId
                         JOIN Pincodes p ON p.StateId = sp.StateId AND p.Pincode = @pin WHERE s.IsRDO = 1 AND s.IsActive = 1 ORDER BY s.StoreId;",
                "@pin", obj.Pincode);
        }
    }
}
