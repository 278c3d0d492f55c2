using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Paytm;
using System.Configuration;
using System.Text;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using SyneLin.Models;
using SSDal;
using System.Xml.Linq;
using System.IO;
using System.Web.Hosting;
using SyneLin.Helpers;
using Newtonsoft.Json.Linq;

namespace SyneLin.Controllers
{
    /// <summary>
    /// Web API creates a new controller instance for each request by default, so the instance
    /// fields below start fresh for every callback and are never shared between two payments.
    /// </summary>
    [RoutePrefix("api/PaymentGateway")]
    public class PaymentGatewayController : ApiController
    {
        /// <summary>
        /// Supplies the token helpers used only by the BillDesk paths. These are the signature
        /// check and Base64 decoding of incoming tokens, plus the serializer, Base64 encoder and
        /// hash routine that Encode uses to build outgoing tokens.
        /// </summary>
        private readonly CommonUtility _commonUtility;
        /// <summary>
        /// Read once in the constructor from the Environment app setting and passed as the first
        /// argument of every data-layer call: transaction logs, wallet logs and SMS sends all
        /// target the environment named there.
        /// </summary>
        public string GetEnvironment { get; set; }

        /// <summary>
        /// These values are forwarded into every transaction-log call, but no method in this
        /// controller assigns them, so each one arrives as an empty string. merchant_param3 is
        /// declared but not passed: the log calls put orderId in its position.
        /// </summary>
        string card_name = string.Empty, status_code = string.Empty, billing_email = string.Empty,
           merchant_param1 = string.Empty, merchant_param2 = string.Empty, merchant_param3 = string.Empty,
           merchant_param4 = string.Empty, merchant_param5 = string.Empty, mer_amount = string.Empty,
           discount_value = string.Empty;

        /// <summary>
        /// Requires the Environment app setting to exist. If it is missing, the indexer yields null
        /// and ToString throws, so the controller cannot be built and every route fails before its
        /// action runs.
        /// </summary>
        public PaymentGatewayController()
        {
           GetEnvironment = ConfigurationManager.AppSettings["Environment"].ToString();
           // One CommonUtility per controller instance, used by ReturnResponseBilldesk, the two
           // mobile BillDesk handlers and Encode.
           _commonUtility = new CommonUtility();
        }
        
        /// <summary>
        /// Encrypts or decrypts data.value through AESEncrytDecry, depending on data.action. The
        /// access-token filter on this action must pass first.
        /// </summary>
        [HttpPost]
        [Route("EncDecValue")]
        [SyneLin.Filters.AccessTokenAuthorization(true)]
        public string EncDecValue(EncDec_input data)
        {
            string UpdatedEncDec_Value = "";
            // The comparison is exact and case-sensitive, so only the spellings Decript and
            // Encript do anything. Any other action, or a differently cased one, falls through and
            // returns an empty string.
            if (data.action == "Decript")
            {
                UpdatedEncDec_Value = AESEncrytDecry.Decrypt(data.value);
            }
            else if (data.action == "Encript")
            {
                UpdatedEncDec_Value = AESEncrytDecry.Encrypt(data.value);
            }

            return UpdatedEncDec_Value;
        }

        /// <summary>
        /// Complete Return data of the payment gateway reached here.
        /// </summary>
        [HttpPost]
        [Route("ReturnResponsePAYTM")]
        public IHttpActionResult ReturnResponsePAYTM()
        {
            // Handles the browser form post that Paytm sends after a web payment. It reads the
            // posted fields, verifies the checksum, logs the outcome, sends mails on success and
            // answers with a redirect to PayMentStatus, with Msg and Status in the query string.
            string Message = "";

            // A default CancellationToken can never be cancelled, so the form read below always
            // runs to completion.
            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            // The page name is added by plain string concatenation, so the configured base must
            // already end with a path separator. A missing setting makes ToString throw before the
            // form is read.
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();
            string redirectURL = RedirectUrl + "PayMentStatus";
            // Reading .Result blocks the request thread until the whole body has been parsed as
            // form data. A body that cannot be parsed surfaces here as an AggregateException,
            // which nothing in this method catches.
            var task = Request.Content.ReadAsFormDataAsync(cancellationToken);
            // An empty form skips all verification and logging. The method then falls through to a
            // redirect to the bare PayMentStatus page with no query string.
            int count = task.Result.Count;
            if (count > 0)
            {
                // Each field falls back to an empty string when absent, so none of these log
                // arguments is ever null.
                string orderId = task.Result["ORDERID"] == null ? "" : task.Result["ORDERID"];
                string mId = task.Result["MID"] == null ? "" : task.Result["MID"];
                string txnId = task.Result["TXNID"] == null ? "" : task.Result["TXNID"];
                string amount = task.Result["TXNAMOUNT"] == null ? "" : task.Result["TXNAMOUNT"];
                string paymentmode = task.Result["PAYMENTMODE"] == null ? "" : task.Result["PAYMENTMODE"];
                string currency = task.Result["CURRENCY"] == null ? "" : task.Result["CURRENCY"];
                string txnDate = task.Result["TXNDATE"] == null ? "" : task.Result["TXNDATE"];
                string status = task.Result["STATUS"] == null ? "" : task.Result["STATUS"];
                string respcode = task.Result["RESPCODE"] == null ? "" : task.Result["RESPCODE"];
                string respmsg = task.Result["RESPMSG"] == null ? "" : task.Result["RESPMSG"];
                string gatewayname = task.Result["GATEWAYNAME"] == null ? "" : task.Result["GATEWAYNAME"];
                string banktxnid = task.Result["BANKTXNID"] == null ? "" : task.Result["BANKTXNID"];
                string bankname = task.Result["BANKNAME"] == null ? "" : task.Result["BANKNAME"];
                string checksum = task.Result["CHECKSUMHASH"] == null ? "" : task.Result["CHECKSUMHASH"];
                //Set here the key in the avariable
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // The merchant key from configuration is the shared secret for checksum
                // verification. A missing key setting throws here, before anything is logged.
                string merchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
                string paytmChecksum = "";
                // The checksum covers every posted field except CHECKSUMHASH itself, with keys and
                // values trimmed. If two keys become equal after trimming, Dictionary.Add throws,
                // and nothing here catches it.
                foreach (string key in task.Result.Keys)
                {
                    if (key.Equals("CHECKSUMHASH"))
                    {
                        // This holds the same hash as the checksum variable above. This copy is
                        // the one handed to verification, and the other is the one written to the
                        // log.
                        paytmChecksum = task.Result[key];
                    }
                    else
                    {
                        // NameValueCollection returns a key that was posted more than once as a
                        // single comma-joined value, and that joined text is what goes into the
                        // verification.
                        parameters.Add(key.Trim(), task.Result[key].Trim());
                    }
                }
                // verifySignature from the Paytm library checks the posted hash against the
                // parameters and the merchant key. A false result sends the request to the
                // mismatch branch at the end, which logs the attempt as PENDING.
                bool isValidChecksum = Checksum.verifySignature(parameters, merchantKey, paytmChecksum);
                if (isValidChecksum)
                {
                    // Here for Transaction Success transaction and validated by the Payment gateway after complete transactions.
                    if (status == "TXN_SUCCESS")
                    {
                        DataSet NewPrdOrder_ds = new DataSet();
                        // PGTransLogWithEmail records the transaction and returns the order
                        // details that the rest of this branch reads. Table 0 row 0 holds Msg,
                        // Status, POS, FBOName, OrderNo, FBONo, Address, Email, WalAmt and related
                        // columns, table 1 row 0 holds ProductTypeName, and table 2 holds one row
                        // per invoice. The form's ToString text is stored as the raw gateway
                        // response.
                        NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.PGTransLogWithEmail(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                        // The two nested try blocks have separate jobs. The outer one guards
                        // reading Msg and Status from table 0 and turns a missing row or column
                        // into a FAILED redirect. The inner one swallows every email error, so
                        // mail problems never change where the user is sent.
                        try
                        {
                            // The redirect is completed before any email work starts, so later
                            // mail failures leave Msg and Status exactly as the data layer
                            // returned them.
                            redirectURL = redirectURL + "?Msg=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]) + "&Status=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                            // To send email for the Order Placed
                            try
                            {
                                // The two comparisons together admit any POS of zero or more. A
                                // negative POS skips the order email, but the wallet-usage check
                                // below still runs.
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                {
                                    string EmailBody = "";
                                    // The template file is loaded from disk again for each mail,
                                    // and all replacements happen on this in-memory copy. The
                                    // shown code never saves it, so the file keeps its
                                    // placeholders and concurrent requests do not see each other's
                                    // values.
                                    XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> emailxml = null;

                                    //Event Receipt
                                    if (Convert.ToString(NewPrdOrder_ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                    {
                                        // The query is deferred. It runs in the foreach near the
                                        // end, after the placeholder values have been written, so
                                        // the description it reads already contains the filled-in
                                        // text.
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                                   select template;
                                        // Every CDATA node in the whole file is scanned, not just
                                        // the nodes inside the chosen template, so matching
                                        // placeholders in other templates are overwritten as well.
                                        // Only the selected template's description is read
                                        // afterwards.
                                        IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink = string.Empty;
                                        string strInvNos = string.Empty;

                                        // strInvLink and strInvNos are cleared for every node, so
                                        // the invoice text is rebuilt from scratch whenever a
                                        // @ReceiptNo node is reached.
                                        foreach (XCData property in nodeproperty)
                                        {
                                            strInvLink = string.Empty;
                                            strInvNos = string.Empty;
                                            // A node matches only when its whole serialized form,
                                            // CDATA markers included, equals the placeholder.
                                            // CDATA that mixes a placeholder with other text, or
                                            // adds spaces around it, is left untouched.
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            // The receipt shows BillAmount in whatever text form
                                            // Convert.ToString gives the stored value. The 0.00
                                            // formatting used for wallet amounts is not applied
                                            // here.
                                            if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["BillAmount"]); }
                                            if (property.ToString() == "<![CDATA[@ReceiptNo]]>")
                                            {
                                                // Each invoice row becomes an HTML anchor whose href
                                                // is InvUrl and whose text is InvNo, followed by a
                                                // comma and a space.
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos = strInvNos + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                // This cuts the trailing comma and space. With
                                                // invoices A1 and A2, the text ending in "A2</a>, "
                                                // is trimmed to end at "A2</a>". With no invoice
                                                // rows the string is empty, Length - 2 is negative
                                                // and Substring throws. The inner catch swallows
                                                // that, so no order mail goes out.
                                                strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                                property.Value = strInvNos;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Free-gift eligibility takes priority over the pickup
                                        // choice. A flag of 1 selects FreeGiftEmail whatever POS
                                        // holds; otherwise POS above zero selects CounterEmail and
                                        // POS of zero selects NonCounterEmail.
                                        if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("FreeGiftEmail")
                                                       select template;
                                        }
                                        else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                       select template;
                                        }
                                        else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                       select template;
                                        }

                                        // This is the same whole-document CDATA pass as in the
                                        // event branch, but with the order-mail placeholders:
                                        // name, order number, member number, address, invoice list
                                        // and invoice links.
                                        IEnumerable<XCData> nodeproperty2 = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink2 = string.Empty;
                                        string strInvNos2 = string.Empty;
                                        foreach (XCData property in nodeproperty2)
                                        {
                                            strInvLink2 = string.Empty;
                                            strInvNos2 = string.Empty;
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]); }
                                            // @FBOID is filled from the FBONo column, so the
                                            // placeholder name and the column name differ.
                                            if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                            if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                            // @FBOOrderElgCC is filled only when the free-product
                                            // flag is 1. Otherwise the node keeps its placeholder
                                            // text, which shows only if the chosen template
                                            // contains that node.
                                            if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1 && property.ToString() == "<![CDATA[@FBOOrderElgCC]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOOrderElgCC"]); }
                                            // @InvNos gets a plain list such as "A1, A2", while
                                            // @InvLink gets the same invoices as anchors. Both use
                                            // the same trailing-separator trim and fail the same
                                            // way when table 2 is empty.
                                            if (property.ToString() == "<![CDATA[@InvNos]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos2 = strInvNos2 + Convert.ToString(dr["InvNo"]) + ", ";
                                                }
                                                strInvNos2 = strInvNos2.Substring(0, strInvNos2.Length - 2);
                                                property.Value = strInvNos2;
                                            }
                                            // A node that the @InvNos block above has just filled
                                            // no longer serializes as a placeholder, so each node
                                            // matches at most one check per pass and is never
                                            // overwritten twice.
                                            if (property.ToString() == "<![CDATA[@InvLink]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvLink2 = strInvLink2 + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                strInvLink2 = strInvLink2.Substring(0, strInvLink2.Length - 2);
                                                property.Value = strInvLink2;
                                            }
                                        }
                                    }

                                    // When several elements share the template name, the last
                                    // one's description wins. A missing description element casts
                                    // to null, which then becomes the mail body.
                                    foreach (var template in emailxml)
                                    {
                                        EmailBody = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData md = new EmailData();
                                    // The recipient is the Email column of row 0. The subject
                                    // follows the same POS rule as the template choice.
                                    md.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);

                                    // POS above zero puts counter pickup in the subject and zero
                                    // puts home delivery. A negative POS cannot reach this point
                                    // because of the outer check, so Subject is always set here.
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                    }
                                    md.MailBody = EmailBody;

                                    // Order mails use the SMTP settings built by
                                    // SetSMTPAloeSettings. The wallet mail below uses
                                    // SetSMTPWalSettings, so the two kinds of mail can go out
                                    // through different accounts with the same CommonController
                                    // send method.
                                    SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, md);
                                }

                                // Email for wallet utilised
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                                {
                                    string EmailBody1 = "";
                                    // A second fresh load is needed because the first copy already
                                    // had its CDATA placeholders overwritten with order values.
                                    XDocument xDoc2 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    // The deferred query is enumerated only after the replacement
                                    // loop, so it reads the WalletUsage description with the
                                    // values already filled in.
                                    IEnumerable<XElement> partnerxml = from template in xDoc2.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                                       select template;
                                    IEnumerable<XCData> propertynode = xDoc2.DescendantNodes().OfType<XCData>();

                                    string strInvNos = string.Empty;
                                    foreach (XCData property in propertynode)
                                    {
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        // Formatting and then parsing gives a two-place amount. A
                                        // stored 12.5 is formatted as "12.50" and parsed to the
                                        // decimal 12.50, and because decimal keeps its scale,
                                        // ToString yields "12.50". A null column value formats as
                                        // an empty string and Convert.ToDecimal then throws.
                                        if (property.ToString() == "<![CDATA[@WalAmt]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@NewWalletBalance]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString(); }
                                        // @OTP is copied from the row's OTP column as stored.
                                        if (property.ToString() == "<![CDATA[@OTP]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OTP"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        if (property.ToString() == "<![CDATA[@InvNos]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                // Unlike the order mail, the wallet mail lists
                                                // invoice numbers as plain text without links. The
                                                // same empty-table rule applies: with no rows,
                                                // Substring throws and the mail is skipped.
                                                strInvNos = strInvNos + Convert.ToString(dr["InvNo"]) + ", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos;
                                        }
                                    }

                                    foreach (var template in partnerxml)
                                    {
                                        EmailBody1 = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData mw = new EmailData();
                                    // The wallet mail goes to the same Email address as the order
                                    // mail, under a fixed subject.
                                    mw.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    mw.Subject = "Your SOLSANIX Wallet has been utilized";
                                    mw.MailBody = EmailBody1;

                                    // Wallet mails use the settings from SetSMTPWalSettings rather
                                    // than the order-mail settings.
                                    SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, mw);
                                }
                            }
                            catch
                            {

                            }
                        }
                        catch (Exception E)
                        {
                            // Reached when table 0 has no row or lacks Msg or Status. The query
                            // then starts with Status=FAILED and carries the exception message,
                            // unencoded, as Msg.
                            redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                        }
                    }
                    else
                    {
                        // Statuses other than TXN_SUCCESS are logged through PGTransLog. It
                        // returns a list of PGProcessOrderResult rather than a DataSet, and this
                        // branch sends no mail.
                        List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                        orderresult = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                        if (status == "TXN_FAILURE")
                        {
                            Message = respmsg;
                        }
                        else
                        {
                            Message = respmsg;
                        }
                        try
                        {
                            // Only the first result is read. If the list is empty, the catch adds
                            // the exception message and inner exception straight after the
                            // question mark, without a parameter name.
                            redirectURL = redirectURL + "?Msg=" + orderresult[0].Msg + "&Status=" + orderresult[0].Status;
                        }
                        catch (Exception E)
                        {
                            redirectURL = redirectURL + "?" + E.Message + E.InnerException;
                        }
                    }
                }
                else
                {
                    // A checksum mismatch still records the attempt, with STATUS forced to PENDING
                    // and the reason column set to CheckSum Mismatched. The return value is
                    // ignored, and the user gets a fixed FAILED redirect that does not depend on
                    // the data layer.
                    SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   "PENDING", "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), "CheckSum Mismatched", billing_email, discount_value, mer_amount);
                    redirectURL += "?Status=" + "FAILED" + "&Msg=" + "Invalid Request Data";
                }
            }
            // new Uri throws a UriFormatException if the built text is not an absolute URI, for
            // example when the configured base is relative.
            Uri uri = new Uri(redirectURL);
            return Redirect(uri);

        }
        
        [HttpPost]
        [Route("MobReturnResponsePAYTM")]
        public IHttpActionResult MobReturnResponsePAYTM()
        {
            // Follows the same Paytm form-post flow as ReturnResponsePAYTM, with two differences.
            // The redirect goes to PGOrderResponse.aspx under the RootURL of AtomFields_Staging or
            // AtomFields_Live, chosen by PGWConnectionType. The non-event template choice has no
            // free-gift case.
            string Message = "";

            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();
            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
            string AtomRootURL = string.Empty;
            // PGWConnectionType must be exactly Staging or Live. Any other value leaves
            // AtomRootURL empty, so the target becomes the relative text PGOrderResponse.aspx,
            // which new Uri at the end rejects with an exception.
            if (PGWconnectionType == "Staging")
            {
                AtomFields_Staging objatom = new AtomFields_Staging();
                AtomRootURL = objatom.RootURL;
            }
            else if (PGWconnectionType == "Live")
            {
                AtomFields_Live objatom = new AtomFields_Live();
                AtomRootURL = objatom.RootURL;
            }
            // The page name is added directly to RootURL, so RootURL must end with a path
            // separator for the result to be a valid address.
            string redirectURL = AtomRootURL + "PGOrderResponse.aspx";
            // The form is read synchronously through .Result, exactly as in the web handler. An
            // empty form skips all processing and redirects to the bare page.
            var task = Request.Content.ReadAsFormDataAsync(cancellationToken);
            int count = task.Result.Count;
            if (count > 0)
            {
                // Every expected field falls back to an empty string, so the log arguments below
                // are never null.
                string orderId = task.Result["ORDERID"] == null ? "" : task.Result["ORDERID"];
                string mId = task.Result["MID"] == null ? "" : task.Result["MID"];
                string txnId = task.Result["TXNID"] == null ? "" : task.Result["TXNID"];
                string amount = task.Result["TXNAMOUNT"] == null ? "" : task.Result["TXNAMOUNT"];
                string paymentmode = task.Result["PAYMENTMODE"] == null ? "" : task.Result["PAYMENTMODE"];
                string currency = task.Result["CURRENCY"] == null ? "" : task.Result["CURRENCY"];
                string txnDate = task.Result["TXNDATE"] == null ? "" : task.Result["TXNDATE"];
                string status = task.Result["STATUS"] == null ? "" : task.Result["STATUS"];
                string respcode = task.Result["RESPCODE"] == null ? "" : task.Result["RESPCODE"];
                string respmsg = task.Result["RESPMSG"] == null ? "" : task.Result["RESPMSG"];
                string gatewayname = task.Result["GATEWAYNAME"] == null ? "" : task.Result["GATEWAYNAME"];
                string banktxnid = task.Result["BANKTXNID"] == null ? "" : task.Result["BANKTXNID"];
                string bankname = task.Result["BANKNAME"] == null ? "" : task.Result["BANKNAME"];
                string checksum = task.Result["CHECKSUMHASH"] == null ? "" : task.Result["CHECKSUMHASH"];
                //Set here the key in the avariable
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                string merchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
                string paytmChecksum = "";
                // The checksum input is built the same way as in ReturnResponsePAYTM: every field
                // except CHECKSUMHASH, trimmed. Keys that collide after trimming make
                // Dictionary.Add throw.
                foreach (string key in task.Result.Keys)
                {
                    if (key.Equals("CHECKSUMHASH"))
                    {
                        paytmChecksum = task.Result[key];
                    }
                    else
                    {
                        parameters.Add(key.Trim(), task.Result[key].Trim());
                    }
                }
                // A valid signature is required before any success handling. A mismatch goes to
                // the PENDING log at the end of the method.
                bool isValidChecksum = Checksum.verifySignature(parameters, merchantKey, paytmChecksum);
                if (isValidChecksum)
                {
                    // Here for Transaction Success transaction and validated by the Payment gateway after complete transactions.
                    if (status == "TXN_SUCCESS")
                    {
                        DataSet NewPrdOrder_ds = new DataSet();
                        // The log call uses the same argument layout as the web handler, including
                        // the form's ToString text as the stored raw response.
                        NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.PGTransLogWithEmail(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                        try
                        {
                            // Msg and Status from row 0 are added to the redirect before any mail
                            // work, so email failures cannot change them.
                            redirectURL = redirectURL + "?Msg=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]) + "&Status=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                            // To send email for the Order Placed
                            try
                            {
                                // Admits any POS of zero or more. A negative POS skips the order
                                // mail, but the wallet-usage mail is still checked below.
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                {
                                    string EmailBody = "";
                                    // The template file is reloaded from disk, and placeholders
                                    // are replaced only in this in-memory copy.
                                    XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> emailxml = null;

                                    //Event Receipt
                                    if (Convert.ToString(NewPrdOrder_ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                    {
                                        // This query is deferred until the foreach after the
                                        // replacements, so it picks up the filled-in receipt text.
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                                   select template;
                                        // Every CDATA node in the file is visited, and a node is
                                        // replaced only when its serialized form equals the
                                        // placeholder exactly.
                                        IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink = string.Empty;
                                        string strInvNos = string.Empty;

                                        foreach (XCData property in nodeproperty)
                                        {
                                            strInvLink = string.Empty;
                                            strInvNos = string.Empty;
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["BillAmount"]); }
                                            // @ReceiptNo becomes a comma-separated list of invoice
                                            // links. With an empty invoice table the trim throws,
                                            // and the silent catch drops the mail.
                                            if (property.ToString() == "<![CDATA[@ReceiptNo]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos = strInvNos + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                                property.Value = strInvNos;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This handler has no FreeGiftEmail branch: the template
                                        // depends on POS alone, and @FBOOrderElgCC is never filled
                                        // here. A free-gift-eligible order therefore gets the
                                        // counter or home-delivery mail.
                                        if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                       select template;
                                        }
                                        else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                       select template;
                                        }

                                        // This is the same whole-file placeholder pass as the web
                                        // handler's order mail, minus the free-gift field.
                                        IEnumerable<XCData> nodeproperty2 = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink2 = string.Empty;
                                        string strInvNos2 = string.Empty;
                                        foreach (XCData property in nodeproperty2)
                                        {
                                            strInvLink2 = string.Empty;
                                            strInvNos2 = string.Empty;
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]); }
                                            if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                            if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                            // Invoice numbers are joined as "A1, A2, " and the
                                            // trailing two characters are cut, leaving "A1, A2".
                                            // No invoice rows means a negative Substring length
                                            // and no mail.
                                            if (property.ToString() == "<![CDATA[@InvNos]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos2 = strInvNos2 + Convert.ToString(dr["InvNo"]) + ", ";
                                                }
                                                strInvNos2 = strInvNos2.Substring(0, strInvNos2.Length - 2);
                                                property.Value = strInvNos2;
                                            }
                                            // @InvLink gets the same invoices wrapped in anchors
                                            // that point at each InvUrl.
                                            if (property.ToString() == "<![CDATA[@InvLink]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvLink2 = strInvLink2 + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                strInvLink2 = strInvLink2.Substring(0, strInvLink2.Length - 2);
                                                property.Value = strInvLink2;
                                            }
                                        }
                                    }

                                    // If several elements match, the last description wins. The
                                    // result is the mail body, possibly null if the element is
                                    // missing.
                                    foreach (var template in emailxml)
                                    {
                                        EmailBody = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData md = new EmailData();
                                    md.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    // The subject says counter pickup for POS above zero and home
                                    // delivery for zero, mirroring the template choice.
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                    }
                                    md.MailBody = EmailBody;

                                    // The order mail is sent with the settings from
                                    // SetSMTPAloeSettings.
                                    SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, md);
                                }

                                // Email for wallet utilised
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                                {
                                    string EmailBody1 = "";
                                    // Loaded again because the order-mail copy has already had its
                                    // placeholders replaced.
                                    XDocument xDoc2 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> partnerxml = from template in xDoc2.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                                       select template;
                                    IEnumerable<XCData> propertynode = xDoc2.DescendantNodes().OfType<XCData>();

                                    string strInvNos = string.Empty;
                                    foreach (XCData property in propertynode)
                                    {
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        // Format, parse and print normalises the amount to two
                                        // decimals: 7.5 becomes "7.50" and stays "7.50" after the
                                        // decimal round trip.
                                        if (property.ToString() == "<![CDATA[@WalAmt]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@NewWalletBalance]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@OTP]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OTP"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        if (property.ToString() == "<![CDATA[@InvNos]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                // Plain invoice numbers, with the trailing separator
                                                // cut as in the order mail.
                                                strInvNos = strInvNos + Convert.ToString(dr["InvNo"]) + ", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos;
                                        }
                                    }

                                    foreach (var template in partnerxml)
                                    {
                                        EmailBody1 = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData mw = new EmailData();
                                    mw.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    mw.Subject = "Your SOLSANIX Wallet has been utilized";
                                    mw.MailBody = EmailBody1;

                                    // Wallet mails use the SetSMTPWalSettings account.
                                    SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, mw);
                                }
                            }
                            catch
                            {

                            }
                        }
                        catch (Exception E)
                        {
                            // A missing row or column in table 0 turns into Status=FAILED, with
                            // the exception message as Msg.
                            redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                        }
                    }
                    else
                    {
                        List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                        // Non-success statuses are logged through PGTransLog without any mail.
                        orderresult = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                        if (status == "TXN_FAILURE")
                        {
                            Message = respmsg;
                        }
                        else
                        {
                            Message = respmsg;
                        }
                        try
                        {
                            // The first PGProcessOrderResult supplies Msg and Status. An empty
                            // list puts the exception text straight after the question mark.
                            redirectURL = redirectURL + "?Msg=" + orderresult[0].Msg + "&Status=" + orderresult[0].Status;
                        }
                        catch (Exception E)
                        {
                            redirectURL = redirectURL + "?" + E.Message + E.InnerException;
                        }
                    }
                }
                else
                {
                    // On a checksum mismatch the attempt is still logged, as PENDING with the
                    // reason CheckSum Mismatched, and the redirect reports Invalid Request Data
                    // regardless of what the log returns.
                    SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   "PENDING", "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   task.Result.ToString(), "CheckSum Mismatched", billing_email, discount_value, mer_amount);
                    redirectURL += "?Status=" + "FAILED" + "&Msg=" + "Invalid Request Data";
                }
            }

            // new Uri requires an absolute address, which in turn requires PGWConnectionType to
            // have matched Staging or Live.
            Uri uri = new Uri(redirectURL);
            return Redirect(uri);
        }
        
        [HttpPost]
        [Route("CRReturnResponsePAYTM")]
        public IHttpActionResult CRReturnResponsePAYTM()
        {
            // Paytm form-post callback for stockist-side payments. Unlike the shop handlers, it
            // logs through StoresService, handles a checksum mismatch by downgrading the status to
            // PENDING and carrying on, and picks the landing page from the OrderType the log
            // returns.
            string Message = "";
            // redirectToURL stays empty when the form has no fields, and new Uri then throws on
            // the empty text, so an empty post ends in an error response rather than a redirect.
            string redirectToURL = "";

            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            // This is the base for every landing page below; each page path is added directly to
            // it.
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();
            // The form is read synchronously with a token that cannot be cancelled.
            var task = Request.Content.ReadAsFormDataAsync(cancellationToken);
            int count = task.Result.Count;
            if (count > 0)
            {
                string orderId = task.Result["ORDERID"] == null ? "" : task.Result["ORDERID"];
                string mId = task.Result["MID"] == null ? "" : task.Result["MID"];
                string txnId = task.Result["TXNID"] == null ? "" : task.Result["TXNID"];
                string amount = task.Result["TXNAMOUNT"] == null ? "" : task.Result["TXNAMOUNT"];
                string paymentmode = task.Result["PAYMENTMODE"] == null ? "" : task.Result["PAYMENTMODE"];
                string currency = task.Result["CURRENCY"] == null ? "" : task.Result["CURRENCY"];
                string txnDate = task.Result["TXNDATE"] == null ? "" : task.Result["TXNDATE"];
                string status = task.Result["STATUS"] == null ? "" : task.Result["STATUS"];
                string respcode = task.Result["RESPCODE"] == null ? "" : task.Result["RESPCODE"];
                string respmsg = task.Result["RESPMSG"] == null ? "" : task.Result["RESPMSG"];
                string gatewayname = task.Result["GATEWAYNAME"] == null ? "" : task.Result["GATEWAYNAME"];
                string banktxnid = task.Result["BANKTXNID"] == null ? "" : task.Result["BANKTXNID"];
                string bankname = task.Result["BANKNAME"] == null ? "" : task.Result["BANKNAME"];
                string checksum = task.Result["CHECKSUMHASH"] == null ? "" : task.Result["CHECKSUMHASH"];
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Every field except CHECKSUMHASH is trimmed into the checksum input. If two keys
                // collide after trimming, Add throws.
                foreach (string key in task.Result.Keys)
                {
                    if (!key.Equals("CHECKSUMHASH"))
                        parameters.Add(key.Trim(), task.Result[key].Trim());
                }
                // Here the hash read into checksum is the value verified. On a mismatch, status
                // and respmsg are overwritten, so the rest of the method treats the payment as
                // unsuccessful and logs it with the reason CheckSum Mismatched.
                if (!Checksum.verifySignature(parameters, ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString(), checksum))
                {
                    status = "PENDING";
                    respmsg = "CheckSum Mismatched";
                }

                // Both branches make the same StoresService.PGTransLog call and pick the landing
                // page the same way. They differ only in the query string, which carries the real
                // OrderType and BillID on success and zeros otherwise.
                if (status == "TXN_SUCCESS")
                {
                    List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                    // orderresult[0] is read outside any try, so an empty result list throws and
                    // the request fails without a redirect.
                    orderresult = SSDal.SSDal.Instance.StoresService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                               task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                    // OrderType selects the landing page by its text form. 1 gives
                    // superstockists/EWalletRequest, 2 gives stockist/EWalletRequest, 3 gives
                    // stockist/SecurityDepositRequest, and any other value gives stockist/login.
                    if(orderresult[0].OrderType.ToString() == "1")
                    {
                        redirectToURL = RedirectUrl + "superstockists/EWalletRequest";
                    }
                    else if (orderresult[0].OrderType.ToString() == "2")
                    {
                        redirectToURL = RedirectUrl + "stockist/EWalletRequest";
                    }
                    else if (orderresult[0].OrderType.ToString() == "3")
                    {
                        redirectToURL = RedirectUrl + "stockist/SecurityDepositRequest";
                    }
                    else
                    {
                        redirectToURL = RedirectUrl + "stockist/login";
                    }
                    // For example, OrderType 2 with BillID 57 yields base +
                    // stockist/EWalletRequest?OrderType=2&Msg=...&Status=...&BillID=57, where Msg
                    // and Status are the log result's values.
                    redirectToURL = redirectToURL + "?OrderType=" + orderresult[0].OrderType.ToString() + "&Msg=" + orderresult[0].Msg + "&Status=" + orderresult[0].Status + "&BillID=" + orderresult[0].BillID.ToString();
                }
                else
                {
                    List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                    // Failed, pending and mismatched payments are recorded through the same stores
                    // log. The returned OrderType still chooses the landing page.
                    orderresult = SSDal.SSDal.Instance.StoresService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                               task.Result.ToString(), respmsg, billing_email, discount_value, mer_amount);
                    if (orderresult[0].OrderType.ToString() == "1")
                    {
                        redirectToURL = RedirectUrl + "superstockists/EWalletRequest";
                    }
                    else if (orderresult[0].OrderType.ToString() == "2")
                    {
                        redirectToURL = RedirectUrl + "stockist/EWalletRequest";
                    }
                    else if (orderresult[0].OrderType.ToString() == "3")
                    {
                        redirectToURL = RedirectUrl + "stockist/SecurityDepositRequest";
                    }
                    else
                    {
                        redirectToURL = RedirectUrl + "stockist/login";
                    }
                    if (status == "TXN_FAILURE")
                    {
                        Message = respmsg;
                    }
                    else
                    {
                        Message = respmsg;
                    }
                    try
                    {
                        // On the failure path the query reports OrderType=0 and BillID=0, and uses
                        // the gateway's RESPMSG, or CheckSum Mismatched, as Msg. Status still
                        // comes from the log result.
                        redirectToURL = redirectToURL + "?OrderType=" + "0" + "&Msg=" + Message + "&Status=" + orderresult[0].Status + "&BillID=" + "0";
                    }
                    catch (Exception E)
                    {
                        redirectToURL = redirectToURL + "?" + E.Message + E.InnerException;
                    }
                }
            }

            // The landing page chosen above becomes the redirect target. It must be an absolute
            // URI for new Uri to accept it.
            Uri uri = new Uri(redirectToURL);
            return Redirect(uri);
        }

        /// <summary>
        /// Converts bytes to upper-case hexadecimal with two digits per byte. For example, {0x0A,
        /// 0xFF} gives "0AFF" and an empty array gives an empty string, while a null array throws
        /// at byData.Length.
        /// </summary>
        public static string byteToHexString(byte[] byData)
        {
            // Capacity is set to exactly two characters per byte, which is the final length, so
            // the builder never grows.
            StringBuilder sb = new StringBuilder(byData.Length * 2);
            for (int i = 0; i < byData.Length; i++)
            {
                // Masking with 0xff keeps the value in the range 0 to 255, which a byte already
                // satisfies.
                int v = byData[i] & 0xff;

                // The X format drops leading zeros, so values below 16 get an explicit '0' to keep
                // each byte at two digits. Without it, 0x0A would become "A" and "0AFF" would
                // shrink to "AFF".
                if (v < 16)
                    sb.Append('0');

                sb.Append(v.ToString("X"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Mobile Paytm callback that receives the gateway fields as a JSON body and returns Msg
        /// and Status instead of redirecting. The final status comes from Paytm's order-status API
        /// through ToVerifyTransactionResponse. The checksum is still verified over the fields the
        /// app posted, including the app's own STATUS.
        /// </summary>
        [HttpPost]
        [Route("MobReturnResponsePAYTMUPDATE")]
        public PaymentPGWResponseOP MobReturnResponsePAYTMUPDATE(PaymentPGWResponse resp)
        {
            // call API and get data
            string statusResponse = ToVerifyTransactionResponse(resp.ORDERID);
            // The reply is parsed as a dynamic JObject, and the status is read from
            // body.resultInfo.resultStatus at run time. JObject.Parse throws on an empty or
            // non-JSON reply, before anything is logged.
            dynamic orderStatus = JObject.Parse(statusResponse);

            // objresp is all the mobile caller receives. On the checksum-mismatch path nothing
            // sets its Msg or Status, so both come back null.
            PaymentPGWResponseOP objresp = new PaymentPGWResponseOP();
            string Message = "";

            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();

            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
            string AtomRootURL = string.Empty;
            if (PGWconnectionType == "Staging")
            {
                AtomFields_Staging objatom = new AtomFields_Staging();
                AtomRootURL = objatom.RootURL;
            }
            else if (PGWconnectionType == "Live")
            {
                AtomFields_Live objatom = new AtomFields_Live();
                AtomRootURL = objatom.RootURL;
            }
            string redirectURL = AtomRootURL + "PGOrderResponse.aspx";

            if (resp != null)
            {
                string orderId = resp.ORDERID;
                string mId = resp.MID;
                string txnId = resp.TXNID;
                string amount = "";

                // A missing amount is replaced by "0" before it enters the checksum parameters. A
                // callback without TXNAMOUNT is therefore verified, and logged, as if it had sent
                // 0.
                if(resp.TXNAMOUNT == null)
                {
                   amount = "0";
                }
                else
                {
                    amount = resp.TXNAMOUNT;
                }


                string paymentmode = resp.PAYMENTMODE;
                string currency = resp.CURRENCY;
                string txnDate = resp.TXNDATE;
                // Here data baind from TRANSACTION STUAS API call
                string status = orderStatus.body.resultInfo.resultStatus;
                string respcode = resp.RESPCODE;
                // RESPMSG and GATEWAYNAME are mapped from null to empty strings. The other posted
                // fields may remain null, both in the checksum input and in the log call.
                string respmsg = resp.RESPMSG == null ? "" : resp.RESPMSG;

                string gatewayname = resp.GATEWAYNAME == null ? "" : resp.GATEWAYNAME;
                string banktxnid = resp.BANKTXNID;
                string bankname = resp.BANKNAME;
                string checksum = resp.CHECKSUMHASH;
                
                // Here call the checksum validation API by following one method.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                string merchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();

                // The checksum input is rebuilt by hand from a fixed list of thirteen fields, in
                // place of every posted field, so verification covers exactly these names.
                // Dictionary accepts null values, so absent fields are added as null.
                parameters.Add("ORDERID", orderId);
                parameters.Add("MID", mId);
                parameters.Add("TXNID", txnId);
                parameters.Add("TXNAMOUNT", amount);
                parameters.Add("PAYMENTMODE", paymentmode);
                parameters.Add("CURRENCY", currency);
                parameters.Add("TXNDATE", txnDate);
                // The posted STATUS is signed here rather than the queried status, so the checksum
                // matches the fields as the app received them.
                parameters.Add("STATUS", resp.STATUS);
                parameters.Add("RESPCODE", respcode);
                parameters.Add("RESPMSG", respmsg);
                parameters.Add("GATEWAYNAME", gatewayname);
                parameters.Add("BANKTXNID", banktxnid);
                parameters.Add("BANKNAME", bankname);

                // The hash posted by the app is checked against the thirteen rebuilt fields and
                // the merchant key.
                bool isValidChecksum = Checksum.verifySignature(parameters, merchantKey, checksum);

                if (isValidChecksum)
                {
                    // Here for Transaction Success transaction and validated by the Payment gateway after complete transactions.
                    if (status == "TXN_SUCCESS")
                    {
                        DataSet NewPrdOrder_ds = new DataSet();
                        // The app's body, serialized with JsonConvert, is stored as the raw
                        // response in place of form text.
                        NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.PGTransLogWithEmail(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(resp), respmsg, billing_email, discount_value, mer_amount);
                        try
                        {
                            redirectURL = redirectURL + "?Msg=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]) + "&Status=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);

                            // Msg and Status from row 0 are copied into the returned object before
                            // any mail work, so mail errors cannot alter them.
                            objresp.Msg = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                            objresp.Status = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);

                            // To send email for the Order Placed
                            try
                            {
                                // The two comparisons admit any POS of zero or more. Negative POS
                                // skips the order mail only.
                                if(Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0 ||
                                    Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                {
                                    string EmailBody = "";
                                    // The template file is loaded afresh, so the replacements
                                    // below never affect another request or the file itself.
                                    XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> emailxml = null;

                                    // SOLSANIX Member free products
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("FreeGiftEmail")
                                                   select template;
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                   select template;
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                   select template;
                                    }

                                    // Every CDATA node in the file is checked against the
                                    // placeholders. A node is replaced only when its serialized
                                    // form matches one of them exactly.
                                    IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                    string strInvLink = string.Empty;
                                    string strInvNos = string.Empty;
                                    foreach (XCData property in nodeproperty)
                                    {
                                        strInvLink = string.Empty;
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        // The eligible-order field is filled only for free-gift
                                        // orders, matching the FreeGiftEmail choice above.
                                        if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1 
                                            && property.ToString() == "<![CDATA[@FBOOrderElgCC]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOOrderElgCC"]); }
                                        // Builds "A1, A2" from the invoice rows. With no rows the
                                        // trim throws, and the silent catch skips the order mail.
                                        if (property.ToString() == "<![CDATA[@InvNos]]>") 
                                        { 
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                strInvNos = strInvNos + Convert.ToString(dr["InvNo"])+", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos; 
                                        }
                                        // Builds one anchor per invoice from InvUrl and InvNo,
                                        // trimmed of the final separator.
                                        if (property.ToString() == "<![CDATA[@InvLink]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                strInvLink = strInvLink + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                            }
                                            strInvLink = strInvLink.Substring(0, strInvLink.Length-2);
                                            property.Value = strInvLink;
                                        }
                                        if (property.ToString() == "<![CDATA[@InvLink]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                // Create a request for the URL. 
                                                var webRequest = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["RebrandlyURL"] + "/v1/links");
                                                webRequest.ContentType = "application/json";
                                                webRequest.Method = "POST";
                                                webRequest.Headers.Add("apikey", "YOUR_REBRANDLY_API_KEY");

                                                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                                                {
                                                    string json = "{\"destination\": \"" + Convert.ToString(dr["InvUrl"]) + "\", \"domain\": { \"fullName\": \"rebrand.ly\"}}";
                                                    streamWriter.Write(json);
                                                }

                                                var httpResponse = (HttpWebResponse)webRequest.GetResponse();

                                                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                                                {
                                                    var result = streamReader.ReadToEnd();
                                                    //Here is your Response
                                                    dynamic obj = JObject.Parse(result);
                                                    Console.WriteLine(obj.shortUrl);
                                                    strInvLink = strInvLink + "<a href=" + "\"" + obj.shortUrl + "\">" + Convert.ToString(dr["InvNo"]) + "</a>, ";
                                                }
                                            }
                                            strInvLink = strInvLink.Substring(0, strInvLink.Length - 2);
                                            property.Value = strInvLink;
                                        }
                                    }

                                    // The last matching element's description becomes the body. A
                                    // missing element gives a null body.
                                    foreach (var template in emailxml)
                                    {
                                        EmailBody = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData md = new EmailData();
                                    // The order mail goes to row 0's Email, and POS decides
                                    // between the pickup and home-delivery subject.
                                    md.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                    }
                                    else if(Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                    }
                                   
                                    md.MailBody = EmailBody;

                                    // The order mail uses the settings from SetSMTPAloeSettings.
                                    SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, md);
                                }

                                // Email for wallet utilised
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                                {
                                    // Reached only when WalAmt rounds to a positive integer. The
                                    // wallet-usage template is filled from a separate fresh load
                                    // of the file.
                                    string EmailBody1 = "";
                                    XDocument xDoc2 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> partnerxml = from template in xDoc2.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                                       select template;
                                    IEnumerable<XCData> propertynode = xDoc2.DescendantNodes().OfType<XCData>();

                                    string strInvNos = string.Empty;
                                    foreach (XCData property in propertynode)
                                    {
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        // Amounts pass through the 0.00 format and a decimal
                                        // parse, so 3.2 is shown as "3.20".
                                        if (property.ToString() == "<![CDATA[@WalAmt]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@NewWalletBalance]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@OTP]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OTP"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        if (property.ToString() == "<![CDATA[@InvNos]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                // Plain invoice numbers are used here, trimmed of
                                                // the final separator.
                                                strInvNos = strInvNos + Convert.ToString(dr["InvNo"]) + ", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos;
                                        }
                                    }

                                    foreach (var template in partnerxml)
                                    {
                                        EmailBody1 = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData mw = new EmailData();
                                    mw.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    mw.Subject = "Your SOLSANIX Wallet has been utilized";
                                    mw.MailBody = EmailBody1;

                                    // The wallet-usage mail uses the SetSMTPWalSettings account.
                                    SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, mw);
                                }
                            }
                            catch
                            {

                            }
                        }
                        catch (Exception E)
                        {
                            // If table 0 lacks a row or a column, the caller gets the exception
                            // message in Msg, and Status stays null.
                            redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                            objresp.Msg = E.Message;
                        }
                    }
                    else
                    {
                        List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                        // Statuses other than TXN_SUCCESS are logged through PGTransLog, with the
                        // JSON body stored as the raw response.
                        orderresult = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(resp), respmsg, billing_email, discount_value, mer_amount);
                        if (status == "TXN_FAILURE")
                        {
                            Message = respmsg;
                        }
                        else
                        {
                            Message = respmsg;
                        }
                        try
                        {
                            redirectURL = redirectURL + "?Msg=" + orderresult[0].Msg + "&Status=" + orderresult[0].Status;
                            // The first log result fills the returned object. An empty list puts
                            // the exception text and inner exception into Msg instead.
                            objresp.Msg = orderresult[0].Msg;
                            objresp.Status = orderresult[0].Status;
                        }
                        catch (Exception E)
                        {
                            redirectURL = redirectURL + "?" + E.Message + E.InnerException;
                            objresp.Msg = E.Message + E.InnerException;
                        }
                    }
                }
                else
                {
                    // A mismatch is logged as PENDING with the reason CheckSum Mismatched. This
                    // path stores resp.ToString() as the raw response, whereas the verified paths
                    // store JsonConvert.SerializeObject(resp).
                    SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   "PENDING", "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   resp.ToString(), "CheckSum Mismatched", billing_email, discount_value, mer_amount);
                    redirectURL += "?Status=" + "FAILED" + "&Msg=" + "Invalid Request Data";
                }
            }

            Uri uri = new Uri(redirectURL);
            return objresp;
        }

        [HttpPost]
        [Route("MobReturnResponsePAYTMUPDATETest")]
        public PaymentPGWResponseOP MobReturnResponsePAYTMUPDATETest(PaymentPGWResponse resp)
        {
            // Takes the same body as MobReturnResponsePAYTMUPDATE, but makes no status query and
            // no checksum check, and branches on the posted STATUS. On TXN_SUCCESS it neither logs
            // nor reads the database: it sends a NonCounterEmail filled with fixed literal values
            // to a fixed address. On that path nothing sets Msg or Status, so the caller receives
            // an empty objresp.
            PaymentPGWResponseOP objresp = new PaymentPGWResponseOP();
            string Message = "";

            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();

            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
            string AtomRootURL = string.Empty;
            if (PGWconnectionType == "Staging")
            {
                AtomFields_Staging objatom = new AtomFields_Staging();
                AtomRootURL = objatom.RootURL;
            }
            else if (PGWconnectionType == "Live")
            {
                AtomFields_Live objatom = new AtomFields_Live();
                AtomRootURL = objatom.RootURL;
            }
            string redirectURL = AtomRootURL + "PGOrderResponse.aspx";

            if (resp != null)
            {
                string orderId = resp.ORDERID;
                string mId = resp.MID;
                string txnId = resp.TXNID;
                string amount = "";

                // A missing amount becomes "0", which only matters for the PGTransLog call on the
                // non-success path.
                if (resp.TXNAMOUNT == null)
                {
                    amount = "0";
                }
                else
                {
                    amount = resp.TXNAMOUNT;
                }


                string paymentmode = resp.PAYMENTMODE;
                string currency = resp.CURRENCY;
                string txnDate = resp.TXNDATE;
                string status = resp.STATUS;
                string respcode = resp.RESPCODE;
                string respmsg = resp.RESPMSG == null ? "" : resp.RESPMSG;

                string gatewayname = resp.GATEWAYNAME == null ? "" : resp.GATEWAYNAME;
                string banktxnid = resp.BANKTXNID;
                string bankname = resp.BANKNAME;
                string checksum = resp.CHECKSUMHASH;

                // Here for Transaction Success transaction and validated by the Payment gateway after complete transactions.
                if (status == "TXN_SUCCESS")
                {
                    DataSet NewPrdOrder_ds = new DataSet();
                    try
                    {
                        // To send email for the Order Placed
                        try
                        {
                            string EmailBody = "";
                            XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                            IEnumerable<XElement> emailxml = null;

                            // NonCounterEmail is always used here, because no POS value is
                            // available without a database row.
                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                       select template;

                            IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                            string strInvLink = string.Empty;
                            string strInvNos = string.Empty;
                            // Placeholders receive literal strings rather than database values.
                            // @InvNos gets a single fixed number, and @InvLink is not filled.
                            foreach (XCData property in nodeproperty)
                            {
                                strInvLink = string.Empty;
                                strInvNos = string.Empty;
                                if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = "Test User"; }
                                if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = "123456789"; }
                                if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = "11223344"; }
                                if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = "HYD"; }
                                if (property.ToString() == "<![CDATA[@InvNos]]>")
                                {
                                    property.Value = "123123456";
                                }
                            }

                            foreach (var template in emailxml)
                            {
                                EmailBody = (string)template.Element("description");
                            }

                            //Aloe store email
                            EmailData md = new EmailData();
                            // The recipient, order number in the subject and pickup wording are
                            // all literals in this method.
                            md.To = "test.user@mail.example";
                            md.Subject = "Your Aloe Store Order: " + "456123" + " (Pick Up at Counter)";

                            md.MailBody = EmailBody;

                            // Sent with the order-mail settings. Any failure is swallowed by the
                            // empty catch, which leaves objresp empty.
                            SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                            CommonController.SendMail_SOLSANIX(objsmtp, md);
                        }
                        catch
                        {

                        }
                    }
                    catch (Exception E)
                    {
                        redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                        objresp.Msg = E.Message;
                    }
                }
                else
                {
                    List<PGProcessOrderResult> orderresult = new List<PGProcessOrderResult>();
                    // Non-success statuses are logged through PGTransLog with the same arguments
                    // as in MobReturnResponsePAYTMUPDATE, including the JSON body.
                    orderresult = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                               JsonConvert.SerializeObject(resp), respmsg, billing_email, discount_value, mer_amount);
                    if (status == "TXN_FAILURE")
                    {
                        Message = respmsg;
                    }
                    else
                    {
                        Message = respmsg;
                    }
                    try
                    {
                        // On success of the log, the first result supplies Msg and Status for the
                        // returned object.
                        redirectURL = redirectURL + "?Msg=" + orderresult[0].Msg + "&Status=" + orderresult[0].Status;
                        objresp.Msg = orderresult[0].Msg;
                        objresp.Status = orderresult[0].Status;
                    }
                    catch (Exception E)
                    {
                        redirectURL = redirectURL + "?" + E.Message + E.InnerException;
                        objresp.Msg = E.Message + E.InnerException;
                    }
                }
            }

            Uri uri = new Uri(redirectURL);
            return objresp;
        }

        /// <summary>
        /// Mobile Paytm callback for wallet top-ups. It uses the same status query and
        /// thirteen-field checksum as MobReturnResponsePAYTMUPDATE, but logs through
        /// PGTransLogWallet. On success it sends an SMS and a wallet-credit email instead of order
        /// mails.
        /// </summary>
        [HttpPost]
        [Route("MobReturnResponseWalletPAYTMUPDATE")]
        public PaymentPGWResponseOP MobReturnResponseWalletPAYTMUPDATE(PaymentPGWResponse resp)
        {
            // call API and get data
            string statusResponse = ToVerifyTransactionResponse(resp.ORDERID);
            // The order-status reply must be valid JSON. The status is later read from
            // body.resultInfo.resultStatus through dynamic binding.
            dynamic orderStatus = JObject.Parse(statusResponse);

            PaymentPGWResponseOP objresp = new PaymentPGWResponseOP();
            // ExpiryDays is read up front, so a missing setting fails every callback to this
            // route, even a non-success one that would never compute a date.
            string ExpiryDays = ConfigurationManager.AppSettings["ExpiryDays"].ToString();
            if (resp != null)
            {
                string orderId = resp.ORDERID;
                string mId = resp.MID;
                string txnId = resp.TXNID;
                string amount = "";

                // A missing amount is treated as "0" for the checksum, the log, the SMS text and
                // the mail.
                if (resp.TXNAMOUNT == null)
                {
                    amount = "0";
                }
                else
                {
                    amount = resp.TXNAMOUNT;
                }

                string paymentmode = resp.PAYMENTMODE;
                string currency = resp.CURRENCY;
                string txnDate = resp.TXNDATE;
                // Here data baind from TRANSACTION STUAS API call
                string status = orderStatus.body.resultInfo.resultStatus;
                string respcode = resp.RESPCODE;
                string respmsg = resp.RESPMSG == null ? "" : resp.RESPMSG;

                string gatewayname = resp.GATEWAYNAME == null ? "" : resp.GATEWAYNAME;
                string banktxnid = resp.BANKTXNID;
                string bankname = resp.BANKNAME;
                string checksum = resp.CHECKSUMHASH;

                // Here call the checksum validation API by following one method.
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                string merchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();

                // These are the same thirteen fields, in the same order, as in
                // MobReturnResponsePAYTMUPDATE. The posted STATUS is included so the checksum
                // matches what the app received.
                parameters.Add("ORDERID", orderId);
                parameters.Add("MID", mId);
                parameters.Add("TXNID", txnId);
                parameters.Add("TXNAMOUNT", amount);
                parameters.Add("PAYMENTMODE", paymentmode);
                parameters.Add("CURRENCY", currency);
                parameters.Add("TXNDATE", txnDate);
                parameters.Add("STATUS", resp.STATUS);
                parameters.Add("RESPCODE", respcode);
                parameters.Add("RESPMSG", respmsg);
                parameters.Add("GATEWAYNAME", gatewayname);
                parameters.Add("BANKTXNID", banktxnid);
                parameters.Add("BANKNAME", bankname);

                // The app-posted hash is verified with the merchant key. A false result skips both
                // wallet logs and records a PENDING order log instead.
                bool isValidChecksum = Checksum.verifySignature(parameters, merchantKey, checksum);

                if (isValidChecksum)
                {
                    // Here for Transaction Success transaction and validated by the Payment gateway after complete transactions.
                    if (status == "TXN_SUCCESS")
                    {
                        DataSet WalPrdOrder_ds = new DataSet();
                        // PGTransLogWallet returns a DataSet whose table 0 row supplies Msg,
                        // Status, FBONo, MobileNo, FBOName and Email for the response and
                        // notifications.
                        WalPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.PGTransLogWallet(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(resp), respmsg, billing_email, discount_value, mer_amount);
                        // The outer try covers reading Msg and Status. The inner one silently
                        // absorbs every SMS and mail failure, so notifications never change the
                        // response.
                        try
                        {
                            objresp.Msg = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                            objresp.Status = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Status"]);

                            // Send SMS on wallet credit
                            try
                            {
                                string message = "";
                                string templateid = "YOUR_SMS_TEMPLATE_ID";
                                // The SMS embeds FBONo and the gateway amount exactly as received.
                                // For example, an amount of "500.00" appears as Rs 500.00, and a
                                // missing amount appears as Rs 0.
                                message = "Your SOLSANIX Wallet with FBO ID " + Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]) +
                                 " has been credited with Rs " + amount + ".";
                                // The SMS is sent through the data layer with the environment,
                                // mobile number, message and template id. The remaining arguments
                                // are fixed as 0 or empty strings.
                                SSDal.SSDal.Instance.ShoppingCartService.SendWalletSMS(GetEnvironment, WalPrdOrder_ds.Tables[0].Rows[0]["MobileNo"].ToString(), message, 0, "", templateid, "", "", Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]));
                                
                                // DateTime.Parse uses the server culture. A TXNDATE it cannot read
                                // throws here, after the SMS has already gone out, and the silent
                                // catch means no email follows.
                                DateTime TransactionDate = DateTime.Parse(txnDate);
                                // Subtracting one makes the transaction day count as day one. With
                                // ExpiryDays of 30, the date shown is 29 days after the
                                // transaction date. A non-numeric ExpiryDays throws here and is
                                // swallowed the same way.
                                DateTime ExpDate = TransactionDate.AddDays(Convert.ToInt32(ExpiryDays)-1);

                                //Aloe store email
                                string EmailBody = "";
                                XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                IEnumerable<XElement> partnerxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("WalletMail")
                                                                   select template;
                                // Every CDATA node in the freshly loaded file is checked. Only the
                                // four wallet-credit placeholders are replaced.
                                IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                string strInvLink = string.Empty;
                                foreach (XCData property in nodeproperty)
                                {
                                    if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                    if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                    // amount is a string here, so the 0.00 format leaves it
                                    // unchanged and only the decimal round trip applies: "500.5"
                                    // stays "500.5" and "500.50" stays "500.50". Non-numeric text
                                    // throws, and no mail is sent.
                                    if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", amount)).ToString(); }
                                    // @DepositDate receives the computed expiry date in the
                                    // server's default date and time format, with the time of day
                                    // included.
                                    if (property.ToString() == "<![CDATA[@DepositDate]]>") { property.Value = Convert.ToString(ExpDate); }
                                }

                                foreach (var template in partnerxml)
                                {
                                    EmailBody = (string)template.Element("description");
                                }

                                //Partner email for adding completed SOLSANIX Wallet assigned to DO
                                EmailData md = new EmailData();
                                // The credit mail goes to row 0's Email with a fixed subject.
                                md.To = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                md.Subject = "Your money has added to SOLSANIX Wallet";
                                md.MailBody = EmailBody;

                                // Wallet-credit mails use the SetSMTPWalSettings account, like the
                                // wallet-usage mails.
                                SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                CommonController.SendMail_SOLSANIX(objsmtp, md);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        catch (Exception E)
                        {
                            // A missing row or column in table 0 reports the exception message,
                            // and Status stays null.
                            objresp.Msg = E.Message;
                        }
                    }
                    else
                    {
                        DataSet ErrWalPrdOrder_ds = new DataSet();
                        // The failure log passes an empty string where the success call passes
                        // respcode, so failed top-ups are recorded without the gateway's response
                        // code.
                        ErrWalPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.PGTransLogWallet(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", "", respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(resp), respmsg, billing_email, discount_value, mer_amount);
                        try
                        {
                            // The data layer's Msg and Status are returned as they are for failed
                            // or pending top-ups.
                            objresp.Msg = Convert.ToString(ErrWalPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                            objresp.Status = Convert.ToString(ErrWalPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                        }
                        catch (Exception E)
                        {
                            objresp.Msg = E.Message + E.InnerException;
                        }
                    }
                }
                else
                {
                    // A mismatch is logged through the order PGTransLog, not PGTransLogWallet, as
                    // PENDING with the reason CheckSum Mismatched. objresp is returned empty.
                    SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   "PENDING", "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   resp.ToString(), "CheckSum Mismatched", billing_email, discount_value, mer_amount);
                }
            }

            return objresp;
        }

        /// <summary>
        /// Asks Paytm's order-status endpoint for the current state of orderId and returns the raw
        /// reply text, which the mobile Paytm handlers parse themselves.
        /// </summary>
        public string ToVerifyTransactionResponse(string orderId)
        {
            // for MID, KEY you can obtain paytm's API expalined in https://dashboard.paytm.com/next/apikeys
            string merchantKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
            string merchantid = ConfigurationManager.AppSettings["PaytmMerchantid"].ToString();
            Dictionary<string, string> body = new Dictionary<string, string>();
            Dictionary<string, string> head = new Dictionary<string, string>();
            Dictionary<string, Dictionary<string, string>> requestBody = new Dictionary<string, Dictionary<string, string>>();

            // The request JSON has a body holding mid and orderId, and a head holding channelId
            // WEB and a signature over the serialized body. body is not changed after signing, so
            // the body sent inside requestBody serializes from the same entries that were signed.
            body.Add("mid", merchantid);
            body.Add("orderId", orderId);
            // generateSignature from the Paytm library signs the exact JSON text of body with the
            // merchant key. Any change to body's content after this line would invalidate the
            // signature.
            string sign = Checksum.generateSignature(JsonConvert.SerializeObject(body), merchantKey);
            head.Add("signature", sign);
            head.Add("channelId", "WEB");
            requestBody.Add("body", body);
            requestBody.Add("head", head);
            string post_data = JsonConvert.SerializeObject(requestBody);

            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
            string url = "";
            // Any PGWConnectionType other than Staging or Live leaves url empty, so
            // WebRequest.Create throws. Nothing here catches it, so the calling handler fails
            // before logging anything.
            if (PGWconnectionType == "Staging")
            {
                // uat
                url = ConfigurationManager.AppSettings["PaytmStagingURL"] + "/v3/order/status";
            }
            else if (PGWconnectionType == "Live")
            {
                // production
                url = ConfigurationManager.AppSettings["PaytmLiveURL"] + "/v3/order/status";
            }

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            // ContentLength is the character count of post_data. It matches the bytes written only
            // while the JSON is plain ASCII, because StreamWriter encodes the text as UTF-8.
            webRequest.ContentLength = post_data.Length;
            using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
            {
                streamWriter.Write(post_data);
            }

            string responseData = string.Empty;

            // GetResponse throws on an HTTP error status or a network failure, and that exception
            // also propagates to the caller.
            using (StreamReader responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
            {
                responseData = responseReader.ReadToEnd();
            }
            return responseData;
        }

        [HttpPost]
        [Route("ReturnResponseBilldesk")]
        public IHttpActionResult ReturnResponseBilldesk()
        {
            // Browser callback for BillDesk. The form field transaction_response holds a
            // dot-separated token whose signature is checked with the BillDesk secret key before
            // its middle segment is decoded as the transaction JSON. Logging, mails and the
            // redirect then mirror ReturnResponsePAYTM, with BilldeskTransLog in place of the
            // Paytm log calls.
            string Message = "";
            string redirectToURL = "";

            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
            string RedirectUrl = ConfigurationManager.AppSettings["redirect_API_Page_url"].ToString();
            // Redirects go to the same PayMentStatus page as the Paytm web handler.
            string redirectURL = RedirectUrl + "PayMentStatus";

            CancellationToken cancellationToken;
            cancellationToken = new System.Threading.CancellationToken();
            // The form is read synchronously. An empty form skips everything and redirects to the
            // bare status page.
            var task = Request.Content.ReadAsFormDataAsync(cancellationToken);        
            int count = task.Result.Count;
            if (count > 0)
            {
                // One outer try covers decoding, verification and logging. Any failure there,
                // including a missing transaction_response field or a rejected signature, ends in
                // a FAILED redirect carrying the exception message.
                try
                {
                    // Payload decoding and data insert
                    string[] tokenParts = task.Result["transaction_response"].Split('.');
                    // A rejected token throws with the text Invalid Request Data. The outer catch
                    // turns that into Status=FAILED&Msg=Invalid Request Data, and nothing is
                    // logged.
                    if (!_commonUtility.HasSignature(tokenParts, ConfigurationManager.AppSettings["BilldeskSecretkey"].ToString()))
                        throw new InvalidOperationException("Invalid Request Data");
                    // CommonUtility.Base64Decode turns the payload segment into bytes, which are
                    // then read as UTF-8 JSON.
                    byte[] payloadBytes = _commonUtility.Base64Decode(tokenParts[1]);
                    
                    string payload = Encoding.UTF8.GetString(payloadBytes);
                    // Fields absent from the JSON stay null in the BilldeskTransaction instance
                    // and flow into the log that way.
                    BilldeskTransaction payloadval = JsonConvert.DeserializeObject<BilldeskTransaction>(payload);

                    // BillDesk fields are mapped onto the local names the Paytm handlers use, so
                    // the log call keeps the same argument layout. Note that bankname carries
                    // bank_ref_no, banktxnid carries bankid and gatewayname carries itemcode.
                    string orderId = payloadval.orderid;
                    string mId = payloadval.mercid;
                    string txnId = payloadval.transactionid;
                    string amount = payloadval.amount;
                    string paymentmode = payloadval.payment_method_type;
                    string currency = payloadval.currency;
                    string txnDate = payloadval.transaction_date;
                    string status = payloadval.auth_status;
                    string respcode = payloadval.transaction_error_code;
                    string respmsg = payloadval.transaction_error_type;
                    string gatewayname = payloadval.itemcode;
                    string banktxnid = payloadval.bankid;
                    string bankname = payloadval.bank_ref_no;
                    // No separate checksum value exists on this path, so an empty string fills
                    // that log column.
                    string checksum = "";

                    // Success is decided by transaction_error_type equal to the lower-case text
                    // success. auth_status is only logged.
                    if (respmsg == "success")
                    {
                        DataSet NewPrdOrder_ds = new DataSet();
                        // BilldeskTransLog returns the same three-table shape as
                        // PGTransLogWithEmail. A null amount makes amount.ToString() throw, which
                        // the outer catch reports as FAILED without logging.
                        NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BilldeskTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount.ToString(), card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                        try
                        {

                            // The redirect is built from row 0 before mails, so mail failures
                            // never alter Msg or Status.
                            redirectURL = redirectURL + "?Msg=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]) + "&Status=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                            // To send email for the Order Placed
                            try
                            {
                                // Admits POS of zero or more. A negative POS skips only the order
                                // mail.
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                {
                                    string EmailBody = "";
                                    // Each mail starts from a fresh in-memory copy of the template
                                    // file.
                                    XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> emailxml = null;

                                    //Event Receipt
                                    if (Convert.ToString(NewPrdOrder_ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                    {
                                        // The event receipt is chosen when row 0 of table 1 has
                                        // the type EVENT / TRAINING.
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                                   select template;
                                        IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink = string.Empty;
                                        string strInvNos = string.Empty;

                                        foreach (XCData property in nodeproperty)
                                        {
                                            strInvLink = string.Empty;
                                            strInvNos = string.Empty;
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["BillAmount"]); }
                                            // @ReceiptNo becomes invoice links joined by commas.
                                            // An empty invoice table makes Substring throw and
                                            // drops the mail silently.
                                            if (property.ToString() == "<![CDATA[@ReceiptNo]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos = strInvNos + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                                property.Value = strInvNos;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The free-gift flag outranks POS. Otherwise the counter
                                        // template is used for POS above zero and the
                                        // home-delivery template for zero.
                                        if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("FreeGiftEmail")
                                                       select template;
                                        }
                                        else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                       select template;
                                        }
                                        else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                        {
                                            emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                       select template;
                                        }

                                        // Whole-file CDATA replacement with the order-mail
                                        // placeholders, including the eligible-order field for
                                        // free-gift orders.
                                        IEnumerable<XCData> nodeproperty2 = xDoc1.DescendantNodes().OfType<XCData>();
                                        string strInvLink2 = string.Empty;
                                        string strInvNos2 = string.Empty;
                                        foreach (XCData property in nodeproperty2)
                                        {
                                            strInvLink2 = string.Empty;
                                            strInvNos2 = string.Empty;
                                            if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                            if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]); }
                                            if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                            if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                            if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1 && property.ToString() == "<![CDATA[@FBOOrderElgCC]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOOrderElgCC"]); }
                                            // Invoice numbers such as "A1, A2", with the final ",
                                            // " cut.
                                            if (property.ToString() == "<![CDATA[@InvNos]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvNos2 = strInvNos2 + Convert.ToString(dr["InvNo"]) + ", ";
                                                }
                                                strInvNos2 = strInvNos2.Substring(0, strInvNos2.Length - 2);
                                                property.Value = strInvNos2;
                                            }
                                            // The same invoices as anchors built from InvUrl and
                                            // InvNo.
                                            if (property.ToString() == "<![CDATA[@InvLink]]>")
                                            {
                                                foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                                {
                                                    strInvLink2 = strInvLink2 + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                }
                                                strInvLink2 = strInvLink2.Substring(0, strInvLink2.Length - 2);
                                                property.Value = strInvLink2;
                                            }
                                        }
                                    }

                                    // The last matching template's description becomes the body.
                                    foreach (var template in emailxml)
                                    {
                                        EmailBody = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData md = new EmailData();
                                    md.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    // The subject follows POS: counter pickup above zero, home
                                    // delivery at zero.
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                    }
                                    md.MailBody = EmailBody;

                                    // Sent with the order-mail settings from SetSMTPAloeSettings.
                                    SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, md);
                                }

                                // Email for wallet utilised
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                                {
                                    // Runs only when WalAmt rounds to a positive integer. It
                                    // reloads the file because the first copy is already filled.
                                    string EmailBody1 = "";
                                    XDocument xDoc2 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                    IEnumerable<XElement> partnerxml = from template in xDoc2.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                                       select template;
                                    IEnumerable<XCData> propertynode = xDoc2.DescendantNodes().OfType<XCData>();

                                    string strInvNos = string.Empty;
                                    foreach (XCData property in propertynode)
                                    {
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        // Two-decimal normalisation: 9 becomes "9.00" through
                                        // format, parse and print.
                                        if (property.ToString() == "<![CDATA[@WalAmt]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@NewWalletBalance]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString(); }
                                        if (property.ToString() == "<![CDATA[@OTP]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OTP"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        if (property.ToString() == "<![CDATA[@InvNos]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                // Plain invoice numbers, trimmed of the final
                                                // separator.
                                                strInvNos = strInvNos + Convert.ToString(dr["InvNo"]) + ", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos;
                                        }
                                    }

                                    foreach (var template in partnerxml)
                                    {
                                        EmailBody1 = (string)template.Element("description");
                                    }

                                    //Aloe store email
                                    EmailData mw = new EmailData();
                                    mw.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                    mw.Subject = "Your SOLSANIX Wallet has been utilized";
                                    mw.MailBody = EmailBody1;

                                    // Sent with the wallet-mail settings from SetSMTPWalSettings.
                                    SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                    CommonController.SendMail_SOLSANIX(objsmtp, mw);
                                }
                            }
                            catch
                            {

                            }
                        }
                        catch (Exception E)
                        {
                            // A missing row or column in table 0 turns into a FAILED redirect with
                            // the exception message.
                            redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                        }
                    }
                    else
                    {
                        DataSet NewPrdOrder_ds = new DataSet();
                        // Unsuccessful BillDesk payments go through the same BilldeskTransLog call
                        // and send no mail.
                        NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BilldeskTransLog(GetEnvironment, mId, orderId, txnId, bankname, amount.ToString(), card_name,
                                                   status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                                   status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                                   JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                        try
                        {
                            // Msg and Status of row 0 form the query. If the row is missing, the
                            // exception text goes straight after the question mark.
                            redirectURL = redirectURL + "?Msg=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]) + "&Status=" + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                        }
                        catch(Exception E)
                        {
                            redirectURL = redirectURL + "?" + E.Message + E.InnerException;
                        }
                    }
                }
                catch (Exception E)
                {
                    // Any decoding, signature or logging error lands here with Status=FAILED.
                    redirectURL = redirectURL + "?Status=" + "FAILED" + "&Msg=" + E.Message;
                }
            }
            
            // The redirect target must be an absolute URI, built from the configured base.
            Uri uri = new Uri(redirectURL);
            return Redirect(uri);
        }

        [HttpPost]
        [Route("MobReturnResponseBilldesk")]
        public PaymentPGWResponseOP MobReturnResponseBilldesk(BilldeskTransaction resp)
        {
            // call API and get data
            string statusResponse = ToVerifyBDTransactionResponse(resp.orderid, resp.mercid);
            // Uses the reply from BillDesk's transaction query in place of the posted fields; resp
            // supplies only orderid and mercid for that query. ToVerifyBDTransactionResponse
            // returns an empty string on any failure, and then Split yields a single element, so
            // tokenParts[1] throws before anything is logged.
            string[] tokenParts = statusResponse.Split('.');
            byte[] payloadBytes = _commonUtility.Base64Decode(tokenParts[1]);

            string payload = Encoding.UTF8.GetString(payloadBytes);
            // Every value used below comes from this decoded reply, not from the fields the app
            // posted.
            BilldeskTransaction payloadval = JsonConvert.DeserializeObject<BilldeskTransaction>(payload);

            PaymentPGWResponseOP objresp = new PaymentPGWResponseOP();
            // Read here and not used again in this method. A missing setting still makes ToString
            // throw.
            string ExpiryDays = ConfigurationManager.AppSettings["ExpiryDays"].ToString();
            if (resp != null)
            {
                string orderId = payloadval.orderid;
                string mId = payloadval.mercid;
                string txnId = payloadval.transactionid;
                string amount = "";
                // A missing amount is logged as "0".
                if (payloadval.amount == null)
                {
                    amount = "0";
                }
                else
                {
                    amount = payloadval.amount;
                }

                string paymentmode = payloadval.payment_method_type;
                string currency = payloadval.currency;
                string txnDate = payloadval.transaction_date;

                // Here data baind from TRANSACTION STUAS API call
                string status = payloadval.auth_status;
                string respcode = payloadval.transaction_error_code;

                // respmsg and gatewayname are normalised from null to empty strings, so the
                // success test and the log never see null for them.
                string respmsg = "";
                if (payloadval.transaction_error_type == null)
                {
                    respmsg = "";
                }
                else
                {
                    respmsg = payloadval.transaction_error_type;
                }

                string gatewayname = "";
                if (payloadval.itemcode == null)
                {
                    gatewayname = "";
                }
                else
                {
                    gatewayname = payloadval.itemcode;
                }

                string banktxnid = payloadval.bankid;
                string bankname = payloadval.bank_ref_no;

                string checksum = "";

                // Success requires transaction_error_type to be exactly the lower-case text
                // success in the queried reply.
                if (respmsg == "success")
                {
                    DataSet NewPrdOrder_ds = new DataSet();
                    // BDTransLogMobile records the order and returns the same three-table shape
                    // the web handlers read: summary row, product type and invoices.
                    NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BDTransLogMobile(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                               JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                    try
                    {
                        // Msg and Status are copied into the response before any mail work, so
                        // mail errors cannot change them.
                        objresp.Msg = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                        objresp.Status = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);

                        // To send email for the Order Placed
                        try
                        {
                            // Admits POS of zero or more. The order mail is skipped only for a
                            // negative POS.
                            if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                            {
                                string EmailBody = "";
                                // A fresh copy of the template file, so replacements stay local to
                                // this request.
                                XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                IEnumerable<XElement> emailxml = null;

                                //Event Receipt
                                if (Convert.ToString(NewPrdOrder_ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                {
                                    // The event receipt applies when the first product row's type
                                    // is EVENT / TRAINING.
                                    emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                               select template;
                                    IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                                    string strInvLink = string.Empty;
                                    string strInvNos = string.Empty;

                                    foreach (XCData property in nodeproperty)
                                    {
                                        strInvLink = string.Empty;
                                        strInvNos = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["BillAmount"]); }
                                        // Invoice anchors joined by commas. An empty invoice table
                                        // makes the trim throw, and the mail is dropped by the
                                        // silent catch.
                                        if (property.ToString() == "<![CDATA[@ReceiptNo]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                strInvNos = strInvNos + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                            }
                                            strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                            property.Value = strInvNos;
                                        }
                                    }
                                }
                                else
                                {
                                    // Free-gift eligibility first, then counter or home delivery
                                    // by POS, as in the web handlers.
                                    if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("FreeGiftEmail")
                                                   select template;
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                   select template;
                                    }
                                    else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        emailxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                   select template;
                                    }

                                    // Whole-file CDATA pass with the order placeholders. Only
                                    // exact placeholder nodes are replaced.
                                    IEnumerable<XCData> nodeproperty2 = xDoc1.DescendantNodes().OfType<XCData>();
                                    string strInvLink2 = string.Empty;
                                    string strInvNos2 = string.Empty;
                                    foreach (XCData property in nodeproperty2)
                                    {
                                        strInvLink2 = string.Empty;
                                        strInvNos2 = string.Empty;
                                        if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                        if (property.ToString() == "<![CDATA[@OrderNo]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]); }
                                        if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                        if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                        if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["FBOFreeProdElgFlag"]) == 1 && property.ToString() == "<![CDATA[@FBOOrderElgCC]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOOrderElgCC"]); }
                                        // Builds "A1, A2" from table 2.
                                        if (property.ToString() == "<![CDATA[@InvNos]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                strInvNos2 = strInvNos2 + Convert.ToString(dr["InvNo"]) + ", ";
                                            }
                                            strInvNos2 = strInvNos2.Substring(0, strInvNos2.Length - 2);
                                            property.Value = strInvNos2;
                                        }
                                        // Builds invoice anchors from InvUrl and InvNo.
                                        if (property.ToString() == "<![CDATA[@InvLink]]>")
                                        {
                                            foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                            {
                                                strInvLink2 = strInvLink2 + "<a href=" + "\"" + Convert.ToString(dr["InvUrl"]) + "\"" + ">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                            }
                                            strInvLink2 = strInvLink2.Substring(0, strInvLink2.Length - 2);
                                            property.Value = strInvLink2;
                                        }
                                    }
                                }

                                // The last matching template supplies the body.
                                foreach (var template in emailxml)
                                {
                                    EmailBody = (string)template.Element("description");
                                }

                                //Aloe store email
                                EmailData md = new EmailData();
                                // The recipient is row 0's Email. The subject wording depends on
                                // POS.
                                md.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) > 0)
                                {
                                    md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                }
                                else if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["POS"]) == 0)
                                {
                                    md.Subject = "Your Aloe Store Order: " + Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                }

                                md.MailBody = EmailBody;

                                // Sent with the order-mail settings.
                                SMTPSettings objsmtp = CommonController.SetSMTPAloeSettings();
                                CommonController.SendMail_SOLSANIX(objsmtp, md);
                            }

                            // Email for wallet utilised
                            if (Convert.ToInt32(NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                            {
                                // Runs only when WalAmt rounds to a positive integer, and uses its
                                // own fresh template load.
                                string EmailBody1 = "";
                                XDocument xDoc2 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                IEnumerable<XElement> partnerxml = from template in xDoc2.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                                   select template;
                                IEnumerable<XCData> propertynode = xDoc2.DescendantNodes().OfType<XCData>();

                                string strInvNos = string.Empty;
                                foreach (XCData property in propertynode)
                                {
                                    strInvNos = string.Empty;
                                    if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                    // Wallet amount and new balance are shown with two decimals
                                    // after the format and parse round trip.
                                    if (property.ToString() == "<![CDATA[@WalAmt]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["WalAmt"])).ToString(); }
                                    if (property.ToString() == "<![CDATA[@NewWalletBalance]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", NewPrdOrder_ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString(); }
                                    if (property.ToString() == "<![CDATA[@OTP]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["OTP"]); }
                                    if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                    if (property.ToString() == "<![CDATA[@Address]]>") { property.Value = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Address"]); }
                                    if (property.ToString() == "<![CDATA[@InvNos]]>")
                                    {
                                        foreach (DataRow dr in NewPrdOrder_ds.Tables[2].Rows)
                                        {
                                            // Plain invoice numbers, trimmed of the final
                                            // separator.
                                            strInvNos = strInvNos + Convert.ToString(dr["InvNo"]) + ", ";
                                        }
                                        strInvNos = strInvNos.Substring(0, strInvNos.Length - 2);
                                        property.Value = strInvNos;
                                    }
                                }

                                foreach (var template in partnerxml)
                                {
                                    EmailBody1 = (string)template.Element("description");
                                }

                                //Aloe store email
                                EmailData mw = new EmailData();
                                mw.To = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                                mw.Subject = "Your SOLSANIX Wallet has been utilized";
                                mw.MailBody = EmailBody1;

                                // Sent with the wallet-mail settings.
                                SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                                CommonController.SendMail_SOLSANIX(objsmtp, mw);
                            }
                        }
                        catch
                        {

                        }
                    }
                    catch (Exception E)
                    {
                        // If table 0 is missing a row or column, Msg carries the exception message
                        // and Status stays null.
                        objresp.Msg = E.Message;
                    }
                }
                else
                {
                    DataSet NewPrdOrder_ds = new DataSet();
                    // Failed payments are logged with an empty respcode argument, like the wallet
                    // failure logs.
                    NewPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BDTransLogMobile(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", "", respmsg, "", checksum,
                                               JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                    try
                    {
                        // The data layer's verdict for the failed payment is returned unchanged.
                        objresp.Msg = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                        objresp.Status = Convert.ToString(NewPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                    }
                    catch (Exception E)
                    {
                        objresp.Msg = E.Message + E.InnerException;
                    }
                }

                
            }

            return objresp;
        }

        public string ToVerifyBDTransactionResponse(string orderId, string mercid)
        {
            // Builds a signed request token for mercid and orderId with Encode, posts it to
            // BillDesk's transaction-retrieve endpoint for the configured environment, and returns
            // the raw response body. Any exception inside the try yields an empty string instead.
            string statusResponse = "";
            // These settings are read before the try, so a missing one throws to the caller
            // instead of producing an empty reply.
            string bd_SecretKey = ConfigurationManager.AppSettings["BilldeskSecretkey"].ToString();
            string bd_ClientID1 = ConfigurationManager.AppSettings["BilldeskClientid"].ToString();
            string PGWconnectionType = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();

            try
            {
                string token = string.Empty;

                BilldeskTransReq objtoken = new BilldeskTransReq();
                objtoken.mercid = mercid;
                objtoken.orderid = orderId;
                // The token header names HS256 and the client id. Encode returns the three-part
                // header.payload.signature text.
                token = Encode(Constants.JwtHashAlgorithm.HS256, objtoken, bd_SecretKey, bd_ClientID1);

                string url = "";
                // The staging and live paths differ by a /u2 prefix. Any other PGWConnectionType
                // leaves url empty, so WebRequest.Create throws and the catch returns an empty
                // string.
                if (PGWconnectionType == "Staging")
                {
                    url = ConfigurationManager.AppSettings["BilldeskStagingURL"] + "/u2/payments/ve1_2/transactions/get";
                }
                else if (PGWconnectionType == "Live")
                {
                    url = ConfigurationManager.AppSettings["BilldeskLiveURL"] + "/payments/ve1_2/transactions/get";
                }
                
                // Round-tripping through ToString and Parse drops sub-second precision. The
                // yyyyMMddHHmmss format then gives a 14-digit local timestamp for BD-Timestamp.
                DateTime TransDate = DateTime.Parse(DateTime.Now.ToString());
                string ClientTransDate = TransDate.ToString("yyyyMMddHHmmss");
                // Removing the hyphens turns the GUID into 32 hexadecimal characters for
                // BD-Traceid, unique to this request.
                string BD_traceid = System.Guid.NewGuid().ToString();
                // This sets the allowed protocols for the whole process, so it affects every later
                // request made through ServicePointManager, not only this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "POST";

                // The body is the signed token itself, sent and expected back with the
                // application/jose media type.
                webRequest.ContentType = "application/jose";
                webRequest.Accept = "application/jose";
                webRequest.Headers.Add("BD-Timestamp", ClientTransDate);
                webRequest.Headers.Add("BD-Traceid", BD_traceid.Replace("-", ""));
                // The Authorization header carries only the payload segment of the token, while
                // the full three-part token is the request body.
                webRequest.Headers.Add("Authorization", "Bearer " + token.Split('.')[1]);

                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                   streamWriter.Write(token);
                }

                // An HTTP error status makes GetResponse throw, which the catch turns into an
                // empty string.
                using (StreamReader responseReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                {
                    statusResponse = responseReader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                statusResponse = "";
            }

            return statusResponse;
        }


        /// <summary>
        /// Produces a three-segment token in the JWS compact layout. The first segment is the
        /// Base64Encode of the JSON header {alg, clientid}, and the second is the Base64Encode of
        /// the JSON payload. The third is the Base64Encode of the bytes that
        /// ComputeUsingH256Algorithm derives from the first two segments joined by a dot, using the
        /// secret key's UTF-8 bytes.
        /// </summary>
        public string Encode(string algorithm, BilldeskTransReq payload, string secretKey, string clientId)
        {
            List<string> hash_segments = new List<string>(3);

            Dictionary<string, object> header = new Dictionary<string, object>();
            // ToString on these string arguments returns them unchanged, but a null algorithm or
            // clientId throws here.
            header.Add("alg", algorithm.ToString());
            header.Add("clientid", clientId.ToString());

            // The header and payload are serialized by CommonUtility.Serializer and then taken as
            // UTF-8 bytes, so the signature covers exactly the text that is encoded.
            byte[] headerBytes = Encoding.UTF8.GetBytes(_commonUtility.Serializer(header));

            byte[] payloadBytes = Encoding.UTF8.GetBytes(_commonUtility.Serializer(payload));

            hash_segments.Add(_commonUtility.Base64Encode(headerBytes));
            hash_segments.Add(_commonUtility.Base64Encode(payloadBytes));

            // The signing input is the encoded header and payload joined by a single dot, so the
            // receiver can recompute it from the first two segments of the token.
            string str = string.Join(".", hash_segments.ToArray());

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] signBytes = _commonUtility.ComputeUsingH256Algorithm(Encoding.UTF8.GetBytes(secretKey), bytes);
            
            // The signature is appended only after signing, so it never covers itself, and the
            // list reaches its declared capacity of three.
            hash_segments.Add(_commonUtility.Base64Encode(signBytes));

            return string.Join(".", hash_segments.ToArray());

        }

        /// <summary>
        /// Wallet top-up counterpart of MobReturnResponseBilldesk. It makes the same status query
        /// and decoding, then calls BDTransLogWallet, and on success sends an SMS and a
        /// wallet-credit email as in MobReturnResponseWalletPAYTMUPDATE.
        /// </summary>
        [HttpPost]
        [Route("MobReturnResponseWalletBilldesk")]
        public PaymentPGWResponseOP MobReturnResponseWalletBilldesk(BilldeskTransaction resp)
        {
            // call API and get data
            string statusResponse = ToVerifyBDTransactionResponse(resp.orderid, resp.mercid);
            // An empty reply from the status query has no second segment, so indexing
            // tokenParts[1] throws before any logging.
            string[] tokenParts = statusResponse.Split('.');
            byte[] payloadBytes = _commonUtility.Base64Decode(tokenParts[1]);

            string payload = Encoding.UTF8.GetString(payloadBytes);
            BilldeskTransaction payloadval = JsonConvert.DeserializeObject<BilldeskTransaction>(payload);

            PaymentPGWResponseOP objresp = new PaymentPGWResponseOP();
            // The expiry window in days, used below for the date shown in the credit mail.
            string ExpiryDays = ConfigurationManager.AppSettings["ExpiryDays"].ToString();

            if (resp != null)
            {
                string orderId = payloadval.orderid;
                string mId = payloadval.mercid;
                string txnId = payloadval.transactionid;
                string amount = "";
                // A missing amount becomes "0" for the log, the SMS and the mail.
                if (payloadval.amount == null)
                {
                    amount = "0";
                }
                else
                {
                    amount = payloadval.amount;
                }

                string paymentmode = payloadval.payment_method_type;
                string currency = payloadval.currency;
                string txnDate = payloadval.transaction_date;

                // Here data baind from TRANSACTION STUAS API call
                string status = payloadval.auth_status;
                string respcode = payloadval.transaction_error_code;
                // Null transaction_error_type and itemcode are turned into empty strings.
                string respmsg = "";
                if (payloadval.transaction_error_type == null)
                {
                    respmsg = "";
                }
                else
                {
                    respmsg = payloadval.transaction_error_type;
                }

                string gatewayname = "";
                if (payloadval.itemcode == null)
                {
                    gatewayname = "";
                }
                else
                {
                    gatewayname = payloadval.itemcode;
                }

                string banktxnid = payloadval.bankid;
                string bankname = payloadval.bank_ref_no;

                string checksum = "";

                // The wallet is treated as credited only when the queried transaction_error_type
                // is exactly success.
                if (respmsg == "success")
                {
                    DataSet WalPrdOrder_ds = new DataSet();
                    // BDTransLogWallet records the top-up and returns table 0 with Msg, Status,
                    // FBONo, MobileNo, FBOName and Email.
                    WalPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BDTransLogWallet(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", respcode, respmsg, "", checksum,
                                               JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                    try
                    {
                        // The response is set before notifications, which the inner catch isolates
                        // completely.
                        objresp.Msg = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                        objresp.Status = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Status"]);

                        // Send SMS on wallet credit
                        try
                        {
                            string message = "";
                            string templateid = "YOUR_SMS_TEMPLATE_ID";
                            // The SMS text embeds the member number and the amount string as
                            // received, for example Rs 250.00.
                            message = "Your SOLSANIX Wallet with FBO ID " + Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]) +
                             " has been credited with Rs " + amount + ".";
                            // The SMS goes through the data layer, with the remaining arguments
                            // fixed as 0 and empty strings.
                            SSDal.SSDal.Instance.ShoppingCartService.SendWalletSMS(GetEnvironment, WalPrdOrder_ds.Tables[0].Rows[0]["MobileNo"].ToString(), message, 0, "", templateid, "", "", Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]));

                            // A transaction_date the server culture cannot parse throws after the
                            // SMS has been sent, and the email is then skipped.
                            DateTime TransactionDate = DateTime.Parse(txnDate);
                            // The transaction day counts as day one: an ExpiryDays of 15 gives a
                            // date 14 days later.
                            DateTime ExpDate = TransactionDate.AddDays(Convert.ToInt32(ExpiryDays) - 1);

                            //Aloe store email
                            string EmailBody = "";
                            XDocument xDoc1 = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                            IEnumerable<XElement> partnerxml = from template in xDoc1.Descendants("EmailTemplates").Descendants("WalletMail")
                                                               select template;
                            // Every CDATA node in the fresh copy is checked against the four
                            // wallet-credit placeholders.
                            IEnumerable<XCData> nodeproperty = xDoc1.DescendantNodes().OfType<XCData>();
                            string strInvLink = string.Empty;
                            foreach (XCData property in nodeproperty)
                            {
                                if (property.ToString() == "<![CDATA[@FBOName]]>") { property.Value = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBOName"]); }
                                if (property.ToString() == "<![CDATA[@FBOID]]>") { property.Value = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["FBONo"]); }
                                // The amount string passes through unchanged by the format and
                                // only round-trips through decimal, so "250.5" stays "250.5".
                                if (property.ToString() == "<![CDATA[@Amount]]>") { property.Value = Convert.ToDecimal(string.Format("{0:0.00}", amount)).ToString(); }
                                // The expiry date is written in the server's default date and time
                                // format.
                                if (property.ToString() == "<![CDATA[@DepositDate]]>") { property.Value = Convert.ToString(ExpDate); }
                            }

                            foreach (var template in partnerxml)
                            {
                                EmailBody = (string)template.Element("description");
                            }

                            //Partner email for adding completed SOLSANIX Wallet assigned to DO
                            EmailData md = new EmailData();
                            md.To = Convert.ToString(WalPrdOrder_ds.Tables[0].Rows[0]["Email"]);
                            md.Subject = "Your money has added to SOLSANIX Wallet";
                            md.MailBody = EmailBody;

                            // The credit mail uses the wallet-mail settings.
                            SMTPSettings objsmtp = CommonController.SetSMTPWalSettings();
                            CommonController.SendMail_SOLSANIX(objsmtp, md);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    catch (Exception E)
                    {
                        // A missing row or column in table 0 returns the exception message.
                        objresp.Msg = E.Message;
                    }
                }
                else
                {
                    DataSet ErrWalPrdOrder_ds = new DataSet();
                    // Failed top-ups are logged with an empty respcode argument.
                    ErrWalPrdOrder_ds = SSDal.SSDal.Instance.ShoppingCartService.BDTransLogWallet(GetEnvironment, mId, orderId, txnId, bankname, amount, card_name,
                                               status_code, paymentmode, currency, gatewayname, "NA", "NA", banktxnid, txnDate,
                                               status, "NA", merchant_param1, merchant_param2, orderId, merchant_param4, merchant_param5, "", "", "", respmsg, "", checksum,
                                               JsonConvert.SerializeObject(payloadval), respmsg, billing_email, discount_value, mer_amount);
                    try
                    {
                        // The data layer's Msg and Status for the failed top-up are returned
                        // unchanged.
                        objresp.Msg = Convert.ToString(ErrWalPrdOrder_ds.Tables[0].Rows[0]["Msg"]);
                        objresp.Status = Convert.ToString(ErrWalPrdOrder_ds.Tables[0].Rows[0]["Status"]);
                    }
                    catch (Exception E)
                    {
                        objresp.Msg = E.Message + E.InnerException;
                    }
                }
            }

            return objresp;
        }
        
        /// <summary>
        /// post data for mobile response
        /// </summary>
        [HttpPost]
        [Route("MobileReturnResponseBilldesk")]
        public string MobileReturnResponseBilldesk()
        {
            // Accepts the post without reading it and answers the fixed text Success. Nothing is
            // logged or verified.
            return "Success";
        }

        [HttpPost]
        [Route("MobileReturnResponseWalletBilldesk")]
        public string MobileReturnResponseWalletBilldesk()
        {
            // Like MobileReturnResponseBilldesk, the body is ignored and the reply is always the
            // text Success.
            return "Success";
        }
    }
}
