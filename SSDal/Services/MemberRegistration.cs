/*
 * Answers the app's member screens with SQL queries: dashboard figures, member registration and
 * profile updates, invoices, pin code and post office lookups, shipping addresses, newsletter
 * sign-up, missing-offer reports, notices and payment options. Most methods run a single query or
 * statement against the given environment and hand back the rows as DataTable or DataSet. Member
 * saving goes through SaveMember, which runs every validation query before it writes anything,
 * then reads the saved member back with one shared query. Shipping address saving and listing
 * share AddressList, so the web and app lists have the same columns.
 */
using System;
using System.Data;
using System.Globalization;

namespace SSDal
{
    // DAL of CommonController.MemberRegistration, .RegistrationFormAndAddresses, .JoiningFormTablePdf and .JoiningFormTemplatePdf: member registration from the app, dashboard, invoices, addresses.
    public partial class CommonService
    {
        /// <summary>Tables[0]: the member's dashboard figures (no row for an unknown member); Tables[1]: the active notices per app page.</summary>
        public DataSet MobDashboard(string environment, MobDashboardIn obj) =>
            Db.DataSet(environment, @"
SELECT m.Level AS Rankname,
    COALESCE((SELECT o.TotalCC FROM Orders o WHERE o.FBONo = m.FBONo AND o.Status = 'PAID' ORDER BY o.OrderDate DESC, o.BillID DESC LIMIT 1), 0) AS LastpurchaseCC,
    COALESCE(li.InvNo, '') AS InvNo, COALESCE(DATE_FORMAT(li.InvDate, '%d-%m-%Y'), '') AS InvDate,
    (SELECT COALESCE(SUM(TotalCC), 0) FROM Orders WHERE FBONo = m.FBONo AND Status = 'PAID'
        AND OrderDate >= DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01') AND OrderDate < DATE_FORMAT(CURDATE(), '%Y-%m-01')) AS PrevCC,
    (SELECT COALESCE(SUM(TotalCC), 0) FROM Orders WHERE FBONo = m.FBONo AND Status = 'PAID' AND OrderDate >= DATE_FORMAT(CURDATE(), '%Y-%m-01')) AS CurrCC,
    (SELECT COALESCE(SUM(TotalCC), 0) FROM Orders WHERE FBONo = m.FBONo AND Status = 'PAID') AS totalCC,
    (SELECT COALESCE(SUM(Amount), 0) FROM WalletTransactions WHERE FBONo = m.FBONo AND Kind = 'BONUS' AND Status = 'DONE'
        AND CreatedOn >= DATE_FORMAT(CURDATE() - INTERVAL 1 MONTH, '%Y-%m-01') AND CreatedOn < DATE_FORMAT(CURDATE(), '%Y-%m-01')) AS LastMonBonus,
    (SELECT COALESCE(SUM(Amount), 0) FROM WalletTransactions WHERE FBONo = m.FBONo AND Kind = 'BONUS' AND Status = 'DONE') AS TotalBonus,
    (SELECT COUNT(*) FROM Members WHERE SponsorNo = m.FBONo) AS SponsorCount,
    (SELECT COALESCE(SUM(Amount), 0) FROM WalletTransactions WHERE FBONo = m.FBONo AND Status = 'DONE') AS FBOAvalBal,
    s.SaleNCPFlag, s.ShopStatus, s.ShopMsg, s.MaxOrdLmt, s.MaxOrdLmtMsg, s.MinOrdLmtPrm, s.MinOrdLmtPrmMsg, s.MinOrdLmtSec, s.MinOrdLmtSecMsg,
    m.KYCStatus,
    CASE WHEN EXISTS (SELECT 1 FROM NoticeBoard WHERE IsActive = 1) THEN '1' ELSE '0' END AS NotSts,
    m.ProfilePic AS ProfPic,
    COALESCE((SELECT Status FROM Orders WHERE FBONo = m.FBONo ORDER BY OrderDate DESC, BillID DESC LIMIT 1), '') AS Orderstatus,
    CASE WHEN m.SponsorNo IS NULL THEN 'No sponsor is linked to this FBO ID' ELSE '' END AS Refcheckmsg,
    CASE WHEN m.Status <> 'Active' THEN 'This FBO ID is not active for ordering' ELSE '' END AS OrderNotElgMsg,
    m.Status AS FBOStatus,
    CASE WHEN m.AgeProof <> '' OR m.KYCStatus <> 'Pending' THEN '1' ELSE '0' END AS KYCUpload,
    CASE WHEN m.PANNo <> '' THEN '1' ELSE '0' END AS PANStatus,
    oc.Cnt AS FboOrderCount, CASE WHEN oc.Cnt = 0 THEN 'FIRST' ELSE 'REPEAT' END AS FboOrderType,
    s.FboOrderElgCC, s.FboFirstOrdCC, s.FreeGiftPromotionFlag AS freeGiftPromotionFlag
FROM Members m
CROSS JOIN MemberAppSettings s
CROSS JOIN (SELECT COUNT(*) AS Cnt FROM Orders WHERE FBONo = @fbo AND Status = 'PAID') oc
LEFT JOIN (SELECT i.InvNo, i.InvDate FROM Invoices i JOIN Orders o ON o.OrderNo = i.OrderNo
    WHERE o.FBONo = @fbo ORDER BY i.InvDate DESC, i.InvId DESC LIMIT 1) li ON 1 = 1
WHERE m.FBONo = @fbo;
SELECT Route, PageID, NoticeMsg FROM NoticeBoard WHERE IsActive = 1 ORDER BY PageID, NoticeId;",
                "@fbo", obj.FBONo);

        /// <summary>Registers a new member (no FBoNumber) under a sponsor with the next member number, or updates the
        /// member FBoNumber names. Tables[0] holds result ("Success" or why not) and, on success, the member's details.</summary>
        public DataSet MobInsUpdFBO(string environment, MobInsUpdFBOIn obj) => SaveMember(environment, obj);

        /// <summary>
        /// Same path as MobInsUpdFBO: both entry points go through SaveMember and answer
        /// identically.
        /// </summary>
        public DataSet MobInsUpdFBOJson(string environment, MobInsUpdFBOIn obj) => SaveMember(environment, obj);

        /// <summary>
        /// Checks run in a fixed order (required fields, member or sponsor, pin code, birth date,
        /// duplicate mobile, duplicate email), and the first failure returns its message. No write
        /// happens until all checks pass.
        /// </summary>
        DataSet SaveMember(string environment, MobInsUpdFBOIn obj)
        {
            // Only mobile and e-mail are required here; every other text field falls back to ""
            // further down.
            if (string.IsNullOrWhiteSpace(obj.Mobile1) || string.IsNullOrWhiteSpace(obj.Email))
                return RegistrationResult("Mobile and Email are required");
            // A non-empty FBoNumber selects the update path; without one, a new member is
            // registered under SponsorNo.
            bool update = !string.IsNullOrEmpty(obj.FBoNumber);
            // A null scalar is taken as no FBO member with that number; rows of other user types
            // do not count.
            if (update && Db.Scalar(environment, "SELECT 1 FROM Members WHERE FBONo = @fbo AND UserType = 'FBO'", "@fbo", obj.FBoNumber) == null)
                return RegistrationResult("Invalid FBO Number");
            // On registration the sponsor must be an existing FBO member, because the insert below
            // copies data from the sponsor's row.
            if (!update && Db.Scalar(environment, "SELECT 1 FROM Members WHERE FBONo = @fbo AND UserType = 'FBO'", "@fbo", obj.SponsorNo) == null)
                return RegistrationResult("Invalid Sponsor ID");
            // A pin code can have several rows, one per post office, so the lowest PinId is
            // stored; for a pin code with PinIds 40 and 41, the member gets 40.
            object pinId = Db.Scalar(environment, "SELECT PinId FROM Pincodes WHERE Pincode = @pin ORDER BY PinId LIMIT 1", "@pin", obj.Pincode);
            // A pin code with no row rejects the request.
            if (pinId == null)
                return RegistrationResult("Invalid Pincode");
            // Only these exact layouts parse, with the invariant culture: "1990-05-17" and
            // "17/05/1990" pass, while "5/17/1990" or a value with extra spaces fails.
            if (!DateTime.TryParseExact(obj.DateOfBirth, new[] { "yyyy-MM-dd", "dd/MM/yyyy", "dd-MM-yyyy", "yyyy-MM-ddTHH:mm:ss" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dob))
                return RegistrationResult("Invalid Date of Birth");
            // For a new member the number is still unknown, so "" stands in for it in the
            // duplicate checks below.
            string fbo = update ? obj.FBoNumber : "";
            // On update the member's own row is excluded, so keeping the same mobile passes. On
            // registration any member whose number isn't "" and who has this mobile blocks the
            // request.
            if (Db.Scalar(environment, "SELECT 1 FROM Members WHERE Mobile1 = @mobile AND FBONo <> @fbo", "@mobile", obj.Mobile1, "@fbo", fbo) != null)
                return RegistrationResult("Mobile number is already registered");
            // Same rule as the mobile check, applied to e-mail; the mobile check runs first, so a
            // request clashing on both reports the mobile.
            if (Db.Scalar(environment, "SELECT 1 FROM Members WHERE Email = @email AND FBONo <> @fbo", "@email", obj.Email, "@fbo", fbo) != null)
                return RegistrationResult("Email is already registered");

            // Name/value pairs shared by both statements, 19 pairs or 38 entries. Optional text
            // becomes "", while MaritalStatus, Email and Mobile1 pass as given. @pin carries the
            // PinId found above, not the pin code.
            var values = new object[] {
                "@salutation", obj.Salutation ?? "", "@first", obj.FirstName ?? "", "@last", obj.LastName ?? "",
                "@mother", obj.mothermedian ?? "", "@dob", dob, "@marital", obj.MaritalStatus, "@email", obj.Email, "@mobile", obj.Mobile1,
                "@a1", obj.Address1 ?? "", "@a2", obj.Address2 ?? "", "@a3", obj.Address3 ?? "", "@a4", obj.Address4 ?? "", "@pin", pinId,
                "@pan", obj.PANNo ?? "", "@aadhar", obj.AAdharCardNo ?? "", "@ageProof", obj.AgeProof ?? "",
                "@lat", obj.Latitude ?? "", "@lng", obj.Longitude ?? "", "@ip", obj.IpAddress ?? "" };
            // Both branches leave fbo holding the member number that the final read-back query
            // uses.
            if (update)
            {
                // Sponsor, store and password are left unchanged on update. An empty AgeProof
                // keeps the stored one, so the app can update a profile without sending the proof
                // again.
                Db.Execute(environment, @"UPDATE Members SET Salutation = @salutation, FirstName = @first, LastName = @last, MotherMaidenName = @mother,
    DateOfBirth = @dob, MaritalStatus = @marital, Email = @email, Mobile1 = @mobile, Address1 = @a1, Address2 = @a2, Address3 = @a3, Address4 = @a4,
    PinId = @pin, PANNo = @pan, AadharNo = @aadhar, AgeProof = IF(@ageProof = '', AgeProof, @ageProof), Latitude = @lat, Longitude = @lng, IpAddress = @ip
WHERE FBONo = @fbo", Append(values, "@fbo", fbo));
            }
            else
            {
                // The number is drawn from the MemberNumbers sequence before the insert and
                // becomes the new member's FBONo.
                fbo = Convert.ToString(Db.Scalar(environment, "SELECT NEXTVAL(MemberNumbers)"));
                // INSERT ... SELECT takes SponsorNo and StoreId from the sponsor's own row. If no
                // row matches @sponsor, no member is inserted. The 38 shared entries plus these 6
                // make 44.
                Db.Execute(environment, @"INSERT INTO Members (FBONo, UserType, Password, Salutation, FirstName, LastName, MotherMaidenName, DateOfBirth,
    MaritalStatus, Email, Mobile1, Address1, Address2, Address3, Address4, PinId, PANNo, AadharNo, SponsorNo, StoreId, AgeProof, Latitude, Longitude, IpAddress)
SELECT @fbo, 'FBO', @password, @salutation, @first, @last, @mother, @dob, @marital, @email, @mobile, @a1, @a2, @a3, @a4, @pin, @pan, @aadhar,
    FBONo, StoreId, @ageProof, @lat, @lng, @ip
FROM Members WHERE FBONo = @sponsor", Append(values, "@fbo", fbo, "@password", obj.Password ?? "", "@sponsor", obj.SponsorNo));
            }
            // The answer is read back from the stored rows rather than from the request. The
            // result column is the constant 'Success', and the LEFT JOINs let a member without a
            // sponsor or pin code still return a row, with NULLs in those columns.
            return Db.DataSet(environment, @"
SELECT 'Success' AS result, d.FBONo, s.PurchaseLimit AS PurchaseLimitFromMaster,
    sp.Salutation AS SponSalutation, sp.FirstName AS SponFname, '' AS SponMname, sp.LastName AS SponLname, sp.Email AS SponEmail, sp.Mobile1 AS SponMobile,
    CONCAT_WS(', ', NULLIF(sp.Address1, ''), NULLIF(sp.Address2, ''), NULLIF(sp.Address3, ''), NULLIF(sp.Address4, '')) AS SponAddress,
    d.FirstName AS DistFname, '' AS DistMname, d.LastName AS DistLname, d.SponsorNo AS FBOSpouseId,
    st.StateName AS Statename, c.CityName AS Cityname, co.CountryName, d.Mobile1, d.Mobile2, d.Email, p.Pincode AS PinCode, p.PostOffice AS PostalOfficeName,
    d.Address1 AS FboAddress1, d.Address2 AS FboAddress2, d.Address3 AS FboAddress3, d.Address4 AS FboAddress4, s.MailerDispatch
FROM Members d
CROSS JOIN MemberAppSettings s
LEFT JOIN Members sp ON sp.FBONo = d.SponsorNo
LEFT JOIN Pincodes p ON p.PinId = d.PinId
LEFT JOIN Cities c ON c.CityId = p.CityId
LEFT JOIN States st ON st.StateId = p.StateId
LEFT JOIN Countries co ON co.CountryId = st.CountryId
WHERE d.FBONo = @fbo", "@fbo", fbo);
        }

        /// <summary>
        /// A failure carries its message in result and an empty FBONo, the same column names the
        /// success query returns, so callers read Tables[0].result either way.
        /// </summary>
        static DataSet RegistrationResult(string result) => Db.Set(Db.Row("result", result, "FBONo", ""));

        /// <summary>
        /// Builds a new array and leaves values untouched, so each branch can extend the shared
        /// list differently: 38 + 2 = 40 entries for the update, 38 + 6 = 44 for the insert.
        /// </summary>
        static object[] Append(object[] values, params object[] more)
        {
            // Sized for both parts; values is copied first, then more.
            var all = new object[values.Length + more.Length];
            values.CopyTo(all, 0);
            more.CopyTo(all, values.Length);
            return all;
        }

        /// <summary>The member's invoices with the case credits (CC) of their orders, optionally between two dates.</summary>
        public DataTable GetNCPInvCC(string environment, EncParam encInfo)
        {
            // The member number and the optional date bounds come from encInfo through
            // Util.GetObject.
            var input = Util.GetObject<NCPInvCC_Input>(encInfo);
            // An empty FromDate or ToDate drops that bound. Adding one day to ToDate makes that
            // whole day count, so an invoice at any time on the ToDate day is listed.
            return Db.Table(environment, @"
SELECT i.InvId, i.InvNo, DATE_FORMAT(i.InvDate, '%d-%m-%Y') AS InvDate, i.OrderNo, i.NetAmt, o.TotalCC AS InvCC
FROM Invoices i JOIN Orders o ON o.OrderNo = i.OrderNo
WHERE o.FBONo = @fbo AND (@from = '' OR i.InvDate >= @from) AND (@to = '' OR i.InvDate < @to + INTERVAL 1 DAY)
ORDER BY i.InvDate DESC, i.InvId DESC",
                "@fbo", input.FBONo, "@from", input.FromDate ?? "", "@to", input.ToDate ?? "");
        }

        /// <summary>One row per line of the invoice's order, with the invoice, member and store details for printing.</summary>
        public DataTable InvoicePrintOrder(string environment, EncParam encInfo) =>
            Db.Table(environment, @"
SELECT i.InvNo, DATE_FORMAT(i.InvDate, '%d-%m-%Y') AS InvDate, o.OrderNo, o.FBONo, CONCAT(m.FirstName, ' ', m.LastName) AS FBOName,
    CONCAT_WS(', ', NULLIF(m.Address1, ''), NULLIF(m.Address2, ''), NULLIF(m.Address3, ''), NULLIF(m.Address4, '')) AS Address,
    COALESCE(s.StoreName, '') AS StoreName, p.MasterSKU, p.DisplayName, l.Qty, l.Price, l.Amount, l.CC,
    o.BillAmount, o.WalAmt, i.NetAmt, o.TotalCC
FROM Invoices i
JOIN Orders o ON o.OrderNo = i.OrderNo
JOIN OrderLines l ON l.OrderNo = o.OrderNo
JOIN Products p ON p.ProductId = l.ProductId
JOIN Members m ON m.FBONo = o.FBONo
LEFT JOIN Stores s ON s.StoreId = o.StoreId
WHERE i.InvNo = @inv
ORDER BY l.Id", "@inv", Util.GetObject<InvoicePrintOrder_Input>(encInfo).InvNo);

        /// <summary>The pin codes of a city.</summary>
        public DataTable GetPincodes(string environment, EncParam encInfo) =>
            Db.Table(environment, @"
SELECT MIN(PinId) AS PinId, Pincode FROM Pincodes WHERE CityId = @city GROUP BY Pincode ORDER BY Pincode",
                "@city", Util.GetObject<PinCodeSearch_Input>(encInfo).CityId);

        /// <summary>The post offices of a pin code, with their city and state.</summary>
        public DataTable GetPostalCodes(string environment, EncParam encInfo) =>
            Db.Table(environment, @"
SELECT p.PinId AS PostOfficeId, p.PostOffice, p.Pincode, c.CityId, c.CityName, s.StateId, s.StateName
FROM Pincodes p JOIN Cities c ON c.CityId = p.CityId JOIN States s ON s.StateId = p.StateId
WHERE p.Pincode = @pin ORDER BY p.PostOffice", "@pin", Util.GetObject<PinCodeSearch_Input>(encInfo).Pincode);

        /// <summary>Stores the address when one is given (a new one, or ShipID's own one of the member; a default one clears the
        /// member's other defaults), then lists the member's active addresses.</summary>
        public DataTable ShippingAddress(string environment, EncParam encInfo)
        {
            // An address is stored only when Name is filled in; otherwise the call just lists the
            // addresses.
            var a = Util.GetObject<ShippingAddress_Input>(encInfo);
            // The statements run in one transaction. With IsDefault 1, the member's other defaults
            // are cleared before the save, so at most one default remains from this call. The
            // update matches ShipID together with FBONo, so it cannot change another member's
            // address, and PostOfficeId 0 is stored as NULL.
            if (!string.IsNullOrWhiteSpace(a.Name))
                Db.Execute(environment, "START TRANSACTION;\n" + (a.IsDefault == 1 ? "UPDATE ShippingAddresses SET IsDefault = 0 WHERE FBONo = @fbo;\n" : "") +
                    (a.ShipID > 0
                        ? @"UPDATE ShippingAddresses SET Name = @name, Residence = @residence, MobileNo = @mobile, Mobile2 = @mobile2, Email = @email,
    PinId = NULLIF(@pin, 0), GSTIN = @gstin, IsDefault = @default WHERE ShipID = @ship AND FBONo = @fbo;"
                        : @"INSERT INTO ShippingAddresses (FBONo, Name, Residence, MobileNo, Mobile2, Email, PinId, GSTIN, IsDefault)
VALUES (@fbo, @name, @residence, @mobile, @mobile2, @email, NULLIF(@pin, 0), @gstin, @default);") + "\nCOMMIT;",
                    "@fbo", a.FBONo, "@ship", a.ShipID, "@name", a.Name, "@residence", a.Residence ?? "", "@mobile", a.MobileNo ?? "",
                    "@mobile2", a.Mobile2 ?? "", "@email", a.Email ?? "", "@pin", a.PostOfficeId, "@gstin", a.GSTIN ?? "", "@default", a.IsDefault == 1 ? 1 : 0);
            // Only the first table of the shared list is returned, so web and app callers see the
            // same columns.
            return AddressList(environment, a.FBONo).Tables[0];
        }

        /// <summary>
        /// Gives the app the same list as ShippingAddress, as a DataSet instead of a table.
        /// </summary>
        public DataSet MobGetShippingDetails(string environment, MobGetShippingDetailsIn obj) => AddressList(environment, obj.FBONo);

        /// <summary>
        /// Only active addresses are listed, the default first, then by ShipID. Missing place data
        /// becomes "" through COALESCE, and Checked is the text 'true' or 'false'.
        /// </summary>
        static DataSet AddressList(string environment, string fbo) =>
            Db.DataSet(environment, @"
SELECT a.ShipID, a.Name, a.Residence, a.MobileNo, a.Mobile2, a.Email, COALESCE(p.StateId, '') AS StateId, COALESCE(s.StateName, '') AS StateName,
    COALESCE(p.CityId, '') AS CityId, COALESCE(c.CityName, '') AS CityName, COALESCE(a.PinId, '') AS PINID, COALESCE(p.Pincode, '') AS Pincode,
    COALESCE(a.PinId, '') AS PostOfficeId, COALESCE(p.PostOffice, '') AS PostOffice, a.GSTIN,
    IF(a.IsDefault = 1, 'true', 'false') AS Checked, a.IsDefault, IF(a.IsActive = 1, 'Active', 'Inactive') AS Status, a.IsActive
FROM ShippingAddresses a
LEFT JOIN Pincodes p ON p.PinId = a.PinId
LEFT JOIN Cities c ON c.CityId = p.CityId
LEFT JOIN States s ON s.StateId = p.StateId
WHERE a.FBONo = @fbo AND a.IsActive = 1
ORDER BY a.IsDefault DESC, a.ShipID", "@fbo", fbo);

        /// <summary>Subscribes an e-mail address to the newsletter: Status "1" when subscribed now, "0" when it was already or is no address.</summary>
        public Result_Output EmailSubscription(string environment, EncParam encInfo)
        {
            // A missing address becomes "" and surrounding spaces are trimmed before the check.
            string email = (Util.GetObject<EmailSubscription_Input>(encInfo).Email ?? "").Trim();
            // Only requires an '@' after at least one character: "@x" and "" are rejected, "a@x"
            // passes.
            if (email.IndexOf('@') < 1)
                return new Result_Output { Status = "0", Msg = "Please enter a valid e-mail address" };
            // A result of 1 is treated as subscribed now. Any other value, as when INSERT IGNORE
            // skips the row, is answered as already subscribed.
            return Db.Execute(environment, "INSERT IGNORE INTO EmailSubscriptions (Email) VALUES (@email)", "@email", email) == 1
                ? new Result_Output { Status = "1", Msg = "Thank you for subscribing" }
                : new Result_Output { Status = "0", Msg = "This e-mail address is already subscribed" };
        }

        /// <summary>Records a member's report that an offer is missing from one of the member's orders.</summary>
        public DataTable InsofferMissinginsert(string environment, EncParam encInfo)
        {
            // Member number, order number and remarks come from encInfo; Remarks defaults to "".
            var input = Util.GetObject<InsofferMissing_Input>(encInfo);
            // INSERT ... SELECT writes a row only when the order belongs to that member.
            // ROW_COUNT() then reports 1 for a stored request, which chooses SUCCESS and the new
            // id from LAST_INSERT_ID(), or FAILED with RequestId 0.
            return Db.Table(environment, @"
INSERT INTO OfferMissingRequests (FBONo, OrderNo, Remarks)
SELECT FBONo, OrderNo, @remarks FROM Orders WHERE OrderNo = @order AND FBONo = @fbo;
SELECT IF(ROW_COUNT() = 1, 'SUCCESS', 'FAILED') AS Status,
    IF(ROW_COUNT() = 1, 'Your request has been registered', 'No such order for this FBO ID') AS Msg,
    IF(ROW_COUNT() = 1, LAST_INSERT_ID(), 0) AS RequestId",
                "@fbo", input.FBONo, "@order", input.OrderNo, "@remarks", input.Remarks ?? "");
        }

        /// <summary>The active notices of one app page (PageID), or of all pages for PageID 0.</summary>
        public DataTable NoticeBoardMessagesSelect(string environment, EncParam encInfo) =>
            Db.Table(environment, @"
SELECT NoticeId, PageID, Route, NoticeMsg FROM NoticeBoard WHERE IsActive = 1 AND (@page = 0 OR PageID = @page) ORDER BY PageID, NoticeId",
                "@page", Util.GetObject<NoticeBoard_Input>(encInfo).PageID);

        /// <summary>The payment options the shop offers.</summary>
        public DataTable PAYMENTSELECT(string environment) =>
            Db.Table(environment, "SELECT PGType, PGName FROM PaymentOptions WHERE IsActive = 1 ORDER BY SortOrder");
    }
}
