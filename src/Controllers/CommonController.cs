/*
 * Exposes a Web API controller under api/Common for customer login and registration, link sharing,
 * product and catalogue lookups, dropdown and country lists, and OTP emails. Most actions take an
 * EncParam and reject an empty Info with 404. Otherwise they pass the whole parameter and the
 * configured environment name to SSDal.SSDal.Instance.CommonService and return its DataTable or
 * string with 200. Any exception becomes a 500 whose reason phrase is the exception message.
 * CustLogin also issues a JWT, checks an incoming bearer token for Type 4, triggers an OTP email
 * for Types 1 and 6, and attaches the token to a successful result. The two Mob actions take a
 * typed request instead, map rows into response objects, and report failures inside the returned
 * list.
 */
using Newtonsoft.Json.Linq;
using SSDal;
using SyneLin.Filters;
using SyneLin.Helpers;
using SyneLin.Models;
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using System.Web.Hosting;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Web.UI;
using System.Xml.Linq;
using System.Web.Caching;
using System.Configuration;
using System.Data.SqlClient;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using paytm;
using iTextSharp.text.pdf;
using iTextSharp.text;
namespace SyneLin.Controllers
{
    [RoutePrefix("api/Common")]
    public partial class CommonController : ApiController
    {
        private readonly CommonUtility _commonUtility;
        private readonly JwtTokenGenerator _jwtTokenGenerator;
        public string GetEnvironment { get; set; }
        /// <summary>
        /// Built once per controller instance by appending a subfolder to the ErpFilesURL setting.
        /// MobGetProductListAll puts productImagesUrl in front of each row's ImgUrl value.
        /// </summary>
        public string profilepiclocation = ConfigurationManager.AppSettings["ErpFilesURL"] + "ProfilePic/";
        public string productImagesUrl = ConfigurationManager.AppSettings["ErpFilesURL"] + "ProductImages/";
        public string Regpdfimageslocation = ConfigurationManager.AppSettings["ShopFilesURL"];
        public string bannerImagesUrl = ConfigurationManager.AppSettings["ErpFilesURL"] + "BannerImages/";
        /// <summary>
        /// MapPath resolves the KYCFolder setting relative to the application root, and the
        /// trailing slash lets a file name be appended directly.
        /// </summary>
        public string kycUploadFolder = HostingEnvironment.MapPath("~/" + ConfigurationManager.AppSettings["KYCFolder"]) + "/";
        public string pdfTemplate = ConfigurationManager.AppSettings["ShopFilesURL"] + "FBO Application F&B_Online_18_12_2020_Final.pdf";
        public string registrationPdfFile = HostingEnvironment.MapPath("~/" + ConfigurationManager.AppSettings["RegistrationPdfFile"]);
        public CommonController()
        {
            // Calling ToString on a missing Environment key throws NullReferenceException, so the
            // controller cannot be constructed without that setting. Every data-layer call in this
            // controller receives this value.
            GetEnvironment = System.Configuration.ConfigurationManager.AppSettings["Environment"].ToString();
            _jwtTokenGenerator = new JwtTokenGenerator();
            _commonUtility = new CommonUtility();
        }

        /// <summary>
        /// AccessTokenAuthorization is passed false here, unlike every other action in this
        /// controller.
        /// </summary>
        [HttpPost]
        [Route("CustLogin")]
        [AccessTokenAuthorization(false)]
        public IHttpActionResult CustLogin(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Util.GetObject turns the EncParam into a CustLogin_Input. The original
                    // encInfo is still what gets passed to the data layer below.
                    var login = Util.GetObject<CustLogin_Input>(encInfo);
                    var userInfo = new UserInfo();
                    // The client address comes from the X-Forwarded-For header when present and
                    // falls back to REMOTE_ADDR when that header is empty. It is stored on the
                    // UserInfo used to build the token.
                    userInfo.IpAddress = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                    if (string.IsNullOrEmpty(userInfo.IpAddress))
                    {
                        userInfo.IpAddress = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                    }
                    // A null or blank UserId becomes an empty string before the token is
                    // generated.
                    userInfo.UserId = !string.IsNullOrWhiteSpace(login.UserId) ? login.UserId : "";
                    userInfo.LoginAs = Constants.LoginAs.PelleNix;
                    // The token is generated before any credentials are checked. It is only added
                    // to the response when the data layer reports SUCCESS.
                    string key = _jwtTokenGenerator.GenerateJwtToken(userInfo);
                    // Type 4 requires an existing bearer token on the request. The token must have
                    // exactly three dot-separated segments and a valid signature against
                    // JwtSecretKey, and its payload userId must equal the requested UserId. Any
                    // failed check returns 401 before the data layer is called.
                    if (login.Type == 4)
                    {
                        var header = Request.Headers;
                        var token = GetBearerToken(header);
                        if (!string.IsNullOrEmpty(token))
                        {
                            // For example, "aaa.bbb.ccc" splits into header "aaa", payload "bbb"
                            // and signature "ccc". Two or four segments are rejected.
                            var tokenParts = token.Split('.');
                            if (tokenParts.Length == 3)
                            {
                                if (!_commonUtility.HasSignature(tokenParts, ConfigurationManager.AppSettings["JwtSecretKey"]))
                                    return Unauthorized();
                                object Userid;
                                var dicPayload = GetDecodedDictionary(tokenParts[1]);
                                if (dicPayload.TryGetValue("userId", out Userid))
                                {
                                    // If the payload's userId is not a string, the cast throws and
                                    // the outer catch turns it into a 500 rather than a 401.
                                    if (login.UserId != (string)Userid)
                                        return Unauthorized();
                                }
                                else return Unauthorized();
                            }
                            else return Unauthorized();
                        }
                        else return Unauthorized();
                    }
                    // Only the third segment of the new token, its signature, goes to the data
                    // layer, together with the request parameter exactly as received.
                    DataTable dt = SSDal.SSDal.Instance.CommonService.CustLogin(GetEnvironment, encInfo, key.Split('.')[2]);
                    string name = "";
                    string otpResult = "";
                    string email = "";
                    // Exceptions in OTP handling and token attachment are swallowed here, so the
                    // table still goes back with 200. For example, an empty table makes the row-0
                    // write throw, and the remaining steps are skipped.
                    try
                    {
                        if (login.Type == 1 || login.Type == 6)
                        {
                            // The name, OTP and email are read only when the first row reports
                            // SUCCESS and has a non-empty Email. Otherwise otpResult stays empty
                            // and no mail is sent.
                            if (dt.Rows.Count > 0 && Convert.ToString(dt.Rows[0]["Res"]) == "SUCCESS" && Convert.ToString(dt.Rows[0]["Email"]) != "")
                            {
                                email = dt.Rows[0]["Email"].ToString();
                                name = dt.Rows[0]["FirstName"].ToString();
                                otpResult = dt.Rows[0]["OTP"].ToString();
                            }
                            // The OTP is blanked in the table before Ok(dt), so it reaches the
                            // user only by email and never in the response body.
                            dt.Rows[0]["OTP"] = "";
                            if (otpResult != "")
                            {
                                // Type 6 uses the forgot-password template and Type 1 uses the
                                // general OTP template.
                                if (login.Type == 6)
                                    DynamicForgotOTPSending(name, otpResult, email);
                                else
                                    DynamicOTPSending(name, otpResult, email);
                            }
                        }
                        // The AccessToken column is added only on a SUCCESS row. Failed logins
                        // return the table without any token.
                        if (dt != null && dt.Rows.Count > 0 && Convert.ToString(dt.Rows[0]["Res"]) == "SUCCESS" && !string.IsNullOrWhiteSpace(key))
                        {
                            dt.Columns.Add("AccessToken");
                            dt.Rows[0]["AccessToken"] = key;
                        }
                    }
                    catch (Exception ex1)
                    {
                    }
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                // Any exception outside the inner block becomes a 500, with the exception message
                // as the reason phrase.
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }

        [NonAction]
        public IHttpActionResult DynamicForgotOTPSending(string Name, string OTP, string Email)
        {
            string msg = "";
            // The template file is loaded fresh on every call, so placeholder substitutions never
            // carry over between requests or recipients.
            var templates = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // This query is deferred and only runs in the loop after the placeholders are
            // replaced, so the description it reads already holds the substituted values.
            var query = from template in templates.Descendants("EmailTemplates").Descendants("ForgotOTPEmail")
                        select template;
            var allCdatas = templates.DescendantNodes().OfType<XCData>();

            foreach (var s in allCdatas)
            {
                // XCData.ToString returns the wrapped CDATA markup. Only nodes whose entire
                // content is exactly the placeholder match, so a placeholder embedded in longer
                // CDATA text is left as it is. The values are HTML-encoded before insertion.
                if (s.ToString() == "<![CDATA[@DistName]]>")
                {
                    s.Value = HttpUtility.HtmlEncode(Name);
                }
                if (s.ToString() == "<![CDATA[@OTP]]>")
                {
                    s.Value = HttpUtility.HtmlEncode(OTP);
                }
            }
            // When several ForgotOTPEmail elements exist, the last one's description wins. If none
            // exists, msg stays empty and an empty body is still sent.
            foreach (var template in query)
            {
                // The string cast concatenates all text under description, including CDATA
                // content.
                msg = (string)template.Element("description");
            }

            EmailData email = new EmailData();
            email.To = Email;
            email.Subject = "Your Aloe Store India Password Reset";
            email.MailBody = msg;

            SMTPSettings smtpSetting = SetSMTPAloeSettings();

            // The SMTP settings come from SetSMTPAloeSettings. Any send failure propagates to the
            // caller, which in CustLogin is the inner catch.
            SendMail_SOLSANIX(smtpSetting, email);

            // The message body is returned, but CustLogin ignores this result.
            return Ok(msg);
        }

        [HttpPost]
        [Route("CustRegister")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult CustRegister(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // The data layer's table is returned unchanged. All validation of the
                    // parameter happens in CommonService.
                    DataTable dt = SSDal.SSDal.Instance.CommonService.CustRegister(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }

        [HttpPost]
        [Route("FBOLinkShare")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult FBOLinkShare(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same pass-through pattern as CustRegister, using the
                    // FBOLinkShare data call.
                    DataTable dt = SSDal.SSDal.Instance.CommonService.FBOLinkShare(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetProductList")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetProductList(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // The data layer returns a string here rather than a DataTable. The JSON
                    // formatter therefore sends it as a quoted JSON string.
                    string dt = SSDal.SSDal.Instance.CommonService.GetProductList(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetBestSeller")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetBestSeller(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same string pass-through as GetProductList.
                    string dt = SSDal.SSDal.Instance.CommonService.GetBestSeller(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetProductsLite")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetProductsLite(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same string pass-through as GetProductList.
                    string dt = SSDal.SSDal.Instance.CommonService.GetProductsLite(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetProductDetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetProductDetails(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same string pass-through as GetProductList.
                    string dt = SSDal.SSDal.Instance.CommonService.GetProductDetails(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetRelatedProducts")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetRelatedProducts(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same string pass-through as GetProductList.
                    string dt = SSDal.SSDal.Instance.CommonService.GetRelatedProducts(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }

        [HttpPost]
        [Route("MobGetProductListAll")]
        [AccessTokenAuthorization(true)]
        public MobCatTagProdcuts MobGetProductListAll(MobGetProductListAll obj)
        {
            // This action takes a typed request instead of an EncParam and returns the model
            // directly instead of an IHttpActionResult. There is no 404 path, and errors come back
            // with 200 inside the list.
            MobCatTagProdcuts details = new MobCatTagProdcuts();


            try
            {
                DataTable dt = SSDal.SSDal.Instance.CommonService.MobGetProductListAll(GetEnvironment, obj);
                // Both row-count checks test the same condition. With zero rows the response holds
                // an empty list.
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            BestsellerProducts _BestsellerProducts = new BestsellerProducts();
                            _BestsellerProducts.ProductId = dr["ProductId"].ToString();
                            _BestsellerProducts.TradeMarks = dr["TradeMarks"].ToString();
                            _BestsellerProducts.DisplayName = dr["DisplayName"].ToString();
                            _BestsellerProducts.MRP = dr["MRP"].ToString();
                            // The image name is appended to productImagesUrl, which is ErpFilesURL
                            // followed by "ProductImages/". For example, a row value of x.jpg
                            // becomes that base plus "ProductImages/x.jpg".
                            _BestsellerProducts.ImgUrl = productImagesUrl + dr["ImgUrl"].ToString();
                            _BestsellerProducts.MasterSKU = dr["MasterSKU"].ToString();
                            _BestsellerProducts.Rating = dr["Rating"].ToString();
                            _BestsellerProducts.IsFav = dr["IsFav"].ToString();
                            _BestsellerProducts.IsStockAvail = dr["IsStockAvail"].ToString();
                            _BestsellerProducts.StockMsg = dr["StockMsg"].ToString();
                            _BestsellerProducts.AvailQty = dr["AvailQty"].ToString();
                            _BestsellerProducts.CategoryId = dr["CategoryId"].ToString();
                            _BestsellerProducts.SubCatId = dr["SubCatId"].ToString();
                            _BestsellerProducts.CaseCreditsPerUnit = dr["CaseCreditsPerUnit"].ToString();

                            details.CatTagProdcuts.Add(_BestsellerProducts);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing column or data error is reported as a single extra entry whose
                // DisplayName is the exception message. Rows mapped before the failure stay in the
                // list ahead of it.
                BestsellerProducts bp = new BestsellerProducts();
                bp.DisplayName = ex.Message;
                bp.MRP = "";
                bp.ImgUrl = "";
                bp.MasterSKU = "";
                bp.Rating = "";
                bp.IsFav = "";
                bp.IsStockAvail = "";
                bp.StockMsg = "";
                details.CatTagProdcuts.Add(bp);
                return details;
            }

            return details;
        }

        [HttpPost]
        [Route("MobGetProductListPname")]
        [AccessTokenAuthorization(true)]
        public MobGetProductListPname MobGetProductListPname(MobGetProductListAll obj)
        {
            MobGetProductListPname details = new MobGetProductListPname();


            try
            {
                // Uses the same data call as MobGetProductListAll but keeps only DisplayName and
                // MasterSKU for each row.
                DataTable dt = SSDal.SSDal.Instance.CommonService.MobGetProductListAll(GetEnvironment, obj);
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            MobGetProductListPnamelist _Productlist = new MobGetProductListPnamelist();
                            _Productlist.DisplayName = dr["DisplayName"].ToString();
                            _Productlist.MasterSKU = dr["MasterSKU"].ToString();

                            details.ProductsList.Add(_Productlist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors follow the same convention as MobGetProductListAll: an entry carrying the
                // exception message is appended after any rows already mapped.
                MobGetProductListPnamelist bp = new MobGetProductListPnamelist();
                bp.DisplayName = ex.Message;
                bp.MasterSKU = "";
                details.ProductsList.Add(bp);
                return details;
            }

            return details;
        }

        [HttpPost]
        [Route("GetCommonDropDownsFilter")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetCommonDropDownsFilter(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // The table from the data layer is returned as it is. An empty Info gets 404,
                    // the same as the other EncParam actions.
                    DataTable dt = SSDal.SSDal.Instance.CommonService.GetCommonDropDownsFilter(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        [HttpPost]
        [Route("GetCountries")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetCountries(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Follows the same pass-through pattern as GetCommonDropDownsFilter.
                    DataTable dt = SSDal.SSDal.Instance.CommonService.GetCountries(GetEnvironment, encInfo);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception ex)
            {
                HttpResponseMessage result = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(result);
            }
        }
        /// <summary>
        /// Produces uppercase hex with two characters per byte, padding values below 16 with a
        /// leading zero. For example, {0x0A, 0xFF} gives "0AFF" and an empty array gives "".
        /// </summary>
        public static string byteToHexString(byte[] byData)
        {
            StringBuilder sb = new StringBuilder((byData.Length * 2));
            for (int i = 0; (i < byData.Length); i++)
            {
                int v = (byData[i] & 255);
                if ((v < 16))
                {
                    sb.Append('0');
                }

                sb.Append(v.ToString("X"));
            }

            return sb.ToString();
        }
        /// <summary>
        /// Encodes the string as UTF-8 and then Base64. For example, "hi" becomes bytes 68 69 and
        /// then "aGk=".
        /// </summary>
        private static string EncodeTo64UTF8(string str)
        {
            byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(encbuff);
        }

        [HttpPost]
        [Route("checkMailMalli")]
        [AccessTokenAuthorization(true)]
        public void checkMailMalli()
        {
            // Sends a fixed test message to a fixed recipient with the same SMTP settings as the
            // OTP mails. The void return gives 204, and every exception is swallowed, so the
            // caller cannot tell whether the send succeeded.
            try
            {
                EmailData email = new EmailData();
                email.To = "test.user@mail.example";
                email.Subject = "Your Aloe Store Order1:  (Pick Up at Counter)";
                email.MailBody = "Test Mail Func";

                SMTPSettings smtpSetting = SetSMTPAloeSettings();

                SendMail_SOLSANIX(smtpSetting, email);
            }
            catch
            {
            }
        }
    }
}
