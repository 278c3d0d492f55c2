/*
 * Request and response shapes for the registration, KYC, stock-check, profile and logout
 * endpoints. The classes hold only auto-properties and no logic. Inputs mostly carry a member
 * number, mobile or e-mail plus what the call needs, and outputs answer with result and message
 * strings. Every collection property starts as an empty list. A response built in code can
 * therefore be filled with Add without a null check, and an unfilled list still serialises as an
 * empty array rather than null.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of the registration, KYC, stock and member-account pieces (CommonController.RegistrationOtpAndStock, .MobileKycAndProfile).

    public class MOBRegistationOTPInput
    {
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string DistName { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// The one-time codes come back as strings in OTP and EmailOTP, beside the outcome in result
    /// and Msg. DisplayMsg is a second, separate text field.
    /// </summary>
    public class MOBRegistationOTPOutput
    {
        public string Msg { get; set; }
        public string result { get; set; }
        public string OTP { get; set; }
        public string EmailOTP { get; set; }
        public string DisplayMsg { get; set; }
    }

    /// <summary>
    /// Each channel travels with its code: MobileOTP beside MobileNo and EmailOTP beside Email.
    /// MailingDispatch also has a field of the same name in the output class below.
    /// </summary>
    public class MOBRegCheckInputs
    {
        public string MobileNo { get; set; }
        public string MobileOTP { get; set; }
        public string Email { get; set; }
        public string EmailOTP { get; set; }
        public string MailingDispatch { get; set; }
    }

    /// <summary>
    /// Expiry is reported in two separate string fields, one per channel, rather than as one
    /// combined flag. Compare MobCustLoginResult, where MOBILEOTPExpired is an int.
    /// </summary>
    public class MOBRegCheckInputsOutput
    {
        public string result { get; set; }
        public string MOBILEOTPExpired { get; set; }
        public string EMAILOTPExpired { get; set; }
        public string MailingDispatch { get; set; }
    }

    /// <summary>
    /// Both flags are strings, not booleans, so a reader must compare text.
    /// </summary>
    public class MyEmailData
    {
        public string validMailbox { get; set; }
        public string validSyntax { get; set; }
    }

    /// <summary>
    /// One request covers a whole basket. Items lists each product with its quantity, while the
    /// member, store, pincode and order number apply to every line.
    /// </summary>
    public class MobCheckAvailStock
    {
        public string FBONo { get; set; }
        public string OfferAction { get; set; }
        public string StoreId { get; set; }
        public string Pincode { get; set; }
        public string OrderNo { get; set; }
        public List<StockItem> Items { get; set; } = new List<StockItem>();
    }

    public class StockItem
    {
        /// <summary>
        /// Unlike the string fields of the enclosing request, the product id and quantity are ints.
        /// </summary>
        public int ProductId { get; set; }
        public int Qty { get; set; }
    }

    public class MobCheckAvailStockoutput
    {
        /// <summary>
        /// The rows are wrapped in a list whose property has the same name as the row type.
        /// </summary>
        public List<MobCheckAvailStockOP> MobCheckAvailStockOP { get; set; } = new List<MobCheckAvailStockOP>();
    }

    /// <summary>
    /// One row per product checked. Every price, tax, quantity, limit and flag field is a string,
    /// so any numeric parsing and formatting is left to whoever reads them.
    /// </summary>
    public class MobCheckAvailStockOP
    {
        public string result { get; set; }
        public string pincode { get; set; }
        public string delvid { get; set; }
        public string buyProductID { get; set; }
        public string productId { get; set; }
        public string productName { get; set; }
        public string actualproductSKUNo { get; set; }
        public string productSKUNo { get; set; }
        public string skuId { get; set; }
        public string baseBranch { get; set; }
        public string branchID { get; set; }
        public string caseCreditsPerUnit { get; set; }
        public string availQty { get; set; }
        public string saleQty { get; set; }
        public string prdUsedQty { get; set; }
        public string prdSaleLimit { get; set; }
        public string ncpmrp { get; set; }
        public string whpPrice { get; set; }
        public string totalMRP { get; set; }
        public string discountPer { get; set; }
        public string discountAmt { get; set; }
        /// <summary>
        /// Central, state and integrated percentages are three separate fields, and the cess
        /// percentage and amount sit at the end of the class.
        /// </summary>
        public string cgstPer { get; set; }
        public string sgstPer { get; set; }
        public string igstPer { get; set; }
        public string grossAmt { get; set; }
        public string gstAmt { get; set; }
        public string netAmt { get; set; }
        public string saleStatus { get; set; }
        public string invoiceCCtotal { get; set; }
        public string deliveryCharges { get; set; }
        public string finalNetAmt { get; set; }
        public string msg { get; set; }
        public string aS_NEWGUID { get; set; }
        public string sales_NCPFlag { get; set; }
        public string deliveryTypeID { get; set; }
        public string invoiceMinValue { get; set; }
        public string bulkPurchaseApprovedBy { get; set; }
        public string bulkPurchaseCCLimitPM { get; set; }
        public string maximumCCAllowedPM { get; set; }
        public string currentMonthCCs { get; set; }
        public string prdType { get; set; }
        public string imgUrl { get; set; }
        public string posProductType { get; set; }
        public string posProductOfferName { get; set; }
        public string isSaleLimit { get; set; }
        public string offerGen { get; set; }
        public string offerItemSno { get; set; }
        public string offerTypeID { get; set; }
        public string offerDiscountPer { get; set; }
        public string offerDiscountAmt { get; set; }
        public string isCart { get; set; }
        public string ActualOfferName { get; set; }
        public string pgName { get; set; }
        public string IsSaleVegType { get; set; }
        public string ASHSNCode { get; set; }
        public string MBLFBOOfferGen { get; set; }
        public string MaxOrdLmt { get; set; }
        public string MaxOrdLmtMsg { get; set; }
        public string DeliveryChargeName { get; set; }
        public string AddDeliveryCharges { get; set; }
        public string Delv_Type { get; set; }
        public string cessPer { get; set; }
        public string cessAmt { get; set; }
    }

    /// <summary>
    /// Has no members: the address-proof list request carries no filter.
    /// </summary>
    public class GetAddressProofinput
    {
    }

    public class GetAddressProofOP
    {
        /// <summary>
        /// The response wrapper's list has the same name as its row type and starts empty.
        /// </summary>
        public List<GetAddressProofoutput> GetAddressProofoutput { get; set; } = new List<GetAddressProofoutput>();
    }

    public class GetAddressProofoutput
    {
        public int AddressProofId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Each proof is chosen by its id and has a front and a back image name, with one extra scan
    /// copy. All of these are strings, ids included.
    /// </summary>
    public class GetMobFBOKYCIN
    {
        public string FBOID { get; set; }
        public string AddressProofId { get; set; }
        public string AgeProofId { get; set; }
        public string ImageAddressAliasName { get; set; }
        public string ImageAddressAliasNameback { get; set; }
        public string ImageAgeAliasName { get; set; }
        public string ImageAgeAliasNameback { get; set; }
        public string Imagescancopy { get; set; }
    }

    public class GetMobFBOKYCOP
    {
        public string result { get; set; }
        public string Msg { get; set; }
        public string FBOId { get; set; }
    }

    public class GetstatecitypostalIn
    {
        public string Pincode { get; set; }
    }

    /// <summary>
    /// Pincode lookup answer: a list of state, city and post-office name triples.
    /// </summary>
    public class Getstatecitypostal
    {
        public List<GetstatecitypostalOp> GetstatecitypostalOp { get; set; } = new List<GetstatecitypostalOp>();
    }

    public class GetstatecitypostalOp
    {
        public string StateName { get; set; }
        public string CityName { get; set; }
        public string PostalName { get; set; }
    }

    public class MOBGetAddressAgeProof
    {
        public string FBONo { get; set; }
    }

    /// <summary>
    /// One response carries three lists at once: address-proof choices, age-proof choices and the
    /// status of each KYC item. All three start empty.
    /// </summary>
    public class MOBGetAddressAgeProofop
    {
        public List<MOBGetAddressProofop> MOBGetAddressProofop { get; set; } = new List<MOBGetAddressProofop>();
        public List<MOBGetAgeProofop> MOBGetAgeProofop { get; set; } = new List<MOBGetAgeProofop>();
        public List<KYCItemsStatus> KYCItemsStatusop { get; set; } = new List<KYCItemsStatus>();
    }

    /// <summary>
    /// Same shape as GetAddressProofoutput, but the id is named for the kind of proof.
    /// MOBGetAgeProofop below mirrors it for age proofs.
    /// </summary>
    public class MOBGetAddressProofop
    {
        public int AddressProofId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class MOBGetAgeProofop
    {
        public int AgeProofId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// TypeId and KYCItemStatusId are ints while statuses and names are text. Result and Msg sit on
    /// every item rather than once per response.
    /// </summary>
    public class KYCItemsStatus
    {
        public string Result { get; set; }
        public string Msg { get; set; }
        public int TypeId { get; set; }
        public string KYCItemStatus { get; set; }
        public int KYCItemStatusId { get; set; }
        public string KYCStatus { get; set; }
        public string Remarks { get; set; }
        public string TypeName { get; set; }
    }

    public class PaytmTestingInput
    {
        public string OrderID { get; set; }
    }

    public class MObAleoStrPolicie
    {
        public string Terms { get; set; }
    }

    public class MobSecuAnswer
    {
        public string FBONo { get; set; }
    }

    /// <summary>
    /// A security question and its answer come back as text together with the result.
    /// </summary>
    public class MobSecuAnswerop
    {
        public string result { get; set; }
        public string QuestionId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }

    /// <summary>
    /// The picture travels inside the request as a string in ImageData, next to the member number.
    /// </summary>
    public class MobProfilePic
    {
        public string FBONo { get; set; }
        public string ImageData { get; set; }
    }

    /// <summary>
    /// Logout request: the user, the device and the role the user logged in as.
    /// </summary>
    public class MobCustLogoutIn
    {
        public string UserId { get; set; }
        public string DeviceId { get; set; }
        public string LoginAs { get; set; }
    }
}
