/*
 * Exposes token-guarded HTTP POST actions that pass a request object to the SSDal common service
 * and copy the returned DataSet or DataTable rows into response objects, column by column as
 * strings. It also holds a payment-gateway status check and a group of e-mail helpers. Each mail
 * sender loads the same XML template config and overwrites whole CDATA placeholder nodes in the
 * loaded document with supplied values. It then reads the chosen template's description element as
 * the HTML body and passes it, with an SMTPSettings from one of the static factories, to
 * SendMail_SOLSANIX, which builds the MailMessage, configures SmtpClient and sends. Server, port
 * and SSL come from AppSettings on every call; the factories differ only in sender and reply-to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Xml.Linq;
using SyneLin.Models;
using SSDal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using SyneLin.Filters;
using System.Configuration;
using System.Web.Hosting;
using System.Net.Mail;
using System.Net.NetworkInformation;

namespace SyneLin.Controllers
{

    /// <summary>
    /// A CommonController which is used to access Common Module services from Database.
    /// </summary>
    public partial class CommonController : ApiController
{
   

        /// <summary>
        /// MobGetBulkApproval
        /// </summary>
        /// <param name="obj"></param>
        [HttpPost]
        [Route("MobGetBulkApproval")]
        [AccessTokenAuthorization(true)]
     
        public MobGetBulkApprovaloutput MobGetBulkApproval(MobGetBulkApproval_input obj)
        {
            MobGetBulkApprovaloutput objOutput = new MobGetBulkApprovaloutput();
            var DSet = SSDal.SSDal.Instance.CommonService.MobGetBulkApproval(GetEnvironment, obj);
            // Only the first table of the returned DataSet is read, and the Tables.Count check
            // guards the Tables[0] indexer when the set comes back with no tables at all.
            if (DSet.Tables.Count > 0 && DSet.Tables[0].Rows.Count > 0)
            {
                // Each row becomes one item holding the BulkApprovalResponse column as text; a
                // DBNull value becomes an empty string through ToString, and a missing column
                // throws ArgumentException out of the action because nothing here catches it.
                foreach (DataRow DRow in DSet.Tables[0].Rows)
                {
                    SSDal.MobGetBulkApproval objItem = new SSDal.MobGetBulkApproval();
                    objItem.BulkApprovalResponse = DRow["BulkApprovalResponse"].ToString();
                    objOutput.MobGetBulkApproval.Add(objItem);
                }
            }
            // With no table or no rows, the output is returned as constructed, with nothing added
            // to its list.
            return objOutput;
        }


        /// <summary>
        /// MobGetFAILEDInvoices
        /// </summary>
        /// <param name="obj"></param>
        [HttpPost]
        [Route("MobGetFAILEDInvoices")]
        [AccessTokenAuthorization(true)]
        public SSDal.GetFAILEDInvoices_output MobGetFAILEDInvoices(SSDal.GetFAILEDInvoices_input obj)
        {
            SSDal.GetFAILEDInvoices_output objOutput = new SSDal.GetFAILEDInvoices_output();
            var DSet = SSDal.SSDal.Instance.CommonService.MobGetFAILEDInvoices(GetEnvironment, obj);
            // Same guard as MobGetBulkApproval: zero tables or zero rows leaves the invoice list
            // empty.
            if (DSet.Tables.Count > 0 && DSet.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow DRow in DSet.Tables[0].Rows)
                {
                    SSDal.GetFAILEDInvoices objItem = new SSDal.GetFAILEDInvoices();
                    // Every field, dates and amounts included, is copied as ToString text, so its
                    // format follows the column's type and the current culture, and a DBNull
                    // amount arrives as an empty string rather than zero.
                    objItem.BillID = DRow["BillID"].ToString();
                    objItem.OrderNo = DRow["OrderNo"].ToString();
                    objItem.BillNo = DRow["BillNo"].ToString();
                    objItem.BillDate = DRow["BillDate"].ToString();
                    objItem.BillStatus = DRow["BillStatus"].ToString();
                    objItem.GrossAmount = DRow["GrossAmount"].ToString();
                    objItem.BillAmount = DRow["BillAmount"].ToString();
                    objItem.Tax_Amt = DRow["Tax_Amt"].ToString();
                    objItem.HcAmt = DRow["HcAmt"].ToString();
                    objItem.DiscountAmt = DRow["DiscountAmt"].ToString();
                    objItem.Status = DRow["Status"].ToString();
                    
                    // Items keep the row order of the first table.
                    objOutput.GetFAILEDInvoices.Add(objItem);
                }
            }
            return objOutput;
        }



        /// <summary>
        /// MobStoreName
        /// </summary>
        /// <param name="obj"></param>

        [HttpPost]
        [Route("MobStoreName")]
        [AccessTokenAuthorization(true)]
        public MobStoreNameoutput MobStoreName(MobStoreNameinput obj)
        {
            MobStoreNameoutput _StoreNameOutput = new MobStoreNameoutput();
            try
            {
                DataTable dtab = SSDal.SSDal.Instance.CommonService.MobStoreName(GetEnvironment, obj);
                // Only the first row's Result column is used; extra rows are ignored, and an empty
                // table leaves Result at its default.
                if (dtab.Rows.Count > 0)
                {
                    _StoreNameOutput.Result = dtab.Rows[0]["Result"].ToString();
                }

            }
            catch (Exception ex)
            {
                // Any exception, whether from the data call or from a missing Result column,
                // becomes a Result string of "Error occured" followed by the message, so callers
                // get a normal response and must inspect the Result text.
                _StoreNameOutput.Result = "Error occured" + ex.Message;

            }
            return _StoreNameOutput;
        }

        /// <summary>
        /// GetStoreFBODetails
        /// </summary>
        /// <param name="encInfo"></param>

        [HttpPost]
        [Route("GetStoreFBODetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetStoreFBODetails(SSDal.EncParam encInfo)
        {
            try
            {

                // A null or empty Info gives 404; a null encInfo itself throws
                // NullReferenceException here, which the catch below turns into a 500.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    var DTab = SSDal.SSDal.Instance.CommonService.GetStoreFBODetails(GetEnvironment, encInfo);
                    // The DataTable goes to Ok unchanged, so its JSON shape is whatever the
                    // configured formatter produces for a DataTable.
                    return Ok(DTab);
                }
                else
                {
                    return NotFound();
                }

            }
            catch (Exception ex)
            {
                // Failures become a bare 500 whose reason phrase carries the exception message and
                // whose body is empty.
                HttpResponseMessage response = new HttpResponseMessage() { StatusCode = HttpStatusCode.InternalServerError, ReasonPhrase = ex.Message };
                return ResponseMessage(response);
            }
        }




        /// <summary>
        /// GetRDOAddress
        /// </summary>
        /// <param name="obj"></param>
        [HttpPost]
        [Route("MobGetRDOAddress")]
        [AccessTokenAuthorization(true)]
        public List<MobGetRDOAddress_output> MobGetRDOAddress(MobGetRDOAddress_input obj)
        {
            // On return the list always holds at least one entry: one SUCCESS entry per row, a
            // single FAILED entry for an empty table, or an error entry added by the catch.
            List<MobGetRDOAddress_output> lstobj = new List<MobGetRDOAddress_output>();
            try
            {
                DataTable dtab = SSDal.SSDal.Instance.CommonService.MobGetRDOAddress(GetEnvironment, obj);
                if (dtab.Rows.Count > 0)
                {
                    foreach (DataRow item in dtab.Rows)
                    {
                        // Result is set on every row's entry, so each entry carries its own
                        // status.
                        lstobj.Add(new MobGetRDOAddress_output()
                        {

                            Result = "SUCCESS",
                            StateName = item["StateName"].ToString(),
                            RDO = item["RDO"].ToString(),
                            InvHeaderLine1 = item["InvHeaderLine1"].ToString(),
                            InvHeaderLine2 = item["InvHeaderLine2"].ToString(),
                            InvHeaderLine3 = item["InvHeaderLine3"].ToString()

                        });
                    }
                }
                else
                {

                    // The FAILED entry sets every text field to an empty string rather than
                    // leaving it null.
                    lstobj.Add(new MobGetRDOAddress_output()
                    {
                        Result = "FAILED",
                        StateName = "",
                        RDO = "",
                        InvHeaderLine1 = "",
                        InvHeaderLine2 = "",
                        InvHeaderLine3 = ""
                    });
                }

            }
            catch (Exception ex)
            {
                // If mapping throws at, say, the third row, the two SUCCESS entries already added
                // stay in the list ahead of this error entry, whose other fields stay at their
                // defaults.
                lstobj.Add(new MobGetRDOAddress_output()
                {
                    Result = "Error occured" + ex.Message


                });

            }
            return lstobj;
        }




        /// <summary>
        /// MobGetCommonDropDownsFilter
        /// </summary>
        /// <param name="obj"></param>
        [HttpPost]
        [Route("MobGetCommonDropDownsFilter")]
        [AccessTokenAuthorization(true)]
        public MobGetCommonDropDownsFilter_Output MobGetCommonDropDownsFilter(SSDal.GetCommonDropDownsFilter_Input obj)
        {
            SSDal.MobGetCommonDropDownsFilter_Output objOutput = new SSDal.MobGetCommonDropDownsFilter_Output();
            var DTab = SSDal.SSDal.Instance.CommonService.MobGetCommonDropDownsFilter(GetEnvironment, obj);
            // This action receives a DataTable directly, so only the Rows.Count check is needed
            // before the loop.
            if (DTab.Rows.Count > 0)
            {
                foreach (DataRow DRow in DTab.Rows)
                {
                    SSDal.MobGetCommonDropDownsFilter objItem = new SSDal.MobGetCommonDropDownsFilter();
                    // The Text column is stored in the StateName property, so every drop-down
                    // label travels under that name whatever the list holds.
                    objItem.StateName = DRow["Text"].ToString();
                    objItem.Value = DRow["Value"].ToString();
                    objOutput.MobGetCommonDropDownsFilter.Add(objItem);
                }
            }
            return objOutput;
        }




        /// <summary>
        /// MobGetAleoStrPolicies
        /// </summary>
        /// <param name="obj"></param>
        [HttpPost]
        [Route("MobGetAleoStrPolicies")]
        [AccessTokenAuthorization(true)]
        public MobGetAleoStrPolicies_output MobGetAleoStrPolicies(SSDal.GetAleoStrPolicies_input obj)
        {
            SSDal.MobGetAleoStrPolicies_output objOutput = new SSDal.MobGetAleoStrPolicies_output();
            var DTab = SSDal.SSDal.Instance.CommonService.MobGetAleoStrPolicies(GetEnvironment, obj);
            // Same row-to-item mapping as the drop-down filter: one item per policy row, with four
            // columns copied as text.
            if (DTab.Rows.Count > 0)
            {
                foreach (DataRow DRow in DTab.Rows)
                {
                    SSDal.MobGetAleoStrPolicies objItem = new SSDal.MobGetAleoStrPolicies();
                    objItem.Pid = DRow["Pid"].ToString();
                    objItem.PolicyTypeName = DRow["PolicyTypeName"].ToString();
                    objItem.UserType = DRow["UserType"].ToString();
                    objItem.PolicyDescription = DRow["PolicyDescription"].ToString();
                    objOutput.MobGetAleoStrPolicies.Add(objItem);
                }
            }
            return objOutput;
        }



        /// <summary>
        /// Check PG Status API
        /// </summary>
        /// <param name="encInfo"></param>
        [HttpPost]
        [Route("CheckPGStatus")]
        [AccessTokenAuthorization(true)]
        public PGStatusResp CheckPGStatus(EncParam encInfo)
        {
            // The posted EncParam is converted to a PGStatusReq by Util.GetObject first, and its
            // TxnNo, Amount and TxnDate then fill the status query.
            PGStatusReq objPGStatusReq = Util.GetObject<PGStatusReq>(encInfo);
            PGStatusResp objPGStatusResp = new PGStatusResp();
            string URLRequestStatus = string.Empty;
            string Response = string.Empty;
            // The PGWConnectionType setting chooses which gateway field set supplies the status
            // URL and login. The comparison is case-sensitive, and the value must be exactly
            // Staging or Live; any other value leaves URLRequestStatus empty, and
            // WebRequest.Create below then throws.
            string PGWConnectionType = ConfigurationManager.AppSettings["PGWConnectionType"];
            if (PGWConnectionType == "Staging")
            {
                AtomFields_Staging objAtomFields_Staging = new AtomFields_Staging();
                // Values are appended as raw text: TxnNo T100 and Amount 250.5 produce
                // "...&merchanttxnid=T100&amt=250.5&tdate=" followed by TxnDate, with Amount
                // formatted by the current culture.
                URLRequestStatus = objAtomFields_Staging.ATOM_STATUS_URL + "?merchantid=" + objAtomFields_Staging.login + "&merchanttxnid=" + objPGStatusReq.TxnNo + "&amt=" + objPGStatusReq.Amount.ToString() + "&tdate=" + objPGStatusReq.TxnDate + "";
            }
            if (PGWConnectionType == "Live")
            {
                AtomFields_Live objAtomFields_Live = new AtomFields_Live();
                URLRequestStatus = objAtomFields_Live.ATOM_STATUS_URL + "?merchantid=" + objAtomFields_Live.login + "&merchanttxnid=" + objPGStatusReq.TxnNo + "&amt=" + objPGStatusReq.Amount.ToString() + "&tdate=" + objPGStatusReq.TxnDate + "";
            }


            // This is a synchronous GET. GetResponse throws WebException on a network failure or a
            // non-success status, and nothing here catches it, so the action fails before the data
            // layer is called.
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(URLRequestStatus);
            HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
            StreamReader myreader = new StreamReader(HttpWResp.GetResponseStream());
            Response = myreader.ReadToEnd();
            myreader.Close();
            HttpWResp.Close();
            // The request URL and the raw response body are put on the request object, so both
            // reach the data layer together with the transaction fields.
            objPGStatusReq.ReqUrl = URLRequestStatus;
            objPGStatusReq.Response = Response;


            DataTable dtab = SSDal.SSDal.Instance.CommonService.CheckPGStatus(GetEnvironment, objPGStatusReq);
            return objPGStatusResp;
        }

        /// <summary>
        /// DynamicOTPSending
        /// </summary>
        [NonAction]
        public IHttpActionResult DynamicOTPSending(string Name, string OTP, string Email)
        {
            // NonAction keeps Web API from routing requests to this method, so it runs only when
            // other code calls it.
            string MailBody = "";
            // The template config is loaded from disk on every call. Edits to it take effect
            // without a restart, and each call mutates only its own XDocument, so substitutions
            // never carry over between calls.
            var xDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("OTPEmail") select template;

            // Every CDATA node in the whole document is visited, so matching placeholders in other
            // templates are replaced as well; this is harmless because only the OTPEmail
            // description is read.
            var cdataNodes = xDoc.DescendantNodes().OfType<XCData>();
            foreach (XCData theCData in cdataNodes)
            {
                // The match compares the whole serialized node, so a placeholder is replaced only
                // when it is the sole content of its CDATA section; text such as "Dear @DistName"
                // inside one section does not match.
                if (theCData.ToString() == "<![CDATA[@DistName]]>")
                {
                    // Values are HTML-encoded because the body is sent as HTML; a name like A&B is
                    // rendered as A&amp;B.
                    theCData.Value = WebUtility.HtmlEncode(Name);
                }
                if (theCData.ToString() == "<![CDATA[@OTP]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(OTP);
                }
            }
            // The description is read only after the substitution loop, so it already holds the
            // replaced values.
            foreach (XElement template in templates)
            {
                // Casting an XElement to string joins all of its descendant text, CDATA included.
                // With several OTPEmail elements the last one wins, with none MailBody stays
                // empty, and a template without a description element yields null.
                MailBody = (string)template.Element("description");
            }
            EmailData objEmailData = new EmailData();
            objEmailData.To = Email;
            // PadRight(0) returns the name unchanged, so the subject is the fixed prefix followed
            // directly by Name.
            objEmailData.Subject = "Welcome to Sample Shop," + Name.PadRight(0);
            objEmailData.MailBody = MailBody;
            // OTP mail is sent with the SetSMTPAloeSettings sender, and the send is synchronous,
            // so this caller waits for the SMTP exchange to finish.
            SMTPSettings objEmailSettings = SetSMTPAloeSettings();
            SendMail_SOLSANIX(objEmailSettings, objEmailData);
            // Ok wraps the rendered HTML, the same text that was mailed, OTP value included.
            return Ok(MailBody);
        }


        /// <summary>
        /// DynamicAPPWelcome
        /// </summary>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult DynamicAPPWelcome()
        {
            string MailBody = "";
            var xDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("POSWelcomeEmail") select template;

            var cdataNodes = xDoc.DescendantNodes().OfType<XCData>();
            foreach (XCData theCData in cdataNodes)
            {
                // Here @Name and @Email are filled with fixed literals instead of caller input, so
                // every call renders and sends the same body.
                if (theCData.ToString() == "<![CDATA[@Name]]>")
                {
                    theCData.Value ="Sample User";
                }
                if (theCData.ToString() == "<![CDATA[@Email]]>")
                {
                    theCData.Value = "sample.user@mail.example";
                }
            }
            foreach (XElement template in templates)
            {
                MailBody = (string)template.Element("description");
            }

            EmailData objEmailData = new EmailData();
            objEmailData.To = "sample.user@mail.example";
            objEmailData.Subject = "NORTHWIND APP WELCOME";
            objEmailData.MailBody = MailBody;
            // Sends through SendEmail, which pairs the message with SetSMTPSettings.
            SendEmail(objEmailData);
            return Ok(MailBody);
        }


        /// <summary>
        /// DynamicResendOTP
        /// </summary>
        [NonAction]
        public IHttpActionResult DynamicResendOTP(string DName, string OTP, string Email)
        {
            string MailBody = "";
            var xDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            // Same flow as DynamicOTPSending, but it selects ResendOTPEmail and fills @FBOName and
            // @OTP.
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("ResendOTPEmail") select template;

            var cdataNodes = xDoc.DescendantNodes().OfType<XCData>();
            foreach (XCData theCData in cdataNodes)
            {
                if (theCData.ToString() == "<![CDATA[@FBOName]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(DName);
                }
                if (theCData.ToString() == "<![CDATA[@OTP]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(OTP);
                }
            }
            foreach (XElement template in templates)
            {
                MailBody = (string)template.Element("description");
            }
            EmailData objEmailData = new EmailData();
            objEmailData.To = Email;
            objEmailData.Subject = "Your Northwind Wallet OTP Resent";
            objEmailData.MailBody = MailBody;
            // SetSMTPWalSettings has the same sender and reply-to as SetSMTPAloeSettings, so both
            // OTP mails arrive from one address.
            SMTPSettings objEmailSettings = SetSMTPWalSettings();
            SendMail_SOLSANIX(objEmailSettings, objEmailData);
            return Ok(MailBody);
        }

        /// <summary>
        /// SendEmail
        /// </summary>
        public void SendEmail(EmailData objEmailData)
        {
            // Lets callers that hold only an EmailData send with the default SetSMTPSettings
            // sender.
            SMTPSettings objEmailSettings = SetSMTPSettings();
            SendMail_SOLSANIX(objEmailSettings, objEmailData);
        }


        /// <summary>
        /// SetAloeSMTPSettings
        /// </summary>
        public static SMTPSettings SetSMTPAloeSettings()
        {
            // Each call builds a fresh SMTPSettings. Only the sender and reply-to literals belong
            // to this factory; server, port, SSL and the credential fields have the same source in
            // every factory below.
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            // Port stays a string here and is converted in SendMail_SOLSANIX, where a missing
            // SMTPPort key becomes port 0.
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            objEmailSettings.FromEmailAddress = "Sample Shop <noreply@sampleshop.example>";
            objEmailSettings.ReplyTo = "Northwind Commerce <support@northwind.example>";
            // Convert.ToBoolean returns false when the SMTPEnableSSL key is missing, but throws
            // FormatException for any text other than true or false in any letter case, so a typo
            // breaks every caller of these settings.
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }

        /// <summary>
        /// SetAloeSampleOTPSettings
        /// </summary>
        public static SMTPSettings SampleSetSMTPAloeSettings()
        {
            // Produces the same values as SetSMTPAloeLoginSettings; the two differ only by name.
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            objEmailSettings.FromEmailAddress = "noreply@northwind-global.example";
            objEmailSettings.ReplyTo = "Northwind Support <support@northwind.example>";
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }

        /// <summary>
        /// SetAloeSMTPSettingsLogin
        /// </summary>
        public static SMTPSettings SetSMTPAloeLoginSettings()
        {
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            // The sender has no display name, so recipients see only the bare address.
            objEmailSettings.FromEmailAddress = "noreply@northwind-global.example";
            objEmailSettings.ReplyTo = "Northwind Support <support@northwind.example>";
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }


        /// <summary>
        /// SetWalSMTPSettings
        /// </summary>
        public static SMTPSettings SetSMTPWalSettings()
        {
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            // Sender and reply-to match SetSMTPAloeSettings exactly.
            objEmailSettings.FromEmailAddress = "Sample Shop <noreply@sampleshop.example>";
            objEmailSettings.ReplyTo = "Northwind Commerce <support@northwind.example>";
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }

        /// <summary>
        /// SetSMTPSettings
        /// </summary>
        public static SMTPSettings SetSMTPSettings()
        {
            // Default settings, used by SendEmail.
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            objEmailSettings.FromEmailAddress = "Northwind Group <noreply@northwind.example>";
            objEmailSettings.ReplyTo = "Northwind Group <support@northwind.example>";
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }

        /// <summary>
        /// SetSMTPAloeSettingsOnlyForRegi
        /// </summary>
        public static SMTPSettings SetSMTPAloeSettingsOnlyForRegi()
        {
            SMTPSettings objEmailSettings = new SMTPSettings();
            objEmailSettings.Username = "<SMTP_USERNAME>";
            objEmailSettings.password = "<SMTP_PASSWORD>";
            objEmailSettings.SMTPServer = ConfigurationManager.AppSettings["SMTPServer"];
            objEmailSettings.Port = ConfigurationManager.AppSettings["SMTPPort"];
            // Used by CongratulateSponsorApp; apart from the sender domain it matches
            // SetSMTPSettings.
            objEmailSettings.FromEmailAddress = "Northwind Group <noreply@northwind-in.example>";
            objEmailSettings.ReplyTo = "Northwind Group <support@northwind.example>";
            objEmailSettings.EnableSSL = Convert.ToBoolean(ConfigurationManager.AppSettings["SMTPEnableSSL"]);
            return objEmailSettings;
        }


        /// <summary>
        /// SendMail_SOLSANIX
        /// </summary>
        /// <param name="objEmailSettings"></param>
        /// <param name="ObjEmailData"></param>
        public static void SendMail_SOLSANIX(SMTPSettings objEmailSettings, EmailData ObjEmailData)
        {
            // Every address is parsed before the try below, as is the port conversion, so a
            // malformed From, To, CC, BCC or ReplyTo value, or non-numeric port text, throws
            // FormatException to the caller instead of reaching the catch.
            MailMessage objMsg = new MailMessage();
            objMsg.From = new MailAddress(objEmailSettings.FromEmailAddress);
            // A null or empty To adds no recipient, so the message then has no To addresses.
            if (!string.IsNullOrEmpty(ObjEmailData.To))
            {
                // Semicolon lists are split with empty entries dropped, so "a;b;" adds two
                // recipients. Without a semicolon, the whole string goes to
                // MailAddressCollection.Add, which also accepts a comma-separated list.
                if (ObjEmailData.To.Contains(';'))
                {
                    foreach (string str in ObjEmailData.To.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        objMsg.To.Add(str);
                    }
                }
                else
                {
                    objMsg.To.Add(ObjEmailData.To);
                }
            }
            // CC and BCC follow the same splitting rules as To.
            if (!string.IsNullOrEmpty(ObjEmailData.CC))
            {
                if (ObjEmailData.CC.Contains(';'))
                {
                    foreach (string str in ObjEmailData.CC.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        objMsg.CC.Add(str);
                    }
                }
                else
                {
                    objMsg.CC.Add(ObjEmailData.CC);
                }
            }
            if (!string.IsNullOrEmpty(ObjEmailData.BCC))
            {
                if (ObjEmailData.BCC.Contains(';'))
                {
                    foreach (string str in ObjEmailData.BCC.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        objMsg.Bcc.Add(str);
                    }
                }
                else
                {
                    objMsg.Bcc.Add(ObjEmailData.BCC);
                }
            }
            // The reply-to address is added with the display name reply-to.
            objMsg.ReplyToList.Add(new MailAddress(objEmailSettings.ReplyTo, "reply-to"));
            objMsg.Subject = ObjEmailData.Subject;
            // The body is HTML, which is why the template helpers HTML-encode every substituted
            // value.
            objMsg.IsBodyHtml = true;
            objMsg.Body = ObjEmailData.MailBody;

            // ServicePointManager.SecurityProtocol is process-wide, so this assignment sets the
            // allowed TLS versions for every later outbound connection in the application,
            // including the gateway request in CheckPGStatus.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            SmtpClient objSmtpClient = new SmtpClient();
            objSmtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            objSmtpClient.EnableSsl = objEmailSettings.EnableSSL;
            objSmtpClient.Host = objEmailSettings.SMTPServer;
            // Convert.ToInt32 maps a null port string to 0 and throws FormatException on
            // non-numeric text.
            objSmtpClient.Port = Convert.ToInt32(objEmailSettings.Port);
            // The credential branch depends on FromEmailAddress, not on Username; every factory
            // above sets a sender, so messages built from them always use explicit credentials.
            if (!string.IsNullOrEmpty(objEmailSettings.FromEmailAddress))
            {
                objSmtpClient.UseDefaultCredentials = false;
                System.Net.NetworkCredential objNetworkCredential = new System.Net.NetworkCredential(objEmailSettings.Username, objEmailSettings.password);
                objSmtpClient.Credentials = objNetworkCredential;
                // Timeout is in milliseconds, so 600000 is ten minutes. It applies only to the
                // synchronous Send and is set only on the credential branch.
                objSmtpClient.Timeout = 600000;
            }
            else
            {
                objSmtpClient.UseDefaultCredentials = true;
            }

            try
            {
                // Send blocks the request thread until the server accepts or rejects the message.
                objSmtpClient.Send(objMsg);
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// SendMail_FLPEMAILOTP
        /// </summary>
        /// <param name="objEmailSettings"></param>
        /// <param name="ObjEmailData"></param>
        public void SendMail_FLPEMAILOTP(SMTPSettings objEmailSettings, EmailData ObjEmailData)
        {



            // The whole build-and-send runs on a new thread, so the caller returns at once. The
            // try wraps the entire body because an unhandled exception on a raw Thread would end
            // the process.
            Thread thr = new Thread(() =>
            {
                try
                {
                MailMessage objMsg = new MailMessage();
                objMsg.From = new MailAddress(objEmailSettings.FromEmailAddress);
                if (!string.IsNullOrEmpty(ObjEmailData.To))
                {
                    if (ObjEmailData.To.Contains(';'))
                    {
                        foreach (string str in ObjEmailData.To.Split(';'))
                        {
                            objMsg.To.Add(str);
                        }
                    }
                    else
                    {
                        objMsg.To.Add(ObjEmailData.To);
                    }
                }
                if (!string.IsNullOrEmpty(ObjEmailData.CC))
                {
                    if (ObjEmailData.CC.Contains(';'))
                    {
                        foreach (string str in ObjEmailData.CC.Split(';'))
                        {
                            objMsg.CC.Add(str);
                        }
                    }
                    else
                    {
                        objMsg.CC.Add(ObjEmailData.CC);
                    }
                }
                if (!string.IsNullOrEmpty(ObjEmailData.BCC))
                {
                    if (ObjEmailData.BCC.Contains(';'))
                    {
                        foreach (string str in ObjEmailData.BCC.Split(';'))
                        {
                            objMsg.Bcc.Add(str);
                        }
                    }
                    else
                    {
                        objMsg.Bcc.Add(ObjEmailData.BCC);
                    }
                }
                objMsg.ReplyToList.Add(new MailAddress(objEmailSettings.ReplyTo, "reply-to"));
                objMsg.Subject = ObjEmailData.Subject;
                objMsg.IsBodyHtml = true;
                objMsg.Body = ObjEmailData.MailBody;

                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                SmtpClient objSmtpClient = new SmtpClient();
                objSmtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                objSmtpClient.EnableSsl = objEmailSettings.EnableSSL;
                objSmtpClient.Host = objEmailSettings.SMTPServer;
                objSmtpClient.Port = Convert.ToInt32(objEmailSettings.Port);
                if (!string.IsNullOrEmpty(objEmailSettings.FromEmailAddress))
                {
                    objSmtpClient.UseDefaultCredentials = false;
                    System.Net.NetworkCredential objNetworkCredential = new System.Net.NetworkCredential(objEmailSettings.Username, objEmailSettings.password);
                    objSmtpClient.Credentials = objNetworkCredential;
                    objSmtpClient.Timeout = 600000;
                }
                else
                {
                    objSmtpClient.UseDefaultCredentials = true;
                }

                    // SendAsync only starts the send, and SmtpClient.Timeout does not apply to it.
                    // The outcome is reported through the SendCompleted event, which would receive
                    // the empty user token.
                    objSmtpClient.SendAsync(objMsg, "");
                }
                catch (Exception)
                {

                }


            });
            // The thread is started but never joined, so no result or exception ever reaches the
            // caller.
            thr.Start();
        }


        /// <summary>
        /// CongratulateSponsorApp
        /// </summary>
        /// <param name="FBONo"></param>
        /// <param name="SponFname"></param>
        /// <param name="SponLname"></param>
        /// <param name="DistFname"></param>
        /// <param name="DistLname"></param>
        /// <param name="Address1"></param>
        /// <param name="Statename"></param>
        /// <param name="Cityname"></param>
        /// <param name="CountryName"></param>
        /// <param name="Mobile1"></param>
        /// <param name="Mobile2"></param>
        /// <param name="PinCode"></param>
        /// <param name="Email"></param>
        /// <param name="SponEmail"></param>
        [AccessTokenAuthorization(true)]
        public IHttpActionResult CongratulateSponsorApp(string FBONo, string SponFname, string SponLname, string DistFname, string DistLname, string Address1, string Statename, string Cityname, string CountryName, string Mobile1, string Mobile2, string PinCode, string Email, string SponEmail)
        {
            // Renders CongratulateSponsorAppEmail with thirteen caller values and mails it to
            // SponEmail; loading and substitution work as in DynamicOTPSending.
            string MailBody = "";
            var xDoc = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
            var templates = from template in xDoc.Descendants("EmailTemplates").Descendants("CongratulateSponsorAppEmail") select template;

            var cdataNodes = xDoc.DescendantNodes().OfType<XCData>();
            foreach (XCData theCData in cdataNodes)
            {
                if (theCData.ToString() == "<![CDATA[@FBONo]]>")
                {
                    // WebUtility.HtmlEncode returns null for null input, and the ?? "" keeps a
                    // null from being assigned to XCData.Value, so an omitted argument renders as
                    // blank.
                    theCData.Value = WebUtility.HtmlEncode(FBONo) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@SponFname]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(SponFname) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@SponLname]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(SponLname) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@DistFname]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(DistFname) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@DistLname]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(DistLname) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@Address1]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Address1) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@Statename]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Statename) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@Cityname]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Cityname) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@CountryName]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(CountryName) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@Mobile1]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Mobile1) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@Mobile2]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Mobile2) ?? "";
                }
                if (theCData.ToString() == "<![CDATA[@PinCode]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(PinCode) ?? "";
                }
                // The Email argument only appears in the body; the mail itself goes to SponEmail.
                if (theCData.ToString() == "<![CDATA[@Email]]>")
                {
                    theCData.Value = WebUtility.HtmlEncode(Email) ?? "";
                }
            }
            foreach (XElement template in templates)
            {
                MailBody = (string)template.Element("description");
            }
            EmailData objEmailData = new EmailData();
            objEmailData.To = SponEmail;
            objEmailData.Subject = "CONGRATULATE SPONSOR – APP (ONLINE JOINING)";
            objEmailData.MailBody = MailBody;
            // Uses the sender from SetSMTPAloeSettingsOnlyForRegi, and the send is synchronous, as
            // in the other template helpers.
            SMTPSettings objEmailSettings = SetSMTPAloeSettingsOnlyForRegi();
            SendMail_SOLSANIX(objEmailSettings, objEmailData);
            return Ok(MailBody);
        }



    }


}
