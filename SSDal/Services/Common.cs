/*
 * Serves login, customer registration, product listings, drop-down lists, order and invoice
 * lookups, gateway and courier callbacks, app-version and logout queries through the Db helper.
 * Most methods run one parameterised query and hand back its table, data set or JSON text. Blank
 * text inputs become SQL NULL through NullIfEmpty, and the queries read "@x IS NULL" as "no
 * filter". Failures are answered in-band as a Res/Msg table from Result rather than thrown. OTP
 * steps issue codes through Otps.New and spend them through UseOtp, and successful logins record a
 * session through Sessions.Store.
 */
using System;
using System.Data;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SSDal
{
    // DAL of CommonController.cs, .Mail.cs and .TrackingAndTokens.cs.
    public partial class CommonService
    {
        /// <summary>
        /// Blank or whitespace text becomes null, which Db.Command sends as SQL NULL; anything else
        /// is trimmed. Example: "  12 " becomes "12", and "   " becomes null.
        /// </summary>
        static object NullIfEmpty(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        /// <summary>
        /// A one-row table with Res and Msg columns; every failure answer in this class has this
        /// shape.
        /// </summary>
        static DataTable Result(string res, string msg)
        {
            var dt = new DataTable();
            dt.Columns.Add("Res");
            dt.Columns.Add("Msg");
            dt.Rows.Add(res, msg);
            return dt;
        }

        /// <summary>Checks an unused, unexpired OTP and uses it up.</summary>
        internal static bool UseOtp(string environment, string userId, string purpose, string otp) =>
            !string.IsNullOrEmpty(otp) && Db.Execute(environment,
                "UPDATE Otps SET Used = 1 WHERE UserId = @user AND Purpose = @purpose AND Otp = @otp AND Used = 0 AND ExpiresOn > NOW()",
                "@user", userId, "@purpose", purpose, "@otp", otp) > 0;

        /// <summary>
        /// Matches an active member by any of three identifiers, so a user id may be a member
        /// number, an e-mail or a mobile. The text is appended after a column list to form the full
        /// query.
        /// </summary>
        const string MemberByUserId = "FROM Members WHERE Status = 'Active' AND (FBONo = @user OR Email = @user OR Mobile1 = @user)";

        /// <summary>Web login. Type 0/2 (any other) password login, 1 login OTP sent (SMS), 3 OTP login, 4 password change
        /// (logged in), 6 forgot-password OTP sent (SMS), 7 new password with that OTP. Logins store the session.</summary>
        public DataTable CustLogin(string environment, EncParam encInfo, string token)
        {
            var login = Util.GetObject<CustLogin_Input>(encInfo);
            var member = Db.Table(environment,
                "SELECT FBONo AS UserNo, FirstName, LastName, Email, Mobile1, UserType, Password, '' AS OTP " + MemberByUserId,
                "@user", login.UserId ?? "");
            // An unknown user fails here before any mode runs, so no code is ever issued for one.
            if (member.Rows.Count == 0)
                return Result("FAILED", "User not found");
            var row = member.Rows[0];
            string fboNo = (string)row["UserNo"];
            bool ok;
            string msg;
            // No branch returns; each only sets ok and msg, so the session and response steps
            // below run for every mode.
            switch (login.Type)
            {
                case 1:
                case 6:
                    // The purpose keeps the two kinds of code apart. UseOtp matches on purpose, so
                    // a code issued by mode 1 can only be spent by mode 3, and one from mode 6
                    // only by mode 7.
                    string purpose = login.Type == 1 ? "LOGIN" : "FORGOT";
                    // The code is written into the member row's OTP column, so it is texted to
                    // Mobile1 and also returned in the success answer.
                    row["OTP"] = Otps.New(environment, fboNo, purpose);
                    SmsGateway.Send(Convert.ToString(row["Mobile1"]), "Your OTP is " + row["OTP"] + ". It is valid for 10 minutes.");
                    ok = true; msg = "OTP sent";
                    break;
                case 3:
                    ok = UseOtp(environment, fboNo, "LOGIN", login.OTP); msg = ok ? "Login successful" : "Invalid or expired OTP";
                    break;
                case 4:
                    // The old password must equal the stored one exactly (a null counts as ""),
                    // and a non-empty new one is required.
                    ok = (string)row["Password"] == (login.Password ?? "") && !string.IsNullOrEmpty(login.NewPassword);
                    msg = ok ? "Password changed" : "Invalid password";
                    if (ok) Db.Execute(environment, "UPDATE Members SET Password = @pwd WHERE FBONo = @fbo", "@pwd", login.NewPassword, "@fbo", fboNo);
                    break;
                case 7:
                    // The new password is tested first, so an empty one fails without calling
                    // UseOtp and the code stays unspent for another try.
                    ok = !string.IsNullOrEmpty(login.NewPassword) && UseOtp(environment, fboNo, "FORGOT", login.OTP);
                    msg = ok ? "Password changed" : "Invalid or expired OTP";
                    if (ok) Db.Execute(environment, "UPDATE Members SET Password = @pwd WHERE FBONo = @fbo", "@pwd", login.NewPassword, "@fbo", fboNo);
                    break;
                default:
                    ok = (string)row["Password"] == (login.Password ?? ""); msg = ok ? "Login successful" : "Invalid password";
                    break;
            }
            // A session is stored only for modes that end logged in: password login, OTP login and
            // password change. It is keyed by the UserId as typed, not by the resolved member
            // number.
            if (ok && login.Type != 1 && login.Type != 6 && login.Type != 7)
                Sessions.Store(environment, login.UserId, Sessions.ClientAddress(), "PelleNix", token);
            if (!ok)
                return Result("FAILED", msg);
            // The stored password is dropped, and Res and Msg become the first two columns, so the
            // answer starts like a Result table. Example: a password login gives Res=SUCCESS,
            // Msg="Login successful", then UserNo, FirstName, …, OTP="".
            member.Columns.Remove("Password");
            member.Columns.Add("Res").SetOrdinal(0);
            member.Columns.Add("Msg").SetOrdinal(1);
            row["Res"] = "SUCCESS";
            row["Msg"] = msg;
            return member;
        }

        /// <summary>Registers a customer (UserType Customer) under the sponsoring FBO; the number is CUST + 8 digits.</summary>
        public DataTable CustRegister(string environment, EncParam encInfo)
        {
            var input = Util.GetObject<CustRegister_Input>(encInfo);
            if (string.IsNullOrWhiteSpace(input.FirstName) || string.IsNullOrWhiteSpace(input.Mobile) || string.IsNullOrEmpty(input.Password))
                return Result("FAILED", "First name, mobile and password are required");
            // The e-mail part only matches stored addresses that are not empty, so an empty e-mail
            // on input never clashes with members who gave none.
            if (Db.Scalar(environment, "SELECT 1 FROM Members WHERE Mobile1 = @mobile OR (Email <> '' AND Email = @email)",
                    "@mobile", input.Mobile, "@email", input.Email ?? "") != null)
                return Result("FAILED", "Mobile or e-mail already registered");
            // The sponsor is optional. When one is given, it must be an existing member whose
            // UserType is FBO.
            if (!string.IsNullOrEmpty(input.SponsorNo) &&
                Db.Scalar(environment, "SELECT 1 FROM Members WHERE FBONo = @s AND UserType = 'FBO'", "@s", input.SponsorNo) == null)
                return Result("FAILED", "Invalid sponsor");
            // Number allocation and insert share one transaction. If anything throws before
            // Commit, disposing the transaction rolls the insert back.
            using (var connection = Db.Open(environment))
            using (var tx = connection.BeginTransaction())
            {
                // Takes the digits after "CUST" in existing customer numbers, adds one and
                // left-pads to 8 digits. Example: a highest number of CUST00000041 gives
                // CUST00000042, and no customers gives CUST00000001. FOR UPDATE holds the scanned
                // rows until commit.
                string custNo = (string)Db.Command(connection, tx,
                    @"SELECT CONCAT('CUST', LPAD(IFNULL(MAX(CAST(SUBSTRING(FBONo, 5) AS UNSIGNED)), 0) + 1, 8, '0'))
                      FROM Members WHERE FBONo LIKE 'CUST%' FOR UPDATE").ExecuteScalar();
                // PinId is looked up from the pincode text and stays NULL when the pincode is
                // unknown. A blank sponsor is stored as NULL.
                Db.Command(connection, tx,
                    @"INSERT INTO Members (FBONo, UserType, Password, FirstName, LastName, Email, Mobile1, PinId, SponsorNo)
                      VALUES (@no, 'Customer', @pwd, @first, @last, @email, @mobile,
                              (SELECT PinId FROM Pincodes WHERE Pincode = @pin LIMIT 1), @sponsor)",
                    "@no", custNo, "@pwd", input.Password, "@first", input.FirstName.Trim(), "@last", input.LastName ?? "",
                    "@email", input.Email ?? "", "@mobile", input.Mobile.Trim(), "@pin", input.Pincode ?? "",
                    "@sponsor", NullIfEmpty(input.SponsorNo)).ExecuteNonQuery();
                tx.Commit();
                var dt = Result("SUCCESS", "Registered");
                dt.Columns.Add("UserNo");
                dt.Rows[0]["UserNo"] = custNo;
                return dt;
            }
        }

        /// <summary>The FBO whose shared link a customer follows (the sponsor of a customer registration).</summary>
        public DataTable FBOLinkShare(string environment, EncParam encInfo)
        {
            var input = Util.GetObject<FBOInput>(encInfo);
            // Only active members of UserType FBO qualify. The store is a LEFT JOIN, so StoreId
            // and StoreName can be null.
            var dt = Db.Table(environment,
                @"SELECT 'SUCCESS' AS Res, m.FBONo, m.FirstName, m.LastName, m.Mobile1, m.Email, m.StoreId, s.StoreName
                  FROM Members m LEFT JOIN Stores s ON s.StoreId = m.StoreId
                  WHERE m.FBONo = @fbo AND m.UserType = 'FBO' AND m.Status = 'Active'", "@fbo", input.FBONo ?? "");
            return dt.Rows.Count > 0 ? dt : Result("FAILED", "Invalid FBO");
        }

        /// <summary>Active products with their average rating, whether they are the member's favourites, and the stock
        /// available at the member's store (all stores when none is known).</summary>
        static DataTable Products(string environment, string filter, string fboNo, object categoryId, object subCatId, object productId, object search)
        {
            // Available stock is the sum of Qty minus BlockedQty per product at the member's
            // store; for example, rows 10−2 and 5−5 give 8 and "In Stock". When the member is
            // unknown or has no store, the subquery is NULL, IFNULL turns the test into StoreId =
            // StoreId, and the sum covers every store. filter is SQL text placed after the fixed
            // conditions, and @pid is bound for the filters that name it.
            return Db.Table(environment,
                @"SELECT p.ProductId, p.MasterSKU, p.DisplayName, p.TradeMarks, p.CategoryId, IFNULL(p.SubCatId, 0) AS SubCatId,
                         p.ProductTypeName AS ProductypeName, p.Description, p.ImgUrl, p.MRP, p.Price, p.CaseCreditsPerUnit,
                         CAST(IFNULL((SELECT ROUND(AVG(r.Ratings), 1) FROM ProductReviews r WHERE r.ProductId = p.ProductId), 0) AS CHAR) AS Rating,
                         IF(EXISTS (SELECT 1 FROM Favorites f WHERE f.ProductId = p.ProductId AND f.FBONo = @fbo), '1', '0') AS IsFav,
                         IFNULL(s.AvailQty, 0) AS AvailQty,
                         IF(IFNULL(s.AvailQty, 0) > 0, '1', '0') AS IsStockAvail,
                         IF(IFNULL(s.AvailQty, 0) > 0, 'In Stock', 'Out of Stock') AS StockMsg
                  FROM Products p
                  LEFT JOIN (SELECT ProductId, CAST(SUM(Qty - BlockedQty) AS SIGNED) AS AvailQty FROM Stock
                             WHERE StoreId = IFNULL((SELECT StoreId FROM Members WHERE FBONo = @fbo), StoreId)
                             GROUP BY ProductId) s ON s.ProductId = p.ProductId
                  WHERE p.IsActive = 1 AND (@cat IS NULL OR p.CategoryId = @cat OR p.SubCatId = @cat)
                    AND (@sub IS NULL OR p.SubCatId = @sub) AND (@search IS NULL OR p.DisplayName LIKE CONCAT('%', @search, '%'))
                    AND " + filter + " ORDER BY p.ProductId",
                "@fbo", fboNo ?? "", "@cat", categoryId, "@sub", subCatId, "@pid", productId, "@search", search);
        }

        /// <summary>
        /// Unpacks the request and feeds the main overload. Each public listing below differs only
        /// in the filter text it passes.
        /// </summary>
        static DataTable Products(string environment, EncParam encInfo, string filter)
        {
            var input = Util.GetObject<GetProducts_Input>(encInfo);
            // Blank ids and search text become NULL, which the query reads as no filter.
            return Products(environment, filter, input.FBONo, NullIfEmpty(input.CategoryId), NullIfEmpty(input.SubCatId),
                NullIfEmpty(input.ProductId), NullIfEmpty(input.SearchText));
        }

        /// <summary>
        /// "1 = 1" keeps the trailing AND valid when no extra filter is wanted.
        /// </summary>
        public string GetProductList(string environment, EncParam encInfo) =>
            JsonConvert.SerializeObject(Products(environment, encInfo, "1 = 1"));

        public string GetBestSeller(string environment, EncParam encInfo) =>
            JsonConvert.SerializeObject(Products(environment, encInfo, "p.IsBestSeller = 1"));

        /// <summary>
        /// ToTable(false, …) copies just the five named columns and keeps duplicate rows.
        /// </summary>
        public string GetProductsLite(string environment, EncParam encInfo) =>
            JsonConvert.SerializeObject(new DataView(Products(environment, encInfo, "1 = 1"))
                .ToTable(false, "ProductId", "MasterSKU", "DisplayName", "MRP", "ImgUrl"));

        public string GetProductDetails(string environment, EncParam encInfo) =>
            JsonConvert.SerializeObject(Products(environment, encInfo, "p.ProductId = @pid"));

        /// <summary>Other products of the given product's category.</summary>
        public string GetRelatedProducts(string environment, EncParam encInfo) =>
            JsonConvert.SerializeObject(Products(environment, encInfo,
                "p.ProductId <> @pid AND p.CategoryId = (SELECT CategoryId FROM Products WHERE ProductId = @pid)"));

        public DataTable MobGetProductListAll(string environment, MobGetProductListAll obj) =>
            Products(environment, "1 = 1", obj.FBONo, NullIfEmpty(obj.CategoryId), NullIfEmpty(obj.SubCatId), null, NullIfEmpty(obj.SearchText));

        /// <summary>Text/Value lists by Action: Country, State (of country Id), City (of state Id), Pincode (of city Id),
        /// Category, SubCategory (of category Id), RDO (of state Id).</summary>
        static DataTable DropDown(string environment, GetCommonDropDownsFilter_Input input)
        {
            string sql;
            // Action is matched without regard to case, and a null Action falls to the default
            // branch.
            switch ((input.Action ?? "").ToUpperInvariant())
            {
                case "COUNTRY": sql = "SELECT CountryName AS Text, CountryId AS Value FROM Countries ORDER BY CountryName"; break;
                // A missing Id falls back to country 1.
                case "STATE": sql = "SELECT StateName AS Text, StateId AS Value FROM States WHERE CountryId = IFNULL(@id, 1) ORDER BY StateName"; break;
                // For CITY, PINCODE and SUBCATEGORY, a missing Id compares with NULL and returns
                // no rows. RDO instead treats a missing Id as all states.
                case "CITY": sql = "SELECT CityName AS Text, CityId AS Value FROM Cities WHERE StateId = @id ORDER BY CityName"; break;
                case "PINCODE": sql = "SELECT CONCAT(Pincode, ' - ', PostOffice) AS Text, PinId AS Value FROM Pincodes WHERE CityId = @id ORDER BY Pincode"; break;
                case "CATEGORY": sql = "SELECT CategoryName AS Text, CategoryId AS Value FROM Categories WHERE ParentId IS NULL ORDER BY SortOrder"; break;
                case "SUBCATEGORY": sql = "SELECT CategoryName AS Text, CategoryId AS Value FROM Categories WHERE ParentId = @id ORDER BY SortOrder"; break;
                case "RDO":
                    sql = @"SELECT s.StoreName AS Text, s.StoreId AS Value FROM Stores s JOIN Pincodes p ON p.PinId = s.PinId
                            WHERE s.IsRDO = 1 AND s.IsActive = 1 AND (@id IS NULL OR p.StateId = @id) ORDER BY s.StoreName"; break;
                // An unknown action returns a table with no columns or rows rather than failing.
                default: return new DataTable();
            }
            // Every branch binds @id, including those whose SQL does not use it.
            return Db.Table(environment, sql, "@id", NullIfEmpty(input.Id));
        }

        public DataTable GetCommonDropDownsFilter(string environment, EncParam encInfo) =>
            DropDown(environment, Util.GetObject<GetCommonDropDownsFilter_Input>(encInfo));

        /// <summary>
        /// encInfo is not read; the list is always the full, unfiltered country list.
        /// </summary>
        public DataTable GetCountries(string environment, EncParam encInfo) =>
            Db.Table(environment, "SELECT CountryId, CountryName FROM Countries ORDER BY CountryName");

        /// <summary>The FBO's requests for purchases above the usual limits, with their answers.</summary>
        public DataSet MobGetBulkApproval(string environment, MobGetBulkApproval_input obj) =>
            Db.DataSet(environment,
                @"SELECT CONCAT(b.RequestNo, ': ', p.DisplayName, ' x ', b.Qty, ' - ', b.Status,
                                IF(b.Remarks = '', '', CONCAT(' (', b.Remarks, ')'))) AS BulkApprovalResponse
                  FROM BulkApprovals b JOIN Products p ON p.ProductId = b.ProductId
                  WHERE b.FBONo = @fbo ORDER BY b.Id DESC", "@fbo", obj.FBONo ?? "");

        /// <summary>The FBO's orders whose payment failed.</summary>
        public DataSet MobGetFAILEDInvoices(string environment, GetFAILEDInvoices_input obj) =>
            Db.DataSet(environment,
                @"SELECT o.BillID, o.OrderNo, CONCAT('BL', LPAD(o.BillID, 7, '0')) AS BillNo,
                         DATE_FORMAT(o.OrderDate, '%d-%m-%Y') AS BillDate, o.Status AS BillStatus,
                         IFNULL(SUM(l.Amount), 0) AS GrossAmount, o.BillAmount, '0.00' AS Tax_Amt,
                         o.BillAmount - IFNULL(SUM(l.Amount), 0) AS HcAmt, '0.00' AS DiscountAmt, 'Payment Failed' AS Status
                  FROM Orders o LEFT JOIN OrderLines l ON l.OrderNo = o.OrderNo
                  WHERE o.FBONo = @fbo AND o.Status = 'FAILED'
                  GROUP BY o.BillID, o.OrderNo, o.OrderDate, o.Status, o.BillAmount ORDER BY o.BillID DESC", "@fbo", obj.FBONo ?? "");

        /// <summary>The name of the member's store.</summary>
        public DataTable MobStoreName(string environment, MobStoreNameinput obj)
        {
            // Members without a store, and unknown members, produce no row here.
            var dt = Db.Table(environment,
                "SELECT s.StoreName AS Result FROM Members m JOIN Stores s ON s.StoreId = m.StoreId WHERE m.FBONo = @fbo",
                "@fbo", obj.FBONo ?? "");
            // An empty result is rebuilt as a single "No store found" row in the same Result
            // column, so the caller always gets exactly one row.
            if (dt.Rows.Count == 0)
            {
                dt.Columns.Clear();
                dt.Columns.Add("Result");
                dt.Rows.Add("No store found");
            }
            return dt;
        }

        /// <summary>The member with the store that serves them.</summary>
        public DataTable GetStoreFBODetails(string environment, EncParam encInfo)
        {
            var input = Util.GetObject<FBOInput>(encInfo);
            // The LEFT JOIN keeps members who have no store, with the store fields null.
            return Db.Table(environment,
                @"SELECT m.FBONo, m.FirstName, m.LastName, m.Mobile1, m.Email, m.Level, m.KYCStatus,
                         s.StoreId, s.StoreName, s.Address AS StoreAddress, s.Mobile AS StoreMobile, s.Email AS StoreEmail
                  FROM Members m LEFT JOIN Stores s ON s.StoreId = m.StoreId WHERE m.FBONo = @fbo", "@fbo", input.FBONo ?? "");
        }

        /// <summary>The RDOs (of a state, or all) with the header lines of their invoices.</summary>
        public DataTable MobGetRDOAddress(string environment, MobGetRDOAddress_input obj) =>
            Db.Table(environment,
                @"SELECT st.StateName, s.StoreName AS RDO, s.StoreName AS InvHeaderLine1,
                         CONCAT(s.Address, ' - ', p.Pincode) AS InvHeaderLine2, CONCAT('Ph: ', s.Mobile, ', ', s.Email) AS InvHeaderLine3
                  FROM Stores s JOIN Pincodes p ON p.PinId = s.PinId JOIN States st ON st.StateId = p.StateId
                  WHERE s.IsRDO = 1 AND s.IsActive = 1 AND (@state IS NULL OR st.StateId = @state) ORDER BY st.StateName",
                "@state", NullIfEmpty(obj.StateId));

        /// <summary>
        /// Same lists as GetCommonDropDownsFilter, but the filter arrives already decoded.
        /// </summary>
        public DataTable MobGetCommonDropDownsFilter(string environment, GetCommonDropDownsFilter_Input obj) => DropDown(environment, obj);

        /// <summary>The shop's policies for a user type (FBO, Customer), with those for all.</summary>
        public DataTable MobGetAleoStrPolicies(string environment, GetAleoStrPolicies_input obj) =>
            Db.Table(environment,
                @"SELECT Pid, PolicyTypeName, UserType, PolicyDescription FROM Policies
                  WHERE IsActive = 1 AND (@type IS NULL OR UserType IN (@type, 'All')) ORDER BY Pid",
                "@type", NullIfEmpty(obj.UserType));

        /// <summary>Logs Atom's answer to a status request (its XML VerifyOutput); VERIFIED="SUCCESS" marks the order paid.</summary>
        public DataTable CheckPGStatus(string environment, PGStatusReq obj)
        {
            // Starts as "", so an answer without the attribute, or one that is not well-formed
            // XML, is logged with an empty status.
            string verified = "";
            try { verified = (string)XElement.Parse(obj.Response).Attribute("VERIFIED") ?? ""; }
            catch (System.Xml.XmlException) { }
            // Only VERIFIED="SUCCESS" is mapped, to TXN_SUCCESS; any other value is logged as
            // received. The amount is passed as text.
            SSDal.Instance.ShoppingCartService.PGTransLog(environment, OrderNo: obj.TxnNo, txn_amount: obj.Amount.ToString(),
                txn_date: obj.TxnDate, PayMode: "ATOM", status: verified == "SUCCESS" ? "TXN_SUCCESS" : verified,
                post_url: obj.ReqUrl, response_text: obj.Response);
            // Answers with the order's status as the database holds it once the log call has
            // returned.
            return Db.Table(environment, "SELECT OrderNo, Status FROM Orders WHERE OrderNo = @order", "@order", obj.TxnNo ?? "");
        }

        /// <summary>Stores a courier status pushed by ShipWay and sets the delivery status of the order's invoice.</summary>
        public string GetCourierStatusFromWebhooks(string environment, WebHooks webHooks, string inputJson)
        {
            // The raw payload is stored first, so it is kept even when no invoice has that order
            // number.
            Db.Execute(environment,
                "INSERT INTO CourierWebhooks (OrderNo, Awbno, Carrier, CurrentStatus, Payload) VALUES (@order, @awb, @carrier, @status, @json)",
                "@order", webHooks.order_id ?? "", "@awb", webHooks.awbno ?? "", "@carrier", webHooks.carrier ?? "",
                "@status", webHooks.current_status ?? "", "@json", inputJson);
            // An empty awbno leaves the existing tracking number in place.
            Db.Execute(environment,
                "UPDATE Invoices SET DeliveryStatus = @status, TrackNo = IF(@awb = '', TrackNo, @awb) WHERE OrderNo = @order",
                "@status", webHooks.current_status ?? "", "@awb", webHooks.awbno ?? "", "@order", webHooks.order_id ?? "");
            // The same text is returned whatever the two statements changed.
            return "Success";
        }

        /// <summary>
        /// At most one row: the newest active release by date, with the higher RowId breaking ties.
        /// </summary>
        public DataTable GetSystemVersion(string environment) =>
            Db.Table(environment,
                @"SELECT RowId AS rowId, IOS AS iOS, Android AS android, PelleNix AS pelleNix, ERP AS erp, POS AS pos,
                         DATE_FORMAT(ReleaseDate, '%Y-%m-%d') AS releaseDate, Status AS status,
                         IOSMessage AS iOSVersionUpdateMessage, AndroidMessage AS androidVersionUpdateMessage
                  FROM AppVersions WHERE Status = 'Active' ORDER BY ReleaseDate DESC, RowId DESC LIMIT 1");

        /// <summary>Ends the session (token null) or gives it a new token; answers the number of sessions changed.</summary>
        public string LogOut(string environment, string userId, string ipAddress, string loginAs, string token) =>
            Db.Execute(environment,
                token == null
                    ? "UPDATE UserSessions SET IsActive = 0 WHERE UserId = @user AND IpAddress = @ip AND LoginAs = @as"
                    : "UPDATE UserSessions SET Token = @token WHERE UserId = @user AND IpAddress = @ip AND LoginAs = @as AND IsActive = 1",
                "@user", userId ?? "", "@ip", ipAddress ?? "", "@as", loginAs ?? "", "@token", token).ToString();

        /// <summary>An FBO's registration as the welcome mail and the application form show it.</summary>
        public DataSet MOBGETRegistation(string environment, MobInsUpdFBOIn obj)
        {
            // Sponsor fields come through a LEFT JOIN with IFNULL, so an FBO without a sponsor
            // gets empty strings. Middle names are always empty and MailerDispatch is always
            // 'E-Mail'.
            var ds = Db.DataSet(environment,
                @"SELECT 'Success' AS result, m.FBONo, m.Salutation AS FBOSalutation, m.FirstName AS DistFname, '' AS DistMname,
                         m.LastName AS DistLname, m.MotherMaidenName AS FBOMotherMaidenName, m.DateOfBirth AS FBODateOfBirth,
                         m.MaritalStatus AS FBOMaritalStatus, m.Email, m.Mobile1, m.Mobile2, m.Address1 AS FboAddress1,
                         m.Address2 AS FboAddress2, m.Address3 AS FboAddress3, m.Address4 AS FboAddress4, p.Pincode AS PinCode,
                         p.PostOffice AS PostalOfficeName, c.CityName AS Cityname, st.StateName AS Statename, co.CountryName,
                         m.PANNo AS FBOPANNo, m.AadharNo AS FBOAAdharCardNo, m.Latitude AS FBOLatitude, m.Longitude AS FBOLongitude,
                         m.IpAddress AS FBOIpAddress, m.DateOfJoin AS FBoCreatedDate, 'E-Mail' AS MailerDispatch,
                         IFNULL(m.SponsorNo, '') AS FBOSpouseId, IFNULL(sp.Salutation, '') AS SponSalutation,
                         IFNULL(sp.FirstName, '') AS SponFname, '' AS SponMname, IFNULL(sp.LastName, '') AS SponLname,
                         IFNULL(sp.Email, '') AS SponEmail, IFNULL(sp.Mobile1, '') AS SponMobile,
                         IFNULL(CONCAT_WS(', ', NULLIF(sp.Address1, ''), NULLIF(sp.Address2, '')), '') AS SponAddress
                  FROM Members m
                  LEFT JOIN Pincodes p ON p.PinId = m.PinId LEFT JOIN Cities c ON c.CityId = p.CityId
                  LEFT JOIN States st ON st.StateId = p.StateId LEFT JOIN Countries co ON co.CountryId = st.CountryId
                  LEFT JOIN Members sp ON sp.FBONo = m.SponsorNo
                  WHERE m.FBONo = @fbo AND m.UserType = 'FBO'", "@fbo", obj.FBoNumber ?? "");
            // When no FBO matches, a row is added with the text in the first column, result, and
            // every other column null. Callers can tell the two cases apart by reading result.
            if (ds.Tables[0].Rows.Count == 0)
                ds.Tables[0].Rows.Add("FBO not found");
            return ds;
        }
    }
}
