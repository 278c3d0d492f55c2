/*
 * Holds the member dashboard result, the address-proof and generic status replies, and the
 * decrypted request bodies of the web member calls. The input classes are what Util.GetObject
 * produces from EncParam.Info, so their property names are the JSON keys the client must send. Int
 * fields read as 0 when a key is missing, and fail deserialization when the value is not numeric.
 * The dashboard result is a flat set of strings in which flags, counts, amounts and messages are
 * all text.
 */
namespace SSDal
{
    // DTOs of member registration (CommonController.MemberRegistration, .RegistrationFormAndAddresses, .JoiningFormTablePdf, .JoiningFormTemplatePdf).

    public class MobDashboardIn
    {
        public string FBONo { get; set; }
    }

    public class MobDashboardInResult
    {
        /// <summary>
        /// Counts such as SponsorCount and amounts such as FBOAvalBal or TotalBonus are strings, so
        /// parse them before doing arithmetic or comparing sizes.
        /// </summary>
        public string Msg { get; set; }
        public string Rankname { get; set; }
        public string LastpurchaseCC { get; set; }
        public string InvNo { get; set; }
        public string InvDate { get; set; }
        public string PrevCC { get; set; }
        public string CurrCC { get; set; }
        public string totalCC { get; set; }
        public string LastMonBonus { get; set; }
        public string TotalBonus { get; set; }
        public string SponsorCount { get; set; }
        public string FBOAvalBal { get; set; }
        public string SaleNCPFlag { get; set; }
        public string ShopStatus { get; set; }
        public string ShopMsg { get; set; }
        public string MaxOrdLmt { get; set; }
        public string MaxOrdLmtMsg { get; set; }
        public string MinOrdLmtPrm { get; set; }
        public string MinOrdLmtPrmMsg { get; set; }
        public string MinOrdLmtSec { get; set; }
        public string MinOrdLmtSecMsg { get; set; }
        public string KYCStatus { get; set; }
        public string NotSts { get; set; }
        public string ProfPic { get; set; }
        public string Orderstatus { get; set; }
        public string Refcheckmsg { get; set; }
        public string OrderNotElgMsg { get; set; }
        public string FBOStatus { get; set; }
        public string KYCUpload { get; set; }
        public string PANStatus { get; set; }
        public string FboOrderCount { get; set; }
        public string FboOrderType { get; set; }
        public string FboOrderElgCC { get; set; }
        public string FboFirstOrdCC { get; set; }
        public string FreeGiftPromotionFlag { get; set; }
        public string HomePagemsg { get; set; }
        public string checkoutmsg { get; set; }
        public string cartmsg { get; set; }
        public string categorymsg { get; set; }
        public string QuickOrdermsg { get; set; }
        public string productsinglemsg { get; set; }
    }

    public class MobInsUpdFBOInAddressProof
    {
        /// <summary>
        /// The proof arrives as one string, and MobInsUpdFBOInAddressProofName returns a result
        /// text alongside its name.
        /// </summary>
        public string AddressProof { get; set; }
    }

    public class MobInsUpdFBOInAddressProofName
    {
        public string result { get; set; }
        public string AddressProofName { get; set; }
    }

    public class Result_Output
    {
        /// <summary>
        /// Status is free text; nothing in this shape limits it to a fixed set of values.
        /// </summary>
        public string Status { get; set; }
        public string Msg { get; set; }
    }

    // What the web client sends (in EncParam) to the methods below.

    public class NCPInvCC_Input
    {
        public string FBONo { get; set; }
        /// <summary>
        /// FromDate and ToDate are strings in whatever format the client sends. Nothing here
        /// parses, validates or orders them.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }
    }

    public class InvoicePrintOrder_Input
    {
        public string InvNo { get; set; }
    }

    public class PinCodeSearch_Input
    {
        /// <summary>
        /// CityId binds as a number, so an omitted city reads as 0. Pincode stays text, keeping any
        /// leading zeros.
        /// </summary>
        public int CityId { get; set; }
        public string Pincode { get; set; }
    }

    public class ShippingAddress_Input
    {
        public string FBONo { get; set; }
        /// <summary>
        /// ShipID, PostOfficeId and IsDefault are ints, so any the client omits arrive as 0.
        /// IsDefault is therefore a number, not a JSON boolean.
        /// </summary>
        public int ShipID { get; set; }
        public string Name { get; set; }
        public string Residence { get; set; }
        public string MobileNo { get; set; }
        public string Mobile2 { get; set; }
        public string Email { get; set; }
        public int PostOfficeId { get; set; }
        public string GSTIN { get; set; }
        public int IsDefault { get; set; }
    }

    public class EmailSubscription_Input
    {
        public string Email { get; set; }
    }

    public class InsofferMissing_Input
    {
        public string FBONo { get; set; }
        /// <summary>
        /// OrderNo and Remarks are plain text, with no length or format rule in this shape.
        /// </summary>
        public string OrderNo { get; set; }
        public string Remarks { get; set; }
    }

    public class NoticeBoard_Input
    {
        /// <summary>
        /// PageID defaults to 0 when the body lacks it.
        /// </summary>
        public int PageID { get; set; }
    }
}
