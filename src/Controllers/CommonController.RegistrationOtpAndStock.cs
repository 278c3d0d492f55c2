/*
 * Web API actions for app registration and stock handling. Each action passes its request model,
 * together with GetEnvironment, to a matching method on the shared SSDal CommonService instance.
 * It then either shapes the returned DataSet or DataTable into a response model or returns it as
 * is. The registration OTP actions read OTP and message columns from the first result row and,
 * under conditions, call EmailverificationMailThroughApp. That method fills placeholders in an XML
 * template file and hands the body to a mail sender with the registration SMTP settings. Several
 * actions turn exceptions into a fixed message or a null result instead of an error response.
 */
using SyneLin.Filters;
using System.Web.Http;
using SSDal;
using System.Data;
using System;
using System.Web.UI.WebControls;
using System.Net;
using System.Net.Mail;
using SyneLin.Models;
using System.Linq;
using System.Xml.Linq;
using System.Web.Hosting;
using Newtonsoft.Json;
using System.IO;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {

        /// <summary>
        /// Requests a registration OTP from the data layer. When the returned row carries a mobile
        /// number, it emails the email OTP to obj.Email through EmailverificationMailThroughApp.
        /// Msg is "Success" on every path that doesn't throw, so callers must read result and
        /// DisplayMsg to tell an OTP issue from the retry message.
        /// </summary>
        [HttpPost]
        [Route("MOBRegistationOTP")]
        [AccessTokenAuthorization(true)]
        public MOBRegistationOTPOutput MOBRegistationOTP(MOBRegistationOTPInput obj)
        {
            MOBRegistationOTPOutput MobOP = new MOBRegistationOTPOutput();
            try
            {
                string CEmail, CDistName;
                CEmail = obj.Email;CDistName= obj.DistName;
                // Only the first table's first row is used. Its columns result, OTP, SMSMessage,
                // MobileNo, Msg and EmailOTP must all exist, or the DataRow indexer throws and the
                // catch replaces Msg with the generic error text.
                DataSet ds = SSDal.SSDal.Instance.CommonService.MOBRegistationOTP(GetEnvironment, obj);
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        MobOP.Msg = "Success";
                        MobOP.result = ds.Tables[0].Rows[0]["result"].ToString();
                        // The OTP fields in the response are blanked here, so the codes read from
                        // the row are not returned to the client; the email OTP reaches the user
                        // only by mail.
                        MobOP.OTP = "";
                        MobOP.EmailOTP = "";
                        string MOTP, SMSMessage, MobileNo, EOTP;
                        MOTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                        SMSMessage = ds.Tables[0].Rows[0]["SMSMessage"].ToString();
                        MobileNo = ds.Tables[0].Rows[0]["MobileNo"].ToString();
                        MobOP.DisplayMsg = ds.Tables[0].Rows[0]["Msg"].ToString();
                        EOTP = ds.Tables[0].Rows[0]["EmailOTP"].ToString();
                        // The gate is the MobileNo column from the row, not the request email. An
                        // empty MobileNo skips the mail even when obj.Email is set. A failure
                        // inside the mail call lands in the catch, which overwrites Msg while
                        // result and DisplayMsg keep the row values.
                        if (MobileNo != "")
                        {
                            EmailverificationMailThroughApp(CDistName, EOTP, CEmail);
                        }
                    }
                    else
                    {
                        // An empty first table gives the same retry response as a missing table,
                        // with Msg still "Success".
                        MobOP.Msg = "Success";
                        MobOP.result = "Please try again after sometime";
                        MobOP.OTP = "";
                        MobOP.EmailOTP = "";
                        MobOP.DisplayMsg = "";
                    }
                }
                else
                {
                    MobOP.Msg = "Success";
                    MobOP.result = "Please try again after sometime";
                    MobOP.OTP = "";
                    MobOP.EmailOTP = "";
                    MobOP.DisplayMsg = "";
                }
            }
            catch (Exception ex)
            {
                // Only Msg is set here; result, OTP and DisplayMsg keep whatever was assigned
                // before the exception, or their defaults if the data call itself failed.
                MobOP.Msg = "Something Went Wrong Please Try Again";
            }
            return MobOP;
        }


        
        /// <summary>
        /// Email-channel variant of MOBRegistationOTP that reads the same columns. It mails the OTP
        /// only when obj.Type matches "Emailotp" and obj.Email is not the empty string. Unlike its
        /// sibling, a missing table or empty first table sets nothing, so the response goes back
        /// with every field at its default.
        /// </summary>
        [HttpPost]
        [Route("MOBRegistationOTPEmail")]
        [AccessTokenAuthorization(true)]
        public MOBRegistationOTPOutput MOBRegistationOTPEmail(MOBRegistationOTPInput obj)
        {
            MOBRegistationOTPOutput MobOP = new MOBRegistationOTPOutput();
            try
            {
                string CEmail, CDistName;
                CEmail = obj.Email; CDistName = obj.DistName;
                DataSet ds = SSDal.SSDal.Instance.CommonService.MOBRegistationOTPEmail(GetEnvironment, obj);
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count>0)
                {
                        MobOP.Msg = "Success";
                        MobOP.result = ds.Tables[0].Rows[0]["result"].ToString();
                        // As in MOBRegistationOTP, both OTP fields go back blank whatever the row
                        // holds.
                        MobOP.OTP = "";
                        MobOP.EmailOTP = "";
                        string MOTP, SMSMessage, MobileNo, EOTP;
                        SMSMessage = ds.Tables[0].Rows[0]["SMSMessage"].ToString();
                        MobileNo = ds.Tables[0].Rows[0]["MobileNo"].ToString();
                        MobOP.DisplayMsg = ds.Tables[0].Rows[0]["Msg"].ToString();
                        EOTP = ds.Tables[0].Rows[0]["EmailOTP"].ToString();
                        MOTP = ds.Tables[0].Rows[0]["OTP"].ToString();
                    // This is an ordinal, case-sensitive match. For example, Type "EmailOTP" or
                    // "emailotp" does not match, so the response still reports the row's result
                    // but no mail is sent.
                    if (obj.Type == "Emailotp")
                    {
                        if (CEmail != "")
                        {
                            EmailverificationMailThroughApp(CDistName, EOTP, CEmail);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MobOP.Msg = "Something Went Wrong Please Try Again";
            }
            return MobOP;
        }


        /// <summary>
        /// Validates registration inputs in the database. When that passes and an email was
        /// supplied, it confirms the address with a remote validation service before returning the
        /// OTP-expiry and dispatch fields. Zero rows leaves the response untouched. A result other
        /// than "SUCCESS" copies only result.
        /// </summary>
        [HttpPost]
        [Route("MOBRegCheckInputs")]
        [AccessTokenAuthorization(true)]
        public MOBRegCheckInputsOutput MOBRegCheckInputs(MOBRegCheckInputs obj)
        {
            MOBRegCheckInputsOutput MRCOP = new MOBRegCheckInputsOutput();
            try
            {
                DataTable dt = SSDal.SSDal.Instance.CommonService.MOBRegCheckInputs(GetEnvironment, obj);
                if (dt.Rows.Count > 0)
                {
                   string result = dt.Rows[0]["result"].ToString();
                    if (result == "SUCCESS")
                    {

                        // A null or empty Email skips the remote check, and the else branch below
                        // copies the row fields directly.
                        if (!string.IsNullOrEmpty(obj.Email))
                        {
                            // The URL is the InfobipURL app setting with "/email/2/validation"
                            // appended, so the setting is expected to hold the service's base
                            // address.
                            var httpRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["InfobipURL"] + "/email/2/validation");
                            httpRequest.ContentType = "application/json";
                            httpRequest.Method = "POST";
                            httpRequest.Headers.Add("Authorization", "App YOUR_INFOBIP_API_KEY");
                            httpRequest.Headers.Add("IPaddress", "203.0.113.10");
                            // The body is written and its stream closed before GetResponse is
                            // called. The JSON is a single "to" property holding obj.Email, e.g.
                            // {"to":"<Email>"}.
                            using (StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                            {
                                            string json = "{\"to\":\"" + obj.Email + "\"}";
                                            streamWriter.Write(json);
                            }
                            // ServicePointManager.SecurityProtocol is a process-wide setting, so
                            // this assignment affects every later outgoing connection in the
                            // application, not only this request.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            // GetResponse throws WebException on a non-success HTTP status or a
                            // network failure. That goes to the outer catch, and the response then
                            // carries only the generic error result.
                            using (var httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                            {
                            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                            {
                                var result1 = streamReader.ReadToEnd();
                                // The reply is deserialized into MyEmailData. validMailbox and
                                // validSyntax are compared with the exact string "true", so both
                                // must come back that way for the address to pass.
                                MyEmailData m = JsonConvert.DeserializeObject<MyEmailData>(result1);

                                // Worked case: validSyntax "true" with validMailbox "false" fails
                                // this test. result becomes the invalid-email message, and the
                                // three other fields are blanked instead of copied from the row.
                                if ((m.validMailbox == "true") && m.validSyntax == "true")
                                {
                                    MRCOP.result = dt.Rows[0]["result"].ToString();
                                    MRCOP.MOBILEOTPExpired = dt.Rows[0]["MOBILEOTPExpired"].ToString();
                                    MRCOP.EMAILOTPExpired = dt.Rows[0]["EMAILOTPExpired"].ToString();
                                    MRCOP.MailingDispatch = dt.Rows[0]["MailingDispatch"].ToString();
                                    
                                }
                                else
                                {
                                    MRCOP.result = "Please enter a valid email address";
                                    MRCOP.MOBILEOTPExpired = "";
                                    MRCOP.EMAILOTPExpired = "";
                                    MRCOP.MailingDispatch = "";
                                }

                            }
                            }
                            // Both outcomes of the remote check return here with the response
                            // already filled.
                            return MRCOP;
                        }
                        else
                        {
                            MRCOP.result = dt.Rows[0]["result"].ToString();
                            MRCOP.MOBILEOTPExpired = dt.Rows[0]["MOBILEOTPExpired"].ToString();
                            MRCOP.EMAILOTPExpired = dt.Rows[0]["EMAILOTPExpired"].ToString();
                            MRCOP.MailingDispatch = dt.Rows[0]["MailingDispatch"].ToString();
                        }
                    }
                    else
                    {
                        // A non-SUCCESS database result is passed through as the message, with the
                        // expiry and dispatch fields left unset.
                        MRCOP.result = dt.Rows[0]["result"].ToString();
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Any failure lands here: the data call, a missing column, the HTTP call, or a
                // null deserialization result. result becomes the generic message, while fields
                // set earlier keep their values.
                MRCOP.result = "Something Went Wrong Please Try Again";
            }
            return MRCOP;
        }

       
        /// <summary>
        /// Sends a fixed test message, stamped with the server's local time, to the given address
        /// through SendMail_SOLSANIX with the registration SMTP settings. It returns OK with an
        /// empty string whenever it doesn't throw; the send outcome is not reported.
        /// </summary>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult EmailTesting(string Email)
        {
            string result = "";
            EmailData EM = new EmailData();
            EM.To = Email;
            EM.Subject = "EMAIL TESTING SOLSANIX";
            EM.MailBody = "YES MAIL RECEIVED TO :" + Email + ", Time: " + DateTime.Now.ToString();
            SMTPSettings SMTPSettingsA = SetSMTPAloeSettingsOnlyForRegi();
            SendMail_SOLSANIX(SMTPSettingsA, EM);
            return Ok(result);
        }

        /// <summary>
        /// Builds the verification body from the EmailverificationMailThroughApp template in the
        /// XML config file and sends it through SendMail_FLPEMAILOTP. The file is loaded on every
        /// call, and placeholders are replaced only in the in-memory copy, so the file on disk
        /// keeps them for the next call. Returns OK carrying the body that was sent.
        /// </summary>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult EmailverificationMailThroughApp(string SponFname, string EOTP, string Email)
        {
            string result = "";
            XDocument htmlDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in htmlDoc.Descendants("EmailTemplates").Descendants("EmailverificationMailThroughApp") select template;

            // Placeholders are replaced in every CDATA node of the whole document, not just inside
            // the selected template. Only that template's description is read below.
            var cdatas = htmlDoc.DescendantNodes().OfType<XCData>();
            foreach (var cdata in cdatas)
            {
                // A match needs the CDATA section to consist of exactly the placeholder, e.g.
                // <![CDATA[@EOTP]]>. A placeholder inside longer text, or with spaces inside the
                // section, is left as it is.
                if (cdata.ToString() == "<![CDATA[@SponFname]]>")
                {
                    cdata.Value = SponFname;
                }
                if (cdata.ToString() == "<![CDATA[@EOTP]]>")
                {
                    cdata.Value = EOTP;
                }

                if (cdata.ToString() == "<![CDATA[@Email]]>")
                {
                    cdata.Value = Email;
                }
            }

            // If several elements share the template name, the last one wins. If none exists,
            // result stays empty. The explicit string conversion returns the description's
            // concatenated text, which includes the substituted CDATA values, or null when the
            // element is missing.
            foreach (var f in templates)
            {
                result = (String)f.Element("description");
            }
            EmailData EM = new EmailData();
            EM.To = Email;
            EM.Subject = "EMAIL VERIFICATION – APP (ONLINE JOINING)";
            EM.MailBody = result;
            SMTPSettings SMTPSettingsA = SetSMTPAloeSettingsOnlyForRegi();
            // This variant sends through SendMail_FLPEMAILOTP, while the other two template
            // methods use SendMail_SOLSANIX; all three take their settings from
            // SetSMTPAloeSettingsOnlyForRegi.
            SendMail_FLPEMAILOTP(SMTPSettingsA, EM);
            return Ok(result);
        }

        [AccessTokenAuthorization(true)]
        public IHttpActionResult EmailverificationMailThroughAppMobile(string SponFname, string EOTP, string Email, string MobileOTP)
        {
            string result = "";
            XDocument htmlDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in htmlDoc.Descendants("EmailTemplates").Descendants("EmailverificationMailThroughAppMobile") select template;

            var cdatas = htmlDoc.DescendantNodes().OfType<XCData>();
            foreach (var cdata in cdatas)
            {
                if (cdata.ToString() == "<![CDATA[@SponFname]]>")
                {
                    cdata.Value = SponFname;
                }
                if (cdata.ToString() == "<![CDATA[@EOTP]]>")
                {
                    cdata.Value = EOTP;
                }

                if (cdata.ToString() == "<![CDATA[@Email]]>")
                {
                    cdata.Value = Email;
                }
                // This placeholder is not handled in EmailverificationMailThroughApp, so
                // @MobileOTP would stay literal in a template processed there.
                if (cdata.ToString() == "<![CDATA[@MobileOTP]]>")
                {
                    cdata.Value = MobileOTP;
                }
            }

            foreach (var f in templates)
            {
                result = (String)f.Element("description");
            }
            EmailData EM = new EmailData();
            EM.To = Email;
            EM.Subject = "EMAIL VERIFICATION – APP (ONLINE JOINING)";
            EM.MailBody = result;
            SMTPSettings SMTPSettingsA = SetSMTPAloeSettingsOnlyForRegi();
            SendMail_SOLSANIX(SMTPSettingsA, EM);
            return Ok(result);
        }

        [AccessTokenAuthorization(true)]
        public IHttpActionResult MobileverificationMailThroughApp(string SponFname, string MobileOTP, string Email)
        {
            string result = "";
            XDocument htmlDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in htmlDoc.Descendants("EmailTemplates").Descendants("MobileverificationMailThroughApp") select template;

            var cdatas = htmlDoc.DescendantNodes().OfType<XCData>();
            foreach (var cdata in cdatas)
            {
                if (cdata.ToString() == "<![CDATA[@SponFname]]>")
                {
                    cdata.Value = SponFname;
                }

                if (cdata.ToString() == "<![CDATA[@Email]]>")
                {
                    cdata.Value = Email;
                }
                if (cdata.ToString() == "<![CDATA[@MobileOTP]]>")
                {
                    cdata.Value = MobileOTP;
                }
            }

            foreach (var f in templates)
            {
                result = (String)f.Element("description");
            }
            EmailData EM = new EmailData();
            EM.To = Email;
            EM.Subject = "EMAIL VERIFICATION – APP (ONLINE JOINING)";
            EM.MailBody = result;

            SMTPSettings SMTPSettingsA = SetSMTPAloeSettingsOnlyForRegi();
            SendMail_SOLSANIX(SMTPSettingsA, EM);
            return Ok(result);
        }



        /// <summary>
        /// Forwards the encrypted parameter to the data layer and returns its DataTable as the
        /// response body. Any of the following returns null: a null or empty Info, a null encInfo
        /// (whose NullReferenceException is caught), or a data-layer exception.
        /// </summary>
        [HttpPost]
        [Route("CheckAvailStock")]
        [AccessTokenAuthorization(true)]
        public DataTable CheckAvailStock(EncParam encInfo)
        {
            try
            {
                if (!String.IsNullOrEmpty(encInfo.Info))
                {

                    
                    return SSDal.SSDal.Instance.CommonService.CheckAvailStock(GetEnvironment, encInfo);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }
         
/// <summary>
/// Checks stock for the mobile app and maps each result row into a MobCheckAvailStockOP item.
/// OfferAction "CHECKOFFER" takes every row; any other action keeps only rows whose result is
/// exactly "SUCCESS" or "FAILED". Zero rows return an empty response, and any exception, including
/// a missing column, returns null.
/// </summary>
[HttpPost]
        [Route("MobCheckAvailStock")]
        [AccessTokenAuthorization(true)]
        public MobCheckAvailStockoutput MobCheckAvailStock(MobCheckAvailStock obj)
        {
            MobCheckAvailStockoutput MCAS = new MobCheckAvailStockoutput();
            try
            {
                DataTable dt = SSDal.SSDal.Instance.CommonService.MobCheckAvailStock(GetEnvironment, obj);
                if (dt.Rows.Count > 0)
                {
                    // Exact, case-sensitive match; any other value, including null, takes the
                    // stock branch below.
                    if (obj.OfferAction == "CHECKOFFER")
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            MobCheckAvailStockOP MCAS1 = new MobCheckAvailStockOP();
                            MCAS1.posProductOfferName = dr["posProductOfferName"].ToString();
                            MCAS1.posProductType = dr["posProductType"].ToString();
                            MCAS1.pincode = dr["pincode"].ToString();
                            MCAS1.delvid = dr["delvid"].ToString();
                            MCAS1.buyProductID = dr["buyProductID"].ToString();
                            MCAS1.productId = dr["productId"].ToString();
                            MCAS1.productName = dr["productName"].ToString();
                            MCAS1.actualproductSKUNo = dr["actualproductSKUNo"].ToString();
                            MCAS1.productSKUNo = dr["productSKUNo"].ToString();
                            MCAS1.skuId = dr["skuId"].ToString();
                            MCAS1.baseBranch = dr["baseBranch"].ToString();
                            MCAS1.branchID = dr["branchID"].ToString();
                            MCAS1.caseCreditsPerUnit = dr["caseCreditsPerUnit"].ToString();
                            MCAS1.availQty = dr["availQty"].ToString();
                            MCAS1.saleQty = dr["saleQty"].ToString();
                            MCAS1.prdUsedQty = dr["prdUsedQty"].ToString();
                            MCAS1.prdSaleLimit = dr["prdSaleLimit"].ToString();
                            MCAS1.ncpmrp = dr["ncpmrp"].ToString();
                            MCAS1.whpPrice = dr["whpPrice"].ToString();
                            MCAS1.totalMRP = dr["totalMRP"].ToString();
                            MCAS1.discountPer = dr["discountPer"].ToString();
                            MCAS1.discountAmt = dr["discountAmt"].ToString();
                            MCAS1.cgstPer = dr["cgstPer"].ToString();
                            MCAS1.sgstPer = dr["sgstPer"].ToString();
                            MCAS1.igstPer = dr["igstPer"].ToString();
                            MCAS1.grossAmt = dr["grossAmt"].ToString();
                            MCAS1.gstAmt = dr["gstAmt"].ToString();
                            MCAS1.netAmt = dr["netAmt"].ToString();
                            MCAS1.invoiceCCtotal = dr["invoiceCCtotal"].ToString();
                            MCAS1.deliveryCharges = dr["deliveryCharges"].ToString();
                            MCAS1.finalNetAmt = dr["finalNetAmt"].ToString();
                            MCAS1.prdType = dr["prdType"].ToString();
                            MCAS1.imgUrl = dr["imgUrl"].ToString();
                            MCAS1.offerGen = dr["offerGen"].ToString();
                            MCAS1.offerItemSno = dr["offerItemSno"].ToString();
                            MCAS1.offerTypeID = dr["offerTypeID"].ToString();
                            MCAS1.offerDiscountPer = dr["offerDiscountPer"].ToString();
                            MCAS1.offerDiscountAmt = dr["offerDiscountAmt"].ToString();
                            MCAS1.isCart = dr["isCart"].ToString();
                            MCAS1.saleStatus = dr["saleStatus"].ToString();
                            MCAS1.ActualOfferName = dr["ActualOfferName"].ToString();
                            MCAS1.IsSaleVegType = dr["isSaleVegType"].ToString();
                            MCAS1.ASHSNCode = dr["ASHSNCode"].ToString();
                            // In this branch these fields are not read from the row but set to
                            // fixed values: empty strings, "0.00" for the amount limits and "0"
                            // for the flags. msg is not assigned at all here.
                            MCAS1.result = "";
                            MCAS1.aS_NEWGUID = "";
                            MCAS1.sales_NCPFlag = "";
                            MCAS1.deliveryTypeID = "";
                            MCAS1.invoiceMinValue = "0.00";
                            MCAS1.bulkPurchaseApprovedBy = "0.00";
                            MCAS1.bulkPurchaseCCLimitPM = "0.00";
                            MCAS1.maximumCCAllowedPM = "0.00";
                            MCAS1.currentMonthCCs = "0.00";
                            MCAS1.isSaleLimit = "0";
                            MCAS1.pgName = "";
                            MCAS1.MBLFBOOfferGen = "0";
                            MCAS1.MaxOrdLmt = dr["MaxOrdLmt"].ToString();
                            // Several assignments share this line. Every named column, including
                            // CESSPer and CESSAmt, must exist in the table, or the indexer throws
                            // and the whole call returns null.
                            MCAS1.MaxOrdLmtMsg = dr["MaxOrdLmtMsg"].ToString(); MCAS1.DeliveryChargeName = dr["DeliveryChargeName"].ToString(); MCAS1.AddDeliveryCharges = dr["AddDeliveryCharges"].ToString(); MCAS1.Delv_Type = dr["Delv_Type"].ToString(); MCAS1.cessPer = dr["CESSPer"].ToString();
                            MCAS1.cessAmt = dr["CESSAmt"].ToString();
                            MCAS.MobCheckAvailStockOP.Add(MCAS1);
                        }
                    }
                    else
                    {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Rows with any other result value are dropped. For example, three rows
                        // with results SUCCESS, FAILED and PENDING produce a list of two items.
                        if (dr["result"].ToString() == "SUCCESS")
                        {
                            MobCheckAvailStockOP MCAS1 = new MobCheckAvailStockOP();
                            MCAS1.result = dr["result"].ToString();
                            MCAS1.pincode = dr["pincode"].ToString();
                            MCAS1.delvid = dr["delvid"].ToString();
                            MCAS1.buyProductID = dr["buyProductID"].ToString();
                            MCAS1.productId = dr["productId"].ToString();
                            MCAS1.productName = dr["productName"].ToString();
                            MCAS1.actualproductSKUNo = dr["actualproductSKUNo"].ToString();
                            MCAS1.productSKUNo = dr["productSKUNo"].ToString();
                            MCAS1.skuId = dr["skuId"].ToString();
                            MCAS1.baseBranch = dr["baseBranch"].ToString();
                            MCAS1.branchID = dr["branchID"].ToString();
                            MCAS1.caseCreditsPerUnit = dr["caseCreditsPerUnit"].ToString();
                            MCAS1.availQty = dr["availQty"].ToString();
                            MCAS1.saleQty = dr["saleQty"].ToString();
                            MCAS1.prdUsedQty = dr["prdUsedQty"].ToString();
                            MCAS1.prdSaleLimit = dr["prdSaleLimit"].ToString();
                            MCAS1.ncpmrp = dr["ncpmrp"].ToString();
                            MCAS1.whpPrice = dr["whpPrice"].ToString();
                            MCAS1.totalMRP = dr["totalMRP"].ToString();
                            MCAS1.discountPer = dr["discountPer"].ToString();
                            MCAS1.discountAmt = dr["discountAmt"].ToString();
                            MCAS1.cgstPer = dr["cgstPer"].ToString();
                            MCAS1.sgstPer = dr["sgstPer"].ToString();
                            MCAS1.igstPer = dr["igstPer"].ToString();
                            MCAS1.grossAmt = dr["grossAmt"].ToString();
                            MCAS1.gstAmt = dr["gstAmt"].ToString();
                            MCAS1.netAmt = dr["netAmt"].ToString();
                            MCAS1.saleStatus = dr["saleStatus"].ToString();
                            MCAS1.invoiceCCtotal = dr["invoiceCCtotal"].ToString();
                            MCAS1.deliveryCharges = dr["deliveryCharges"].ToString();
                            MCAS1.finalNetAmt = dr["finalNetAmt"].ToString();
                            MCAS1.msg = dr["msg"].ToString();
                            MCAS1.aS_NEWGUID = dr["aS_NEWGUID"].ToString();
                            MCAS1.sales_NCPFlag = dr["sales_NCPFlag"].ToString();
                            MCAS1.deliveryTypeID = dr["deliveryTypeID"].ToString();
                            MCAS1.invoiceMinValue = dr["invoiceMinValue"].ToString();
                            MCAS1.bulkPurchaseApprovedBy = dr["bulkPurchaseApprovedBy"].ToString();
                            MCAS1.bulkPurchaseCCLimitPM = dr["bulkPurchaseCCLimitPM"].ToString();
                            MCAS1.maximumCCAllowedPM = dr["maximumCCAllowedPM"].ToString();
                            MCAS1.currentMonthCCs = dr["currentMonthCCs"].ToString();
                            MCAS1.prdType = dr["prdType"].ToString();
                            MCAS1.imgUrl = dr["imgUrl"].ToString();
                            MCAS1.posProductType = dr["posProductType"].ToString();
                            MCAS1.isSaleLimit = dr["isSaleLimit"].ToString();
                            MCAS1.offerGen = dr["offerGen"].ToString();
                            MCAS1.pgName = dr["pgName"].ToString();
                            MCAS1.IsSaleVegType = dr["IsSaleVegType"].ToString();
                            MCAS1.ASHSNCode = dr["ASHSNCode"].ToString();
                            MCAS1.MBLFBOOfferGen = dr["MBLFBOOfferGen"].ToString();
                            MCAS1.MaxOrdLmt = dr["MaxOrdLmt"].ToString();
                            MCAS1.MaxOrdLmtMsg = dr["MaxOrdLmtMsg"].ToString(); MCAS1.DeliveryChargeName = dr["DeliveryChargeName"].ToString(); MCAS1.AddDeliveryCharges = dr["AddDeliveryCharges"].ToString(); MCAS1.Delv_Type = dr["Delv_Type"].ToString(); MCAS1.cessPer = dr["CESSPer"].ToString();
                            MCAS1.cessAmt = dr["CESSAmt"].ToString();
                            MCAS.MobCheckAvailStockOP.Add(MCAS1);
                        }
                        else if (dr["result"].ToString() == "FAILED")
                        {
                            MobCheckAvailStockOP MCAS1 = new MobCheckAvailStockOP();
                            MCAS1.result = dr["result"].ToString();
                            MCAS1.pincode = dr["pincode"].ToString();
                            MCAS1.delvid = dr["delvid"].ToString();
                            MCAS1.buyProductID = dr["buyProductID"].ToString();
                            MCAS1.productId = dr["productId"].ToString();
                            MCAS1.productName = dr["productName"].ToString();
                            MCAS1.actualproductSKUNo = dr["actualproductSKUNo"].ToString();
                            MCAS1.productSKUNo = dr["productSKUNo"].ToString();
                            MCAS1.skuId = dr["skuId"].ToString();
                            MCAS1.baseBranch = dr["baseBranch"].ToString();
                            MCAS1.branchID = dr["branchID"].ToString();
                            MCAS1.caseCreditsPerUnit = dr["caseCreditsPerUnit"].ToString();
                            MCAS1.availQty = dr["availQty"].ToString();
                            MCAS1.saleQty = dr["saleQty"].ToString();
                            MCAS1.prdUsedQty = dr["prdUsedQty"].ToString();
                            MCAS1.prdSaleLimit = dr["prdSaleLimit"].ToString();
                            MCAS1.ncpmrp = dr["ncpmrp"].ToString();
                            MCAS1.whpPrice = dr["whpPrice"].ToString();
                            MCAS1.totalMRP = dr["totalMRP"].ToString();
                            MCAS1.discountPer = dr["discountPer"].ToString();
                            MCAS1.discountAmt = dr["discountAmt"].ToString();
                            MCAS1.cgstPer = dr["cgstPer"].ToString();
                            MCAS1.sgstPer = dr["sgstPer"].ToString();
                            MCAS1.igstPer = dr["igstPer"].ToString();
                            MCAS1.grossAmt = dr["grossAmt"].ToString();
                            MCAS1.gstAmt = dr["gstAmt"].ToString();
                            MCAS1.netAmt = dr["netAmt"].ToString();
                            MCAS1.saleStatus = dr["saleStatus"].ToString();
                            MCAS1.invoiceCCtotal = dr["invoiceCCtotal"].ToString();
                            MCAS1.deliveryCharges = dr["deliveryCharges"].ToString();
                            MCAS1.finalNetAmt = dr["finalNetAmt"].ToString();
                            MCAS1.msg = dr["msg"].ToString();
                            MCAS1.aS_NEWGUID = dr["aS_NEWGUID"].ToString();
                            MCAS1.sales_NCPFlag = dr["sales_NCPFlag"].ToString();
                            MCAS1.deliveryTypeID = dr["deliveryTypeID"].ToString();
                            MCAS1.invoiceMinValue = dr["invoiceMinValue"].ToString();
                            MCAS1.bulkPurchaseApprovedBy = dr["bulkPurchaseApprovedBy"].ToString();
                            MCAS1.bulkPurchaseCCLimitPM = dr["bulkPurchaseCCLimitPM"].ToString();
                            MCAS1.maximumCCAllowedPM = dr["maximumCCAllowedPM"].ToString();
                            MCAS1.currentMonthCCs = dr["currentMonthCCs"].ToString();
                            MCAS1.prdType = dr["prdType"].ToString();
                            MCAS1.imgUrl = dr["imgUrl"].ToString();
                            MCAS1.posProductType = dr["posProductType"].ToString();
                            MCAS1.isSaleLimit = dr["isSaleLimit"].ToString();
                            MCAS1.offerGen = dr["offerGen"].ToString();
                            MCAS1.pgName = dr["pgName"].ToString();
                            MCAS1.IsSaleVegType = dr["IsSaleVegType"].ToString();
                            MCAS1.ASHSNCode = dr["ASHSNCode"].ToString();
                            MCAS1.MBLFBOOfferGen = "0";
                            MCAS1.DeliveryChargeName = dr["DeliveryChargeName"].ToString(); MCAS1.AddDeliveryCharges = dr["AddDeliveryCharges"].ToString(); MCAS1.Delv_Type = dr["Delv_Type"].ToString(); MCAS1.cessPer = dr["CESSPer"].ToString();
                            MCAS1.cessAmt = dr["CESSAmt"].ToString();
                            MCAS.MobCheckAvailStockOP.Add(MCAS1);
                        }
                    }
                    }
                }
                // Also reached for an empty table, in which case the list holds no items.
                return MCAS;

            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Wraps the data layer's result in an OK response. There is no try/catch, so exceptions go
        /// to the Web API pipeline instead of becoming null.
        /// </summary>
        [HttpPost]
        [Route("GenerateOrderTemp")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GenerateOrderTemp(EncParam encInfo)
        {
            return Ok(SSDal.SSDal.Instance.CommonService.GenerateOrderTemp(GetEnvironment, encInfo));

        }



        /// <summary>
        /// Same shape as CheckAvailStock: an empty Info, a null argument or any exception gives
        /// null; otherwise the data layer's table is returned.
        /// </summary>
        [HttpPost]
        [Route("BlockAvailStock")]
        [AccessTokenAuthorization(true)]
        public DataTable BlockAvailStock(EncParam encInfo)
        {
            try
            {
                if (!String.IsNullOrEmpty(encInfo.Info))
                {
                   
                    return SSDal.SSDal.Instance.CommonService.BlockAvailStock(GetEnvironment, encInfo);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Unlike the EncParam actions, no input check runs before the data call; only an exception
        /// yields null.
        /// </summary>
        [HttpPost]
        [Route("MobBlockAvailStock")]
        [AccessTokenAuthorization(true)]
        public DataTable MobBlockAvailStock(MobCheckAvailStock encInfo)
        {
            try
            {
                return SSDal.SSDal.Instance.CommonService.MobBlockAvailStock(GetEnvironment, encInfo);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Same null-on-empty and null-on-exception behavior as BlockAvailStock, calling the data
        /// layer's BlockAvailStockTemp.
        /// </summary>
        [HttpPost]
        [Route("BlockAvailStockTemp")]
        [AccessTokenAuthorization(true)]
        public DataTable BlockAvailStockTemp(EncParam encInfo)
        {
            try
            {
                if (!String.IsNullOrEmpty(encInfo.Info))
                {
                   
                    return SSDal.SSDal.Instance.CommonService.BlockAvailStockTemp(GetEnvironment, encInfo);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }



        /// <summary>
        /// Lists address proof entries from the data layer. There is no try/catch. A null table, or
        /// an AddressProofId that is empty or not an integer (Convert.ToInt32 then throws
        /// FormatException), propagates to the Web API pipeline. Zero rows return the response with
        /// nothing added.
        /// </summary>
        [HttpPost]
        [Route("GetAddressProof")]
        [AccessTokenAuthorization(true)]
        public GetAddressProofOP GetAddressProof(GetAddressProofinput obj)
        {
            GetAddressProofOP GAPOP = new GetAddressProofOP();

            DataTable dt = SSDal.SSDal.Instance.CommonService.GetAddressProof(GetEnvironment, obj);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    GetAddressProofoutput GAPOP1 = new GetAddressProofoutput();
                    GAPOP1.AddressProofId = Convert.ToInt32(dr["AddressProofId"].ToString());
                    GAPOP1.Name = dr["Name"].ToString();
                    GAPOP1.Type = dr["Type"].ToString();
                    GAPOP.GetAddressProofoutput.Add(GAPOP1);
                }
            }
            return GAPOP;
        }

        /// <summary>
        /// Writes the byte array to a file named filename inside the folder given by the KYCFolder
        /// app setting, resolved under the application root. FileMode.Create overwrites an existing
        /// file of the same name. Returns "OK" on success and the exception message otherwise, so
        /// callers must compare the returned string to detect failure.
        /// </summary>
        public static string UploadKYCFiles(byte[] Doc,string filename)
        {
            try
            {
                MemoryStream ms = new MemoryStream(Doc);
                FileStream fs = new FileStream(Path.Combine(HostingEnvironment.MapPath("~/" + System.Configuration.ConfigurationManager.AppSettings["KYCFolder"]), filename), FileMode.Create);
                // MemoryStream.WriteTo copies the whole buffer into the file stream in one call,
                // and closing fs flushes it to disk.
                ms.WriteTo(fs);
                ms.Close();
                fs.Close();
                fs.Dispose();
                return "OK";
               
            }
            catch (Exception ex)
            {
               
                return ex.Message;
            }
        }
    }
}
