/*
 * Places orders through GenerateOrder paid by wallet, by gateway or by both, and checks the amount
 * left to pay, the gateway checksum and request, the mails and the invoice; it then covers shop
 * lists, reviews and member details. Call passes every input through Api.Enc and posts it with a
 * new guest token, requiring HTTP 200, and Order keeps the first element of the answer. Any wallet
 * amount needs a code from Api.WalletOtp, which serves one order only. The static constructor
 * creates the Maildir folders under .run before the first test.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    /// <summary>Web orders (Paytm, Billdesk, wallet), shop content, reviews and member details.
    /// Members 910000000041 (wallet 20000) and 910000000042 (no wallet, Billdesk) of counter 41 are seeded for these tests.</summary>
    public class WebOrdersTests
    {
        /// <summary>
        /// Runs once, before the class is first used; CreateDirectory leaves existing folders
        /// alone, so reruns do not fail.
        /// </summary>
        static WebOrdersTests()
        {
            foreach (var dir in new[] { "tmp", "new", "cur" }) // the SMTP stand-in's Maildir needs its subfolders
                Directory.CreateDirectory(Path.Combine(Api.Root, ".run", "Maildir", dir));
        }

        static async Task<JToken> Call(string action, object input)
        {
            var (status, body) = await Api.Post("api/Common/" + action, Api.Enc(input), await Api.GuestToken());
            Assert.Equal(200, status);
            return body;
        }

        static async Task<JToken> Order(object input) => (await Call("GenerateOrder", input))[0];

        [Fact]
        public async Task PaytmOrderUsesPartOfTheWalletAndIsSignedForTheGateway()
        {
            // POS 0 with PGType 2 takes 250 from the wallet and leaves 1500.00 for the gateway;
            // MopType 1 marks that a gateway part remains.
            var order = await Order(new { FBONo = "910000000041", POS = 0, PGType = "2", WalAmt = 250, OTP = await Api.WalletOtp("910000000041"),
                Items = new[] { new { ProductId = 1, Qty = 1 } } });
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.Equal("1", (string)order["MopType"]);
            Assert.Equal("1500.00", (string)order["BalPmtAmt"]);
            Assert.StartsWith("WEB", (string)order["OrderNo"]);
            Assert.Equal("", (string)order["BDOrderNo"]);

            // The checksum is Paytm's: a 4-character salt, then HMAC-SHA256 (merchant key) over the sorted values and the salt.
            string checksum = (string)order["PostMsg"], salt = checksum.Substring(0, 4);
            // The callback that the checksum covers must reach a live route, not 404.
            string callback = Api.Setting("redirect_PGW_API_url") + "PaymentGateway/ReturnResponsePAYTM";
            Assert.NotEqual(404, await Answers(callback));
            // Pairs are listed by key in alphabetical order, and only their values are joined with
            // a pipe, so this order must match the sorted keys.
            var values = new[]
            {
                ("CALLBACK_URL", callback), ("CHANNEL_ID", Api.Setting("PaytmCHANNEL_ID")),
                ("CUST_ID", "910000000041"), ("EMAIL", (string)order["EMail"]), ("INDUSTRY_TYPE_ID", Api.Setting("PaytmINDUSTRY_TYPE_ID")),
                ("MID", Api.Setting("PaytmMerchantid")), ("MOBILE_NO", (string)order["Mobile"]), ("ORDER_ID", (string)order["OrderNo"]),
                ("TXN_AMOUNT", "1500.00"), ("WEBSITE", Api.Setting("PaytmWEBSITE"))
            };
            // PostMsg must equal salt + Base64(HMAC-SHA256(merchant key, v1|...|v10|salt)) in
            // full, so any changed value or setting breaks the match.
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Api.Setting("PaytmMerchantKey"))))
                Assert.Equal(checksum, salt + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(
                    string.Join("|", values.Select(v => v.Item2)) + "|" + salt))));
            Assert.Equal("9876500041", (string)order["Mobile"]);
        }

        [Fact]
        public async Task BilldeskOrderCarriesTheGatewaysOrder()
        {
            // The member without a wallet buys two of product 2, whose single unit is invoiced at
            // 1800 in the wallet test, so 2 × 1800 = 3600.00 goes to the gateway.
            var order = await Order(new { FBONo = "910000000042", POS = 1, Items = new[] { new { ProductId = 2, Qty = 2 } } });
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.Equal("3600.00", (string)order["BalPmtAmt"]);
            Assert.StartsWith("BD", (string)order["BDOrderNo"]);
            Assert.False(string.IsNullOrEmpty((string)order["PostMsg"]));
            // Each log entry's third space-separated field is the posted token; its second
            // dot-separated segment is base64url JSON, and Single picks the create request whose
            // orderid is this order.
            var log = JArray.Parse(await Api.Client.GetStringAsync(Api.OutsideUrl + "_test/log")).Select(e => (string)e);
            var created = log.Where(e => e.StartsWith("POST /billdesk-uat/u2/payments/ve1_2/orders/create "))
                .Select(e => JObject.Parse(Encoding.UTF8.GetString(Base64Url(e.Split(' ')[2].Split('.')[1]))))
                .Single(o => (string)o["orderid"] == (string)order["OrderNo"]);
            // ru is the return address given to the gateway; it must not answer 404.
            Assert.NotEqual(404, await Answers((string)created["ru"]));
        }

        /// <summary>
        /// Restores the standard Base64 alphabet and pads with = to a multiple of four: a
        /// 10-character segment gets (4 - 10 % 4) % 4 = 2 pad characters, and a 12-character one
        /// gets (4 - 0) % 4 = 0.
        /// </summary>
        static byte[] Base64Url(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));

        /// <summary>The status a gateway's return address answers with an empty result form (not following its redirect).</summary>
        static async Task<int> Answers(string url) => (int)(await Api.Browser.PostAsync(url, new System.Net.Http.StringContent(""))).StatusCode;

        [Fact]
        public async Task WalletOrdersArePaidAtOnceInvoicedAndMailed()
        {
            // WalAmt 1800 covers one unit of product 2 in full, so MopType is 0, nothing remains
            // to pay and the order is invoiced at once.
            string otp = await Api.WalletOtp("910000000041");
            var order = await Order(new { FBONo = "910000000041", POS = 1, WalAmt = 1800, OTP = otp, Items = new[] { new { ProductId = 2, Qty = 1 } } });
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.Equal("0", (string)order["MopType"]);
            Assert.Equal("0.00", (string)order["BalPmtAmt"]);
            // INV plus BillID padded to seven digits, so BillID 42 gives INV0000042.
            string orderNo = (string)order["OrderNo"], invNo = "INV" + ((string)order["BillID"]).PadLeft(7, '0');
            // POS 1 gives the pick-up subject, and the order mail must hold the invoice number and
            // an address line; the wallet mail must hold the invoice, the 1800.00 taken and the
            // OTP used.
            Assert.NotNull(await Api.Mail("Your Aloe Store Order: " + orderNo + " (Pick Up at Counter)", invNo, "14 Hill Road"));
            Assert.NotNull(await Api.Mail("Your SOLSANIX Wallet has been utilized", invNo, "1800.00", otp));

            var lines = await Call("GetFBOInvPrint", new { InvNo = invNo });
            Assert.Equal("Aloe Berry Nectar 1L", (string)lines.Single()["DisplayName"]);
            Assert.Equal(1800m, (decimal)lines[0]["NetAmt"]);
            Assert.Equal(orderNo, (string)lines[0]["OrderNo"]);

            // An event order is mailed as a receipt, delivered orders to the member's default address.
            var evt = await Order(new { FBONo = "910000000041", POS = 0, WalAmt = 500, OTP = await Api.WalletOtp("910000000041"), Items = new[] { new { ProductId = 5, Qty = 1 } } });
            // 500 from the wallet covers this order fully; POS 0 gives the Home Delivery subject.
            Assert.Equal("0.00", (string)evt["BalPmtAmt"]);
            Assert.NotNull(await Api.Mail("Your Aloe Store Order: " + (string)evt["OrderNo"] + " (Home Delivery)", "We have received 500.00"));
        }

        [Fact]
        public async Task TheWalletPartNeedsTheWalletOtpOnce()
        {
            decimal balance = await Api.Balance("910000000041");
            string otp = await Api.WalletOtp("910000000041");
            object Input(string code) => new { FBONo = "910000000041", POS = 1, WalAmt = 500, OTP = code, Items = new[] { new { ProductId = 5, Qty = 1 } } };
            // The wrong code is chosen so it cannot equal the issued one: if the OTP happens to be
            // 123456, 654321 is sent; the refused order must leave the balance as read before.
            Assert.Equal("Invalid or expired wallet OTP", (string)(await Order(Input(otp == "123456" ? "654321" : "123456")))["Msg"]);
            Assert.Equal(balance, await Api.Balance("910000000041"));
            Assert.Equal("SUCCESS", (string)(await Order(Input(otp)))["Status"]);
            // The right OTP places the order and debits exactly the 500.
            Assert.Equal(balance - 500, await Api.Balance("910000000041"));
            Assert.Equal("Invalid or expired wallet OTP", (string)(await Order(Input(otp)))["Msg"]);
        }

        [Fact]
        public async Task OrdersPastTheStockOrTheWalletAreRefused()
        {
            // A quantity far beyond the stock fails with an out-of-stock message even with a
            // gateway chosen.
            var tooMany = await Order(new { FBONo = "910000000041", POS = 1, PGType = "2", Items = new[] { new { ProductId = 1, Qty = 100000 } } });
            Assert.Equal("FAILED", (string)tooMany["Status"]);
            Assert.Contains("out of stock", (string)tooMany["Msg"]);
            // Product 3 is refused even at quantity 1, as none is on hand.
            var noneAtStore = await Order(new { FBONo = "910000000041", POS = 1, Items = new[] { new { ProductId = 3, Qty = 1 } } });
            Assert.Contains("out of stock", (string)noneAtStore["Msg"]);
            // Any wallet amount from a member without a wallet fails on balance.
            var noWallet = await Order(new { FBONo = "910000000042", POS = 1, WalAmt = 100, Items = new[] { new { ProductId = 1, Qty = 1 } } });
            Assert.Equal("FAILED", (string)noWallet["Status"]);
            Assert.Equal("Insufficient wallet balance", (string)noWallet["Msg"]);
            var unknown = await Order(new { FBONo = "919999999999", Items = new[] { new { ProductId = 1, Qty = 1 } } });
            Assert.Equal("Member not found", (string)unknown["Msg"]);

            var (status, _) = await Api.Post("api/Common/GenerateOrder", new { Info = "" }, await Api.GuestToken());
            Assert.Equal(404, status);
        }

        [Fact]
        public async Task ShopContentLists()
        {
            // Getfilters returns a JSON string, so it is parsed a second time before reading
            // categories, tags and prices.
            var filters = JObject.Parse((string)await Call("Getfilters", new { }));
            Assert.Equal(6, filters["Categories"].Count());
            Assert.Contains("New", filters["Tags"].Select(t => (string)t["Tag"]));
            Assert.Equal(500m, (decimal)filters["PriceRange"][0]["MinPrice"]);

            var banners = await Call("GetBannerDisplay", new { Page = "Home" });
            Assert.Equal(new[] { "Aloe drinks week", "New protein powder" }, banners.Select(b => (string)b["Title"]));

            var addresses = await Call("GetShippingDetails", new { FBONo = "910000000041" });
            Assert.Equal("Mumbai", (string)addresses.Single()["CityName"]);
            Assert.Equal("400001", (string)addresses[0]["Pincode"]);
        }

        [Fact]
        public async Task ReviewIsStoredThenListed()
        {
            // Storing a review returns the product's review list with the new review first and the
            // reviewer's name filled in, though no name was sent.
            var list = await Call("SOLSANIXReviewDetails", new { FBONo = "910000000042", ProductId = 3, Ratings = 4, Reviews = "Soft skin", Comments = "Works well." });
            Assert.Equal("Soft skin", (string)list[0]["Reviews"]);
            Assert.Equal("Nisha Iyer", (string)list[0]["Name"]);

            // Ratings outside 1-5 and unknown products store nothing.
            list = await Call("SOLSANIXReviewDetails", new { FBONo = "910000000042", ProductId = 3, Ratings = 9, Reviews = "Too high" });
            Assert.DoesNotContain(list, r => (string)r["Reviews"] == "Too high");
            Assert.Empty(await Call("SOLSANIXReviewDetails", new { FBONo = "910000000042", ProductId = 999, Ratings = 3, Reviews = "Ghost" }));

            // Table holds the product summary and Table1 its reviews; two reviews averaging 4.5
            // means their ratings add up to 9.
            var byId = await Call("SOLSANIXGetReviewDetailsByID", new { ProductId = 2 });
            Assert.Equal(2, (int)byId["Table"][0]["ReviewCount"]);
            Assert.Equal(4.5m, (decimal)byId["Table"][0]["AvgRating"]);
            Assert.Equal(2, byId["Table1"].Count());
        }

        [Fact]
        public async Task MemberDetailsChangeShowsOnNextRead()
        {
            var before = (await Call("getFBODetails", new { FBONo = "910000000042" }))[0];
            Assert.Equal("Nisha", (string)before["FirstName"]);
            Assert.Equal("Bengaluru", (string)before["CityName"]);

            // This is also answered as a JSON string; only Email and Pincode are sent, the city
            // follows the new pincode and Address1 keeps its stored value.
            var result = JObject.Parse((string)await Call("UpdateFBODetails", new { FBONo = "910000000042", Email = "nisha.iyer@shop.test", Pincode = "110001" }));
            Assert.Equal("SUCCESS", (string)result["Status"]);
            var after = (await Call("getFBODetails", new { FBONo = "910000000042" }))[0];
            Assert.Equal("nisha.iyer@shop.test", (string)after["Email"]);
            Assert.Equal("New Delhi", (string)after["CityName"]);
            Assert.Equal("22 Brigade Road", (string)after["Address1"]);

            // An unknown pincode fails the update.
            Assert.Equal("FAILED", (string)JObject.Parse((string)await Call("UpdateFBODetails", new { FBONo = "910000000042", Pincode = "999999" }))["Status"]);
            Assert.Equal("Member not found", (string)JObject.Parse((string)await Call("UpdateFBODetails", new { FBONo = "919999999999", Email = "x@shop.test" }))["Msg"]);
        }
    }
}
