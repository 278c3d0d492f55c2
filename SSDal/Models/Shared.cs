/*
 * Request and response shapes shared by several groups of endpoints: payment-gateway order
 * answers, product listings, login, member details, shipping addresses, invoices and member
 * registration. The classes hold only auto-properties. The list properties on the response
 * wrappers start empty, but the gateway link list has no initialiser. Amounts, dates, ids and
 * flags are mostly strings, with a few ints and one double.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs used by more than one group of controller pieces.

    public class PGProcessOrderResult
    {
        /// <summary>
        /// The outcome of processing a gateway order, as text: message, status, order type and bill
        /// id.
        /// </summary>
        public string Msg { get; set; }
        public string Status { get; set; }
        public string OrderType { get; set; }
        public string BillID { get; set; }
    }

    /// <summary>
    /// A payment-gateway answer: status and message, plus an image path.
    /// </summary>
    public class PaymentPGWResponseOP
    {
        public string Status { get; set; }
        public string Msg { get; set; }
        public string imagePath { get; set; }
    }

    /// <summary>
    /// Target for a gateway's order answer. links has no initialiser, so it stays null when the
    /// answer carries none. Each link names where to go next (href, rel, method) and holds the
    /// parameters and authorization header to send with it.
    /// </summary>
    public class BDOrderResponseDetails
    {
        public string mercid { get; set; }
        public string orderid { get; set; }
        public string bdorderid { get; set; }
        public string status { get; set; }
        public List<BDLink> links { get; set; }
    }

    public class BDLink
    {
        public string href { get; set; }
        public string rel { get; set; }
        public string method { get; set; }
        /// <summary>
        /// The nested parameter and header objects can also be null when a link carries none, for
        /// the same reason.
        /// </summary>
        public BDLinkParameters parameters { get; set; }
        public BDLinkHeaders headers { get; set; }
    }

    public class BDLinkParameters
    {
        public string mercid { get; set; }
        public string bdorderid { get; set; }
        public string rdata { get; set; }
    }

    public class BDLinkHeaders
    {
        public string authorization { get; set; }
    }

    /// <summary>
    /// Every field is text, including the category, sub-category and product ids. Action and Tag
    /// sit beside them.
    /// </summary>
    public class MobLaunchDataIn
    {
        public string Action { get; set; }
        public string FBONo { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
        public string ProductId { get; set; }
        public string Tag { get; set; }
    }

    /// <summary>
    /// Read by CommonService.MobGetProductListAll. Blank or whitespace CategoryId, SubCatId and
    /// SearchText count as no filter, and other values are trimmed. CategoryId matches either a
    /// product's category or its sub-category, and SearchText matches anywhere in the display name.
    /// </summary>
    public class MobGetProductListAll
    {
        public string FBONo { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
        public string SearchText { get; set; }
    }

    public class BannerImages
    {
        public string BannerImage { get; set; }
    }

    public class Category
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// The property names are the same as column names of the query in CommonService.Products,
    /// including the ProductypeName spelling. That query yields IsFav and IsStockAvail as the text
    /// "1" or "0", StockMsg as "In Stock" or "Out of Stock", and Rating as text with one decimal
    /// ("0" when unrated).
    /// </summary>
    public class BestsellerProducts
    {
        public string ProductId { get; set; }
        public string MasterSKU { get; set; }
        public string DisplayName { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
        public string ProductypeName { get; set; }
        public string ImgUrl { get; set; }
        public string MRP { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
        public string AvailQty { get; set; }
        public string IsStockAvail { get; set; }
        public string StockMsg { get; set; }
        public string TradeMarks { get; set; }
    }

    public class MobCatTagProdcuts
    {
        /// <summary>
        /// The list starts empty, so a response with no matches serialises as an empty array.
        /// </summary>
        public List<BestsellerProducts> CatTagProdcuts { get; set; } = new List<BestsellerProducts>();
    }

    /// <summary>
    /// Password, NewPassword and OTP sit side by side with an int Type, so one request shape can
    /// carry different kinds of login step.
    /// </summary>
    public class MobCustLoginIn
    {
        public string UserId { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string OTP { get; set; }
        public int Type { get; set; }
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// MOBILEOTPExpired is an int here and cc is a double, unlike the text fields around them. The
    /// is… fields and their …Msg partners pair a flag with its message for the first name, last
    /// name, consecutive numbers and content text.
    /// </summary>
    public class MobCustLoginResult
    {
        public int Id { get; set; }
        public string Res { get; set; }
        public string Msg { get; set; }
        public string UserNo { get; set; }
        public int UserType { get; set; }
        public string FNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Pincode { get; set; }
        public string OTP { get; set; }
        public int MOBILEOTPExpired { get; set; }
        public string SessionValue { get; set; }
        public string StockRDOID { get; set; }
        public string AccessToken { get; set; }
        public double cc { get; set; }
        public string isFirstName { get; set; }
        public string FirstNameMsg { get; set; }
        public string isLastName { get; set; }
        public string LastNameMsg { get; set; }
        public string isConsecutiveNumber { get; set; }
        public string ConsecutiveMsg { get; set; }
        public string ContentText { get; set; }
        public string ContentTextMsg { get; set; }
    }

    public class MobgetFBODetailsIn
    {
        public string FBONo { get; set; }
        public string Password { get; set; }
    }

    public class MobgetFBODetailsoutput
    {
        /// <summary>
        /// A list of member rows, empty until filled.
        /// </summary>
        public List<MobgetFBODetails> getFBODetails { get; set; } = new List<MobgetFBODetails>();
    }

    /// <summary>
    /// Every field is a string, including the ids, both dates, the KYC status, the level and the
    /// available balance.
    /// </summary>
    public class MobgetFBODetails
    {
        public string FBoId { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string Mobile1 { get; set; }
        public string Mobile2 { get; set; }
        public string DateOfBirth { get; set; }
        public string DateOfJoin { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string FullAddress { get; set; }
        public string CityId { get; set; }
        public string CityName { get; set; }
        public string StateId { get; set; }
        public string StateName { get; set; }
        public string CountryId { get; set; }
        public string CountryName { get; set; }
        public string Pincode { get; set; }
        public string PANNo { get; set; }
        public string AAdharCardNo { get; set; }
        public string KYCStatus { get; set; }
        public string Level { get; set; }
        public string FBOAvalBal { get; set; }
        public string ProfPic { get; set; }
    }

    public class MobGetShippingDetailsIn
    {
        public string FBONo { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Checked, IsDefault, Status and IsActive are text flags rather than booleans.
    /// </summary>
    public class MobGetShippingDetailsOutput
    {
        public string ShipID { get; set; }
        public string Name { get; set; }
        public string Residence { get; set; }
        public string MobileNo { get; set; }
        public string Mobile2 { get; set; }
        public string Email { get; set; }
        public string StateId { get; set; }
        public string StateName { get; set; }
        public string CityId { get; set; }
        public string CityName { get; set; }
        public string PINID { get; set; }
        public string Pincode { get; set; }
        public string PostOfficeId { get; set; }
        public string PostOffice { get; set; }
        public string GSTIN { get; set; }
        public string Checked { get; set; }
        public string IsDefault { get; set; }
        public string Status { get; set; }
        public string IsActive { get; set; }
    }

    /// <summary>
    /// The member's password travels with the request, and the date range arrives as two strings.
    /// </summary>
    public class MobGetFBOInvList_inputs
    {
        public string FBONo { get; set; }
        public string Password { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }

    public class MobGetFBOInvList_output
    {
        public List<MobGetFBOInvList> MobGetFBOInvList { get; set; } = new List<MobGetFBOInvList>();
    }

    /// <summary>
    /// Each invoice carries both InvId and EncryInvId, several receipt and voucher numbers, and the
    /// courier's tracking number and URL.
    /// </summary>
    public class MobGetFBOInvList
    {
        public string InvId { get; set; }
        public string EncryInvId { get; set; }
        public string InvDate { get; set; }
        public string OrderNo { get; set; }
        public string BranchName { get; set; }
        public string NetAmt { get; set; }
        public string TotQty { get; set; }
        public string TotItemsCC { get; set; }
        public string DeliveryCharges { get; set; }
        public string DeliveryPatner { get; set; }
        public string InvDeliveryStatus { get; set; }
        public string InvDeliveryType { get; set; }
        public string InvPriceType { get; set; }
        public string PaymentStatusResult { get; set; }
        public string ReceiptNo { get; set; }
        public string ReceiptVoucherNo { get; set; }
        public string VoucherNo { get; set; }
        public string TrackNo { get; set; }
        public string TrackURL { get; set; }
    }

    /// <summary>
    /// CommonService.MOBGETRegistation accepts this type but reads only FBoNumber. The other fields
    /// carry a full registration, and MaritalStatus is the only int among them.
    /// </summary>
    public class MobInsUpdFBOIn
    {
        public string FBoNumber { get; set; }
        public string SponsorNo { get; set; }
        public string Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string mothermedian { get; set; }
        public string DateOfBirth { get; set; }
        public int MaritalStatus { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Pincode { get; set; }
        public string Mobile1 { get; set; }
        public string Email { get; set; }
        public string PANNo { get; set; }
        public string AAdharCardNo { get; set; }
        public string AgeProof { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string IpAddress { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The answer to a member insert or update: the result, the member number and a purchase limit,
    /// all as text.
    /// </summary>
    public class MobInsUpdFBOOutput
    {
        public string result { get; set; }
        public string FBONo { get; set; }
        public string PurchaseLimitFromMaster { get; set; }
    }
}
