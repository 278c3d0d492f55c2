/*
 * Request and reply shapes for category filters, sponsor checks, the wallet desk, postal codes and
 * drop-downs, favourites, checksums, reviews and shipping addresses. Each reply wrapper starts its
 * lists empty, so an empty result serializes as [] instead of null. Numeric ids are ints in some
 * shapes and strings in others, for example CityId in MobGetPostalCodes_Inputs against
 * PinCodeSearch_Input, so the same id can arrive as a JSON number or a string. Newtonsoft binds a
 * JSON number to a string property, but not the reverse for non-numeric text.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of CommonController.MobileLists.cs: category filters, wallet desk, favourites, reviews, member lists.

    public class MobGetFiltersCategoryop
    {
        /// <summary>
        /// All three lists are filled independently; CategorysubCategory repeats each category's id
        /// and name on every subcategory row.
        /// </summary>
        public List<MobGetFiltersCategory> Category { get; set; } = new List<MobGetFiltersCategory>();
        public List<MobGetFiltersCategoryopSizes> Sizes { get; set; } = new List<MobGetFiltersCategoryopSizes>();
        public List<MobGetFiltersCat> CategorysubCategory { get; set; } = new List<MobGetFiltersCat>();
    }

    public class MobGetFiltersCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class MobGetFiltersCategoryopSizes
    {
        public int SizesId { get; set; }
        public string SizesName { get; set; }
    }

    public class MobGetFiltersCat
    {
        /// <summary>
        /// subcatId and CatId tie a subcategory row to MobGetFiltersCategory.Id. Both are ints, so
        /// a row without them reads as 0.
        /// </summary>
        public int subcatId { get; set; }
        public string subcatName { get; set; }
        public int CatId { get; set; }
        public string CatName { get; set; }
    }

    public class MobGetFiltersSubCategoryin
    {
        /// <summary>
        /// CategoryId is a string although MobGetFiltersCategory.Id is an int, so the client may
        /// send it as either a JSON number or text.
        /// </summary>
        public string CategoryId { get; set; }
    }

    public class MobGetFiltersSubCategoryop
    {
        public List<MobGetFiltersSubCategory> SubCategory { get; set; } = new List<MobGetFiltersSubCategory>();
    }

    public class MobGetFiltersSubCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CatId { get; set; }
        public string CatName { get; set; }
    }

    public class MobSponsorCheckInput
    {
        public string SponsorNo { get; set; }
    }

    public class MobSponsorCheckoutput
    {
        public string Res { get; set; }
        public string Msg { get; set; }
        /// <summary>
        /// The reply gives the sponsor both as the numeric FBOId and the text FBONo. Res and Msg
        /// are plain strings, with no fixed set of values.
        /// </summary>
        public int FBOId { get; set; }
        public string FBONo { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Input of the wallet desk (web and app) and of the member lists read by FBO number.</summary>
    public class MobFLPWalletDeskTopInput
    {
        public string FBONo { get; set; }
    }

    public class MobFLPWalletDeskTopoutput
    {
        /// <summary>
        /// Every amount here, including AvlAmount, NineMonthsAvl and TotalBal, is a string and must
        /// be parsed before any comparison.
        /// </summary>
        public string DId { get; set; }
        public string AvlAmount { get; set; }
        public string OTP { get; set; }
        public string DFBOId { get; set; }
        public string NineMonthsAvl { get; set; }
        public string TotalBal { get; set; }
    }

    /// <summary>
    /// Same single FBONo field as MobFLPWalletDeskTopInput, so one JSON body binds to either class.
    /// </summary>
    public class MobFLPWalletDeskTopROTPInput
    {
        public string FBONo { get; set; }
    }

    public class MobFLPWalletDeskTopROTPoutput
    {
        public string DId { get; set; }
        public string AvlAmount { get; set; }
        public string OTP { get; set; }
        public string DFBOId { get; set; }
        public string MobileNo { get; set; }
        /// <summary>
        /// SmsSts is text, not a flag type; its values are whatever the producer writes.
        /// </summary>
        public string SmsSts { get; set; }
    }

    public class MobGetPostalCodes_Inputs
    {
        public string Pincode { get; set; }
        /// <summary>
        /// CityId is text here, unlike the int CityId of PinCodeSearch_Input, so a body built for
        /// one binds differently in the other.
        /// </summary>
        public string CityId { get; set; }
    }

    public class GetPostalCodes
    {
        /// <summary>
        /// The list serializes under the key MobGetPostalCodesoutput; each row pairs display Text
        /// with a Value.
        /// </summary>
        public List<MobGetPostalCodes_output> MobGetPostalCodesoutput { get; set; } = new List<MobGetPostalCodes_output>();
    }

    public class MobGetPostalCodes_output
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Type: STATE, CITY, PINCODE, RDO, CATEGORY or PAYMENTMODE; Id: the parent (state for CITY, city for PINCODE).</summary>
    public class MOBStpPOSGetCommonDropDownsin
    {
        public string Type { get; set; }
        public string Id { get; set; }
    }

    public class MOBStpPOSGetCommonDropDownsot
    {
        public List<MOBStpPOSGetCommonDropDown> Dropdownoutput { get; set; } = new List<MOBStpPOSGetCommonDropDown>();
    }

    public class MOBStpPOSGetCommonDropDown
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }

    /// <summary>Action ADD or DELETE changes the member's favourites; any other action lists them.</summary>
    public class MobFavoritesAddandDeleteInput
    {
        public string FBONo { get; set; }
        /// <summary>
        /// ProductId is an int, so a request without it targets product 0.
        /// </summary>
        public int ProductId { get; set; }
        public string Action { get; set; }
    }

    public class MobFavoritesAddandDeleteoutput
    {
        public string Message { get; set; }
        public string Status { get; set; }
    }

    public class MobFavoritesgetall
    {
        /// <summary>
        /// This favourites list serializes under the key NewArrivalproducts, the same key that
        /// MobLaunchDataOP uses for its product list.
        /// </summary>
        public List<MobFavoritesgetalloutput> NewArrivalproducts { get; set; } = new List<MobFavoritesgetalloutput>();
    }

    public class MobFavoritesgetalloutput
    {
        public string TradeMarks { get; set; }
        public string DisplayName { get; set; }
        public string MRP { get; set; }
        public string ImgUrl { get; set; }
        public string MasterSKU { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
    }

    public class MobchecksumIn
    {
        public string OrderNo { get; set; }
        public string CustID { get; set; }
        /// <summary>
        /// BalPmtAmt is decimal, so sums stay exact in base ten: 0.1 + 0.2 gives exactly 0.3,
        /// unlike double.
        /// </summary>
        public decimal BalPmtAmt { get; set; }
    }

    public class Mobchecksumout
    {
        public string checksum { get; set; }
    }

    public class MobFLPReviewinput
    {
        public string FBONo { get; set; }
        public int ProductId { get; set; }
        /// <summary>
        /// Ratings is an int with no range enforced by this shape. Reviews and Comments are free
        /// text.
        /// </summary>
        public int Ratings { get; set; }
        public string Reviews { get; set; }
        public string Comments { get; set; }
    }

    public class MobFLPReviewoutput
    {
        public string result { get; set; }
        public string status { get; set; }
    }

    public class MobRatingslistinput
    {
        public int ProductId { get; set; }
    }

    public class MobRatingslistoutput
    {
        public List<MobRatingslist> MobRatingslist { get; set; } = new List<MobRatingslist>();
    }

    public class MobRatingslist
    {
        public string Ratings { get; set; }
        public string Reviews { get; set; }
        public string Comments { get; set; }
        public string overAllAverage { get; set; }
        public string ReviewDate { get; set; }
        public string FirstName { get; set; }
    }

    /// <summary>ShipID 0 adds the address, another ShipID of the member changes it.</summary>
    public class MobShippingAddressIn
    {
        public int ShipID { get; set; }
        public string FBONo { get; set; }
        public string Name { get; set; }
        public string Residence { get; set; }
        public string MobileNo { get; set; }
        public string Mobile2 { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// PINID takes the place that PostOfficeId holds in ShippingAddress_Input. A body written
        /// for one class therefore loses that value when read as the other.
        /// </summary>
        public int PINID { get; set; }
        public string GSTIN { get; set; }
        public int IsDefault { get; set; }
    }

    public class MobShippingAddressOutput
    {
        /// <summary>
        /// Each reply row carries a message and an id as strings, under the key MobShippingAddin.
        /// </summary>
        public List<MobShippingAddress> MobShippingAddin { get; set; } = new List<MobShippingAddress>();
    }

    public class MobShippingAddress
    {
        public string MSG { get; set; }
        public string ID { get; set; }
    }

    /// <summary>What the web pages of .MobileLists send in EncParam: the member and, per page, a gateway, store or user type.</summary>
    public class FBOInfoIn
    {
        /// <summary>
        /// All four fields are strings, and a page that does not use a field leaves it null.
        /// </summary>
        public string FBONo { get; set; }
        public string PGType { get; set; }
        public string StoreId { get; set; }
        public string UserType { get; set; }
    }
}
