/*
 * Handles wallet operations for mobile and web clients: refund requests, wallet balance and limit
 * lookups, top-up payment initiation, wallet OTP generation, feature flags, branch settings and
 * payment-gateway lists. Each action passes its input to a SSDal.SSDal.Instance.CommonService
 * method along with GetEnvironment and shapes the returned DataTable or DataSet into a response.
 * Both refund actions follow a successful insert with an SMS and a templated email, in that order.
 * The top-up action first records the deposit and only then asks a payment gateway for a
 * transaction token for the order id the insert returned. Most IHttpActionResult actions turn any
 * exception into a 500 whose reason phrase is the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Data;
using SSDal;
using System.Net;
using System.Net.Http;
using System.Configuration;
using System.Web.Http.Description;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Web.Configuration;
using SyneLin.Filters;
using SyneLin.Models;
using System.Security.Claims;
using System.Linq.Expressions;
using System.Web.Security;
using System.Collections.Concurrent;
using System.Configuration.Provider;
using Paytm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyneLin.Helpers;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        [HttpPost]
        [Route("InsertWalletRefunds")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult InsertWalletRefunds(EncParam encInfo)
        {
            // Every failure, including a missing first row or a failed SMS or email send, ends in
            // the catch below as a 500. A refund row that was already inserted stays in place.
            try
            {
                // An empty or null Info returns 404 without touching the database. A null encInfo
                // itself throws here and becomes a 500.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    var dt = SSDal.SSDal.Instance.CommonService.InsertWalletRefunds(GetEnvironment, encInfo);
                    // Only a first-row Result of exactly "SUCCESS" triggers notifications. Any
                    // other value still returns the table with 200 OK.
                    if (dt.Rows[0]["Result"].ToString() == "SUCCESS")
                    {
                        // The refund details are rebuilt from the same encInfo and are only needed
                        // for the message texts, so this decoding happens after the insert has
                        // succeeded.
                        var input = Util.GetObject<FBOWalletRefunds>(encInfo);
                        string msg = "";
                        string templateId = "YOUR_SMS_TEMPLATE_ID";
                        msg = "Wlt refund will be processed in 10 wrking days on recpt of bank dtls for Rs. " + Convert.ToString(input.RefundAmount) + ", FBO ID " + input.FBONumber + ". Request not raised by you, write support@wallet.example FLPTRADING";
                        // The recipient number comes from the database row, not from the request.
                        SSDal.SSDal.Instance.ShoppingCartService.SendWalletSMS(GetEnvironment, dt.Rows[0]["MobileNumber"].ToString(), msg, 0, "", templateId, "", "", input.FBONumber);
                        string emailBody = "";
                        string sDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                        // The template file is reloaded on every call, so the placeholder
                        // substitutions below only change this in-memory copy and never carry over
                        // between requests.
                        var emailTemplateDoc = XDocument.Load(System.Web.Hosting.HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                        var templateData = from template in emailTemplateDoc.Descendants("EmailTemplates").Descendants("WalletRefundMail") select template;

                        // This query is lazy. It walks the whole document, so every CDATA node
                        // matching a placeholder is replaced, whether or not it sits under
                        // WalletRefundMail.
                        var cdataNode = emailTemplateDoc.DescendantNodes().OfType<XCData>();

                        foreach (var node in cdataNode)
                        {
                            // XCData.ToString() returns the full "<![CDATA[...]]>" markup, so a
                            // node matches only if its entire content is exactly the placeholder,
                            // with no surrounding whitespace.
                            if (node.ToString() == "<![CDATA[@FBOName]]>")
                            {
                                node.Value = input.FBOName;
                            }
                            if (node.ToString() == "<![CDATA[@FBOID]]>")
                            {
                                node.Value = input.FBONumber;
                            }
                            if (node.ToString() == "<![CDATA[@RefundAmount]]>")
                            {
                                // Forces two decimals. For example, 1500 formats to "1500.00", and
                                // the decimal parsed from it keeps that scale, so ToString()
                                // yields "1500.00". 12.5 becomes "12.50".
                                node.Value = Convert.ToDecimal(string.Format("{0:0.00}", input.RefundAmount)).ToString();
                            }                          
                            if (node.ToString() == "<![CDATA[@RequestDate]]>")
                            {
                                node.Value = sDate;
                            }
                        }
                        // Runs after the substitutions, so the description text already holds the
                        // filled values. With several WalletRefundMail elements the last one wins.
                        // With none, emailBody stays "". If description is missing, the string
                        // cast gives null.
                        foreach (var tData in templateData)
                        {
                            emailBody = (string)tData.Element("description");

                        }
                        EmailData emailData = new EmailData();
                        // The destination address also comes from the stored row returned by the
                        // insert.
                        emailData.To = dt.Rows[0]["Email"].ToString();
                        emailData.Subject = "Refund request for wallet money";
                        emailData.MailBody = emailBody;
                        var smtpSettings = SetSMTPWalSettings();
                        // The email goes out after the SMS. If sending throws, the client gets a
                        // 500 even though the refund row and SMS already went through.
                        SendMail_SOLSANIX(smtpSettings, emailData);
                    }
                    // The whole result table is returned on both the success and non-success
                    // paths.
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }

        [HttpGet]
        [Route("GetBranchSettings")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetBranchSettings()
        {
            try
            {
                // Pass-through of the stored branch settings table. Only an exception changes the
                // outcome, into a 500.
                var dt = SSDal.SSDal.Instance.CommonService.GetBranchSettings(GetEnvironment);
                return Ok(dt);
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }

        [HttpPost]
        [Route("MobInsertWalletRefunds")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult MobInsertWalletRefunds(FBOWalletRefunds obj)
        {
            try
            {
                // A null body returns 404. Unlike InsertWalletRefunds, the refund fields arrive as
                // a plain model, so no decoding step is needed before building the messages.
                if (obj != null)
                {
                    var dt = SSDal.SSDal.Instance.CommonService.MobInsertWalletRefunds(GetEnvironment, obj);
                       // An empty result table throws on Rows[0] and is reported as a 500.
                       if (dt.Rows[0]["Result"].ToString() == "SUCCESS")
                    {
                        string msg = "";
                        string templateId = "YOUR_SMS_TEMPLATE_ID";
                        // This SMS text differs slightly in wording from InsertWalletRefunds. The
                        // amount uses Convert.ToString, so it is not forced to two decimals as it
                        // is in the email.
                        msg = "Wlt refund will be processed in 10 wrking days on recpt of bank dtls for Rs. " + Convert.ToString(obj.RefundAmount) + ", FBO ID " + obj.FBONumber + ". Req not raised by you, write support@wallet.example FLPTRADING";
                        SSDal.SSDal.Instance.ShoppingCartService.SendWalletSMS(GetEnvironment, dt.Rows[0]["MobileNumber"].ToString(), msg, 0, "", templateId, "", "", obj.FBONumber);

                        string emailBody = "";
                        string sDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                        // Same template handling as InsertWalletRefunds: a fresh load per request,
                        // whole-document CDATA replacement, and the last WalletRefundMail
                        // description taken as the body.
                        var emailTemplateDoc = XDocument.Load(System.Web.Hosting.HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                        var templateData = from template in emailTemplateDoc.Descendants("EmailTemplates").Descendants("WalletRefundMail") select template;
                        var cdataNode = emailTemplateDoc.DescendantNodes().OfType<XCData>();
                        foreach (var node in cdataNode)
                        {
                            if (node.ToString() == "<![CDATA[@FBOName]]>")
                            {
                                node.Value = obj.FBOName;
                            }
                            if (node.ToString() == "<![CDATA[@FBOID]]>")
                            {
                                node.Value = obj.FBONumber;
                            }
                            if (node.ToString() == "<![CDATA[@RefundAmount]]>")
                            {
                                // Same two-decimal rounding trip as the web action, for example
                                // 99.5 becomes "99.50".
                                node.Value = Convert.ToDecimal(string.Format("{0:0.00}", obj.RefundAmount)).ToString();
                            }
                            if (node.ToString() == "<![CDATA[@RequestDate]]>")
                            {
                                node.Value = sDate;
                            }
                        }
                        foreach (var tData in templateData)
                        {
                            emailBody = (string)tData.Element("description");
                        }
                        EmailData emailData = new EmailData();
                        emailData.To = dt.Rows[0]["Email"].ToString();
                        emailData.Subject = "Refund request for wallet money";
                        emailData.MailBody = emailBody;
                        var smtpSettings = SetSMTPWalSettings();
                        SendMail_SOLSANIX(smtpSettings, emailData);
                    }
                    // Returned whether or not Result was SUCCESS, so callers must inspect Result
                    // themselves.
                    return Ok(dt);       
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }

        [HttpPost]
        [Route("MobFboWalletDetails")]
        [AccessTokenAuthorization(true)]
        public MobFobWalletDetails MobFboWalletDetails(MobSOLSANIXWalletDeskTopInput obj)
        {
            // There is no try/catch here, so database or column errors propagate to the framework
            // rather than being shaped into a 500 reason phrase.
            MobFobWalletDetails li = new MobFobWalletDetails();
            DataTable dt = SSDal.SSDal.Instance.CommonService.MobFboWalletDetails(GetEnvironment, obj);
            // Only the first row is read. All values are copied as strings, including the limits
            // and fee percentage, so clients parse them themselves.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                li.FBOId = dr["DFBOId"].ToString();
                li.AvlAmount = dr["AvlAmount"].ToString();
                li.MaxAmount = dr["WalletMaximumValue"].ToString();
                li.MinAmount = dr["WalletMinimumValue"].ToString();                
                li.FeePrecentage = dr["ConvenienceFeePer"].ToString();
                li.MobileNo = dr["MobileNo"].ToString();
                li.CompanyId = dr["CompanyId"].ToString();               
                li.MaxLimitAlreadyReachedMsg = dr["MaxLimitAlreadyReachedMsg"].ToString();
                li.MaxLimitReachedMsg = dr["MaxLimitReachedMsg"].ToString();
                li.MinLimitMsg = dr["MinLimitMsg"].ToString();
                li.EmptyAmountMsg = dr["EmptyAmountMsg"].ToString();
                li.MaxRefundAmountMsg = dr["MaxRefundAmountMsg"].ToString();
                li.OtpExpiredMsg = dr["OtpExpiredMsg"].ToString();
                li.TimeOutOtpMsg = dr["TimeOutOtpMsg"].ToString();
                li.ReqRefundMsg = dr["ReqRefundMsg"].ToString();
                li.RefundModesMsg = dr["RefundModesMsg"].ToString();
            }
            else
            {
                // With no row, only DId and AvlAmount are set, and every limit and message field
                // keeps its default.
                li.DId = "";
                li.AvlAmount = "0.00";
            }
            return li;
        }

        [HttpPost]
        [Route("MobAddingAmountInWallet")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult AddingAmountInWallet([FromBody]FBOPaymentList obj)
        {
            // Declared outside the try so the gateway branches below can assign them. Only
            // txnToken reaches the response.
            string txnToken = "";
            string bdOrderResponse = "";
            try
            {
                // The depositor is appended as a distributor entry carrying the full TotalAmount,
                // after any distributors the client already sent. A null list is created first so
                // the Add cannot fail.
                FBOWalletDistributors FBOWD = new FBOWalletDistributors();
                FBOWD.DFBOId = obj.DepositedBy;
                FBOWD.DName = obj.DepositedByName;
                FBOWD.Amount = obj.TotalAmount;
                FBOWD.MobileNo = obj.MobileNo;
                if (obj.Distributors == null)
                {
                    obj.Distributors = new List<FBOWalletDistributors>();
                }
                obj.Distributors.Add(FBOWD);
                // Both dates are set server-side to today's local date in yyyy-MM-dd, so
                // client-supplied values are overwritten.
                obj.DepositedDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                obj.ReceiptDate = System.DateTime.Now.ToString("yyyy-MM-dd");

                // The deposit is inserted before any gateway call. The OrderId returned here is
                // the one passed to the gateway, so this order of steps is required.
                ResponseWallet result = SSDal.SSDal.Instance.CommonService.AddingAmountInWallet(GetEnvironment, "Insert",obj);
                
                // PGType 1 selects the Paytm token flow. Every other value takes the
                // BilldeskIntegration path.
                if (obj.PGType == 1)
                {
                    // A failed token request yields "" rather than an exception, so the response
                    // is still 200 OK with an empty TxnToken.
                    txnToken = AllInOneSdkTokenGeneration(obj, result.OrderId);
                }
                else
                {
                    // The date string just written at the top is parsed back into a DateTime for
                    // this call.
                    bdOrderResponse = BilldeskIntegration(obj.DepositedBy, result.OrderId, Convert.ToString(obj.TotalAmount), Convert.ToDateTime(obj.DepositedDate), 3);
                    // The response is treated as dot-separated segments, and only the second one
                    // is decoded. A response without a dot throws on responseArray[1] and becomes
                    // a 500.
                    string[] responseArray = bdOrderResponse.Split('.');
                    byte[] data = _commonUtility.Base64Decode(responseArray[1]);
                    string retValue = System.Text.Encoding.UTF8.GetString(data);
                    var bdOrderResDetails = JsonConvert.DeserializeObject<BDOrderResponseDetails>(retValue);
                    // The token is the authorization header of the second entry in links, so a
                    // response with fewer than two links throws here.
                    txnToken = bdOrderResDetails.links[1].headers.authorization;
                    result.BDOrderId = bdOrderResDetails.bdorderid;
                    
                }
                // Set last, so both branches return the same ResponseWallet shape, including
                // OrderId from the insert.
                result.TxnToken = txnToken;
                return Ok(result);
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Returns the transaction token from Paytm's initiateTransaction call, or "" on any
        /// failure. Bad configuration, network errors, non-success HTTP responses and parse errors
        /// all land in the catch.
        /// </summary>
        public string AllInOneSdkTokenGeneration(FBOPaymentList obj, string orderId)
        {
            string txnToken="";
            try
            {
                string finalcallbackUrl = "";
                string url = "";
                string result = string.Empty;
                Dictionary<string, object> body = new Dictionary<string, object>();
                Dictionary<string, string> head = new Dictionary<string, string>();
                Dictionary<string, object> requestBody = new Dictionary<string, object>();
                Dictionary<string, string> txAmt = new Dictionary<string, string>();
                Dictionary<string, string> userInfo = new Dictionary<string, string>();
            
                // Each AppSettings lookup calls ToString(), so a missing key throws and also ends
                // in "".
                string merchantKey = System.Configuration.ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
                string merchantId = System.Configuration.ConfigurationManager.AppSettings["PaytmMerchantid"].ToString();
                string paytmWebsite = System.Configuration.ConfigurationManager.AppSettings["PaytmWEBSITE"].ToString();
                string callbackUrl = System.Configuration.ConfigurationManager.AppSettings["redirect_PGW_API_url"].ToString();               
                string connectionType = System.Configuration.ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
                
                // Only "Staging" and "Live" are recognised. Any other PGWConnectionType leaves
                // both URLs empty, so WebRequest.Create below throws and the method returns "".
                if (connectionType == "Staging")
                { finalcallbackUrl = "https://securegw-stage.paytm.in/theia/paytmCallback?" + orderId; }
                else if (connectionType == "Live")
                { finalcallbackUrl = "https://secure.paytmpayments.com/theia/paytmCallback?" + orderId; }

                // The amount is sent as its default ToString() text in INR.
                txAmt.Add("value", obj.TotalAmount.ToString());
                txAmt.Add("currency", "INR");

                userInfo.Add("custId", obj.DepositedBy.ToString());
                userInfo.Add("mobile", obj.MobileNo.ToString());

                body.Add("requestType", "Payment");
                body.Add("mid", merchantId);
                body.Add("websiteName", paytmWebsite);
                body.Add("orderId", orderId);
                body.Add("txnAmount", txAmt);
                body.Add("userInfo", userInfo);
                body.Add("callbackUrl", finalcallbackUrl);

                // The signature is computed over the JSON of body alone. That same dictionary is
                // then nested unchanged under "body", so signature and payload are serialised from
                // one object.
                string checkSum = Paytm.Checksum.generateSignature(JsonConvert.SerializeObject(body), merchantKey);

                head.Add("signature", checkSum);
                head.Add("channelId", "WEB");

                requestBody.Add("body", body);
                requestBody.Add("head", head);

                string post_data = JsonConvert.SerializeObject(requestBody);

                // The merchant id and order id are repeated in the query string in addition to the
                // signed body.
                if (connectionType == "Staging")
                { url = System.Configuration.ConfigurationManager.AppSettings["PaytmStagingURL"] + "/theia/api/v1/initiateTransaction?mid=" + merchantId + "&orderId=" + orderId; }
                else if (connectionType == "Live")
                { url = System.Configuration.ConfigurationManager.AppSettings["PaytmLiveURL"] + "/theia/api/v1/initiateTransaction?mid=" + merchantId + "&orderId=" + orderId; }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = post_data.Length;

                using (StreamWriter requestWriter = new StreamWriter(request.GetRequestStream()))
                {
                    requestWriter.Write(post_data);
                }

                // GetResponse throws a WebException on non-success HTTP statuses, which the catch
                // converts to "".
                using (StreamReader responseReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    result = responseReader.ReadToEnd();
                }

                dynamic resultObj = JObject.Parse(result);

                // Only resultStatus "S" is treated as success. Any other status, or a missing body
                // or resultInfo, gives "", the latter by throwing into the catch.
                if (resultObj.body.resultInfo.resultStatus == "S")
                { txnToken = resultObj.body.txnToken; }
                else
                { txnToken = ""; }
            }
            catch (Exception)
            {
                txnToken = "";
            }

            return txnToken;
        }

        [HttpGet]
        [Route("GetWalletReceiptDetailsBasedOnWalletId")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetWalletReceiptDetailsBasedOnWalletId(string ReceiptType,string WalletId)
        {
            try
            {
                // Only WalletId is checked. ReceiptType is passed through as given, even when
                // null.
                if (!string.IsNullOrEmpty(WalletId))
                {
                    var dt = SSDal.SSDal.Instance.CommonService.GetWalletReceiptDetailsBasedOnWalletId(GetEnvironment,ReceiptType,WalletId);
                    return Ok(dt);
                }
                else
                {
                    return NotFound();
                }
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }

        [HttpPost]
        [Route("GenerateWalletOTP")]
        [AccessTokenAuthorization(true)]
        public MobCustLoginResult GenerateWalletOTP(MobCustLoginIn obj)
        {
            // Created before the try so the catch can fill it. This action always answers with a
            // MobCustLoginResult, never a non-200 status from its own code.
            MobCustLoginResult li = new MobCustLoginResult();
            try
            {
                DataSet ds = SSDal.SSDal.Instance.CommonService.GenerateWalletOTP(GetEnvironment,obj);
                // Both an empty DataSet and an empty first table produce the same FAILED / "No
                // Data Found" result.
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // On SUCCESS the first row must hold all session columns. A missing column
                        // or a non-numeric Id, UserType or MOBILEOTPExpired throws and lands in
                        // the catch.
                        if( ds.Tables[0].Rows[0]["Res"].ToString() == "SUCCESS")
                        {
                            li.Res = ds.Tables[0].Rows[0]["Res"].ToString();
                            li.Msg = ds.Tables[0].Rows[0]["Msg"].ToString();
                            li.SessionValue = ds.Tables[0].Rows[0]["SessionValue"].ToString();
                            li.Id = Convert.ToInt32(ds.Tables[0].Rows[0]["Id"].ToString());
                            li.UserNo = ds.Tables[0].Rows[0]["UserNo"].ToString();
                            li.FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                            li.UserType = Convert.ToInt32(ds.Tables[0].Rows[0]["UserType"].ToString());
                            li.Pincode = ds.Tables[0].Rows[0]["Pincode"].ToString();
                            li.FNumber = ds.Tables[0].Rows[0]["FNumber"].ToString();
                            li.MOBILEOTPExpired = Convert.ToInt32(ds.Tables[0].Rows[0]["MOBILEOTPExpired"].ToString());
                            li.StockRDOID = ds.Tables[0].Rows[0]["StockRDOID"].ToString();
                        }
                        else
                        {
                            // The non-success branch reads a different column set, MSG, Res and
                            // OTP, and leaves the session fields at their defaults.
                            li.Msg = ds.Tables[0].Rows[0]["MSG"].ToString();
                            li.Res = ds.Tables[0].Rows[0]["Res"].ToString();
                            li.OTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                        }                        
                    }
                    else
                    {
                        li.Res = "FAILED";
                        li.Msg = "No Data Found";
                    }

                }
                else
                {
                    li.Res = "FAILED";
                    li.Msg = "No Data Found";
                }
            }
            catch (Exception ex)
            {
                li.Res = "FAILED";
                // The exception text is appended directly after "Error occured" with no separator.
                li.Msg = "Error occured" + ex.Message;
            }
            return li;
        }

        [HttpPost]
        [Route("MobGetFeatureList")]
        [AccessTokenAuthorization(false)]
        public List<MobFeatures> MobGetFeatureList(MobCustLoginResult obj)
        {
            List<MobFeatures> li = new List<MobFeatures>();
            try
            {
                DataTable dtFeatures = SSDal.SSDal.Instance.CommonService.MobGetFeatureList(GetEnvironment, "GetFeatures",obj);
                if (dtFeatures.Rows.Count > 0)
                {
                    
                    // Each row becomes one MobFeatures entry with its name and numeric StatusId.
                    foreach (DataRow dr in dtFeatures.Rows)
                    {
                        MobFeatures feature = new MobFeatures();
                        feature.Feature = dr["FeatureName"].ToString();
                        // A non-integer StatusId throws. The catch then returns the features
                        // already added, so the list can come back partial.
                        feature.StatusId = int.Parse(dr["StatusId"].ToString());
                        li.Add(feature);
                    }
                }
                return li;
            }
            catch (Exception)
            {
                // Any failure, including the database call itself, yields a possibly empty list
                // rather than an error status.
                return li;
            }
        }

        [HttpGet]
        [Route("GetPaymentGateways")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetPaymentGateways()
        {
            try
            {
                // Pass-through of the gateway list table. Exceptions become a 500 with the
                // exception message as reason phrase.
                var dt = SSDal.SSDal.Instance.CommonService.GetPaymentGateways(GetEnvironment);
                return Ok(dt);
            }
            catch (Exception e)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = System.Net.HttpStatusCode.InternalServerError,
                    ReasonPhrase = e.Message
                };
                return ResponseMessage(message);
            }
        }
    }
}
