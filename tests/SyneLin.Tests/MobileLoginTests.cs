/*
 * Drives the app login endpoint MobCustLogin through its numeric Type modes and checks the
 * sessions it hands out by using the returned token on a launch call. Login posts under a guest
 * token unless one is given, and Device gives each login a random device id. LaunchWith reduces a
 * launch call to its status: 200 for a live token and 401 for a replaced one. OTPs are never read
 * from responses; Api.SmsOtp supplies the code for the member's mobile. The launch, product,
 * registration-lookup and SMS-gateway tests read seeded catalogue data, and the SMS test reads an
 * outside message log through Sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    public class MobileLoginTests
    {
        /// <summary>
        /// Returns only the body; an explicit token is passed for session renewal, and otherwise a
        /// guest token is fetched.
        /// </summary>
        static async Task<JToken> Login(object body, string token = null) =>
            (await Api.Post("api/Common/MobCustLogin", body, token ?? await Api.GuestToken())).Body;

        /// <summary>
        /// Builds dev- plus the first 12 hex characters of a new GUID, so each login gets its own
        /// device id.
        /// </summary>
        static string Device() => "dev-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Reads the messages logged for one destination from the outside SMS endpoint and parses
        /// them as a JSON array.
        /// </summary>
        static async Task<JArray> Sent(string mobile) =>
            JArray.Parse(await Api.Client.GetStringAsync(Api.OutsideUrl + "sms/sent?destination=" + mobile));

        /// <summary>
        /// Returns the status code only, as a probe of whether a session token is accepted.
        /// </summary>
        static async Task<int> LaunchWith(string token) =>
            (await Api.Post("api/Common/MobLaunchDataBestseller", new { Action = "BestSellerOnly" }, token)).Status;

        [Fact]
        public async Task PasswordAndOtpLoginGiveAWorkingSession()
        {
            var device = Device();
            // Type 0 is a password login; this seeded member comes back with UserType 1, and the
            // token must open a launch call.
            var login = await Login(new { UserId = "910000000001", Password = "test1234", Type = 0, DeviceId = device });
            Assert.Equal("SUCCESS", (string)login["Res"]);
            Assert.Equal("Ravi", (string)login["FirstName"]);
            Assert.Equal(1, (int)login["UserType"]);
            Assert.Equal(200, await LaunchWith((string)login["AccessToken"]));

            device = Device();
            // Type 1 issues an OTP without returning it (OTP is blank) and reports
            // MOBILEOTPExpired as 300.
            var issued = await Login(new { UserId = "910000000051", Type = 1, DeviceId = device });
            Assert.Equal("SUCCESS", (string)issued["Res"]);
            Assert.Equal("", (string)issued["OTP"]);
            Assert.Equal(300, (int)issued["MOBILEOTPExpired"]);
            // Type 2 checks the code on the same device id the OTP was issued for.
            var checkedOtp = await Login(new { UserId = "910000000051", OTP = Api.SmsOtp("9876500051"), Type = 2, DeviceId = device });
            Assert.Equal("SUCCESS", (string)checkedOtp["Res"]);
            Assert.Equal(200, await LaunchWith((string)checkedOtp["AccessToken"]));
        }

        [Fact]
        public async Task ChangedPasswordReplacesTheOldOne()
        {
            var guest = await Api.GuestToken();
            // Type 3 changes the password, given the current one.
            var changed = (await Api.Post("api/Common/MobCustLoginchangepassword",
                new { UserId = "910000000052", Password = "test1234", NewPassword = "newpass52", Type = 3 }, guest)).Body;
            Assert.Equal("SUCCESS", (string)changed["Res"]);
            Assert.Equal("910000000052", (string)changed["UserNo"]);
            // Afterwards only the new password logs in, so this test needs the seeded password
            // unchanged when it starts.
            Assert.Equal("FAILED", (string)(await Login(new { UserId = "910000000052", Password = "test1234", Type = 0, DeviceId = Device() }))["Res"]);
            Assert.Equal("SUCCESS", (string)(await Login(new { UserId = "910000000052", Password = "newpass52", Type = 0, DeviceId = Device() }))["Res"]);

            // Repeating the change with the now-stale password gives a null Res, not FAILED.
            var wrongOld = (await Api.Post("api/Common/MobCustLoginchangepassword",
                new { UserId = "910000000052", Password = "test1234", NewPassword = "other", Type = 3 }, guest)).Body;
            Assert.Null((string)wrongOld["Res"]);
        }

        [Fact]
        public async Task WrongPasswordOrOtpAndForeignTokensAreRefused()
        {
            // A wrong password fails and returns no token; an unknown user fails the same way.
            var wrong = await Login(new { UserId = "910000000002", Password = "nope", Type = 0, DeviceId = Device() });
            Assert.Equal("FAILED", (string)wrong["Res"]);
            Assert.Null((string)wrong["AccessToken"]);
            Assert.Equal("FAILED", (string)(await Login(new { UserId = "919999999999", Password = "test1234", Type = 0, DeviceId = Device() }))["Res"]);

            var device = Device();
            await Login(new { UserId = "910000000002", Type = 1, DeviceId = device });
            string otp = Api.SmsOtp("9876500002");
            // Chooses a wrong code that always differs from the real one: 111111 if the real code
            // is 000000, otherwise 000000.
            var bad = await Login(new { UserId = "910000000002", OTP = otp == "000000" ? "111111" : "000000", Type = 2, DeviceId = device });
            Assert.Equal("Invalid OTP", (string)bad["Msg"]);
            var good = await Login(new { UserId = "910000000002", OTP = otp, Type = 2, DeviceId = device });
            Assert.Equal("SUCCESS", (string)good["Res"]);
            // Reusing the same OTP after a successful check fails, so each code works once.
            Assert.Equal("FAILED", (string)(await Login(new { UserId = "910000000002", OTP = otp, Type = 2, DeviceId = device }))["Res"]);

            // Type 6 renews a session only for the user whose token is sent.
            Assert.Null((string)(await Login(new { UserId = "910000000002", Type = 6, DeviceId = device }))["Res"]);
            // Only the call that carries the OTP session's token gets SUCCESS.
            var renewed = await Login(new { UserId = "910000000002", Type = 6, DeviceId = device }, (string)good["AccessToken"]);
            Assert.Equal("SUCCESS", (string)renewed["Res"]);
            // Renewal replaces the old token: the old one now gets 401 while the renewed one gets
            // 200.
            Assert.Equal(401, await LaunchWith((string)good["AccessToken"]));
            Assert.Equal(200, await LaunchWith((string)renewed["AccessToken"]));
        }

        [Fact]
        public async Task LaunchScreensListProductsBannersCategoriesAndFavourites()
        {
            var guest = await Api.GuestToken();
            // Action All returns new arrivals, banners, categories and this member's favourites in
            // one body.
            var all = (await Api.Post("api/Common/MobLaunchData", new { Action = "All", FBONo = "910000000051" }, guest)).Body;
            Assert.Equal(new[] { "4", "1" }, all["NewArrivalproducts"].Select(p => (string)p["ProductId"]));
            Assert.Equal(2, all["Bannerobj"].Count());
            Assert.EndsWith("BannerImages/summer-offer.jpg", (string)all["Bannerobj"][0]["BannerImage"]);
            Assert.Contains(all["Categoryobj"], c => (string)c["CategoryName"] == "Drinks");
            // Member 910000000051 has products 1 and 3 as favourites, each flagged IsFav 1.
            Assert.Equal(new[] { "1", "3" }, all["MyFavorites"].Select(p => (string)p["ProductId"]));
            Assert.All(all["MyFavorites"], p => Assert.Equal("1", (string)p["IsFav"]));

            // The bestseller and favourites actions return those lists on their own; both are sent
            // Action BestSellerOnly.
            var best = (await Api.Post("api/Common/MobLaunchDataBestseller", new { Action = "BestSellerOnly", FBONo = "910000000051" }, guest)).Body;
            Assert.Equal(new[] { "1", "2", "4" }, best["MobLaunchDataBestseller"].Select(p => (string)p["ProductId"]));
            var favs = (await Api.Post("api/Common/MobLaunchDataMyFavorites", new { Action = "BestSellerOnly", FBONo = "910000000051" }, guest)).Body;
            Assert.Equal(new[] { "1", "3" }, favs["MobLaunchDataMyFavorites"].Select(p => (string)p["ProductId"]));

            // Product 4 is seeded out of stock, with one image and no attributes.
            var one = (await Api.Post("api/Common/MobLaunchoneData", new { Action = "Product", ProductId = "4", FBONo = "910000000001" }, guest)).Body;
            Assert.Equal("4", (string)one["ProductId"]);
            Assert.Equal("Nutrition", (string)one["ProductCategoryName"]);
            Assert.Equal("Out of Stock", (string)one["StockMsg"]);
            Assert.EndsWith("ProductImages/p4.png", (string)one["ImageUrls"].Single()["Image"]);
            Assert.Empty(one["Attributes"]);
            // Even without FBONo, product 1 lists its single related product 2 and two attributes,
            // the first one selected.
            one = (await Api.Post("api/Common/MobLaunchoneData", new { Action = "Product", ProductId = "1" }, guest)).Body;
            Assert.Equal("2", (string)one["Relatedproductslist"].Single()["ProductId"]);
            Assert.Equal(new[] { "1", "0" }, one["Attributes"].Select(a => (string)a["IsSelect"]));

            // Category 2 tags only product 3.
            var tag = (await Api.Post("api/Common/MobCatTag", new { Action = "Category", CategoryId = "2" }, guest)).Body;
            Assert.Equal("3", (string)tag["CatTagProdcuts"].Single()["ProductId"]);
        }

        [Fact]
        public async Task UnknownProductGivesAnEmptyDetailPage()
        {
            // An unknown product answers an empty page instead of an error: a null id and empty
            // lists.
            var one = (await Api.Post("api/Common/MobLaunchoneData", new { Action = "Product", ProductId = "999" }, await Api.GuestToken())).Body;
            Assert.Null((string)one["ProductId"]);
            Assert.Empty(one["ImageUrls"]);
            Assert.Empty(one["Relatedproductslist"]);
        }

        [Fact]
        public async Task RegistrationInputGivesPincodeDetailsAndProofLists()
        {
            var guest = await Api.GuestToken();
            // A pincode lookup gives the state, the stock RDO id, the state's cities and the
            // regional office.
            var pin = (await Api.Post("api/Common/MOBRegInput", new { Action = "StateCities", Pincode = "411001" }, guest)).Body;
            Assert.Equal("SUCCESS", (string)pin["Msg"]);
            Assert.Equal("Maharashtra", (string)pin["StateName"]);
            Assert.Equal("2", (string)pin["StockRDOID"]);
            Assert.Equal(new[] { "Mumbai", "Pune" }, pin["Citydata"].Select(c => (string)c["CityName"]));
            Assert.Equal("Mumbai RDO", (string)pin["MOBRegOfficeoutput"].Single()["Name"]);

            // An unknown pincode gives the message Invalid Pincode and Stateid 0.
            var unknown = (await Api.Post("api/Common/MOBRegInput", new { Action = "StateCities", Pincode = "999999" }, guest)).Body;
            Assert.Equal("Invalid Pincode", (string)unknown["Msg"]);
            Assert.Equal(0, (int)unknown["Stateid"]);

            // Age and address proofs are separate lists; Electricity Bill appears only as an
            // address proof.
            var proofs = (await Api.Post("api/Common/MOBRegAgeAdd", new { Action = "AgeAddressPrfs" }, guest)).Body;
            Assert.Contains(proofs["MOBRegAddoutput"], p => (string)p["AddressProofName"] == "Electricity Bill");
            Assert.DoesNotContain(proofs["MOBRegAgeoutput"], p => (string)p["AgeProofName"] == "Electricity Bill");
            Assert.Contains(proofs["MOBRegAgeoutput"], p => (string)p["AgeProofName"] == "Birth Certificate");
        }

        [Fact]
        public async Task SmsThroughGatewayReachesThePhone()
        {
            // Parameters go in the query string with a null body and no token, and the answer is
            // 204 No Content.
            var response = await Api.Post("api/Common/SmsThroughGateWay?Mobiles=9000011122&Message=" + Uri.EscapeDataString("Your order is packed") + "&TemplateId=T100", null);
            Assert.Equal(204, response.Status);
            // Single requires exactly one message logged for this number, so no other test may
            // text it.
            var sent = (await Sent("9000011122")).Single();
            Assert.Equal("Your order is packed", (string)sent["message"]);
            Assert.Equal("T100", (string)sent["tempid"]);
        }
    }
}
