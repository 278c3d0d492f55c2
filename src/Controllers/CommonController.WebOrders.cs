/*
 * Handles web-order POST routes. GenerateOrder asks the data layer to create an order and then
 * acts on the returned header row. PGType "2" prepares a Paytm checksum and logs the transaction,
 * "3" gets a dot-separated token from BilldeskIntegration and logs its decoded payload, and any
 * other value sends confirmation emails built from an XML template file. Every route has the same
 * shape: it needs a non-empty Info on its EncParam argument or returns 404, calls a
 * SSDal.SSDal.Instance service with GetEnvironment, returns the result with 200, and turns any
 * exception into a 500 whose reason phrase is the exception message. Encode assembles a signed
 * three-segment dot-joined string from a header holding the algorithm and client id, a serialized
 * payload, and a signature over the first two segments.
 */
using SyneLin.Filters;
using SyneLin.Helpers;
using SyneLin.Models;
using Newtonsoft.Json;
using paytm;
using SSDal;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Xml.Linq;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        #region For Real Time payment through API
        /// <summary>
        /// Creates an order and returns a one-row table describing it. The data layer's
        /// Tables[0].Rows[0] carries the status and order fields. When Status is SUCCESS, PGType
        /// picks the branch: "2" computes a Paytm checksum, "3" calls BilldeskIntegration, and
        /// anything else sends emails for orders whose MopType is "0". Whatever the status, the
        /// response row is then built from that same data row plus the checksum and Billdesk order
        /// id gathered along the way.
        /// </summary>
        [HttpPost]
        [Route("GenerateOrder")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GenerateOrder(EncParam encInfo)
        {
            try
            {
                // A null encInfo throws here, inside the try, and surfaces as a 500. An empty or
                // null Info returns 404 without calling the data layer.
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    // Result table with fixed string columns. Exactly one row is added before
                    // returning, so callers read row 0.
                    DataTable dt = new DataTable();
                    dt.Clear();
                    dt.Columns.Add("Status", typeof(string));
                    dt.Columns.Add("Msg", typeof(string));
                    dt.Columns.Add("BillID", typeof(string));
                    dt.Columns.Add("OrderNo", typeof(string));
                    dt.Columns.Add("BalPmtAmt", typeof(string));
                    dt.Columns.Add("OrderDate", typeof(string));
                    dt.Columns.Add("MopType", typeof(string));
                    dt.Columns.Add("CustID", typeof(string));
                    dt.Columns.Add("PostMsg", typeof(string));
                    dt.Columns.Add("FBONo", typeof(string));
                    dt.Columns.Add("Mobile", typeof(string));
                    dt.Columns.Add("EMail", typeof(string));
                    dt.Columns.Add("BDOrderNo", typeof(string));

                    // These stay empty unless a gateway branch fills them. txtchecksum becomes the
                    // Paytm checksum or the Billdesk rdata and is returned as PostMsg. BDOrderNo
                    // is returned in its own column. PostURL is only written to the transaction
                    // log.
                    string txtchecksum = "";
                    string BDOrderNo = "";
                    string PostURL = "";
                    // Tables[0].Rows[0] is the order header (Status, Msg, OrderNo, BalPmtAmt,
                    // PGType, MopType, POS, WalAmt and contact fields). The email code also reads
                    // Tables[1] for the product type and Tables[2] for invoice rows. If Tables[0]
                    // has no row, this indexing throws and the caller gets a 500.
                    DataSet ds = SSDal.SSDal.Instance.CommonService.GenerateOrder(GetEnvironment, encInfo);
                    // Only an exact, case-sensitive SUCCESS runs the gateway or email work. Any
                    // other status skips straight to the response row, which then echoes that
                    // status and its Msg.
                    if (Convert.ToString(ds.Tables[0].Rows[0]["Status"]) == "SUCCESS")//For Success Order
                    {
                        #region Paytm Payment Gateway

                        // PGType is compared as text. A database null converts to an empty string,
                        // so it falls through to the email branch.
                        if (Convert.ToString(ds.Tables[0].Rows[0]["PGType"]) == "2")
                        {
                            try
                            {
                                // The checksum below is computed over exactly these key/value
                                // pairs, so the dictionary and the values sent to the gateway have
                                // to agree field for field.
                                Dictionary<string, string> parameter = new Dictionary<string, string>();
                                // A missing app setting comes back as null and the ToString call
                                // throws. The catch below then turns that into a 500 carrying the
                                // exception message.
                                string Merchantid = System.Configuration.ConfigurationManager.AppSettings["PaytmMerchantid"].ToString();
                                string MerchantKey = System.Configuration.ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
                                string CHANNEL_ID = System.Configuration.ConfigurationManager.AppSettings["PaytmCHANNEL_ID"].ToString();
                                string INDUSTRY_TYPE_ID = System.Configuration.ConfigurationManager.AppSettings["PaytmINDUSTRY_TYPE_ID"].ToString();
                                string WEBSITE = System.Configuration.ConfigurationManager.AppSettings["PaytmWEBSITE"].ToString();
                                string PGAPIURL = System.Configuration.ConfigurationManager.AppSettings["redirect_PGW_API_url"].ToString();
                                // The callback is the configured base plus a fixed path, so
                                // redirect_PGW_API_url is expected to end with a slash. For
                                // example, a base ending in /api/ gives
                                // /api/PaymentGateway/ReturnResponsePAYTM.
                                string CALLBACK_URL = PGAPIURL + "PaymentGateway/ReturnResponsePAYTM";

                                parameter.Add("MID", Merchantid);
                                // ORDER_ID is OrderNo, CUST_ID is FBONo rather than CustID, and
                                // TXN_AMOUNT is BalPmtAmt exactly as the database formats it, with
                                // no parsing.
                                parameter.Add("ORDER_ID", Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]));
                                parameter.Add("CUST_ID", Convert.ToString(ds.Tables[0].Rows[0]["FBONo"]));
                                parameter.Add("TXN_AMOUNT", Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]));
                                parameter.Add("CHANNEL_ID", CHANNEL_ID);
                                parameter.Add("INDUSTRY_TYPE_ID", INDUSTRY_TYPE_ID);
                                parameter.Add("WEBSITE", WEBSITE);
                                parameter.Add("CALLBACK_URL", CALLBACK_URL);
                                parameter.Add("MOBILE_NO", Convert.ToString(ds.Tables[0].Rows[0]["PGMobile"]));
                                parameter.Add("EMAIL", Convert.ToString(ds.Tables[0].Rows[0]["EMail"]));
                         
                                // The checksum comes from the merchant key and the dictionary
                                // above, and is handed back to the caller as PostMsg.
                                txtchecksum = paytm.CheckSum.generateCheckSum(MerchantKey, parameter);
                                // Despite its name, PostURL is a comma-separated KEY=value record
                                // of the same fields, for example
                                // MID=m1,ORDER_ID=o1,CUST_ID=f1,TXN_AMOUNT=..., stored only in the
                                // transaction log.
                                PostURL = "MID=" + Merchantid + ",ORDER_ID=" + Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]) + ",CUST_ID=" + Convert.ToString(ds.Tables[0].Rows[0]["FBONo"]);
                                PostURL += ",TXN_AMOUNT=" + Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]) + ",CHANNEL_ID=" + CHANNEL_ID + ",INDUSTRY_TYPE_ID=" + INDUSTRY_TYPE_ID;
                                PostURL += ",WEBSITE=" + WEBSITE + ",CALLBACK_URL=" + CALLBACK_URL + ",MOBILE_NO=" + Convert.ToString(ds.Tables[0].Rows[0]["PGMobile"]) + ",EMAIL=" + Convert.ToString(ds.Tables[0].Rows[0]["EMail"]);

                                var checksumVerified = paytm.CheckSum.verifyCheckSum(MerchantKey, parameter, txtchecksum);
                                List<PGProcessOrderResult> lstPGTransLog = new List<PGProcessOrderResult>();
                                if (Convert.ToString(ds.Tables[0].Rows[0]["MopType"]) != "0")//Not a REAL MONEY order
                                {
                                    // Logs the pending transaction with the merchant id, order
                                    // number, amount, MopType, CustID, the PostURL record in the
                                    // twentieth argument after GetEnvironment, and the checksum in
                                    // the twenty-sixth.
                                    lstPGTransLog = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, Merchantid, Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]), "",
                                   "", Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]), "", "", Convert.ToString(ds.Tables[0].Rows[0]["MopType"]), "",
                                   Convert.ToString(ds.Tables[0].Rows[0]["MopType"]), "NA", "NA", "", "", "", "NA", Convert.ToString(ds.Tables[0].Rows[0]["CustID"]), "", Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]), PostURL,
                                   "", "", "", "", "", txtchecksum, "", "", "", "", "", "");
                                }
                            }
                            catch (Exception ae)
                            {
                                // Any failure in config reading, checksum generation or logging
                                // ends the request here with a 500. No response row is produced,
                                // even though the data layer call has already returned SUCCESS.
                                return ResponseMessage(new HttpResponseMessage { StatusCode = HttpStatusCode.InternalServerError, ReasonPhrase = ae.Message });
                            }
                        }
                        #endregion Paytm Payment Gateway

                        #region Billdesk Payment Gateway
                        else if (Convert.ToString(ds.Tables[0].Rows[0]["PGType"]) == "3")
                        {
                            try
                            {
                                // BilldeskIntegration receives FBONo, OrderNo, BalPmtAmt,
                                // OrderDate converted to DateTime, and the constant 1. A null or
                                // unparseable OrderDate throws and ends in the 500 below.
                                PostURL = BilldeskIntegration((Convert.ToString(ds.Tables[0].Rows[0]["FBONo"])), Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]),
                                      Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]), Convert.ToDateTime(ds.Tables[0].Rows[0]["OrderDate"]), 1);

                                // The reply is treated as dot-separated segments, and the second
                                // one (index 1) is the payload. A reply with no dot throws
                                // IndexOutOfRangeException, which is caught below.
                                string[] JWStoken = PostURL.Split('.');

                                // The shared utility decodes the payload segment, and the bytes
                                // are read as UTF-8 JSON into BDOrderResponseDetails.
                                byte[] base64EncodedBytes = _commonUtility.Base64Decode(JWStoken[1]);
                                string ResPayloadData = Encoding.UTF8.GetString(base64EncodedBytes);

                                BDOrderResponseDetails ResPayload = JsonConvert.DeserializeObject<BDOrderResponseDetails>(ResPayloadData);

                                // The rdata of the second entry in links is what the client
                                // receives as PostMsg. With fewer than two links, or no parameters
                                // on that entry, this throws and the request returns 500.
                                txtchecksum = ResPayload.links[1].parameters.rdata;

                                // bdorderid is returned in the BDOrderNo column. Every other
                                // branch leaves that column empty.
                                BDOrderNo = ResPayload.bdorderid;

                                List<PGProcessOrderResult> lstPGTransLog = new List<PGProcessOrderResult>();
                                // Unlike the Paytm branch, this log is written whatever the
                                // MopType, with an empty merchant id. The PostURL position is left
                                // empty. The serialized payload goes where the Paytm call passes
                                // the checksum, and the token, serialized as a JSON string, goes
                                // in the next position.
                                lstPGTransLog = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, "", Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]), "",
                               "", Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]), "", "", Convert.ToString(ds.Tables[0].Rows[0]["MopType"]), "",
                               Convert.ToString(ds.Tables[0].Rows[0]["MopType"]), "NA", "NA", "", "", "", "NA", Convert.ToString(ds.Tables[0].Rows[0]["CustID"]),
                               "", Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]), "", "", "", "", "", "", JsonConvert.SerializeObject(ResPayload), JsonConvert.SerializeObject(PostURL), "", "", "", "", "");
                            }
                            catch (Exception ex)
                            {
                                // Same 500 shape as the outer handler, returned early so no
                                // response row is built.
                                var message = new HttpResponseMessage
                                {
                                    StatusCode = HttpStatusCode.InternalServerError,
                                    ReasonPhrase = ex.Message
                                };
                                return ResponseMessage(message);
                            }
                        }
                        #endregion Billdesk Payment Gateway

                        #region Real Money Success Email
                        else
                        {
                            
                            // Emails are sent only for MopType "0". Other MopType values in this
                            // non-gateway branch just get the response row.
                            if (Convert.ToString(ds.Tables[0].Rows[0]["MopType"]) == "0")
                            {
                                // Everything inside this try is best-effort. An exception from
                                // template loading, placeholder filling or sending is caught by
                                // the empty handler, so the order response still returns 200. If
                                // the order email fails first, the wallet email is skipped as
                                // well.
                                try
                                {
                                    #region POS/Non POS Email
                                    // True for any POS that is zero or positive, so only a
                                    // negative POS skips the order email. The wallet email below
                                    // is decided separately.
                                    if (Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        string Description = "";

                                        // The template file is loaded from disk for each email.
                                        // The replacement below changes this in-memory document,
                                        // so a fresh load keeps the values of one request out of
                                        // the next one.
                                        var xmlEmails = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                        IEnumerable<XElement> emailSource = null;

                                        // The product type comes from Tables[1] row 0. The exact
                                        // text EVENT / TRAINING selects the receipt template;
                                        // anything else gets the counter or delivery template
                                        // chosen by POS.
                                        if (Convert.ToString(ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                        {
                                            // This LINQ query is deferred and only runs in the
                                            // description loop further down, after the
                                            // placeholders have been replaced, which is why the
                                            // substituted text shows up in the body.
                                            emailSource =

                                          from template in xmlEmails.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                          select template;

                                            #region Replace values in Template

                                            // Placeholders are CDATA nodes anywhere in the file,
                                            // not only inside the chosen template. A node matches
                                            // only when its whole serialized text equals the
                                            // placeholder, for example <![CDATA[@FBOName]]> with
                                            // no extra spaces.
                                            var allCdatas = xmlEmails.DescendantNodes().OfType<XCData>();
                                            string InvLink = string.Empty;
                                            string InvLinkstr = string.Empty;

                                            foreach (var eachCdata in allCdatas)
                                            {
                                                InvLink = string.Empty;
                                                InvLinkstr = string.Empty;
                                                // The event template fills only @FBOName, @Amount
                                                // (from BillAmount) and @ReceiptNo. Any other
                                                // placeholder left in the file keeps its literal
                                                // text.
                                                if (eachCdata.ToString() == "<![CDATA[@FBOName]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["FBOName"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@Amount]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["BillAmount"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@ReceiptNo]]>")
                                                {
                                                    // Each Tables[2] row adds an anchor whose href is
                                                    // InvUrl and whose text is InvNo, followed by ", ".
                                                    foreach (DataRow dr in ds.Tables[2].Rows) //code to add multiple line items
                                                    {
                                                        InvLink = InvLink + "<a href=\"" + Convert.ToString(dr["InvUrl"]) + "\">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                    }
                                                    // Drops the final ", ". For example, two rows build
                                                    // "<a ...>A1</a>, <a ...>A2</a>, ", which is trimmed
                                                    // to end at A2</a>. With no invoice rows the string
                                                    // is empty, Substring throws, and the email
                                                    // try-catch absorbs it.
                                                    InvLink = InvLink.Substring(0, InvLink.Length - 2);
                                                    eachCdata.Value = InvLink;
                                                }

                                            }

                                            #endregion Replace values in Template
                                        }
                                        else
                                        {
                                            // A POS above zero picks the pickup-at-counter
                                            // template and zero picks home delivery. The outer
                                            // check keeps negative values from reaching here, so
                                            // emailSource is always assigned.
                                            if (Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) > 0)//For Counter 
                                            {
                                                emailSource =
                                                from template in xmlEmails.Descendants("EmailTemplates").Descendants("CounterEmail")//PickUp At Counter
                                                select template;
                                            }
                                            else if (Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) == 0)//For Non Counter 
                                            {
                                                emailSource =
                                                from template in xmlEmails.Descendants("EmailTemplates").Descendants("NonCounterEmail")//Home Delivery
                                                select template;
                                            }

                                            #region Replace values in Template

                                            // Same whole-document CDATA scan as the event branch
                                            // with a larger placeholder set: @InvNos gets plain
                                            // invoice numbers and @InvLink gets anchors.
                                            var allCdatas = xmlEmails.DescendantNodes().OfType<XCData>();
                                            string invNOLink = string.Empty;
                                            string invNoAttLink = string.Empty;

                                            foreach (var eachCdata in allCdatas)
                                            {
                                                // Both accumulators restart for every node, so each
                                                // placeholder's list is built from scratch even if
                                                // the placeholder appears more than once.
                                                invNOLink = string.Empty;
                                                invNoAttLink = string.Empty;
                                                if (eachCdata.ToString() == "<![CDATA[@FBOName]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["FBOName"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@OrderNo]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@FBOID]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["FBONo"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@Address]]>")
                                                {
                                                    eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["Address"]);
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    foreach (DataRow dr in ds.Tables[2].Rows)
                                                    {
                                                        invNoAttLink = invNoAttLink + Convert.ToString(dr["InvNo"]) + ", ";
                                                    }
                                                    // For example, InvNo values 101 and 102 build "101,
                                                    // 102, " and the trim leaves "101, 102".
                                                    invNoAttLink = invNoAttLink.Substring(0, invNoAttLink.Length - 2);
                                                    eachCdata.Value = invNoAttLink;
                                                }
                                                else if (eachCdata.ToString() == "<![CDATA[@InvLink]]>")
                                                {
                                                    foreach (DataRow dr in ds.Tables[2].Rows) //code to add multiple line items
                                                    {
                                                        invNOLink = invNOLink + "<a href=\"" + Convert.ToString(dr["InvUrl"]) + "\">" + Convert.ToString(dr["InvNo"]) + "</a>" + ", ";
                                                    }
                                                    invNOLink = invNOLink.Substring(0, invNOLink.Length - 2);
                                                    eachCdata.Value = invNOLink;
                                                }
                                            }
                                            #endregion Replace values in Template
                                        }


                                     
                                        // Enumerating the deferred query here reads the
                                        // description element after substitution. If several
                                        // templates share the element name the last one wins; with
                                        // none, Description stays empty.
                                        foreach (var valueSource in emailSource)
                                        {
                                            Description = (string)valueSource.Element("description");
                                        }




                                        // The recipient is the Email column of the header row. The
                                        // subject suffix follows POS again, and the body is the
                                        // substituted description text.
                                        EmailData emailData = new EmailData();
                                        emailData.To = Convert.ToString(ds.Tables[0].Rows[0]["Email"]);

                                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) > 0)//Counter
                                            emailData.Subject = "Your Aloe Store Order: " + Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                        else if (Convert.ToInt32(ds.Tables[0].Rows[0]["POS"]) == 0)//Non Counter
                                            emailData.Subject = "Your Aloe Store Order: " + Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";

                                        emailData.MailBody = Description;

                                        // Order emails use SetSMTPAloeSettings while the wallet
                                        // email uses SetSMTPWalSettings, and both are sent through
                                        // SendMail_SOLSANIX.
                                        SMTPSettings emailsettings = SetSMTPAloeSettings();
                                        SendMail_SOLSANIX(emailsettings, emailData);
                                    }

                                    #endregion POS/Non POS Email

                                    #region Wallet Email
                                    // The wallet email is separate from the order email and is
                                    // sent after it. Only a positive WalAmt triggers it.
                                    if (Convert.ToDecimal(ds.Tables[0].Rows[0]["WalAmt"]) > 0)
                                    {

                                        string WalDescription = "";

                                        // Loads a fresh copy so that placeholders already replaced
                                        // in the order email's document are present again for the
                                        // wallet template.
                                        var xmlEmails = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                        IEnumerable<XElement> emailSource =
                                            from template in xmlEmails.Descendants("EmailTemplates").Descendants("WalletUsage")
                                            select template;

                                        #region Replace values in Template

                                        // Matching CDATA nodes are filled from the header row
                                        // (name, amounts, OTP, FBONo, address) and from Tables[2]
                                        // for @InvNos.
                                        var allCdatas = xmlEmails.DescendantNodes().OfType<XCData>();


                                        string invNoAttLink = string.Empty;
                                        foreach (var eachCdata in allCdatas)
                                        {
                                            invNoAttLink = string.Empty;

                                            if (eachCdata.ToString() == "<![CDATA[@FBOName]]>")
                                            {
                                                eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["FBOName"]);
                                            }
                                            else if (eachCdata.ToString() == "<![CDATA[@WalAmt]]>")
                                            {
                                                // Amounts are formatted to two decimals and
                                                // round-tripped through decimal, which keeps the
                                                // parsed scale. For example, 12.5 becomes "12.50"
                                                // and 7 becomes "7.00".
                                                eachCdata.Value = Convert.ToDecimal(string.Format("{0:0.00}", ds.Tables[0].Rows[0]["WalAmt"])).ToString();
                                            }
                                            else if (eachCdata.ToString() == "<![CDATA[@NewWalletBalance]]>")
                                            {
                                                eachCdata.Value = Convert.ToDecimal(string.Format("{0:0.00}", ds.Tables[0].Rows[0]["NewWalletBalance"])).ToString();
                                            }
                                            else if (eachCdata.ToString() == "<![CDATA[@OTP]]>")
                                            {
                                                eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["OTP"]);
                                            }
                                            else if (eachCdata.ToString() == "<![CDATA[@FBOID]]>")
                                            {
                                                eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["FBONo"]);
                                            }
                                            else if (eachCdata.ToString() == "<![CDATA[@Address]]>")
                                            {
                                                eachCdata.Value = Convert.ToString(ds.Tables[0].Rows[0]["Address"]);
                                            }

                                            // This check runs for every node, separately from the
                                            // chain above. For events, @InvNos takes only
                                            // ReceiptNo from the first Tables[2] row; otherwise it
                                            // joins every InvNo as the order email does.
                                            if (Convert.ToString(ds.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                            {
                                                if (eachCdata.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    // Needs at least one row in Tables[2]. With none,
                                                    // the index throws and the catch skips the wallet
                                                    // email.
                                                    eachCdata.Value = Convert.ToString(ds.Tables[2].Rows[0]["ReceiptNo"]);
                                                }
                                            }
                                            else
                                            {
                                                if (eachCdata.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    foreach (DataRow dr in ds.Tables[2].Rows)
                                                    {
                                                        invNoAttLink = invNoAttLink + Convert.ToString(dr["InvNo"]) + ", ";
                                                    }
                                                    // Same trailing-separator trim as in the order
                                                    // email.
                                                    invNoAttLink = invNoAttLink.Substring(0, invNoAttLink.Length - 2);
                                                    eachCdata.Value = invNoAttLink;
                                                }
                                            }



                                        }
                                        #endregion Replace values in Template

                                        // Reads the WalletUsage description only now, after
                                        // substitution, because the deferred query is evaluated
                                        // here.
                                        foreach (var valueSource in emailSource)
                                        {
                                            WalDescription = (string)valueSource.Element("description");
                                        }

                                        EmailData emailData = new EmailData();
                                        emailData.To = Convert.ToString(ds.Tables[0].Rows[0]["Email"]);
                                        emailData.Subject = "Your SOLSANIX Wallet has been utilized";
                                        emailData.MailBody = WalDescription;

                                        // The wallet mail goes out with its own SMTP settings,
                                        // separate from the order email's.
                                        SMTPSettings emailsettings = SetSMTPWalSettings();
                                        SendMail_SOLSANIX(emailsettings, emailData);

                                    }
                                    #endregion Wallet Email
                                }
                                catch (Exception emailEx)
                                { }
                            }

                        }
                        #endregion Real Money Success Email
                    }

                    //Response Sucess erros
                    DataRow drow = dt.NewRow();
                    // The response row mirrors the header row for success and failure alike. For a
                    // non-SUCCESS status the gateway fields stay empty, and a column missing from
                    // the data set throws and turns the whole call into a 500.
                    drow["Status"] = Convert.ToString(ds.Tables[0].Rows[0]["Status"]);
                    drow["Msg"] = Convert.ToString(ds.Tables[0].Rows[0]["Msg"]);
                    drow["BillID"] = Convert.ToString(ds.Tables[0].Rows[0]["BillID"]);
                    drow["OrderNo"] = Convert.ToString(ds.Tables[0].Rows[0]["OrderNo"]);
                    drow["BalPmtAmt"] = Convert.ToString(ds.Tables[0].Rows[0]["BalPmtAmt"]);
                    drow["OrderDate"] = Convert.ToString(ds.Tables[0].Rows[0]["OrderDate"]);
                    drow["MopType"] = Convert.ToString(ds.Tables[0].Rows[0]["MopType"]);
                    drow["CustID"] = Convert.ToString(ds.Tables[0].Rows[0]["CustID"]);
                    // PostMsg carries the Paytm checksum or the Billdesk rdata, and is empty for
                    // the email branch and for failed orders.
                    drow["PostMsg"] = txtchecksum;
                    drow["FBONo"] = Convert.ToString(ds.Tables[0].Rows[0]["FBONo"]);
                    // Mobile is taken from PGMobile, the same column sent to Paytm as MOBILE_NO.
                    drow["Mobile"] = Convert.ToString(ds.Tables[0].Rows[0]["PGMobile"]);
                    drow["EMail"] = Convert.ToString(ds.Tables[0].Rows[0]["EMail"]);
                    drow["BDOrderNo"] = BDOrderNo;

                    dt.Rows.Add(drow);
                    // Returned with 200 even when Status is not SUCCESS, so callers have to check
                    // Status rather than the HTTP code.
                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                // Unhandled failures, such as a null encInfo or missing tables, become a 500 with
                // the exception message as the reason phrase.
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Builds a signed three-part string. Segment one is the serialized header {alg, clientid},
        /// segment two is the serialized payload, each passed through _commonUtility.Base64Encode,
        /// and segment three is the encoded signature over "header.payload". The result has the
        /// same dot-separated layout that GenerateOrder splits when reading the BilldeskIntegration
        /// reply.
        /// </summary>
        public string Encode(string algorithm, BDOrderRequestDetails payload, string secretKey, string clientId)
        {
            // Capacity 3 covers the header, payload and signature, added in that order.
            var segments = new List<string>(3);

            Dictionary<string, object> jwsKeyValuePairsHeaders = new Dictionary<string, object>();
            // algorithm is stored verbatim as alg, but the signature below is computed with
            // ComputeUsingH256Algorithm whatever this value says. A null algorithm or clientId
            // throws on ToString.
            jwsKeyValuePairsHeaders.Add("alg", algorithm.ToString());
            jwsKeyValuePairsHeaders.Add("clientid", clientId.ToString());

            var JwsHeader = Encoding.UTF8.GetBytes(_commonUtility.Serializer(jwsKeyValuePairsHeaders));
            var JwsPayload = Encoding.UTF8.GetBytes(_commonUtility.Serializer(payload));

            segments.Add(_commonUtility.Base64Encode(JwsHeader));
            segments.Add(_commonUtility.Base64Encode(JwsPayload));
            // The signed input is the first two encoded segments joined by a dot, for example
            // "H.P". The signature is computed before it is appended, so it covers exactly what
            // comes before the last dot.
            var stringToSign = string.Join(".", segments.ToArray());
            var bytesToSign = Encoding.UTF8.GetBytes(stringToSign);
            // The key is the UTF-8 bytes of secretKey, and the data is the UTF-8 bytes of "H.P".
            var signature = _commonUtility.ComputeUsingH256Algorithm(Encoding.UTF8.GetBytes(secretKey), bytesToSign);

            // The final form is "H.P.S".
            segments.Add(_commonUtility.Base64Encode(signature));
            return string.Join(".", segments.ToArray());
        }

        #endregion For Real Time payment through API

        /// <summary>
        /// Returns the filter data as a string from the data layer. Info must be non-empty, but it
        /// is not passed on; only GetEnvironment is.
        /// </summary>
        [HttpPost]
        [Route("Getfilters")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult Getfilters(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {
                    string result = SSDal.SSDal.Instance.CommonService.Getfilters(GetEnvironment);
                    return Ok(result); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// This and the banner, review, invoice-print and FBO routes share one pattern: a non-empty
        /// Info is required, the whole encInfo goes to the matching CommonService method, and its
        /// result is returned unchanged.
        /// </summary>
        [HttpPost]
        [Route("GetShippingDetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetShippingDetails(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataTable dt = SSDal.SSDal.Instance.CommonService.GetShippingDetails(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Banner rows come straight from GetBannerDisplay, with nothing filtered or reshaped here.
        /// </summary>
        [HttpPost]
        [Route("GetBannerDisplay")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult GetBannerDisplay(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataTable dt = SSDal.SSDal.Instance.CommonService.GetBannerDisplay(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Review rows for the request described by encInfo, returned as the data layer gives them.
        /// </summary>
        [HttpPost]
        [Route("SOLSANIXReviewDetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult SOLSANIXReviewDetails(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataTable dt = SSDal.SSDal.Instance.CommonService.SOLSANIXReviewDetails(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }

        /// <summary>
        /// Returns a DataSet rather than a DataTable, so the client receives the whole set from the
        /// data layer.
        /// </summary>
        [HttpPost]
        [Route("SOLSANIXGetReviewDetailsByID")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult SOLSANIXGetReviewDetailsByID(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataSet dt = SSDal.SSDal.Instance.CommonService.SOLSANIXGetReviewDetailsByID(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        #region PopUp Codes for Cafe

        /// <summary>
        /// Invoice print data from GetFBOInvPrint, passed through unchanged.
        /// </summary>
        [HttpPost]
        [Route("GetFBOInvPrint")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult  GetFBOInvPrint(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataTable dt = SSDal.SSDal.Instance.CommonService.GetFBOInvPrint(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// FBO details lookup. An empty result is still returned with 200.
        /// </summary>
        [HttpPost]
        [Route("getFBODetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult getFBODetails(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    DataTable dt = SSDal.SSDal.Instance.CommonService.getFBODetails(GetEnvironment, encInfo);

                    return Ok(dt); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        /// <summary>
        /// Unlike the read routes, this one calls an update and returns the data layer's string
        /// result with 200. A failure reported inside that string is not turned into an error
        /// status here.
        /// </summary>
        [HttpPost]
        [Route("UpdateFBODetails")]
        [AccessTokenAuthorization(true)]
        public IHttpActionResult UpdateFBODetails(EncParam encInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(encInfo.Info))
                {

                    string result = SSDal.SSDal.Instance.CommonService.UpdateFBODetails(GetEnvironment, encInfo);

                    return Ok(result); //HTTP 200 OK
                }

                return NotFound(); // HTTP 404 NotFound
            }
            catch (Exception ex)
            {
                var message = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.InternalServerError,
                    ReasonPhrase = ex.Message
                };
                return ResponseMessage(message);
            }
        }
        #endregion PopUp Codes for Cafe
    }


}
