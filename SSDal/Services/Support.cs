/*
 * Serves the app's read paths and support tickets from MySQL through the Db helpers and the shared
 * MobileLists queries. The launch and product-list methods take the DataSet from
 * MobileLists.ProductList, name its tables and serialise it with Json.NET, so the table names
 * become the JSON keys. The Pwd readers return data only when the FBO number and password match.
 * Login checks the password rules before it sends any OTP. The ticket, stock, quantity-limit and
 * receipt methods read and write the ticket, stock, order and invoice tables that the order and
 * payment code also uses.
 */
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace SSDal
{
    public partial class CommonService
    {
        /// <summary>The app's launch data as one JSON object: Category (with its banner image), SubCategory and Products.</summary>
        public string MobLaunchDataJson(string environment, MobLaunchDataIn obj)
        {
            // before puts the category and subcategory queries first, so the products land in the
            // third table.
            var ds = MobileLists.ProductList(environment, obj.FBONo, obj.CategoryId, obj.SubCatId, obj.Tag,
                before: MobileLists.TopCategories + MobileLists.SubCategories);
            // Json.NET writes a DataSet as an object keyed by table name, so these names become
            // the JSON keys the app reads.
            ds.Tables[0].TableName = "Category";
            ds.Tables[1].TableName = "SubCategory";
            ds.Tables[2].TableName = "Products";
            return JsonConvert.SerializeObject(ds);
        }

        /// <summary>The product list (by category, subcategory or search text) as a JSON object holding Products.</summary>
        public string MobGetProductListAllJson(string environment, MobGetProductListAll obj)
        {
            // Without before, the product list is the only table.
            var ds = MobileLists.ProductList(environment, obj.FBONo, obj.CategoryId, obj.SubCatId, search: obj.SearchText);
            ds.Tables[0].TableName = "Products";
            return JsonConvert.SerializeObject(ds);
        }

        /// <summary>
        /// The password condition is added to the shared FBODetails query. BINARY makes the
        /// comparison case-sensitive, and a wrong password gives no rows.
        /// </summary>
        public DataTable MobgetFBODetailsPwd(string environment, MobgetFBODetailsIn obj) =>
            Db.Table(environment, MobileLists.FBODetails + " AND BINARY m.Password = @pwd", "@no", obj?.FBONo ?? "", "@pwd", obj?.Password ?? "");

        /// <summary>
        /// Joining the member on the password makes a wrong password return no addresses rather
        /// than an error. Only active addresses are listed, with the default one first.
        /// </summary>
        public DataTable MobGetShippingDetailsPwd(string environment, MobGetShippingDetailsIn obj) =>
            Db.Table(environment,
                @"SELECT a.ShipID, a.Name, a.Residence, a.MobileNo, pc.StateId, s.StateName, pc.CityId, c.CityName, a.PinId AS PINID,
                    pc.Pincode, IF(a.IsDefault = 1, 'true', 'false') AS Checked, a.GSTIN, a.Mobile2, a.Email, a.PinId AS PostOfficeId,
                    pc.PostOffice, a.IsDefault, 'Active' AS Status, a.IsActive
                  FROM ShippingAddresses a JOIN Members m ON m.FBONo = a.FBONo AND BINARY m.Password = @pwd
                  LEFT JOIN Pincodes pc ON pc.PinId = a.PinId LEFT JOIN Cities c ON c.CityId = pc.CityId LEFT JOIN States s ON s.StateId = pc.StateId
                  WHERE a.FBONo = @fbo AND a.IsActive = 1 ORDER BY a.IsDefault DESC, a.ShipID",
                "@fbo", obj?.FBONo ?? "", "@pwd", obj?.Password ?? "");

        /// <summary>
        /// A null input or a failed password check gives an empty table with no columns.
        /// </summary>
        public DataTable MobGetFBOInvListPwd(string environment, MobGetFBOInvList_inputs obj) =>
            obj != null && MobileLists.PasswordOk(environment, obj.FBONo, obj.Password) ? MobileLists.Invoices(environment, obj).Tables[0] : new DataTable();

        /// <summary>Login by user id (FBO number, mobile or e-mail) and password. A password that breaks the password rules
        /// (it holds the first or last name, or three ascending digits) must be updated first; Type 1 and 5 also get a login OTP by SMS.</summary>
        public DataSet MobCustLoginPwd(string environment, MobCustLoginIn obj)
        {
            // The user id can match an active member's FBO number, mobile or e-mail. Of the
            // matches, the first whose stored password equals the given one exactly is used.
            var row = Db.Table(environment,
                    @"SELECT m.MemberId AS Id, m.FBONo AS UserNo, m.FirstName, m.LastName, m.Password, IF(m.UserType = 'FBO', 1, 2) AS UserType,
                        IFNULL(pc.Pincode, '') AS Pincode, IF(m.UserType = 'FBO', m.FBONo, IFNULL(m.SponsorNo, '')) AS FNumber,
                        IFNULL(m.StoreId, '') AS StockRDOID, m.Mobile1 AS MobileNo, m.Email
                      FROM Members m LEFT JOIN Pincodes pc ON pc.PinId = m.PinId
                      WHERE (m.FBONo = @user OR m.Mobile1 = @user OR m.Email = @user) AND m.Status = 'Active'",
                    "@user", obj?.UserId ?? "")
                .Rows.Cast<DataRow>().FirstOrDefault(r => (string)r["Password"] == obj.Password);
            // An unknown user and a wrong password get the same answer.
            if (row == null)
                return MobileLists.Answer("Res", "FAILED", "MSG", "Invalid User Id or Password", "OTP", "");

            // The rules are checked on lower-cased text, so a password holding the first name in
            // any letter case breaks the rule.
            string password = obj.Password.ToLowerInvariant(), first = row["FirstName"].ToString().ToLowerInvariant(),
                last = row["LastName"].ToString().ToLowerInvariant();
            // An empty name is skipped, because every string contains the empty string and would
            // fail the rule.
            bool hasFirst = first.Length > 0 && password.Contains(first), hasLast = last.Length > 0 && password.Contains(last);
            // Looks for a digit followed by the next two character codes. For example, "ab123"
            // matches at index 2, while "135" and "321" do not.
            bool consecutive = Enumerable.Range(0, password.Length - 2).Any(i =>
                char.IsDigit(password[i]) && password[i + 1] == password[i] + 1 && password[i + 2] == password[i] + 2);
            // A password that breaks a rule gets no OTP and no login data beyond the id, number
            // and names, plus flags for the rules it broke.
            if (hasFirst || hasLast || consecutive)
                return MobileLists.Answer("Res", "UPDATEPASSWORD", "MSG", "Your password does not meet the password rules. Please update it.",
                    "Id", row["Id"], "UserNo", row["UserNo"], "FirstName", row["FirstName"], "LastName", row["LastName"],
                    "ContentText", "The password must not contain your first name, your last name or three consecutive numbers.",
                    "isFirstName", hasFirst ? "1" : "0", "isLastName", hasLast ? "1" : "0", "isConsecutiveNumber", consecutive ? "1" : "0",
                    "ContentTextMsg", "Please choose a new password", "FirstNameMsg", "The password contains your first name",
                    "LastNameMsg", "The password contains your last name", "ConsecutiveMsg", "The password contains consecutive numbers");

            string otp = "", sms = "";
            // Only login types 1 and 5 get an OTP, which is sent to the member's mobile. Other
            // types answer with an empty OTP and SMS text.
            if (obj.Type == 1 || obj.Type == 5)
            {
                // The OTP is stored under the FBO number even when the login used a mobile or an
                // e-mail.
                otp = Otps.New(environment, row["UserNo"].ToString(), "LOGIN");
                sms = "Your login OTP is " + otp + ". It is valid for 10 minutes.";
                SmsGateway.Send(row["MobileNo"].ToString(), sms);
            }
            // The answer carries the OTP and its SMS text, and MOBILEOTPExpired is fixed at 0.
            return MobileLists.Answer("Res", "SUCCESS", "Msg", "Login successful", "Id", row["Id"], "UserNo", row["UserNo"],
                "FirstName", row["FirstName"], "UserType", row["UserType"], "Pincode", row["Pincode"], "OTP", otp,
                "FNumber", row["FNumber"], "MOBILEOTPExpired", 0, "StockRDOID", row["StockRDOID"].ToString(),
                "MobileNo", row["MobileNo"], "SMSMessage", sms, "Email", row["Email"]);
        }

        /// <summary>
        /// Documents come in DocumentId order, each with its IsMandatory flag.
        /// </summary>
        public DataTable GetDocumentList(string environment) =>
            Db.Table(environment, "SELECT DocumentId, DocumentName, IsMandatory FROM DocumentList ORDER BY DocumentId");

        /// <summary>Stores a support ticket and gives it a ticket number; answers the ticket with its query and sub-query names.</summary>
        public DataTable SaveCustomerTicket(string environment, EncParam encInfo)
        {
            var obj = Util.GetObject<CustomerTicketIn>(encInfo);
            // One batch inserts the ticket, keeps its new id in the session variable @ticket,
            // makes the ticket number from it (id 15 gives TKT0000015) and reads the row back. The
            // query and sub-query names are both looked up in QueryTypes. Null text fields are
            // stored as empty strings.
            return Db.Table(environment,
                @"INSERT INTO CustomerTickets (FBONumber, Name, EmailId, MobileNumber, QueryTypeId, SubQueryId, Description)
                    VALUES (@fbo, IFNULL(@name, ''), IFNULL(@email, ''), IFNULL(@mobile, ''), @query, @sub, IFNULL(@description, ''));
                  SET @ticket = LAST_INSERT_ID();
                  UPDATE CustomerTickets SET TicketNumber = CONCAT('TKT', LPAD(@ticket, 7, '0')) WHERE CustomerTicketID = @ticket;
                  SELECT t.CustomerTicketID, t.TicketNumber, t.FBONumber, t.Name, t.EmailId, t.MobileNumber, t.Description,
                      IFNULL(q.QueryType, '') AS QueryType, IFNULL(sq.QueryType, '') AS SubQuery, t.EmailSent
                  FROM CustomerTickets t LEFT JOIN QueryTypes q ON q.QueryTypeId = t.QueryTypeId LEFT JOIN QueryTypes sq ON sq.QueryTypeId = t.SubQueryId
                  WHERE t.CustomerTicketID = @ticket",
                "@fbo", obj.FBONumber, "@name", obj.Name, "@email", obj.EmailId, "@mobile", obj.MobileNumber,
                "@query", obj.QueryTypeId, "@sub", obj.SubQueryId, "@description", obj.Description);
        }

        /// <summary>
        /// Returns the number of tickets marked, which is 0 for an unknown id.
        /// </summary>
        public int UpdateEmailStatus(string environment, int customerTicketId) =>
            Db.Execute(environment, "UPDATE CustomerTickets SET EmailSent = 1 WHERE CustomerTicketID = @id", "@id", customerTicketId);

        /// <summary>
        /// In the search, an empty filter switches off its condition, and the text matches an exact
        /// FBO number or any part of the full name.
        /// </summary>
        public DataTable GetSearchDirectSellar(string environment, EncParam encInfo) =>
            MobGetSearchDirectSellar(environment, Util.GetObject<FBOSearch>(encInfo));

        /// <summary>Active FBOs by number or name, narrowed by state, city or pin code (at most 50).</summary>
        public DataTable MobGetSearchDirectSellar(string environment, FBOSearch obj) =>
            Db.Table(environment,
                @"SELECT m.FBONo, m.FirstName, m.LastName, IFNULL(c.CityName, '') AS City, IFNULL(s.StateName, '') AS State, IFNULL(pc.Pincode, '') AS Pincode
                  FROM Members m LEFT JOIN Pincodes pc ON pc.PinId = m.PinId LEFT JOIN Cities c ON c.CityId = pc.CityId
                  LEFT JOIN States s ON s.StateId = pc.StateId
                  WHERE m.UserType = 'FBO' AND m.Status = 'Active'
                    AND (@q = '' OR m.FBONo = @q OR CONCAT_WS(' ', m.FirstName, m.LastName) LIKE CONCAT('%', @q, '%'))
                    AND (@state = '' OR pc.StateId = @state) AND (@city = '' OR pc.CityId = @city) AND (@pin = '' OR pc.Pincode = @pin)
                  ORDER BY m.FirstName, m.FBONo LIMIT 50",
                "@q", obj?.SearchText ?? "", "@state", obj?.StateId ?? "", "@city", obj?.CityId ?? "", "@pin", obj?.Pincode ?? "");

        /// <summary>
        /// Without input info the parent is 0, which lists the top-level query types, because a
        /// null ParentId counts as 0. With input info, it lists the sub-types of the given type.
        /// </summary>
        public DataTable GetQueryTypes(string environment, EncParam encInfo) =>
            Db.Table(environment,
                "SELECT QueryTypeId, QueryType, IFNULL(ParentId, 0) AS ParentId FROM QueryTypes WHERE IFNULL(ParentId, 0) = @parent ORDER BY QueryTypeId",
                "@parent", string.IsNullOrEmpty(encInfo?.Info) ? 0 : Util.GetObject<QueryTypeIn>(encInfo).QueryTypeId);

        /// <summary>Stock of a store (by id or name), optionally for some SKUs (comma separated) and a category (id or name).</summary>
        public DataTable GetProductStockList(string environment, string rdo, string skus, string category) =>
            Db.Table(environment,
                @"SELECT st.StoreId, st.StoreName AS RDO, p.ProductId, p.MasterSKU, p.DisplayName, c.CategoryName,
                    s.Qty, s.BlockedQty, s.Qty - s.BlockedQty AS AvailableQty
                  FROM Stock s JOIN Stores st ON st.StoreId = s.StoreId JOIN Products p ON p.ProductId = s.ProductId
                  JOIN Categories c ON c.CategoryId = p.CategoryId
                  WHERE (CAST(st.StoreId AS CHAR) = @rdo OR st.StoreName = @rdo)
                    AND (@skus = '' OR FIND_IN_SET(p.MasterSKU, REPLACE(@skus, ' ', '')))
                    AND (@cat = '' OR CAST(p.CategoryId AS CHAR) = @cat OR CAST(p.SubCatId AS CHAR) = @cat OR c.CategoryName = @cat)
                  ORDER BY p.ProductId",
                "@rdo", rdo ?? "", "@skus", skus ?? "", "@cat", category ?? "");

        /// <summary>
        /// For example, a limit of 10 plus 5 approved bulk gives 15. With 6 in paid and 4 in
        /// pending orders this month, 5 are left. Orders of earlier months, and orders in any other
        /// status, do not count.
        /// </summary>
        public DataTable GetMaxAvalQtyBasedOnFBo(string environment, EncParam encInfo) =>
            MobGetMaxAvalQtyBasedOnFBo(environment, Util.GetObject<GetMaxAvalQty>(encInfo));

        /// <summary>Per product with a quantity limit: what the member may buy this month (the limit plus approved bulk
        /// quantities), what it bought (paid orders), what it holds in unpaid orders (reserved, with a limit of its own), and what is left.</summary>
        public DataTable MobGetMaxAvalQtyBasedOnFBo(string environment, GetMaxAvalQty obj) =>
            Db.Table(environment,
                @"SELECT fboid, productid, maxallowedquantity, quantity, reservedquantity, quantity + reservedquantity AS total,
                    IF(quantity + reservedquantity > maxallowedquantity, 'True', 'False') AS maxallowedquantityexceeded,
                    IF(reservedquantity > maxreserved, 'True', 'False') AS reservedquantityexceeded,
                    GREATEST(maxallowedquantity - quantity - reservedquantity, 0) AS availablemaxquantity,
                    GREATEST(maxreserved - reservedquantity, 0) AS availablereservedquantity
                  FROM (SELECT m.MemberId AS fboid, l.ProductId AS productid, l.MaxReservedQty AS maxreserved,
                      CAST(l.MaxAllowedQty + IFNULL((SELECT SUM(b.Qty) FROM BulkApprovals b
                          WHERE b.FBONo = m.FBONo AND b.ProductId = l.ProductId AND b.Status = 'Approved'), 0) AS SIGNED) AS maxallowedquantity,
                      CAST(IFNULL(SUM(IF(o.Status = 'PAID', ol.Qty, 0)), 0) AS SIGNED) AS quantity,
                      CAST(IFNULL(SUM(IF(o.Status = 'PENDING', ol.Qty, 0)), 0) AS SIGNED) AS reservedquantity
                    FROM ProductQtyLimits l JOIN Members m ON m.FBONo = @fbo
                    LEFT JOIN Orders o ON o.CustID = m.FBONo AND o.OrderDate >= DATE_FORMAT(NOW(), '%Y-%m-01')
                    LEFT JOIN OrderLines ol ON ol.OrderNo = o.OrderNo AND ol.ProductId = l.ProductId
                    WHERE @product = 0 OR l.ProductId = @product
                    GROUP BY m.MemberId, m.FBONo, l.ProductId, l.MaxAllowedQty, l.MaxReservedQty) q
                  ORDER BY productid",
                "@fbo", obj?.FBONo ?? "", "@product", obj?.ProductId ?? 0);

        /// <summary>A payment receipt: the paid order with its invoice (Tables[0]) and its lines (Tables[1]).</summary>
        public DataSet GetReceiptDetailsBasedOnReceiptId(string environment, string receiptNumber) =>
            Db.DataSet(environment,
                @"SELECT i.ReceiptNo, DATE_FORMAT(i.InvDate, '%d-%m-%Y') AS ReceiptDate, i.InvNo, o.OrderNo, o.CustID AS FBONo,
                    CONCAT_WS(' ', m.FirstName, m.LastName) AS Name, o.BillAmount, o.WalAmt, o.BalPmtAmt, i.NetAmt, o.Status AS PaymentStatus,
                    IFNULL(st.StoreName, '') AS BranchName
                  FROM Invoices i JOIN Orders o ON o.OrderNo = i.OrderNo LEFT JOIN Members m ON m.FBONo = o.CustID
                  LEFT JOIN Stores st ON st.StoreId = o.StoreId WHERE i.ReceiptNo = @receipt;
                  SELECT p.MasterSKU, p.DisplayName, l.Qty, l.Price, l.Amount, l.CC
                  FROM Invoices i JOIN OrderLines l ON l.OrderNo = i.OrderNo JOIN Products p ON p.ProductId = l.ProductId
                  WHERE i.ReceiptNo = @receipt ORDER BY l.Id",
                "@receipt", receiptNumber);
    }
}
