/*
 * Serves HTTP POST endpoints on the partial CommonController, each marked
 * AccessTokenAuthorization(true). Each endpoint sends its request to
 * SSDal.SSDal.Instance.CommonService along with GetEnvironment and shapes the result for the
 * client. Actions taking EncParam pass the Info payload to the data layer and return its DataTable
 * or DataSet through Ok. They answer 404 when Info is empty and 500, with the exception text as
 * reason phrase, when anything throws. The typed actions copy result rows column by column into
 * output objects and return that object even when no rows come back. Mobchecksum makes no data
 * call and instead signs a Paytm parameter set built from application settings, while
 * MobFLPWalletDeskTopROTP and FLPWalletDeskTop pass a row's name, OTP and email to
 * DynamicResendOTP.
 */
#region Namespaces
using SyneLin.Filters;
using paytm;
using SSDal;
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Web.Http;

#endregion Namespaces
namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Sends the encrypted payload to the data layer and returns its DataTable through Ok,
        /// which the Web API formatter serializes. An empty or null Info gives 404 without any data
        /// call. A null encInfo throws inside the try when Info is read, so it ends up in the catch
        /// as a 500.
        /// </summary>
        [HttpPost]
        [Route("UpdateFBOPaymentGateway")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult UpdateFBOPaymentGateway(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.UpdateFBOPaymentGateway(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                // The error reply is built by hand so the exception message travels as the HTTP
                // reason phrase with status 500; every EncParam action below repeats this pattern.
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Builds the mobile filter lists from one parameterless data call whose tables are read by
        /// position: table 0 gives categories, table 1 sizes, and table 2 subcategory-to-category
        /// pairs.
        /// </summary>
        [HttpPost]
        [Route("MobGetFiltersCategory")]
        [AccessTokenAuthorization(true)]
        public MobGetFiltersCategoryop MobGetFiltersCategory()
        {
            MobGetFiltersCategoryop output = new MobGetFiltersCategoryop();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobGetFiltersCategory(GetEnvironment);
            // Only table 0 is checked; once it has rows, tables 1 and 2 are read without a count
            // check, so the data call is expected to return all three tables together. When table
            // 0 is empty, nothing is added to any list.
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobGetFiltersCategory entry = new MobGetFiltersCategory();
                    // Numeric columns go through ToString and then Convert.ToInt32, so a DBNull
                    // becomes "" and Convert.ToInt32 throws FormatException; there is no try in
                    // this action, so the exception leaves it.
                    entry.Id = Convert.ToInt32(dr["Id"].ToString());
                    entry.Name = dr["Name"].ToString();
                    output.Category.Add(entry);
                }
                foreach (DataRow dr in dss.Tables[1].Rows)
                {
                    MobGetFiltersCategoryopSizes entry = new MobGetFiltersCategoryopSizes();
                    entry.SizesId = Convert.ToInt32(dr["SizesId"].ToString());
                    entry.SizesName = dr["SizesName"].ToString();
                    output.Sizes.Add(entry);
                }
                foreach (DataRow dr in dss.Tables[2].Rows)
                {
                    MobGetFiltersCat entry = new MobGetFiltersCat();
                    // Table 2 reuses the column names Id and Name for the subcategory, so they
                    // fill subcatId and subcatName, while CatId and CatName carry the parent
                    // category.
                    entry.subcatId = Convert.ToInt32(dr["Id"].ToString());
                    entry.subcatName = dr["Name"].ToString();
                    entry.CatId = Convert.ToInt32(dr["CatId"].ToString());
                    entry.CatName = dr["CatName"].ToString();
                    output.CategorysubCategory.Add(entry);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the product list for the launch request, one BestsellerProducts per row of table
        /// 0, with every column copied as text.
        /// </summary>
        [HttpPost]
        [Route("MobLaunchDatacattag")]
        [AccessTokenAuthorization(true)]
        public MobCatTagProdcuts MobLaunchDatacattag(MobLaunchDataIn obj)
        {
            MobCatTagProdcuts output = new MobCatTagProdcuts();
            try
            {
                var data = SSDal.SSDal.Instance.CommonService.MobLaunchDatacattag(GetEnvironment, obj);
                // Both the table count and the row count are checked, so an empty result returns
                // the output with nothing added.
                if (data.Tables.Count > 0)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow row in data.Tables[0].Rows)
                        {
                            BestsellerProducts bp = new BestsellerProducts();
                            bp.ProductId = row["ProductId"].ToString();
                            bp.TradeMarks = row["TradeMarks"].ToString();
                            bp.DisplayName = row["DisplayName"].ToString();
                            bp.MRP = row["MRP"].ToString();
                            // The image address is productImagesUrl joined to the row's ImgUrl
                            // with no separator added, so a prefix ending in a slash plus "p1.jpg"
                            // gives that prefix followed directly by "p1.jpg".
                            bp.ImgUrl = productImagesUrl + row["ImgUrl"].ToString();
                            bp.MasterSKU = row["MasterSKU"].ToString();
                            bp.Rating = row["Rating"].ToString();
                            bp.IsFav = row["IsFav"].ToString();
                            bp.IsStockAvail = row["IsStockAvail"].ToString();
                            bp.StockMsg = row["StockMsg"].ToString();
                            bp.AvailQty = row["AvailQty"].ToString();
                            bp.CategoryId = row["CategoryId"].ToString();
                            bp.SubCatId = row["SubCatId"].ToString();

                            output.CatTagProdcuts.Add(bp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are not raised to the caller. Instead the list gets one extra product
                // whose DisplayName holds the exception message and whose other listed fields are
                // empty strings. ProductId, TradeMarks, AvailQty, CategoryId and SubCatId stay
                // unassigned in that entry. Rows added before the failure stay in the list ahead
                // of it.
                BestsellerProducts bp = new BestsellerProducts();
                bp.DisplayName = ex.Message;
                bp.MRP = "";
                bp.ImgUrl = "";
                bp.MasterSKU = "";
                bp.Rating = "";
                bp.IsFav = "";
                bp.IsStockAvail = "";
                bp.StockMsg = "";
                output.CatTagProdcuts.Add(bp);
            }
            return output;
        }

        /// <summary>
        /// Lists subcategories for the request, copying each row's parent category id and name
        /// alongside its own. Id and CatId must hold numeric text for the same reason as in
        /// MobGetFiltersCategory.
        /// </summary>
        [HttpPost]
        [Route("MobGetFiltersSubCategory")]
        [AccessTokenAuthorization(true)]
        public MobGetFiltersSubCategoryop MobGetFiltersSubCategory(MobGetFiltersSubCategoryin obj)
        {
            MobGetFiltersSubCategoryop output = new MobGetFiltersSubCategoryop();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobGetFiltersSubCategory(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobGetFiltersSubCategory entry = new MobGetFiltersSubCategory();
                    entry.Id = Convert.ToInt32(dr["Id"].ToString());
                    entry.Name = dr["Name"].ToString();
                    entry.CatId = Convert.ToInt32(dr["CatId"].ToString());
                    entry.CatName = dr["CatName"].ToString();
                    output.SubCategory.Add(entry);
                }
            }
            return output;
        }

        /// <summary>
        /// Checks a sponsor and reads only row 0 of the returned table, even if more rows come
        /// back; with no rows the output is returned as constructed.
        /// </summary>
        [HttpPost]
        [Route("MobSponsorCheck")]
        [AccessTokenAuthorization(true)]
        public MobSponsorCheckoutput MobSponsorCheck(MobSponsorCheckInput obj)
        {
            MobSponsorCheckoutput output = new MobSponsorCheckoutput();
            try
            {
                DataTable dss = SSDal.SSDal.Instance.CommonService.MobSponsorCheck(GetEnvironment, obj);
                if (dss.Rows.Count > 0)
                {
                    output.Res = dss.Rows[0]["Res"].ToString();
                    output.Msg = dss.Rows[0]["Msg"].ToString();
                    // FBOId is parsed as an integer. A null or non-numeric value throws here, and
                    // the catch then replaces Msg, leaving Res from the row and FBONo and Name
                    // unset.
                    output.FBOId = Convert.ToInt32(dss.Rows[0]["FBOId"].ToString());
                    output.FBONo = dss.Rows[0]["FBONo"].ToString();
                    output.Name = dss.Rows[0]["Name"].ToString();
                }
            }
            catch (Exception e)
            {
                // No separator sits between the prefix and the message, so an exception text
                // "Timeout" gives "Error occuredTimeout".
                output.Msg = "Error occured" + e.Message;
            }
            return output;
        }

        /// <summary>
        /// Returns a single wallet summary rather than a list; which fields are filled depends on
        /// whether table 0 has rows.
        /// </summary>
        [HttpPost]
        [Route("MobFLPWalletDeskTop")]
        [AccessTokenAuthorization(true)]
        public MobFLPWalletDeskTopoutput MobFLPWalletDeskTop(MobFLPWalletDeskTopInput obj)
        {
            MobFLPWalletDeskTopoutput output = new MobFLPWalletDeskTopoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobFLPWalletDeskTop(GetEnvironment, obj);
            if (dss.Tables.Count > 0)
            {
                if (dss.Tables[0].Rows.Count > 0)
                {
                    // Each row overwrites the same output fields, so with several rows the last
                    // one wins. OTP is never set on this path.
                    foreach (DataRow item in dss.Tables[0].Rows)
                    {
                        output.DId = item["DId"].ToString();
                        output.AvlAmount = item["AvlAmount"].ToString();
                        output.DFBOId = item["DFBOId"].ToString();
                        output.NineMonthsAvl = item["NineMonthsAvl"].ToString();
                        output.TotalBal = item["TotalBal"].ToString();
                    }
                }
                else
                {
                    // With no rows, the output gets fixed defaults: "0.00" for AvlAmount and
                    // TotalBal and empty strings for the other text fields, OTP included.
                    output.DId = "";
                    output.AvlAmount = "0.00";
                    output.OTP = "";
                    output.DFBOId = "";
                    output.NineMonthsAvl = "";
                    output.TotalBal = "0.00";
                }
            }
            else
            {
                // The same defaults as the empty-table branch above, used when the data set holds
                // no tables at all; the two blocks need to stay identical so clients see one empty
                // shape.
                output.DId = "";
                output.AvlAmount = "0.00";
                output.OTP = "";
                output.DFBOId = "";
                output.NineMonthsAvl = "";
                output.TotalBal = "0.00";
            }
            return output;
        }

        /// <summary>
        /// Fetches wallet details and sends the OTP, with the user's name and email, to
        /// DynamicResendOTP; the OTP is never copied onto the output.
        /// </summary>
        [HttpPost]
        [Route("MobFLPWalletDeskTopROTP")]
        [AccessTokenAuthorization(true)]
        public MobFLPWalletDeskTopROTPoutput MobFLPWalletDeskTopROTP(MobFLPWalletDeskTopROTPInput obj)
        {
            MobFLPWalletDeskTopROTPoutput output = new MobFLPWalletDeskTopROTPoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobFLPWalletDeskTopROTP(GetEnvironment, obj);
            if (dss.Tables.Count > 0)
            {
                if (dss.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in dss.Tables[0].Rows)
                    {
                        // Output fields are overwritten on each pass, so the values of the last
                        // row are the ones returned; with no tables or rows the output is returned
                        // unfilled.
                        output.DId = row["DId"].ToString();
                        output.AvlAmount = row["AvlAmount"].ToString();
                        output.DFBOId = row["DFBOId"].ToString();
                        output.MobileNo = row["MobileNo"].ToString();
                        output.SmsSts = row["SmsSts"].ToString();

                        string UserName = dss.Tables[0].Rows[0]["DName"].ToString();
                        string OTP = dss.Tables[0].Rows[0]["OTP"].ToString();
                        string EmailId = dss.Tables[0].Rows[0]["Email"].ToString();
                        DynamicResendOTP(UserName, OTP, EmailId);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Returns postal code options as Text/Value pairs, one per row of table 0, in the order
        /// the data call gives them.
        /// </summary>
        [HttpPost]
        [Route("MobGetPostalCodes")]
        [AccessTokenAuthorization(true)]
        public GetPostalCodes MobGetPostalCodes(MobGetPostalCodes_Inputs obj)
        {
            GetPostalCodes output = new GetPostalCodes();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobGetPostalCodes(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {

                    MobGetPostalCodes_output entry = new MobGetPostalCodes_output();
                    entry.Text = dr["Text"].ToString();
                    entry.Value = dr["Value"].ToString();
                    output.MobGetPostalCodesoutput.Add(entry);
                }
            }
            return output;
        }

        /// <summary>
        /// Same EncParam contract as UpdateFBOPaymentGateway, returning the favorites table.
        /// </summary>
        [HttpPost]
        [Route("FLPFavorites")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult FLPFavorites(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.FLPFavorites(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Same EncParam contract, returning the drop-down table for the encrypted request.
        /// </summary>
        [HttpPost]
        [Route("StpPOSGetCommonDropDowns")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult StpPOSGetCommonDropDowns(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.StpPOSGetCommonDropDowns(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Same EncParam contract, except that the first row of table 0 carries DName, OTP and
        /// Email, which go to DynamicResendOTP before the response is returned.
        /// </summary>
        [HttpPost]
        [Route("FLPWalletDeskTop")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult FLPWalletDeskTop(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataSet result = SSDal.SSDal.Instance.CommonService.FLPWalletDeskTop(GetEnvironment, encInfo);
                    // Both counts are checked so an empty result still goes back through Ok, just
                    // without the OTP step.
                    if (result.Tables.Count > 0)
                    {
                        if (result.Tables[0].Rows.Count > 0)
                        {
                            string UserName = result.Tables[0].Rows[0]["DName"].ToString();
                            string OTP = result.Tables[0].Rows[0]["OTP"].ToString();
                            string EmailId = result.Tables[0].Rows[0]["Email"].ToString();
                            DynamicResendOTP(UserName, OTP, EmailId);
                            // Blanking the OTP cell after the hand-off keeps the OTP out of the
                            // serialized response. Only row 0 is cleared, and the change is made
                            // only to the in-memory DataSet returned to the client.
                            result.Tables[0].Rows[0]["OTP"] = "";
                        }
                    }
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Returns drop-down options as a typed list of Value/Text pairs instead of a raw table;
        /// with no tables or rows the list gets nothing added.
        /// </summary>
        [HttpPost]
        [Route("MOBStpPOSGetCommonDropDowns")]
        [AccessTokenAuthorization(true)]
        public MOBStpPOSGetCommonDropDownsot MOBStpPOSGetCommonDropDowns(MOBStpPOSGetCommonDropDownsin obj)
        {
            MOBStpPOSGetCommonDropDownsot output = new MOBStpPOSGetCommonDropDownsot();
            DataSet ds = SSDal.SSDal.Instance.CommonService.MOBStpPOSGetCommonDropDowns(GetEnvironment, obj);
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow Resultdr in ds.Tables[0].Rows)
                    {
                        MOBStpPOSGetCommonDropDown sc = new MOBStpPOSGetCommonDropDown();
                        sc.Value = Resultdr["Value"].ToString();
                        sc.Text = Resultdr["Text"].ToString();
                        output.Dropdownoutput.Add(sc);
                    }
                }
            }
            return output;
        }
        /// <summary>
        /// Maps each invoice row of table 0 to one MobGetFBOInvList entry, with every column copied
        /// as text.
        /// </summary>
        [HttpPost]
        [Route("MobGetFBOInvList")]
        [AccessTokenAuthorization(true)]
        public MobGetFBOInvList_output MobGetFBOInvList(MobGetFBOInvList_inputs obj)
        {
            MobGetFBOInvList_output output = new MobGetFBOInvList_output();
            DataSet ds = SSDal.SSDal.Instance.CommonService.MobGetFBOInvList(GetEnvironment, obj);
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow Resultdr in ds.Tables[0].Rows)
                    {
                        MobGetFBOInvList sc = new MobGetFBOInvList();
                        sc.OrderNo = Resultdr["OrderNo"].ToString();
                        sc.VoucherNo = Resultdr["VoucherNo"].ToString();
                        sc.InvDate = Resultdr["InvDate"].ToString();
                        sc.BranchName = Resultdr["BranchName"].ToString();
                        sc.TotQty = Resultdr["TotQty"].ToString();
                        sc.TotItemsCC = Resultdr["TotItemsCC"].ToString();
                        sc.DeliveryCharges = Resultdr["DeliveryCharges"].ToString();
                        sc.NetAmt = Resultdr["NetAmt"].ToString();
                        sc.InvPriceType = Resultdr["InvPriceType"].ToString();
                        sc.InvDeliveryType = Resultdr["InvDeliveryType"].ToString();
                        sc.InvDeliveryStatus = Resultdr["InvDeliveryStatus"].ToString();
                        sc.PaymentStatusResult = Resultdr["PaymentStatusResult"].ToString();
                        // These two fields take columns with different names: CourierName fills
                        // DeliveryPatner and ReferenceNo fills TrackNo. A rename of either column
                        // in the data layer must be mirrored here.
                        sc.DeliveryPatner = Resultdr["CourierName"].ToString();
                        sc.TrackNo = Resultdr["ReferenceNo"].ToString();
                        sc.InvId = Resultdr["InvId"].ToString();
                        sc.EncryInvId = Resultdr["EncryInvId"].ToString();            
                        output.MobGetFBOInvList.Add(sc);
                    }
                }
            }
            return output;
        }
        
        /// <summary>
        /// Same EncParam contract, returning the address table.
        /// </summary>
        [HttpPost]
        [Route("GetRDOAddress")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetRDOAddress(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.GetRDOAddress(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Same EncParam contract, returning the policies table.
        /// </summary>
        [HttpPost]
        [Route("GetTorviRioPolicies")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetTorviRioPolicies(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.GetTorviRioPolicies(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Adds or deletes a favorite and reports the outcome. When several rows return, the
        /// Message and Status of the last one are kept; when none return, both stay unset.
        /// </summary>
        [HttpPost]
        [Route("MobFavoritesAddandDelete")]
        [AccessTokenAuthorization(true)]
        public MobFavoritesAddandDeleteoutput MobFavoritesAddandDelete(MobFavoritesAddandDeleteInput obj)
        {
            MobFavoritesAddandDeleteoutput output = new MobFavoritesAddandDeleteoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobFavoritesAddandDelete(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in dss.Tables[0].Rows)
                {
                    output.Message = row["Message"].ToString();
                    output.Status = row["Status"].ToString();
                }
            }
            return output;
        }
        /// <summary>
        /// Produces a Paytm checksum for a mobile payment without touching the database. A missing
        /// appSettings key makes the indexer return null, and the ToString call then throws
        /// NullReferenceException, which this action does not catch.
        /// </summary>
        [HttpPost]
        [Route("Mobchecksum")]
        [AccessTokenAuthorization(true)]
        public Mobchecksumout Mobchecksum(MobchecksumIn obj)
        {
            Mobchecksumout output = new Mobchecksumout();
            Dictionary<string, string> paytmParams = new Dictionary<string, string>();
            string PaytmMerchantid = ConfigurationManager.AppSettings["PaytmMerchantid"].ToString();
            string PaytmMerchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
            string PaytmCHANNEL_ID = ConfigurationManager.AppSettings["PaytmCHANNEL_ID"].ToString();
            string PaytmINDUSTRY_TYPE_ID = ConfigurationManager.AppSettings["PaytmINDUSTRY_TYPE_ID"].ToString();
            string PaytmWEBSITE = ConfigurationManager.AppSettings["PaytmWEBSITE"].ToString();

            string apiurl = ConfigurationManager.AppSettings["redirect_PGW_API_url"].ToString();
            // The callback is built by plain concatenation, so redirect_PGW_API_url must end with
            // a slash; a base of "host/" yields "host/PaymentGateway/ReturnResponsePAYTM".
            string paytmCALLBACK_URL = apiurl + "PaymentGateway/ReturnResponsePAYTM";

            // All eight keys are distinct literals, so Dictionary.Add cannot hit a duplicate key.
            // The client must send the same names and values with the transaction, or the checksum
            // will not match the signed set.
            paytmParams.Add("MID", PaytmMerchantid);
            paytmParams.Add("ORDER_ID", obj.OrderNo);
            paytmParams.Add("CUST_ID", obj.CustID);
            paytmParams.Add("TXN_AMOUNT", Convert.ToString(obj.BalPmtAmt));
            paytmParams.Add("CHANNEL_ID", PaytmCHANNEL_ID);
            paytmParams.Add("INDUSTRY_TYPE_ID", PaytmINDUSTRY_TYPE_ID);
            paytmParams.Add("WEBSITE", PaytmWEBSITE);
            paytmParams.Add("CALLBACK_URL", paytmCALLBACK_URL);
            // The merchant key only signs the parameters and is not added to them; the checksum is
            // the only thing placed on the output.
            output.checksum = CheckSum.generateCheckSum(PaytmMerchantKey, paytmParams);
            return output;
        }

        /// <summary>
        /// Reads the favorites list through the same MobFavoritesAddandDelete data call used for
        /// add and delete, then maps its rows to product entries on NewArrivalproducts.
        /// </summary>
        [HttpPost]
        [Route("MobFavoritesgetall")]
        [AccessTokenAuthorization(true)]
        public MobFavoritesgetall MobFavoritesgetall(MobFavoritesAddandDeleteInput obj)
        {
            MobFavoritesgetall output = new MobFavoritesgetall();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobFavoritesAddandDelete(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobFavoritesgetalloutput entry = new MobFavoritesgetalloutput();
                    entry.TradeMarks = dr["TradeMarks"].ToString();
                    entry.DisplayName = dr["DisplayName"].ToString();
                    entry.MRP = dr["MRP"].ToString();
                    entry.ImgUrl = dr["ImgUrl"].ToString();
                    entry.MasterSKU = dr["MasterSKU"].ToString();
                    entry.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                    entry.Rating = dr["Rating"].ToString();
                    entry.IsFav = dr["IsFav"].ToString();
                    output.NewArrivalproducts.Add(entry);
                }
            }
            return output;
        }



        /// <summary>
        /// Submits a review and returns result and status. As with the favorites action, the last
        /// row's values are kept, and both stay unset when there are no rows.
        /// </summary>
        [HttpPost]
        [Route("MobFLPReview")]
        [AccessTokenAuthorization(true)]
        public MobFLPReviewoutput MobFLPReview(MobFLPReviewinput obj)
        {
            MobFLPReviewoutput output = new MobFLPReviewoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobFLPReview(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    output.result = dr["result"].ToString();
                    output.status = dr["status"].ToString();
                }
            }
            return output;
        }



        /// <summary>
        /// Each row of table 0 becomes one rating entry with the reviewer's first name and date.
        /// overAllAverage is copied onto every entry exactly as the row delivers it.
        /// </summary>
        [HttpPost]
        [Route("MobRatingslist")]
        [AccessTokenAuthorization(true)]
        public MobRatingslistoutput MobRatingslist(MobRatingslistinput obj)
        {
            MobRatingslistoutput output = new MobRatingslistoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobRatingslist(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobRatingslist entry = new MobRatingslist();
                    entry.Ratings = dr["Ratings"].ToString();
                    entry.Reviews = dr["Reviews"].ToString();
                    entry.Comments = dr["Comments"].ToString();
                    entry.overAllAverage = dr["overAllAverage"].ToString();
                    entry.ReviewDate = dr["ReviewDate"].ToString();
                    entry.FirstName = dr["FirstName"].ToString();
                    output.MobRatingslist.Add(entry);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns one MSG/ID pair per row the shipping-address call produces, in the returned
        /// order.
        /// </summary>
        [HttpPost]
        [Route("MobShippingAddress")]
        [AccessTokenAuthorization(true)]
        public MobShippingAddressOutput MobShippingAddress(MobShippingAddressIn obj)
        {
            MobShippingAddressOutput output = new MobShippingAddressOutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobShippingAddress(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobShippingAddress entry = new MobShippingAddress();
                    entry.MSG = dr["MSG"].ToString();
                    entry.ID = dr["ID"].ToString();
                    output.MobShippingAddin.Add(entry);
                }
            }
            return output;
        }

        /// <summary>
        /// Copies the profile rows field by field. Every value, including dates and the balance, is
        /// the text ToString gives, so its format follows the data layer's column types and the
        /// server culture.
        /// </summary>
        [HttpPost]
        [Route("MobgetFBODetails")]
        [AccessTokenAuthorization(true)]
        public MobgetFBODetailsoutput MobgetFBODetails(MobgetFBODetailsIn obj)
        {
            MobgetFBODetailsoutput output = new MobgetFBODetailsoutput();
            DataSet dss = SSDal.SSDal.Instance.CommonService.MobgetFBODetails(GetEnvironment, obj);
            if (dss.Tables.Count > 0 && dss.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dss.Tables[0].Rows)
                {
                    MobgetFBODetails details = new MobgetFBODetails();
                    details.FBoId = dr["FBoId"].ToString();
                    details.FirstName = dr["FirstName"].ToString();
                    details.Email = dr["Email"].ToString();
                    details.Mobile1 = dr["Mobile1"].ToString();
                    details.Mobile2 = dr["Mobile2"].ToString();
                    details.Address1 = dr["Address1"].ToString();
                    details.Address2 = dr["Address2"].ToString();
                    details.Pincode = dr["Pincode"].ToString();
                    details.StateId = dr["StateId"].ToString();
                    details.CountryId = dr["CountryId"].ToString();
                    details.CityId = dr["CityId"].ToString();
                    details.CountryName = dr["CountryName"].ToString();
                    details.StateName = dr["StateName"].ToString();
                    details.CityName = dr["CityName"].ToString();
                    details.Level = dr["Level"].ToString();
                    details.PANNo = dr["PANNo"].ToString();
                    details.DateOfBirth = dr["DateOfBirth"].ToString();
                    details.DateOfJoin = dr["DateOfJoin"].ToString();
                    details.FBOAvalBal = dr["FBOAvalBal"].ToString();
                    details.AAdharCardNo = dr["AAdharCardNo"].ToString();
                    details.KYCStatus = dr["KYCStatus"].ToString();
                    details.ProfPic = dr["ProfPic"].ToString();
                    details.FullAddress = dr["FullAddress"].ToString();
                    output.getFBODetails.Add(details);
                }
            }
            return output;
        }
        /// <summary>
        /// Same EncParam contract, but the whole DataSet is returned, so every table of the result
        /// reaches the client.
        /// </summary>
        [HttpPost]
        [Route("GetFBOInvList")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetFBOInvList(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataSet result = SSDal.SSDal.Instance.CommonService.GetFBOInvList(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Same EncParam contract, returning the full DataSet for bulk approval.
        /// </summary>
        [HttpPost]
        [Route("GetBulkApproval")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetBulkApproval(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataSet result = SSDal.SSDal.Instance.CommonService.GetBulkApproval(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Same EncParam contract, returning a single DataTable of orders.
        /// </summary>
        [HttpPost]
        [Route("GetFBOOrders")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetFBOOrders(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    DataTable result = SSDal.SSDal.Instance.CommonService.GetFBOOrders(GetEnvironment, encInfo);
                    return Ok(result);
                }
                else
                    return NotFound();
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
    }
}
