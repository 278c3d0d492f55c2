/*
 * Handles the mobile app's login, launch and registration lookups. Each action passes its input
 * model to a wrapper on the shared data-access singleton, then copies named columns from the
 * returned DataSet tables into a response model. Login creates a JWT for the device and user and
 * sends the token's third segment to the database. When the database row carries an OTP, login
 * also calls the SMS gateway helper to text it. The launch-data actions share one data call and
 * differ only in the Action value they require and which result tables they map. Outcomes are
 * reported through Res and Msg fields, through a partly filled model, or through a placeholder
 * list item, rather than through HTTP status codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http.Formatting;
using System.Web.Http;
using SSDal;
using SyneLin.Filters;
using System.Net.Http;
using System.Web.Http.Results;
using System.Security.Cryptography;
using SyneLin.Models;
using Newtonsoft.Json;
using System.Web.Routing;
using System.Net.Http.Headers;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Logs in a mobile customer: it creates a JWT, checks the caller's bearer token when Type
        /// is 6, then lets the database decide the outcome through the Res column. SUCCESS and
        /// VERSIONUPDATE1 return a full session, UPDATEPASSWORD returns password-rule fields, and
        /// any other Res returns only Res, Msg and OTP. A rejected Type 6 token returns the result
        /// with Res never set, unlike the explicit FAILED used when no data comes back.
        /// </summary>
        [HttpPost]
        [Route("MobCustLogin")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult MobCustLogin(MobCustLoginIn obj)
        {
            // The result is created first so that every early return and the catch handler return
            // this same instance, filled as far as the flow got.
            MobCustLoginResult objout = new MobCustLoginResult();

            try
            {
                var user = new UserInfo();



                // The DeviceId, not a network address, is what goes into the IpAddress slot of the
                // user the token is built from.
                user.IpAddress = obj.DeviceId;

                // A null, empty or whitespace UserId becomes "", so the token generator never gets
                // null for it.
                user.UserId = !string.IsNullOrWhiteSpace(obj.UserId) ? obj.UserId : "";


                user.LoginAs = Constants.LoginAs.MobileApp;

                // The token is created before the Type check, so it exists for every request type.
                // Its third dot-separated segment, the JWT signature, is what the database call
                // below receives, and the whole token goes back to the client on success.
                string token = _jwtTokenGenerator.GenerateJwtToken(user);

                // Type 6 requires the request's own bearer token to belong to the same user: its
                // payload must carry a userId claim equal to obj.UserId. Every failed step returns
                // before the database is called.
                if (obj.Type == 6)
                {
                    var headers = ActionContext.Request.Headers;

                    // The bearer token is taken from the request headers; an empty result ends
                    // Type 6 at the final else branch.
                    string bearerToken = GetBearerToken(headers);

                    if (!string.IsNullOrEmpty(bearerToken))
                    {
                        // A compact JWT has exactly three dot-separated parts: header, payload and
                        // signature. For example, "a.b.c" passes and "a.b" returns early.
                        var parts = bearerToken.Split(new char[] { '.' });

                        if (parts.Length == 3)
                        {

                            // Only the middle segment, the payload, is decoded into claims;
                            // nothing here checks the signature segment.
                            Dictionary<string, object> claims = GetDecodedDictionary(parts[1]);
                            object userid;
                            if (claims.TryGetValue("userId", out userid))
                            {
                                // The claim is cast to string, so a userId claim of another type
                                // throws into the catch with Res FAILED. The comparison is ordinal
                                // and case-sensitive, so a token userId "ab12" against obj.UserId
                                // "AB12" returns the empty result.
                                if (obj.UserId != (string)userid)
                                {
                                    return objout;
                                }
                            }
                            else
                            {
                                return objout;
                            }

                        }


                        else
                        {
                            return objout;
                        }

                    }
                    else
                    {
                        return objout;
                    }


                }
                // The data layer gets the environment, the whole input and the token's signature
                // segment. Row 0 of table 0 then drives every branch below.
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj, token.Split(new char[] { '.' })[2]);

                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {

                        // SUCCESS and VERSIONUPDATE1 are handled identically, and both return the
                        // session fields together with the access token.
                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS" || myData.Tables[0].Rows[0]["Res"].ToString() == "VERSIONUPDATE1")
                        {

                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objout.SessionValue = myData.Tables[0].Rows[0]["SessionValue"].ToString();
                            // Id, UserType and MOBILEOTPExpired are parsed from text. A DBNull
                            // becomes "" and makes Convert.ToInt32 throw FormatException, which
                            // the catch turns into Res FAILED while the fields already copied stay
                            // on the result.
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objout.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            // OTP is blanked in this response; on this path the code goes to the
                            // user only through the SMS below.
                            objout.OTP = "";
                            objout.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objout.MOBILEOTPExpired = Convert.ToInt32(myData.Tables[0].Rows[0]["MOBILEOTPExpired"].ToString());
                            objout.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                            // The full token, not just the segment stored by the database, is what
                            // the client receives.
                            objout.AccessToken = token;

                            // A non-empty OTP column triggers the SMS. The database supplies both
                            // the mobile number and the finished message text, and an empty
                            // template id is passed.
                            if (myData.Tables[0].Rows[0]["OTP"].ToString() != "")
                            {

                                string MobileNo = myData.Tables[0].Rows[0]["MobileNo"].ToString();
                                string SmsMessage = myData.Tables[0].Rows[0]["SMSMessage"].ToString();
                                // SmsThroughGateWay catches all of its own errors, so a gateway
                                // failure never changes the login result.
                                SmsThroughGateWay(MobileNo, SmsMessage, "");
                                if (obj.Type == 1)
                                {
                                    if (myData.Tables[0].Rows[0]["Email"].ToString() != "")
                                    {

                                        string RetailerName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                                        string otp = myData.Tables[0].Rows[0]["OTP"].ToString();
                                        string Email = myData.Tables[0].Rows[0]["Email"].ToString();

                                    }
                                    
                                }
                            

                                if (obj.Type == 5)
                                {
                                    if (myData.Tables[0].Rows[0]["Email"].ToString() != "")
                                    {
                                        string RetailerName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                                        string otp = myData.Tables[0].Rows[0]["OTP"].ToString();
                                        string Email = myData.Tables[0].Rows[0]["Email"].ToString();
                                    }
                                }
                            }

                        }
                        else if(myData.Tables[0].Rows[0]["Res"].ToString() == "UPDATEPASSWORD")
                        {
                            // MSG is read here where the success branch reads Msg. A DataTable
                            // column lookup falls back to a case-insensitive match, so both
                            // spellings reach the same column.
                            objout.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            // UPDATEPASSWORD returns no token or session value. Instead it returns
                            // the name and content text plus the is* flags and their matching
                            // messages, all copied as strings.
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.LastName = myData.Tables[0].Rows[0]["LastName"].ToString();
                            objout.ContentText = myData.Tables[0].Rows[0]["ContentText"].ToString();
                            objout.isFirstName = myData.Tables[0].Rows[0]["isFirstName"].ToString();
                            objout.isLastName = myData.Tables[0].Rows[0]["isLastName"].ToString();
                            objout.ContentTextMsg = myData.Tables[0].Rows[0]["ContentTextMsg"].ToString();
                            objout.FirstNameMsg = myData.Tables[0].Rows[0]["FirstNameMsg"].ToString();
                            objout.LastNameMsg = myData.Tables[0].Rows[0]["LastNameMsg"].ToString();
                            objout.isConsecutiveNumber = myData.Tables[0].Rows[0]["isConsecutiveNumber"].ToString();
                            objout.ConsecutiveMsg = myData.Tables[0].Rows[0]["ConsecutiveMsg"].ToString();
                        }
                        else
                        {
                            // Any other Res value passes straight through with its Msg, and the
                            // row's OTP column is copied into the body, whereas the success path
                            // blanks OTP.
                            objout.Msg = myData.Tables[0].Rows[0]["MSG"].ToString();
                            
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.OTP = myData.Tables[0].Rows[0]["OTP"].ToString();
                        }

                    }
                    else
                    {
                        // An empty first table and a DataSet with no tables both give the same
                        // FAILED and "No Data Found" pair.
                        objout.Res = "FAILED";
                        objout.Msg = "No Data Found";
                    }
                }
                else
                {
                    objout.Res = "FAILED";
                    objout.Msg = "No Data Found";
                }

            }
            catch (Exception ex)
            {
                objout.Res = "FAILED";
                // The exception text is appended with no separator, e.g. "Error occuredInput
                // string was not in a correct format."
                objout.Msg = "Error occured" + ex.Message;
            }

            return objout;
        }

        /// <summary>
        /// Sends one SMS with a synchronous form POST to the configured gateway, then reads the
        /// reply and discards it. Every exception is caught and ignored, including the null-message
        /// check below, so callers get no signal of success or failure.
        /// </summary>
        public void SmsThroughGateWay(string Mobiles, string Message, string TemplateId)
        {
            try
            {
                if (Message == null)
                {
                    // This throw is caught by the method's own catch, so a null message means no
                    // request is made.
                    throw new ArgumentNullException("Message");
                }
                string data;
                // The SmsGatewayURL app setting is the base, and the fixed path is appended: a
                // base of X becomes X/bulksms/bulksms. If the key is absent, null concatenates as
                // empty, leaving a relative path that WebRequest.Create rejects, and the catch
                // hides that.
                string BaseUrl = System.Configuration.ConfigurationManager.AppSettings["SmsGatewayURL"] + "/bulksms/bulksms";
                // Only Message is percent-escaped, so "Hi & bye" becomes "Hi%20%26%20bye" and
                // cannot split the form fields. Mobiles and TemplateId are inserted exactly as
                // given.
                data = "username=<SMS_GATEWAY_USERNAME>&password=<SMS_GATEWAY_PASSWORD>&type=0&dlr=1&destination=" + Mobiles + "&message=" + Uri.EscapeDataString(Message) + "&source=SENDID&tempid=" + TemplateId;

                // The call is synchronous and no Timeout is set, so HttpWebRequest's default of
                // 100 seconds can hold up the login request while the gateway answers.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(BaseUrl);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                // Disposing the writer closes the request stream, which completes the body before
                // GetResponse waits for the reply.
                using (var writer = new System.IO.StreamWriter(req.GetRequestStream()))
                    writer.Write(data);
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream());
                // The gateway's reply body is read to the end, but its content is never inspected.
                sr.ReadToEnd();

                sr.Close();
                resp.Close();

            }
            catch { }

        }

        /// <summary>
        /// Runs the same login stored-procedure wrapper, but passes null where MobCustLogin passes
        /// the token segment. Only a SUCCESS Res fills the result, here including cc as a double
        /// and no token. Any other Res returns the result with Res unset, and empty data returns
        /// FAILED.
        /// </summary>
        [HttpPost]
        [Route("MobCustLoginchangepassword")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult MobCustLoginchangepassword(MobCustLoginIn obj)
        {
            MobCustLoginResult objout = new MobCustLoginResult();
            try
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MobCustLogin(this.GetEnvironment, obj,null);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        if (myData.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS")
                        {
                            objout.Res = myData.Tables[0].Rows[0]["Res"].ToString();
                            objout.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                            objout.Id = Convert.ToInt32(myData.Tables[0].Rows[0]["Id"].ToString());
                            objout.UserNo = myData.Tables[0].Rows[0]["UserNo"].ToString();
                            objout.FirstName = myData.Tables[0].Rows[0]["FirstName"].ToString();
                            objout.UserType = Convert.ToInt32(myData.Tables[0].Rows[0]["UserType"].ToString());
                            objout.cc = Convert.ToDouble(myData.Tables[0].Rows[0]["cc"].ToString());
                            objout.Pincode = myData.Tables[0].Rows[0]["Pincode"].ToString();
                            objout.FNumber = myData.Tables[0].Rows[0]["FNumber"].ToString();
                            objout.OTP = "";
                        }
                    }
                    else
                    {
                        objout.Res = "FAILED";
                        objout.Msg = "No Data Found";
                    }
                }
                else
                {
                    objout.Res = "FAILED";
                    objout.Msg = "No Data Found";
                }
            }
            catch (Exception ex)
            {
                objout.Res = "FAILED";
                objout.Msg = "Error occured" + ex.Message;
            }
            return objout;
        }

        /// <summary>
        /// Builds the launch payload only when Action is "All". Table 0 gives new-arrival products,
        /// 1 banners, 2 categories, 3 favorites and 5 the order status; table 4 is not read. Any
        /// other Action returns the empty result.
        /// </summary>
        [HttpPost]
        [Route("MobLaunchData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataOP MobLaunchData(MobLaunchDataIn obj)
        {
            MobLaunchDataOP objout = new MobLaunchDataOP();

            try
            {
                if (obj.Action == "All")
                {
                    // All launch-data actions share this one data call with the whole input; each
                    // action differs only in the Action it accepts and the tables it maps.
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            // Rows are added in the order the database returns them; this method
                            // does no sorting or de-duplication.
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {
                                AllProductoutput objProduct = new AllProductoutput();
                                objProduct.ProductId = dr["ProductId"].ToString();
                                objProduct.TradeMarks = dr["TradeMarks"].ToString();
                                objProduct.DisplayName = dr["DisplayName"].ToString();
                                objProduct.MRP = dr["MRP"].ToString();
                                // Image columns are joined to the productImagesUrl prefix by plain
                                // concatenation with no separator added, so a prefix "P/" and
                                // value "a.png" give "P/a.png".
                                objProduct.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objProduct.MasterSKU = dr["MasterSKU"].ToString();
                                objProduct.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objProduct.Rating = dr["Rating"].ToString();
                                objProduct.IsFav = dr["IsFav"].ToString();
                                objProduct.availQty = dr["availQty"].ToString();
                                objProduct.IsStockAvail = dr["IsStockAvail"].ToString();
                                objProduct.StockMsg = dr["StockMsg"].ToString();
                                objProduct.CategoryId = dr["CategoryId"].ToString();
                                objProduct.SubCatId = dr["SubCatId"].ToString();
                               
                                objout.NewArrivalproducts.Add(objProduct);
                            }
                        }
                        // Tables 1 to 5 are indexed after only a non-zero Tables.Count check. A
                        // DataSet with fewer tables throws here, and the catch returns whatever
                        // lists were mapped so far with no error for the client.
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                BannerImages objBanner = new BannerImages();
                                // Banner paths get the bannerImagesUrl prefix in the same way that
                                // product images get theirs.
                                objBanner.BannerImage = bannerImagesUrl + dr["BannerImage"].ToString();
                                objout.Bannerobj.Add(objBanner);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                SSDal.Category objCategory = new SSDal.Category();
                                // CategoryId must parse as an int; otherwise the rest of the
                                // mapping stops through the catch.
                                objCategory.CategoryId = Convert.ToInt32(dr["CategoryId"].ToString());
                                objCategory.CategoryName = dr["Name"].ToString();
                                objout.Categoryobj.Add(objCategory);
                            }
                        }
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                MoblanchdataMobFavorites objFavorite = new MoblanchdataMobFavorites();

                                objFavorite.ProductId = dr["ProductId"].ToString();
                                objFavorite.TradeMarks = dr["TradeMarks"].ToString();
                                objFavorite.DisplayName = dr["DisplayName"].ToString();
                                objFavorite.MRP = dr["MRP"].ToString();
                                objFavorite.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objFavorite.MasterSKU = dr["MasterSKU"].ToString();
                                objFavorite.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objFavorite.Rating = dr["Rating"].ToString();
                                objFavorite.IsFav = dr["IsFav"].ToString();
                                objFavorite.AvailQty = dr["AvailQty"].ToString();
                                objFavorite.IsStockAvail = dr["IsStockAvail"].ToString();
                                objFavorite.StockMsg = dr["StockMsg"].ToString();
                                objFavorite.CategoryId = dr["CategoryId"].ToString();
                                objFavorite.SubCatId = dr["SubCatId"].ToString();
                                objout.MyFavorites.Add(objFavorite);
                            }
                        }
                        if (myData.Tables[5].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[5].Rows)
                            {
                                // Each row overwrites Orderstatus, so with several rows the last
                                // one wins.
                                objout.Orderstatus = (dr["Orderstatus"].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            // The result is returned even after an exception, so the client cannot tell a failure
            // from an empty catalog.
            return objout;
        }

        /// <summary>
        /// Works only when Action is "BestSellerOnly": table 0 rows become the bestseller list,
        /// using the same column mapping as the new arrivals above. Exceptions return the list as
        /// built so far.
        /// </summary>
        [HttpPost]
        [Route("MobLaunchDataBestseller")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataBestsellerOP MobLaunchDataBestseller(MobLaunchDataIn obj)
        {
            MobLaunchDataBestsellerOP objout = new MobLaunchDataBestsellerOP();

            try
            {
                if (obj.Action == "BestSellerOnly")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {
                                AllProductoutput objProduct = new AllProductoutput();
                                objProduct.ProductId = dr["ProductId"].ToString();
                                objProduct.TradeMarks = dr["TradeMarks"].ToString();
                                objProduct.DisplayName = dr["DisplayName"].ToString();
                                objProduct.MRP = dr["MRP"].ToString();
                                objProduct.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objProduct.MasterSKU = dr["MasterSKU"].ToString();
                                objProduct.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objProduct.Rating = dr["Rating"].ToString();
                                objProduct.IsFav = dr["IsFav"].ToString();
                                objProduct.availQty = dr["availQty"].ToString();
                                objProduct.IsStockAvail = dr["IsStockAvail"].ToString();
                                objProduct.StockMsg = dr["StockMsg"].ToString();
                                objProduct.CategoryId = dr["CategoryId"].ToString();
                                objProduct.SubCatId = dr["SubCatId"].ToString();
                                objout.MobLaunchDataBestseller.Add(objProduct);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        /// <summary>
        /// Runs only when Action is "BestSellerOnly" and maps table 3 instead of table 0 into the
        /// favorites list, with the same product column mapping.
        /// </summary>
        [Route("MobLaunchDataMyFavorites")]
        [AccessTokenAuthorization(true)]
        public MobLaunchDataMyFavoritesOP MobLaunchDataMyFavorites(MobLaunchDataIn obj)
        {
            MobLaunchDataMyFavoritesOP objout = new MobLaunchDataMyFavoritesOP();

            try
            {
                if (obj.Action == "BestSellerOnly")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        // Table 3 is read after only a non-zero Tables.Count check, so fewer than
                        // four tables throws into the catch and an empty list is returned.
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                AllProductoutput objProduct = new AllProductoutput();
                                objProduct.ProductId = dr["ProductId"].ToString();
                                objProduct.TradeMarks = dr["TradeMarks"].ToString();
                                objProduct.DisplayName = dr["DisplayName"].ToString();
                                objProduct.MRP = dr["MRP"].ToString();
                                objProduct.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objProduct.MasterSKU = dr["MasterSKU"].ToString();
                                objProduct.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objProduct.Rating = dr["Rating"].ToString();
                                objProduct.IsFav = dr["IsFav"].ToString();
                                objProduct.availQty = dr["availQty"].ToString();
                                objProduct.IsStockAvail = dr["IsStockAvail"].ToString();
                                objProduct.StockMsg = dr["StockMsg"].ToString();
                                objProduct.CategoryId = dr["CategoryId"].ToString();
                                objProduct.SubCatId = dr["SubCatId"].ToString();
                                objout.MobLaunchDataMyFavorites.Add(objProduct);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        /// <summary>
        /// For Action "Product" it fills one product's detail. Table 1 gives the image gallery, 2
        /// related products and 3 attribute options, and table 0 supplies the product's own
        /// top-level fields last.
        /// </summary>
        [HttpPost]
        [Route("MobLaunchoneData")]
        [AccessTokenAuthorization(true)]
        public MobLaunchoneDataOP MobLaunchoneData(MobLaunchDataIn obj)
        {
            MobLaunchoneDataOP objout = new MobLaunchoneDataOP();

            try
            {
                if (obj.Action == "Product")
                {
                    DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                    if (myData.Tables.Count > 0)
                    {
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                ImageUrl objImage = new ImageUrl();

                                // Gallery images read the ImageUrl column, not ImgUrl, and take
                                // the same product image prefix.
                                objImage.Image = productImagesUrl + dr["ImageUrl"].ToString();

                                objout.ImageUrls.Add(objImage);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                Relatedproducts objRelatedProduct = new Relatedproducts();
                                objRelatedProduct.ProductId = dr["ProductId"].ToString();
                                objRelatedProduct.TradeMarks = dr["TradeMarks"].ToString();
                                objRelatedProduct.DisplayName = dr["DisplayName"].ToString();
                                objRelatedProduct.MRP = dr["MRP"].ToString();
                                objRelatedProduct.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                                objRelatedProduct.MasterSKU = dr["MasterSKU"].ToString();
                                objRelatedProduct.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                                objRelatedProduct.Rating = dr["Rating"].ToString();
                                objRelatedProduct.IsFav = dr["IsFav"].ToString();
                                objRelatedProduct.availQty = dr["availQty"].ToString();
                                objRelatedProduct.IsStockAvail = dr["IsStockAvail"].ToString();
                                objRelatedProduct.StockMsg = dr["StockMsg"].ToString();
                                objout.Relatedproductslist.Add(objRelatedProduct);
                            }
                        }
                        if (myData.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[3].Rows)
                            {
                                Attributes objAttribute = new Attributes();
                                objAttribute.AttributeID = dr["AttributeID"].ToString();
                                objAttribute.AttributeCode = dr["AttributeCode"].ToString();
                                objAttribute.AttributeName = dr["AttributeName"].ToString();
                                objAttribute.OptionID = dr["OptionID"].ToString();
                                objAttribute.OptionCode = dr["OptionCode"].ToString();
                                objAttribute.OptionValue = dr["OptionValue"].ToString();
                                objAttribute.ProductId = dr["ProductId"].ToString();
                                objAttribute.IsSelect = dr["IsSelect"].ToString();
                                objAttribute.Pcode = dr["Pcode"].ToString();
                                objAttribute.IsDisable = dr["IsDisable"].ToString();
                                objout.Attributes.Add(objAttribute);
                            }
                        }
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            // Every row writes the same top-level fields, so only the last row of
                            // table 0 remains.
                            foreach (DataRow dr in myData.Tables[0].Rows)
                            {


                                objout.ProductName = dr["ProductName"].ToString();
                                objout.DisplayName = dr["DisplayName"].ToString();
                                objout.ShortDescription = dr["ShortDescription"].ToString();
                                objout.LongDescription = dr["LongDescription"].ToString();
                                objout.MasterSKU = dr["MasterSKU"].ToString();
                                objout.SubCatID = dr["SubCatID"].ToString();
                                // Dotted names such as "Product.ProductId" are literal column
                                // names in the returned table, not nested lookups.
                                objout.ProductId = dr["Product.ProductId"].ToString();
                                objout.ProductProductName = dr["Product.ProductName"].ToString();
                                objout.Code = dr["Product.Code"].ToString();
                                objout.CategoryId = dr["Product.CategoryId"].ToString();
                                objout.ProductCategoryName = dr["Product.CategoryName"].ToString();
                                objout.ProductSubCategoryId = dr["Product.SubCategoryId"].ToString();
                                objout.ProductSubCategoryName = dr["Product.SubCategoryName"].ToString();
                                objout.MRP = dr["MRP"].ToString();
                                objout.ProductImgUrl = productImagesUrl + dr["Product.ImgUrl"].ToString();
                                objout.ProductNETContent = dr["Product.NETContent"].ToString();
                                objout.CaseCreditsPerUnit = dr["Product.CaseCreditsPerUnit"].ToString();
                                objout.ProductIsVegetarian = dr["Product.IsVegetarian"].ToString();
                                objout.GSTPer = dr["GSTPer"].ToString();
                                objout.SKUId = dr["SKUId"].ToString();
                                objout.Rating = dr["Rating"].ToString();
                                objout.IsFav = dr["IsFav"].ToString();
                                objout.OptionID = dr["OptionID"].ToString();
                                objout.AvailQty = dr["AvailQty"].ToString();
                                objout.IsStockAvail = dr["IsStockAvail"].ToString();
                                objout.StockMsg = dr["StockMsg"].ToString();
                                objout.ProductType = dr["ProductType"].ToString();
                                if (dr["InstructionForUse"].ToString() != null)
                                {
                                    objout.InstructionForUse = dr["InstructionForUse"].ToString();
                                }
                                else
                                {
                                    objout.InstructionForUse = "";
                                }


                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }


            return objout;
        }

        /// <summary>
        /// Has no Action check, so whatever Action obj carries goes to the data layer. Table 0 rows
        /// become the tagged products, including ProductypeName. On failure the catch appends one
        /// placeholder product carrying the exception message, so errors reach the client as a list
        /// item.
        /// </summary>
        [HttpPost]
        [Route("MobCatTag")]
        [AccessTokenAuthorization(true)]
        public MobCatTagProdcuts MobCatTagdata(MobLaunchDataIn obj)
        {
            MobCatTagProdcuts objout = new MobCatTagProdcuts();

            try
            {

                DataSet myData = SSDal.SSDal.Instance.CommonService.MobLaunchData(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[0].Rows)
                        {
                            BestsellerProducts objProduct = new BestsellerProducts();
                            objProduct.ProductId = dr["ProductId"].ToString();
                            objProduct.TradeMarks = dr["TradeMarks"].ToString();
                            objProduct.DisplayName = dr["DisplayName"].ToString();
                            objProduct.MRP = dr["MRP"].ToString();
                            objProduct.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                            objProduct.MasterSKU = dr["MasterSKU"].ToString();
                            objProduct.Rating = dr["Rating"].ToString();
                            objProduct.IsFav = dr["IsFav"].ToString();
                            objProduct.IsStockAvail = dr["IsStockAvail"].ToString();
                            objProduct.StockMsg = dr["StockMsg"].ToString();
                            objProduct.AvailQty = dr["AvailQty"].ToString();
                            objProduct.CategoryId = dr["CategoryId"].ToString();
                            objProduct.SubCatId = dr["SubCatId"].ToString();
                            objProduct.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();
                            objProduct.ProductypeName = dr["ProductypeName"].ToString();
                            objout.CatTagProdcuts.Add(objProduct);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The placeholder's DisplayName holds ex.Message, and several display fields are
                // set to "". ProductId, AvailQty and the category ids stay at whatever
                // BestsellerProducts defaults them to.
                BestsellerProducts objProduct = new BestsellerProducts();
                objProduct.DisplayName = ex.Message;
                objProduct.MRP = "";
                objProduct.ImgUrl = "";
                objProduct.MasterSKU = "";
                objProduct.Rating = "";
                objProduct.IsFav = "";
                objProduct.IsStockAvail = "";
                objProduct.StockMsg = "";
                objout.CatTagProdcuts.Add(objProduct);
            }

            return objout;
        }

        /// <summary>
        /// For Action "StateCities" it looks up registration location data. When row 0's Msg is
        /// SUCCESS it returns the state, pin, StockRDOID and delivery estimate plus city and office
        /// lists; otherwise it returns only the row-0 fields. This action has no try/catch, so any
        /// exception leaves the action and goes to the Web API pipeline.
        /// </summary>
        [HttpPost]
        [Route("MOBRegInput")]
        [AccessTokenAuthorization(true)]
        public MOBRegoutput MOBRegInput(MOBRegInputIn obj)
        {
            MOBRegoutput objMOBRegoutput = new MOBRegoutput();
            if (obj.Action == "StateCities")
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MOBRegInput(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    // Msg works as the status flag: only "SUCCESS" unlocks the city (table 1) and
                    // office (table 2) lists.
                    if(myData.Tables[0].Rows[0]["Msg"].ToString()== "SUCCESS")
                    {
                        if (myData.Tables[0].Rows.Count > 0)
                        {
                            objMOBRegoutput.Stateid = Convert.ToInt32(myData.Tables[0].Rows[0]["Stateid"].ToString());
                            objMOBRegoutput.StateName = myData.Tables[0].Rows[0]["StateName"].ToString();
                            objMOBRegoutput.PinId = myData.Tables[0].Rows[0]["PinId"].ToString();
                            objMOBRegoutput.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                            // The response field EstimatedDelivery comes from the column
                            // Est_Delivery.
                            objMOBRegoutput.EstimatedDelivery = myData.Tables[0].Rows[0]["Est_Delivery"].ToString();
                            objMOBRegoutput.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                        }
                        if (myData.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[1].Rows)
                            {
                                MOBRegOfficeCity objCity = new MOBRegOfficeCity();
                                objCity.CityId = Convert.ToInt32(dr["CityId"].ToString());
                                objCity.CityName = dr["CityName"].ToString();
                                objMOBRegoutput.Citydata.Add(objCity);
                            }
                        }
                        if (myData.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow dr in myData.Tables[2].Rows)
                            {
                                MOBRegOfficeoutput objOffice = new MOBRegOfficeoutput();
                                objOffice.OfficeId = Convert.ToInt32(dr["OfficeId"].ToString());
                                objOffice.Name = dr["name"].ToString();
                                objMOBRegoutput.MOBRegOfficeoutput.Add(objOffice);
                            }
                        }
                    }
                    else
                    {
                        // A non-SUCCESS reply still copies the state fields and passes Msg through
                        // as the client's message. Stateid is still parsed here, so a non-numeric
                        // value throws out of the action.
                        objMOBRegoutput.Stateid = Convert.ToInt32(myData.Tables[0].Rows[0]["Stateid"].ToString());
                        objMOBRegoutput.StateName = myData.Tables[0].Rows[0]["StateName"].ToString();
                        objMOBRegoutput.PinId = myData.Tables[0].Rows[0]["PinId"].ToString();
                        objMOBRegoutput.StockRDOID = myData.Tables[0].Rows[0]["StockRDOID"].ToString();
                        objMOBRegoutput.EstimatedDelivery = myData.Tables[0].Rows[0]["Est_Delivery"].ToString();
                        objMOBRegoutput.Msg = myData.Tables[0].Rows[0]["Msg"].ToString();
                    }
                    
                }
                else
                {
                    // With no tables, PinId defaults to the string "0", Stateid to the integer 0,
                    // and Msg to "Invalid Pincode".
                    objMOBRegoutput.Stateid = 0;
                    objMOBRegoutput.StateName = "";
                    objMOBRegoutput.PinId = "0";
                    objMOBRegoutput.Msg = "Invalid Pincode";
                }
            }
            return objMOBRegoutput;
        }

        /// <summary>
        /// For Action "AgeAddressPrfs" it returns two lookup lists: address proofs from table 0 and
        /// age proofs from table 1, each built from an id and a name column. Any other Action
        /// returns the result with empty lists.
        /// </summary>
        [HttpPost]
        [Route("MOBRegAgeAdd")]
        [AccessTokenAuthorization(true)]
        public MOBRegageAddoutput MOBRegAgeAdd(MOBRegInputIn obj)
        {
            MOBRegageAddoutput objMOBRegageAddoutput = new MOBRegageAddoutput();
            if (obj.Action == "AgeAddressPrfs")
            {
                DataSet myData = SSDal.SSDal.Instance.CommonService.MOBRegInput(this.GetEnvironment, obj);
                if (myData.Tables.Count > 0)
                {
                    if (myData.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[0].Rows)
                        {
                            MOBRegAddoutput objAddressProof = new MOBRegAddoutput();
                            objAddressProof.AddressProofId = dr["AddressProofId"].ToString();
                            objAddressProof.AddressProofName = dr["name"].ToString();
                            objMOBRegageAddoutput.MOBRegAddoutput.Add(objAddressProof);
                        }
                    }
                    // Table 1 is indexed after only a non-zero Tables.Count check, and this action
                    // has no try/catch, so a single-table reply throws out of the action.
                    if (myData.Tables[1].Rows.Count > 0)
                    {
                        foreach (DataRow dr in myData.Tables[1].Rows)
                        {
                            MOBRegAgeoutput objAgeProof = new MOBRegAgeoutput();
                            // Age proofs also take their id from a column named AddressProofId, so
                            // the second table must expose that name or the lookup throws.
                            objAgeProof.AgeProofId = dr["AddressProofId"].ToString();
                            objAgeProof.AgeProofName = dr["name"].ToString();
                            objMOBRegageAddoutput.MOBRegAgeoutput.Add(objAgeProof);
                        }
                    }
                }
            }
            return objMOBRegageAddoutput;
        }
    }
}
