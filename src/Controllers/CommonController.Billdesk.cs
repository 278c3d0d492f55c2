/*
 * Builds a BillDesk order-create request from an order's number, amount and date, posts it, and
 * returns the raw response body. Merchant, client and secret values come from AppSettings. The
 * order, device and additional-info objects are filled in and passed to Encode with HS256 and the
 * secret key. The string Encode returns is sent as the request body and also supplies the bearer
 * header. The PGWConnectionType setting picks the endpoint and ReturnCallbackID picks the return
 * URL; any failure yields an empty string instead of an exception.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Net;
using SSDal;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Web.UI;
using System.Net.Http;
using Newtonsoft.Json;
using System.Runtime.Remoting.Contexts;
using Microsoft.Win32;
using System.Security.Policy;


namespace SyneLin.Controllers
{
    public partial class CommonController : ApiController
    {
        /// <summary>
        /// Returns the response text exactly as received, or an empty string on any exception, so
        /// callers must treat "" as failure. BalPmtAmt is passed through unchanged as the amount
        /// string.
        /// </summary>
        public string BilldeskIntegration(string FBONo, string OrderNo, string BalPmtAmt, DateTime OrderDate,int ReturnCallbackID)
        {
            string strResult = string.Empty;
            try
            {
                

                string requestUrl = "";
                
                string strAccessToken = string.Empty;

                // A missing key makes ToString throw, which the catch turns into an empty result.
                string BilldeskMerchantid = System.Configuration.ConfigurationManager.AppSettings["BilldeskMerchantid"].ToString();
                string BilldeskClientid = System.Configuration.ConfigurationManager.AppSettings["BilldeskClientid"].ToString();
                string BilldeskSecretkey = System.Configuration.ConfigurationManager.AppSettings["BilldeskSecretkey"].ToString();
                string PGWConnectionType = System.Configuration.ConfigurationManager.AppSettings["PGWConnectionType"].ToString();
                string redirect_PGW_API_url = System.Configuration.ConfigurationManager.AppSettings["redirect_PGW_API_url"].ToString();

                BDOrderRequestDetails orderRequest = new BDOrderRequestDetails();
                Device device = new Device();
                AdditionalInfo additionalInfo = new AdditionalInfo();

                orderRequest.orderid = OrderNo;
                orderRequest.mercid = BilldeskMerchantid;
                // The zzz specifier appends the server's local UTC offset in hours:minutes form,
                // for example +00:00 on a server set to UTC.
                orderRequest.order_date = OrderDate.ToString("yyyy-MM-ddTHH:mm:sszzz");  //  "yyyy-MM-ddTHH:mm:sszzz"
                orderRequest.currency = "356";
                orderRequest.itemcode = "DIRECT";
                orderRequest.amount = BalPmtAmt;

                //ReturnCallbackID
                //1 = Web 
                //2 = Mobile
                //otherwise = Mobile Wallet

                if (ReturnCallbackID == 1)
                {
                    // Only 1 and 2 are matched exactly; every other value, including 0 or a
                    // negative number, selects the wallet return path.
                    orderRequest.ru = redirect_PGW_API_url + "PaymentGateway/ReturnResponseBilldesk";//Response URL
                }
                else if (ReturnCallbackID == 2)
                {
                    orderRequest.ru = redirect_PGW_API_url + "PaymentGateway/MobileReturnResponseBilldesk";//Response URL
                }
                else
                {
                    orderRequest.ru = redirect_PGW_API_url + "PaymentGateway/MobileReturnResponseWalletBilldesk";//Response URL
                }

                additionalInfo.additional_info1 = FBONo;

                //from proxy server
                string stringIpAddress;
                // Prefers the proxy-supplied forwarded address and falls back to REMOTE_ADDR when
                // that header is absent or empty.
                stringIpAddress = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(stringIpAddress))
                {
                    stringIpAddress = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                   
                    
                    System.Net.Http.Headers.HttpRequestHeaders headers = this.ActionContext.Request.Headers;

                device.init_channel = "internet";
                device.user_agent = headers.UserAgent.ToString();
                device.ip = stringIpAddress;
                device.accept_header = "text/html";
                device.browser_javascript_enabled = "false";
                device.browser_language = "en-US";
                orderRequest.device = device;
                orderRequest.additional_info = additionalInfo;
                // The returned string needs at least one '.', because its second dot-separated
                // segment becomes the Authorization value below.
                strAccessToken = Encode(Constants.JwtHashAlgorithm.HS256, orderRequest, BilldeskSecretkey, BilldeskClientid);

                // When the setting is neither Staging nor Live, requestUrl stays empty,
                // WebRequest.Create throws, and the method returns "".
                if (PGWConnectionType == "Staging")
                {
                    requestUrl = ConfigurationManager.AppSettings["BilldeskStagingURL"] + "/u2/payments/ve1_2/orders/create";
                }
                else if (PGWConnectionType == "Live")
                {
                    requestUrl = ConfigurationManager.AppSettings["BilldeskLiveURL"] + "/payments/ve1_2/orders/create";
                }

                // Round-tripping through a string drops fractions of a second, and the header
                // carries local time as 14 digits.
                DateTime requestTime = DateTime.Parse(DateTime.Now.ToString());
                string strDate = requestTime.ToString("yyyyMMddHHmmss");  //yyyyMMddHHmmss
                string strGuid = Guid.NewGuid().ToString();


                // This is a process-wide setting that affects every later
                // ServicePointManager-based connection in the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;


                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Method = "POST";
                request.ContentType = "application/jose";
                request.Accept = "application/jose";
                request.Headers.Add("BD-Timestamp", strDate);
                // Removing the hyphens leaves the trace id as the 32 hex digits of a fresh GUID.
                request.Headers.Add("BD-Traceid", strGuid.Replace("-", ""));
                request.Headers.Add("Authorization", "Bearer " + strAccessToken.Split('.')[1]);
                // The body must be written and its stream closed before GetResponse is called.
                using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(strAccessToken);
                }
                // A non-success HTTP status makes GetResponse throw a WebException, so error
                // bodies are never returned, only "".
                using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    strResult = reader.ReadToEnd();
                }

            }
            catch (Exception)
            {
                strResult = "";
            }
            return strResult;
        }
    }
}
