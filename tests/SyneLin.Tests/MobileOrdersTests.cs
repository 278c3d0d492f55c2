/*
 * Covers app ordering and the wallet: orders through MobGenerateOrder paid by gateway or wallet,
 * wallet details and OTPs, top-ups, refunds and settings lists. Call and Read post or get under a
 * fresh guest token and return only the body, so outcomes are read from Status, Msg or Result. Otp
 * asks for a wallet OTP, then looks up the member's mobile and reads the code with Api.SmsOtp.
 * Order always asks for 1750.00 and lets a test set the wallet share, OTP, product and quantity.
 * Balances are checked afterwards with Api.Balance to show which calls moved money.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    /// <summary>App orders and the wallet. Each test uses its own seeded member 9170000000NN.</summary>
    public class MobileOrdersTests
    {
        static async Task<JToken> Call(string path, object body) =>
            (await Api.Post("api/Common/" + path, body, await Api.GuestToken())).Body;

        static async Task<JToken> Read(string path) => (await Api.Get("api/Common/" + path, await Api.GuestToken())).Body;

        /// <summary>
        /// The order matters: the OTP is generated first, then the mobile is looked up and the
        /// current code read for it.
        /// </summary>
        static async Task<string> Otp(string fbo)
        {
            await Call("GenerateWalletOTP", new { UserId = fbo });
            return Api.SmsOtp((string)(await Call("MobFboWalletDetails", new { FBOId = fbo }))["MobileNo"]);
        }

        /// <summary>
        /// PGAmt is fixed at 1750.00, CustID and ShipID are 0, and only one product line is sent; a
        /// walAmt of 0 means no wallet share.
        /// </summary>
        static Task<JToken> Order(string fbo, string pgType, decimal walAmt = 0, string otp = null, string paytmType = null,
            int productId = 1, int qty = 1) =>
            Call("MobGenerateOrder", new
            {
                FBONo = fbo, CustID = 0, PGType = pgType, PaytmType = paytmType, PGAmt = "1750.00", WalAmt = walAmt, WalletOTP = otp,
                ShipDetails = new { ShipID = 0, MobileNo = "9870000000" },
                Products = new[] { new { ProductId = productId, Qty = qty } }
            });


        [Fact]
        public async Task OrderPaidByPaytmGetsATokenOnBothPaths()
        {
            // With no wallet share the whole 1750.00 is left to the gateway with MopType 1 and a
            // non-empty PostMsg.
            var direct = await Order("917000000001", "2");
            Assert.Equal("SUCCESS", (string)direct["Status"]);
            Assert.Equal("1750.00", (string)direct["BalPmtAmt"]);
            Assert.Equal("1", (string)direct["MopType"]);
            Assert.NotEmpty((string)direct["PostMsg"]);

            // The allinonesdk variant also succeeds, and the different OrderNo shows that each
            // call creates its own order.
            var sdk = await Order("917000000001", "2", paytmType: "allinonesdk");
            Assert.Equal("SUCCESS", (string)sdk["Status"]);
            Assert.NotEqual((string)direct["OrderNo"], (string)sdk["OrderNo"]);
            Assert.NotEmpty((string)sdk["PostMsg"]);
        }

        [Fact]
        public async Task OrderPaidByBilldeskGetsABilldeskOrder()
        {
            // PGType 3 returns a BDOrderNo as well as a PostMsg.
            var order = await Order("917000000002", "3");
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.NotEmpty((string)order["BDOrderNo"]);
            Assert.NotEmpty((string)order["PostMsg"]);
        }

        [Fact]
        public async Task OrderPaidFromTheWalletIsPaidAtOnceAndMailed()
        {
            // The wallet pays the full 1750 with a valid OTP: MopType 0, 0.00 left to pay, and
            // mails go out for the order and the wallet debit.
            var order = await Order("917000000003", "2", 1750, await Otp("917000000003"));
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.Equal("0", (string)order["MopType"]);
            Assert.Equal("0.00", (string)order["BalPmtAmt"]);
            string orderNo = (string)order["OrderNo"];
            Assert.NotNull(await Api.Mail(orderNo, "Home Delivery"));
            Assert.NotNull(await Api.Mail("Wallet has been utilized", "arjun@shop.test"));

            // The ORDER receipt is DONE for 1750 and the balance has dropped to 1250.
            var receipt = (await Read("GetWalletReceiptDetailsBasedOnWalletId?ReceiptType=ORDER&WalletId=" + orderNo)).Single();
            Assert.Equal(1750m, (decimal)receipt["Amount"]);
            Assert.Equal("DONE", (string)receipt["Status"]);
            Assert.Equal(1250m, await Api.Balance("917000000003"));
        }

        [Fact]
        public async Task WalletDetailsAndWalletOtp()
        {
            // Amounts come back as strings; MaxAmount matches the WalletMaximumValue setting of
            // 50000.
            var details = await Call("MobFboWalletDetails", new { FBOId = "917000000004" });
            Assert.Equal("917000000004", (string)details["FBOId"]);
            Assert.Equal("2000.00", (string)details["AvlAmount"]);
            Assert.Equal("50000", (string)details["MaxAmount"]);
            Assert.Equal("9870000004", (string)details["MobileNo"]);

            // The code is not returned (OTP is null) but reads as six digits for the mobile.
            var otp = await Call("GenerateWalletOTP", new { UserId = "917000000004" });
            Assert.Equal("SUCCESS", (string)otp["Res"]);
            Assert.Null((string)otp["OTP"]);
            Assert.Matches("^[0-9]{6}$", Api.SmsOtp("9870000004"));

            // For an unknown member the OTP request FAILED and the balance reads 0.00.
            var unknown = await Call("GenerateWalletOTP", new { UserId = "917099999999" });
            Assert.Equal("FAILED", (string)unknown["Res"]);
            Assert.Equal("0.00", (string)(await Call("MobFboWalletDetails", new { FBOId = "917099999999" }))["AvlAmount"]);
        }

        [Fact]
        public async Task TopUpGetsAGatewayTokenAndStaysPendingUntilPaid()
        {
            // A PGType 1 top-up of 500 gets an OrderId starting with WAL and a TxnToken.
            var paytm = await Call("MobAddingAmountInWallet",
                new { DepositedBy = "917000000004", DepositedByName = "Hema Nair", TotalAmount = 500, MobileNo = "9870000004", PGType = 1 });
            Assert.StartsWith("WAL", (string)paytm["OrderId"]);
            Assert.NotEmpty((string)paytm["TxnToken"]);

            // A PGType 3 top-up also returns a BDOrderId.
            var billdesk = await Call("MobAddingAmountInWallet",
                new { DepositedBy = "917000000004", DepositedByName = "Hema Nair", TotalAmount = 300, MobileNo = "9870000004", PGType = 3 });
            Assert.NotEmpty((string)billdesk["TxnToken"]);
            Assert.NotEmpty((string)billdesk["BDOrderId"]);

            // Until paid, the TOPUP receipt is PENDING and the balance stays at 2000, the figure
            // WalletDetailsAndWalletOtp also expects for this member, so the two tests agree in
            // either order.
            var receipt = (await Read("GetWalletReceiptDetailsBasedOnWalletId?ReceiptType=TOPUP&WalletId=" + (string)paytm["OrderId"])).Single();
            Assert.Equal(500m, (decimal)receipt["Amount"]);
            Assert.Equal("PENDING", (string)receipt["Status"]);
            Assert.Equal(2000m, await Api.Balance("917000000004"));
        }

        [Fact]
        public async Task RefundIsStoredMailedAndTexted()
        {
            // The web refund of 100 goes through Api.Enc and is both mailed and texted with the
            // amount and member number.
            var web = await Call("InsertWalletRefunds", Api.Enc(new { FBONumber = "917000000005", FBOName = "Sunil Joshi", RefundAmount = 100 }));
            Assert.Equal("SUCCESS", (string)web[0]["Result"]);
            Assert.NotNull(await Api.Mail("Refund request for wallet money", "Rs. 100.00 from the wallet of FBO ID 917000000005"));
            Assert.Contains("Rs. 100, FBO ID 917000000005", Api.Sms("9870000005"));

            // The app refund of 200 reports NewWalletBalance 700 and texts the member again.
            var app = await Call("MobInsertWalletRefunds", new { FBONumber = "917000000005", FBOName = "Sunil Joshi", RefundAmount = 200 });
            Assert.Equal("SUCCESS", (string)app[0]["Result"]);
            Assert.Equal(700m, (decimal)app[0]["NewWalletBalance"]);
            Assert.Contains("Rs. 200, FBO ID 917000000005", Api.Sms("9870000005"));
        }

        [Fact]
        public async Task RefundPastTheBalanceOrOfAnUnknownMemberIsRefused()
        {
            // 500.01 is 0.01 over this member's 500 balance, so the refund is refused.
            var past = await Call("MobInsertWalletRefunds", new { FBONumber = "917000000006", FBOName = "Rekha Pillai", RefundAmount = 500.01 });
            Assert.Equal("FAILED", (string)past[0]["Result"]);
            var unknown = await Call("MobInsertWalletRefunds", new { FBONumber = "917099999999", FBOName = "Nobody", RefundAmount = 1 });
            Assert.Equal("FAILED", (string)unknown[0]["Result"]);
            // Neither refusal touched the balance or sent an SMS.
            Assert.Equal(500m, await Api.Balance("917000000006"));
            Assert.Equal("", Api.Sms("9870000006"));
        }

        [Fact]
        public async Task OrderPaidPartlyFromTheWalletLowersTheBalanceOnlyWithAValidOtpAndEnoughMoneyAndStock()
        {
            const string fbo = "917000000007";
            // 000000x can never match a six-digit code, so the order is refused on the OTP.
            Assert.Equal("Invalid or expired wallet OTP", (string)(await Order(fbo, "2", 500, "000000x"))["Msg"]);
            // Even with a valid OTP, 2500 from the wallet exceeds the 2000 balance.
            Assert.Equal("Insufficient wallet balance", (string)(await Order(fbo, "2", 2500, await Otp(fbo), qty: 2))["Msg"]);
            // Product 4 is out of stock, and product 3 listed twice with Qty 3 each is also
            // refused as out of stock.
            Assert.StartsWith("Out of stock", (string)(await Order(fbo, "2", productId: 4))["Msg"]);
            var twice = new { ProductId = 3, Qty = 3 };
            Assert.StartsWith("Out of stock", (string)(await Call("MobGenerateOrder", new { FBONo = fbo, PGType = "2", Products = new[] { twice, twice } }))["Msg"]);
            // None of the four refusals changed the balance.
            Assert.Equal(2000m, await Api.Balance(fbo));

            string otp = await Otp(fbo);
            // 500 from the wallet leaves 1750 - 500 = 1250 for the gateway with MopType 1, and the
            // balance drops from 2000 to 1500.
            var order = await Order(fbo, "2", 500, otp);
            Assert.Equal("SUCCESS", (string)order["Status"]);
            Assert.Equal("1250.00", (string)order["BalPmtAmt"]);
            Assert.Equal("1", (string)order["MopType"]);
            Assert.Equal(1500m, await Api.Balance(fbo));
            // Reusing the spent OTP fails, so each wallet OTP pays once.
            Assert.Equal("FAILED", (string)(await Order(fbo, "2", 500, otp))["Status"]);
        }

        [Fact]
        public async Task SettingsListsAnswer()
        {
            // Settings and gateways are read by GET, and the gateways come back in seeded order.
            var settings = await Read("GetBranchSettings");
            Assert.Contains(settings, s => (string)s["SettingName"] == "WalletMaximumValue" && (string)s["SettingValue"] == "50000");
            var gateways = await Read("GetPaymentGateways");
            Assert.Equal(new[] { "Paytm", "Billdesk" }, gateways.Select(g => (string)g["PGName"]));
            // The feature list is posted with no token and lists Wallet with StatusId 1.
            var features = (await Api.Post("api/Common/MobGetFeatureList", new { })).Body;
            Assert.Contains(features, f => (string)f["Feature"] == "Wallet" && (int)f["StatusId"] == 1);
        }
    }
}
