/*
 * Places a mobile order through the data layer, then acts on the first row of the first returned
 * table. Its PGType decides the next step: get a transaction token from the Paytm gateway, get an
 * order token through BilldeskIntegration, or (for other types with MopType "0") fill XML email
 * templates and send order and wallet-usage mails. Gateway and mail failures are caught locally
 * and ignored, so the response is still built from the order row. The gateway result comes back in
 * PostMsg, and the second gateway's order id in BDOrderNo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using SSDal;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using SyneLin.Helpers;
using Newtonsoft.Json;
using SyneLin.Filters;
using SyneLin.Models;
using System.Net;
using System.Xml.Linq;
using System.Web.Hosting;
using Paytm;
using Newtonsoft.Json.Linq;

namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        #region ApiMethods
        /// <summary>
        /// The AccessTokenAuthorization filter guards this endpoint. A response object is returned
        /// even on failure. An exception outside the inner catches ends in the outer catch, which
        /// sets only Msg and leaves the other fields null.
        /// </summary>
        [HttpPost]
        [Route("MobGenerateOrder")]
        [AccessTokenAuthorization(true)]
        public MobGenerateOrderop MobGenerateOrder(MobGenerateOrderIn obj)
        {
            MobGenerateOrderop objresponse = new MobGenerateOrderop();
            try
            {
                // Only a non-empty CustID string goes on. Otherwise the untouched response is
                // returned at the bottom, with every field still unset.
                if (!string.IsNullOrEmpty(obj.CustID.ToString()))
                {
                    DataTable dtOrder = new DataTable();
                    dtOrder.Clear();
                    dtOrder.Columns.Add("Status");
                    dtOrder.Columns.Add("Msg");
                    dtOrder.Columns.Add("BillID");
                    dtOrder.Columns.Add("OrderNo");
                    dtOrder.Columns.Add("BalPmtAmt");
                    dtOrder.Columns.Add("OrderDate");
                    dtOrder.Columns.Add("MopType");
                    dtOrder.Columns.Add("CustID");
                    dtOrder.Columns.Add("PostMsg");
                    dtOrder.Columns.Add("BDOrderNo");
                    string PostMsg = "";
                    string bdorderid = "";
                    string dataalloutput = "";

                    // Almost every later read indexes Tables[0].Rows[0]. Tables 1 and 2 are read
                    // only in the mail branch, for the product type and the per-invoice rows. A
                    // result with no tables or no rows throws on the next line and lands in the
                    // outer catch.
                    DataSet dsGenOrder = SSDal.SSDal.Instance.CommonService.MobGenerateOrder(GetEnvironment, obj);
                    // Only a SUCCESS status triggers gateway or mail work. Any other status passes
                    // straight to the response together with the data layer's Msg.
                    if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Status"]) == "SUCCESS")
                    {
                        // PGType "2" takes the Paytm path and "3" the BilldeskIntegration path.
                        // Any other value takes the mail path.
                        if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["PGType"]) == "2")
                        {
                            // Start Paytm
                            try
                            {
                                string MID = ConfigurationManager.AppSettings["PaytmMerchantid"].ToString();
                                // A null PaytmType, or any value other than allinonesdk (compared
                                // case-insensitively through ToLower), uses the server-side
                                // initiate-transaction call built below. The value allinonesdk
                                // hands token creation to AllInOneSdkTokenGeneration instead.
                                if (obj.PaytmType == null || obj.PaytmType.ToLower() != "allinonesdk")
                                {
                                    string MerchKey = ConfigurationManager.AppSettings["PaytmMerchantKey"].ToString();
                                    string CHANNEL_ID = ConfigurationManager.AppSettings["PaytmCHANNEL_ID"].ToString();
                                    string INDUSTRY_TYPE_ID = ConfigurationManager.AppSettings["PaytmINDUSTRY_TYPE_ID"].ToString();
                                    string WEBSITE = ConfigurationManager.AppSettings["PaytmWEBSITE"].ToString();
                                    string redirect_PGW_API_url = ConfigurationManager.AppSettings["redirect_PGW_API_url"].ToString();
                                    string PGWConnectionTypePAYTM = ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
                                    string Paytmcallbackurl = "";
                                    // PGWConnectionType must be exactly Staging or Live,
                                    // case-sensitive. Any other value leaves this URL empty, so
                                    // paytmurl starts with "?mid=". WebRequest.Create then throws,
                                    // and the catch below leaves PostMsg empty.
                                    if (PGWConnectionTypePAYTM == "Staging")
                                    {
                                        Paytmcallbackurl = ConfigurationManager.AppSettings["PaytmStagingURL"] + "/theia/api/v1/initiateTransaction";
                                    }
                                    else if (PGWConnectionTypePAYTM == "Live")
                                    {
                                        Paytmcallbackurl = ConfigurationManager.AppSettings["PaytmLiveURL"] + "/theia/api/v1/initiateTransaction";
                                    }

                                    string PGAPIURLTemp = redirect_PGW_API_url + "PaymentGateway/MobReturnResponsePAYTM";

                                    Dictionary<string, object> paramsone = new Dictionary<string, object>();
                                    Dictionary<string, string> head = new Dictionary<string, string>();

                                    Dictionary<string, object> body = new Dictionary<string, object>();

                                    Dictionary<string, string> txnAmount = new Dictionary<string, string>();
                                    // The amount is the data layer's BalPmtAmt text as returned,
                                    // not obj.PGAmt. The all-in-one path below uses PGAmt instead.
                                    txnAmount.Add("value", Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]));
                                    txnAmount.Add("currency", "INR");

                                    Dictionary<string, string> userInfo = new Dictionary<string, string>();
                                    // The gateway's customer id is the order row's FBONo, not
                                    // obj.CustID.
                                    userInfo.Add("custId", Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBONo"]));

                                    paramsone.Add("requestType", "Payment");
                                    paramsone.Add("mid", MID);
                                    paramsone.Add("websiteName", WEBSITE);
                                    paramsone.Add("orderId", Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]));
                                    paramsone.Add("txnAmount", txnAmount);
                                    paramsone.Add("userInfo", userInfo);
                                    // The order number is appended directly after ORDER_ID. When
                                    // the mode is neither Staging nor Live, no callbackUrl key is
                                    // added.
                                    if (PGWConnectionTypePAYTM == "Staging")
                                    {
                                        paramsone.Add("callbackUrl", "https://securegw-stage.paytm.in/theia/paytmCallback?ORDER_ID" + Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]));
                                    }
                                    else if (PGWConnectionTypePAYTM == "Live")
                                    {
                                        paramsone.Add("callbackUrl", "https://secure.paytmpayments.com/theia/paytmCallback?ORDER_ID" + Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]));
                                    }

                                    // The signature covers the JSON of paramsone alone. Newtonsoft
                                    // writes Dictionary entries in insertion order, so the body
                                    // serialized below reproduces the signed text. Adding or
                                    // changing paramsone entries after this line would make the
                                    // sent body differ from what was signed.
                                    string PaytmChecksum = Checksum.generateSignature(JsonConvert.SerializeObject(paramsone), MerchKey);

                                    head.Add("signature", PaytmChecksum);
                                    body.Add("body", paramsone);
                                    body.Add("head", head);
                                    // This produces {"body":{...},"head":{"signature":...}}, with
                                    // body first because it was added first.
                                    var pstring = JsonConvert.SerializeObject(body);

                                    // mid and orderId are sent in the query string as well as
                                    // inside the signed body.
                                    var paytmurl = Paytmcallbackurl + "?mid=" + MID + "&orderId=" + Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]);

                                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(paytmurl);
                                    webRequest.Method = "POST";
                                    webRequest.ContentType = "application/json";
                                    webRequest.ContentLength = pstring.Length;
                                    using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                                    {
                                        streamWriter.Write(pstring);
                                    } 

                                    string responseText = string.Empty;
                                    // GetResponse throws WebException on a non-success HTTP
                                    // status. The catch below absorbs it, and PostMsg stays empty.
                                    using (var streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
                                    {
                                        responseText = streamReader.ReadToEnd();
                                    }

                                    // The response is read dynamically. A missing body or
                                    // resultInfo member throws at the member access and is
                                    // absorbed the same way.
                                    dynamic res = JObject.Parse(responseText);

                                    // Only resultStatus "S" puts the txnToken into PostMsg, which
                                    // goes back to the app. Any other status leaves PostMsg empty.
                                    if (res.body.resultInfo.resultStatus == "S")
                                    {
                                        PostMsg = res.body.txnToken;
                                    }
                                    else
                                    {
                                        PostMsg= "";
                                    }
                                }
                                else
                                {
                                    FBOPaymentList objPayment = new FBOPaymentList();
                                    // The all-in-one path takes the amount from the request's
                                    // PGAmt and the mobile number from ShipDetails. ShipDetails
                                    // must therefore be present, or this throws into the empty
                                    // catch.
                                    objPayment.TotalAmount = Convert.ToDouble(obj.PGAmt);
                                    objPayment.DepositedBy = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBONo"]);
                                    objPayment.MobileNo = obj.ShipDetails.MobileNo;
                                    PostMsg = AllInOneSdkTokenGeneration(objPayment, Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]));
                                }

                                var input = new List<PGProcessOrderResult>();
                                // A transaction log row is written only when MopType is not "0",
                                // after either token path has run. The merchant id goes in the
                                // PaytmChecksum argument, and the token (possibly empty) goes in
                                // BClientInfo.
                                if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]) != "0")
                                {
                                    input = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment,
                                     PaytmChecksum: MID,
                                     OrderNo: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]),
                                     txn_amount: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]),
                                     mopType: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]),
                                     PayMode: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]),
                                     resp_code: "NA",
                                     resp_desc: "NA",
                                     CustID: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["CustID"]),
                                     trans_order_id: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]),
                                     BClientInfo: PostMsg);
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            // End Paytm
                        } 
                        else if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["PGType"]) == "3")
                        {
                            // Start Billdesk
                            try
                            {
                                // FBONo, OrderNo, BalPmtAmt, the order date and the constant 2 are
                                // passed to BilldeskIntegration. Its return value is treated as a
                                // dot-separated token.
                                dataalloutput = BilldeskIntegration(Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBONo"]), Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]), Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]), Convert.ToDateTime(dsGenOrder.Tables[0].Rows[0]["OrderDate"]), 2);

                                // The segment at index 1 is taken as the payload. For example,
                                // "aaa.bbb.ccc" yields "bbb", which is base64-decoded and read as
                                // UTF-8 JSON. A string with no dot throws IndexOutOfRangeException
                                // here, inside this branch's catch.
                                string[] tokenParts = dataalloutput.Split('.');
                                Byte[] payloadBytes = _commonUtility.Base64Decode(tokenParts[1]);

                                var Billdeskdata = Encoding.UTF8.GetString(payloadBytes);
                                BDOrderResponseDetails objres = JsonConvert.DeserializeObject<BDOrderResponseDetails>(Billdeskdata);
                                // links must have at least two entries. The authorization header
                                // of the second link goes back to the app in PostMsg, and
                                // bdorderid ends up in BDOrderNo.
                                PostMsg = objres.links[1].headers.authorization;
                                bdorderid = objres.bdorderid;
                                var input = new List<PGProcessOrderResult>();
                                if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]) != "0")
                                {
                                    // The merchant id comes from the decoded payload. The whole
                                    // payload is logged re-serialized, and the raw token string is
                                    // logged JSON-quoted through SerializeObject.
                                    input = SSDal.SSDal.Instance.ShoppingCartService.PGTransLog(GetEnvironment, objres.mercid, Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]), txn_amount: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]), mopType: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]), PayMode: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]), resp_code: "NA", resp_desc: "NA", CustID: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["CustID"]), trans_order_id: Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]), BClientInfo: ((Newtonsoft.Json.JsonConvert.SerializeObject(objres))), BTinyBdOrderid: Newtonsoft.Json.JsonConvert.SerializeObject(dataalloutput));
                                }
                            }
                            catch (Exception ex)
                            {
                                // After any failure in this branch, PostMsg and bdorderid keep
                                // whatever was assigned before the throw. The method goes on to
                                // build a normal response.
                                var resp = new HttpResponseMessage
                                {
                                    StatusCode = HttpStatusCode.InternalServerError,
                                    ReasonPhrase = ex.Message
                                };
                            }
                        }
                        else
                        {
                            // For any other PGType, mail is sent only when MopType is "0". Other
                            // MopType values do nothing in this branch.
                            if (Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]) == "0")
                            {
                                try
                                {
                                    // This test holds whenever POS is zero or positive. So in the
                                    // non-event branch one of the CounterEmail or NonCounterEmail
                                    // queries is always chosen. A negative POS skips the order
                                    // mail and goes straight to the wallet check.
                                    if (Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) > 0 || Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) == 0)
                                    {
                                        string description = "";
                                        // The template file is reloaded for each mail. The
                                        // in-place placeholder replacements below therefore never
                                        // carry over between requests, or between the order mail
                                        // and the wallet mail.
                                        XDocument xml = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                        IEnumerable<XElement> element = null;
                                        // The template choice depends on the product type in the
                                        // first row of table 1.
                                        if (Convert.ToString(dsGenOrder.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                        {
                                            // The query is deferred and runs only in the foreach
                                            // further down. That runs after the placeholders are
                                            // replaced, so it reads the filled text.
                                            element = from xmlconfig in xml.Descendants("EmailTemplates").Descendants("EventReceiptMail")
                                                      select xmlconfig;
                                            // Every CDATA node in the whole file is scanned, not
                                            // only those under the chosen template. A node matches
                                            // only on its full serialized form, so a placeholder
                                            // must be the entire CDATA content, e.g.
                                            // <![CDATA[@FBOName]]>.
                                            IEnumerable<XCData> cdataNodes = xml.DescendantNodes().OfType<XCData>();
                                            string sTemp = string.Empty;
                                            string sTemp1 = string.Empty;
                                            foreach (XCData xmlc in cdataNodes)
                                            {
                                                sTemp = string.Empty;
                                                sTemp1 = string.Empty;
                                                if (xmlc.ToString() == "<![CDATA[@FBOName]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBOName"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@Amount]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BillAmount"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@ReceiptNo]]>")
                                                {
                                                    // Each invoice row becomes an anchor to its InvUrl
                                                    // with InvNo as the text, followed by ", ".
                                                    foreach (DataRow row in dsGenOrder.Tables[2].Rows)
                                                    {
                                                        sTemp = sTemp + "<a href=\"" + Convert.ToString(row["InvUrl"]) + "\">" + Convert.ToString(row["InvNo"]) + "</a>, ";
                                                    }
                                                    // Dropping the last two characters removes the
                                                    // trailing separator. For example, rows A1 and A2
                                                    // give "<a href="u1">A1</a>, <a href="u2">A2</a>".
                                                    // With no rows, Substring(0, -2) throws and the
                                                    // empty catch below ends the mail step, wallet mail
                                                    // included.
                                                    sTemp = sTemp.Substring(0, sTemp.Length - 2);
                                                    xmlc.Value = sTemp;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Positive POS selects the counter template and zero
                                            // selects the non-counter one. The subject below is
                                            // chosen by the same test.
                                            if (Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) > 0)
                                            {
                                                element = from xmlconfig in xml.Descendants("EmailTemplates").Descendants("CounterEmail")
                                                          select xmlconfig;
                                            }
                                            else if (Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) == 0)
                                            {
                                                element = from xmlconfig in xml.Descendants("EmailTemplates").Descendants("NonCounterEmail")
                                                          select xmlconfig;
                                            }

                                            // This is the same whole-document CDATA scan as in the
                                            // event branch. Here it fills order number, id,
                                            // address and two forms of the invoice list.
                                            IEnumerable<XCData> cdataNodes = xml.DescendantNodes().OfType<XCData>();
                                            string sTemp2 = string.Empty;
                                            string sTemp3 = string.Empty;
                                            foreach (XCData xmlc in cdataNodes)
                                            {
                                                sTemp2 = string.Empty;
                                                sTemp3 = string.Empty;
                                                if (xmlc.ToString() == "<![CDATA[@FBOName]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBOName"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@OrderNo]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@FBOID]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBONo"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@Address]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Address"]);
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    foreach (DataRow row in dsGenOrder.Tables[2].Rows)
                                                    {
                                                        sTemp3 = sTemp3 + Convert.ToString(row["InvNo"]) + ", ";
                                                    }
                                                    // Plain invoice numbers are joined with ", " and the
                                                    // trailing separator is removed, e.g. rows X1 and X2
                                                    // give "X1, X2". No rows throws exactly as in the
                                                    // link list.
                                                    sTemp3 = sTemp3.Substring(0, sTemp3.Length - 2);
                                                    xmlc.Value = sTemp3;
                                                }
                                                if (xmlc.ToString() == "<![CDATA[@InvLink]]>")
                                                {
                                                    foreach (DataRow row in dsGenOrder.Tables[2].Rows)
                                                    {
                                                        sTemp2 = sTemp2 + "<a href=\"" + Convert.ToString(row["InvUrl"]) + "\">" + Convert.ToString(row["InvNo"]) + "</a>, ";
                                                    }
                                                    // This builds the same linked list as the event
                                                    // receipt, placed at @InvLink. It can sit in the
                                                    // same template as the plain @InvNos list.
                                                    sTemp2 = sTemp2.Substring(0, sTemp2.Length - 2);
                                                    xmlc.Value = sTemp2;
                                                }
                                            }
                                        }


                                        // If several template elements match, the last one's
                                        // description wins. A template with no description child
                                        // leaves description null.
                                        foreach (XElement desc in element)
                                        {
                                            description = (string)desc.Element("description");
                                        }
                                        var model = new EmailData();
                                        // The recipient is the Email column of the order row.
                                        model.To = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Email"]);
                                        // The subject suffix follows the same POS test as the
                                        // template choice.
                                        if (Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) > 0)
                                        {
                                            model.Subject = "Your Aloe Store Order: " + Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]) + " (Pick Up at Counter)";
                                        }
                                        else if (Convert.ToInt32(dsGenOrder.Tables[0].Rows[0]["POS"]) == 0)
                                        {
                                            model.Subject = "Your Aloe Store Order: " + Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]) + " (Home Delivery)";
                                        }
                                        model.MailBody = description;
                                        // SMTP settings are built for each send. A send failure
                                        // throws into the shared empty catch.
                                        var mailSettings = SetSMTPAloeSettings();
                                        SendMail_SOLSANIX(mailSettings, model);
                                    }

                                    // The wallet notice does not depend on the order mail. It is
                                    // sent whenever WalAmt is positive, even when POS is negative.
                                    // It shares one try with the order mail, though, so an earlier
                                    // throw skips it.
                                    if (Convert.ToDecimal(dsGenOrder.Tables[0].Rows[0]["WalAmt"]) > 0)
                                    {
                                        string description = "";
                                        XDocument xml = XDocument.Load(HostingEnvironment.MapPath("~/XmlSource/PelleNixEmailTemplates.config"));
                                        // This query is also deferred, and it reads WalletUsage
                                        // only after the placeholder loop below has filled it.
                                        var template = (from xmlconfig in xml.Descendants("EmailTemplates").Descendants("WalletUsage")
                                                     select xmlconfig);
                                        IEnumerable<XCData> cdataNodes = xml.DescendantNodes().OfType<XCData>();
                                        string sTemp = string.Empty;
                                        foreach (XCData xmlc in cdataNodes)
                                        {
                                            sTemp = string.Empty;
                                            if (xmlc.ToString() == "<![CDATA[@FBOName]]>")
                                            {
                                                xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBOName"]);
                                            }
                                            if (xmlc.ToString() == "<![CDATA[@WalAmt]]>")
                                            {
                                                // The amount is formatted to two decimals and then
                                                // parsed back. decimal keeps that scale, so a stored
                                                // 12.5 becomes "12.50" and stays 12.50 in the mail.
                                                xmlc.Value = Convert.ToDecimal(string.Format("{0:0.00}", dsGenOrder.Tables[0].Rows[0]["WalAmt"])).ToString();
                                            }

                                            if (xmlc.ToString() == "<![CDATA[@NewWalletBalance]]>")
                                            {
                                                // The new balance is rounded the same way, e.g. 100
                                                // becomes "100.00".
                                                xmlc.Value = Convert.ToDecimal(string.Format("{0:0.00}", dsGenOrder.Tables[0].Rows[0]["NewWalletBalance"])).ToString();
                                            }

                                            if (xmlc.ToString() == "<![CDATA[@OTP]]>")
                                            {
                                                xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OTP"]);
                                            }
                                            if (xmlc.ToString() == "<![CDATA[@FBOID]]>")
                                            {
                                                xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["FBONo"]);
                                            }
                                            if (xmlc.ToString() == "<![CDATA[@Address]]>")
                                            {
                                                xmlc.Value = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Address"]);
                                            }
                                            // Event orders fill @InvNos with only the first
                                            // table-2 row's ReceiptNo. Other orders join every
                                            // InvNo, as in the order mail.
                                            if (Convert.ToString(dsGenOrder.Tables[1].Rows[0]["ProductTypeName"]) == "EVENT / TRAINING")
                                            {
                                                if (xmlc.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    xmlc.Value = Convert.ToString(dsGenOrder.Tables[2].Rows[0]["ReceiptNo"]);
                                                }
                                            }
                                            else
                                            {
                                                if (xmlc.ToString() == "<![CDATA[@InvNos]]>")
                                                {
                                                    foreach (DataRow row in dsGenOrder.Tables[2].Rows)
                                                    {
                                                        sTemp = sTemp + Convert.ToString(row["InvNo"]) + ", ";
                                                    }
                                                    // Here too an empty table 2 makes Substring throw
                                                    // and the wallet mail is not sent.
                                                    sTemp = sTemp.Substring(0, sTemp.Length - 2);
                                                    xmlc.Value = sTemp;
                                                }
                                            }
                                        }
                                        //sendmail
                                        foreach (XElement desc in template)
                                        {
                                            description = (string)desc.Element("description");
                                        }
                                        var model = new EmailData();
                                        model.To = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Email"]);
                                        model.Subject = "Your SOLSANIX Wallet has been utilized";
                                        model.MailBody = description;
                                        var mailSettings = SetSMTPAloeSettings();
                                        SendMail_SOLSANIX(mailSettings, model);
                                    }
                                }
                                catch
                                 { }
                            }
                        }
                    }
                    DataRow drorder = dtOrder.NewRow();

                    drorder["Status"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Status"]);
                    drorder["Msg"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Msg"]);
                    drorder["BillID"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BillID"]);
                    drorder["OrderNo"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]);
                    drorder["BalPmtAmt"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]);
                    drorder["OrderDate"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderDate"]);
                    drorder["MopType"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]);
                    drorder["CustID"] = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["CustID"]);
                    drorder["BDOrderNo"] = bdorderid;
                    drorder["PostMsg"] = PostMsg;

                    dtOrder.Rows.Add(drorder);

                    // Response fields are copied as strings from the order row whatever the
                    // gateway outcome. PostMsg and BDOrderNo carry what the gateway branch
                    // produced, and stay empty when no branch set them.
                    objresponse.Status = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Status"]);
                    objresponse.Msg = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["Msg"]);
                    objresponse.BillID = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BillID"]);
                    objresponse.OrderNo = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderNo"]);
                    objresponse.BalPmtAmt = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["BalPmtAmt"]);
                    objresponse.OrderDate = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["OrderDate"]);
                    objresponse.MopType = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["MopType"]);
                    objresponse.CustID = Convert.ToString(dsGenOrder.Tables[0].Rows[0]["CustID"]);
                    objresponse.BDOrderNo = bdorderid;

                    objresponse.PostMsg = PostMsg;

                    return objresponse;
                }
                return objresponse;
            }
            catch (Exception ex)
            {
                // Only Msg is set. The exception text follows "Error occured" directly, with no
                // separator.
                objresponse.Msg = "Error occured" + ex.Message;
                return objresponse;
            }
        }
        #endregion
    }
}
