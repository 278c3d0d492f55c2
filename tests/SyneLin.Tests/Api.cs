using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyneLin.Tests
{
    /// <summary>The running service (SERVICE_URL, default http://127.0.0.1:8080/), its settings in src/Web.config,
    /// the mails at the SMTP stand-in (.run/Maildir) and the outside-services stand-in (127.0.0.1:8091).</summary>
    public static class Api
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("SERVICE_URL") ?? "http://127.0.0.1:8080/";
        public const string OutsideUrl = "http://127.0.0.1:8091/";
        public static readonly HttpClient Client = new HttpClient();
        /// <summary>A client that does not follow redirects, as a test reads a gateway page's redirect.</summary>
        public static readonly HttpClient Browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SyneLin.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static string Setting(string key) =>
            XDocument.Load(Path.Combine(Root, "src", "Web.config")).Descendants("appSettings").Elements("add")
                .First(e => (string)e.Attribute("key") == key).Attribute("value").Value;

        public static string Url(string path) => BaseUrl + path;

        /// <summary>The request's JSON encrypted as web clients send it in EncParam.Info.</summary>
        public static object Enc(object value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(Setting("AESKey"));
                aes.IV = Encoding.UTF8.GetBytes(Setting("AESIV"));
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
                return new { Info = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length)) };
            }
        }

        /// <summary>POSTs JSON (with a bearer token when given) and returns the status and parsed body.</summary>
        public static async Task<(int Status, JToken Body)> Post(string path, object body, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url(path))
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            if (token != null) request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            var response = await Client.SendAsync(request);
            return ((int)response.StatusCode, Parse(await response.Content.ReadAsStringAsync()));
        }

        public static async Task<(int Status, JToken Body)> Get(string path, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Url(path));
            if (token != null) request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            var response = await Client.SendAsync(request);
            return ((int)response.StatusCode, Parse(await response.Content.ReadAsStringAsync()));
        }

        static JToken Parse(string text)
        {
            try { return JToken.Parse(text); } catch (JsonException) { return new JValue(text); }
        }

        /// <summary>A guest token from the service (GenerateGuestAuthToken).</summary>
        public static async Task<string> GuestToken() => (string)(await Get("api/Common/GenerateGuestAuthToken")).Body;

        /// <summary>The member's settled wallet balance (MobFboWalletDetails).</summary>
        public static async Task<decimal> Balance(string fbo) =>
            (decimal)(await Post("api/Common/MobFboWalletDetails", new { FBOId = fbo }, await GuestToken())).Body["AvlAmount"];

        /// <summary>A fresh wallet OTP of the member, as the web's wallet desk (FLPWalletDeskTop) issues it, read from the member's SMS.</summary>
        public static async Task<string> WalletOtp(string fbo) =>
            SmsOtp((string)(await Post("api/Common/FLPWalletDeskTop", Enc(new { FBONo = fbo }), await GuestToken())).Body["Table"][0]["MobileNo"]);

        /// <summary>The six-digit code in the last SMS the gateway stand-in took for a mobile number.</summary>
        public static string SmsOtp(string mobile) => Regex.Match(Sms(mobile).Split('\n').Last(), @"\b\d{6}\b").Value;

        /// <summary>The texts the SMS gateway stand-in took for a mobile number, one a line, oldest first.</summary>
        public static string Sms(string mobile) =>
            string.Join("\n", JArray.Parse(Client.GetStringAsync(OutsideUrl + "sms/sent?destination=" + mobile).GetAwaiter().GetResult())
                .Select(m => (string)m["message"]));

        /// <summary>The mails the SMTP stand-in holds, as raw text, newest last.</summary>
        public static string[] Mails()
        {
            var dir = Path.Combine(Root, ".run", "Maildir", "new");
            return Directory.Exists(dir)
                ? new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName)).ToArray()
                : new string[0];
        }

        /// <summary>Waits up to five seconds for a mail that holds every given text.</summary>
        public static async Task<string> Mail(params string[] texts)
        {
            for (int i = 0; i < 50; i++)
            {
                var mail = Mails().LastOrDefault(m => texts.All(m.Contains));
                if (mail != null) return mail;
                await Task.Delay(100);
            }
            return null;
        }
    }
}
