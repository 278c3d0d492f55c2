/*
 * Shapes for the app's launch screens, product detail and registration lookups. AllProductoutput,
 * MoblanchdataMobFavorites and Relatedproducts share almost the same product-card fields.
 * MoblanchdataMobFavorites spells AvailQty with a capital A where AllProductoutput uses availQty,
 * and Relatedproducts has no CategoryId or SubCatId. Serialization keeps each spelling, so a
 * client reading the launch reply sees availQty in NewArrivalproducts but AvailQty in MyFavorites.
 * Every list property starts empty, and every scalar stays null until set.
 */
using System.Collections.Generic;

namespace SSDal
{
    // DTOs of CommonController.MobileLogin.cs: mobile launch screens and registration input.

    public class AllProductoutput
    {
        public string ProductId { get; set; }
        public string TradeMarks { get; set; }
        public string DisplayName { get; set; }
        public string MRP { get; set; }
        public string ImgUrl { get; set; }
        public string MasterSKU { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
        /// <summary>
        /// availQty, IsStockAvail and StockMsg are strings. Stock checks on them need parsing, and
        /// the key keeps this lowercase spelling in output.
        /// </summary>
        public string availQty { get; set; }
        public string IsStockAvail { get; set; }
        public string StockMsg { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
    }

    public class MoblanchdataMobFavorites
    {
        public string ProductId { get; set; }
        public string TradeMarks { get; set; }
        public string DisplayName { get; set; }
        public string MRP { get; set; }
        public string ImgUrl { get; set; }
        public string MasterSKU { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
        /// <summary>
        /// Capital A here, so favourites rows serialize as AvailQty, unlike AllProductoutput's
        /// availQty.
        /// </summary>
        public string AvailQty { get; set; }
        public string IsStockAvail { get; set; }
        public string StockMsg { get; set; }
        public string CategoryId { get; set; }
        public string SubCatId { get; set; }
    }

    public class MobLaunchDataOP
    {
        /// <summary>
        /// Favourites on the launch reply use MoblanchdataMobFavorites, while
        /// MobLaunchDataMyFavoritesOP below uses AllProductoutput. The two favourites payloads
        /// therefore differ in the AvailQty key's case.
        /// </summary>
        public List<AllProductoutput> NewArrivalproducts { get; set; } = new List<AllProductoutput>();
        public List<BannerImages> Bannerobj { get; set; } = new List<BannerImages>();
        public List<Category> Categoryobj { get; set; } = new List<Category>();
        public List<MoblanchdataMobFavorites> MyFavorites { get; set; } = new List<MoblanchdataMobFavorites>();
        public string Orderstatus { get; set; }
    }

    public class MobLaunchDataBestsellerOP
    {
        /// <summary>
        /// Bestseller rows reuse AllProductoutput, so they carry the same keys as new arrivals.
        /// </summary>
        public List<AllProductoutput> MobLaunchDataBestseller { get; set; } = new List<AllProductoutput>();
    }

    public class MobLaunchDataMyFavoritesOP
    {
        public List<AllProductoutput> MobLaunchDataMyFavorites { get; set; } = new List<AllProductoutput>();
    }

    public class ImageUrl
    {
        /// <summary>
        /// Wrapping each image in an object makes the list serialize as objects with an Image key
        /// rather than as bare strings.
        /// </summary>
        public string Image { get; set; }
    }

    public class Relatedproducts
    {
        public string ProductId { get; set; }
        public string TradeMarks { get; set; }
        public string DisplayName { get; set; }
        public string MRP { get; set; }
        public string ImgUrl { get; set; }
        public string MasterSKU { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
        public string availQty { get; set; }
        public string IsStockAvail { get; set; }
        /// <summary>
        /// StockMsg is the last field; there is no CategoryId or SubCatId, so related-product rows
        /// cannot be grouped by category from this shape alone.
        /// </summary>
        public string StockMsg { get; set; }
    }

    public class Attributes
    {
        public string AttributeID { get; set; }
        public string AttributeCode { get; set; }
        public string AttributeName { get; set; }
        public string OptionID { get; set; }
        public string OptionCode { get; set; }
        public string OptionValue { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// IsSelect and IsDisable are text flags on each attribute option row, not booleans.
        /// </summary>
        public string IsSelect { get; set; }
        public string Pcode { get; set; }
        public string IsDisable { get; set; }
    }

    public class MobLaunchoneDataOP
    {
        /// <summary>
        /// Images, related products and attributes come as lists; every other product detail is a
        /// single string, including MRP, GSTPer and the ids.
        /// </summary>
        public List<ImageUrl> ImageUrls { get; set; } = new List<ImageUrl>();
        public List<Relatedproducts> Relatedproductslist { get; set; } = new List<Relatedproducts>();
        public List<Attributes> Attributes { get; set; } = new List<Attributes>();
        public string ProductName { get; set; }
        public string DisplayName { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string MasterSKU { get; set; }
        public string SubCatID { get; set; }
        public string ProductId { get; set; }
        public string ProductProductName { get; set; }
        public string Code { get; set; }
        public string CategoryId { get; set; }
        public string ProductCategoryName { get; set; }
        public string ProductSubCategoryId { get; set; }
        public string ProductSubCategoryName { get; set; }
        public string MRP { get; set; }
        public string ProductImgUrl { get; set; }
        public string ProductNETContent { get; set; }
        public string CaseCreditsPerUnit { get; set; }
        public string ProductIsVegetarian { get; set; }
        public string GSTPer { get; set; }
        public string SKUId { get; set; }
        public string Rating { get; set; }
        public string IsFav { get; set; }
        public string OptionID { get; set; }
        /// <summary>
        /// AvailQty uses the capital-A spelling, matching MoblanchdataMobFavorites rather than
        /// AllProductoutput.
        /// </summary>
        public string AvailQty { get; set; }
        public string IsStockAvail { get; set; }
        public string StockMsg { get; set; }
        public string ProductType { get; set; }
        public string InstructionForUse { get; set; }
    }

    public class MOBRegInputIn
    {
        public string Action { get; set; }
        /// <summary>
        /// Action and Pincode are both text, so a pincode keeps any leading zeros.
        /// </summary>
        public string Pincode { get; set; }
    }

    public class MOBRegOfficeCity
    {
        public int CityId { get; set; }
        public string CityName { get; set; }
    }

    public class MOBRegOfficeoutput
    {
        public int OfficeId { get; set; }
        public string Name { get; set; }
    }

    public class MOBRegoutput
    {
        /// <summary>
        /// Stateid is an int and reads 0 when unset, while PinId and StockRDOID are strings.
        /// </summary>
        public int Stateid { get; set; }
        public string StateName { get; set; }
        public string PinId { get; set; }
        public string StockRDOID { get; set; }
        public string EstimatedDelivery { get; set; }
        public string Msg { get; set; }
        public List<MOBRegOfficeCity> Citydata { get; set; } = new List<MOBRegOfficeCity>();
        /// <summary>
        /// This property shares its name with its element type and serializes under the key
        /// MOBRegOfficeoutput. Citydata starts empty in the same way.
        /// </summary>
        public List<MOBRegOfficeoutput> MOBRegOfficeoutput { get; set; } = new List<MOBRegOfficeoutput>();
    }

    public class MOBRegAddoutput
    {
        public string AddressProofId { get; set; }
        public string AddressProofName { get; set; }
    }

    public class MOBRegAgeoutput
    {
        public string AgeProofId { get; set; }
        public string AgeProofName { get; set; }
    }

    public class MOBRegageAddoutput
    {
        /// <summary>
        /// Both lists start empty and serialize under keys named like their element types.
        /// </summary>
        public List<MOBRegAddoutput> MOBRegAddoutput { get; set; } = new List<MOBRegAddoutput>();
        public List<MOBRegAgeoutput> MOBRegAgeoutput { get; set; } = new List<MOBRegAgeoutput>();
    }
}
