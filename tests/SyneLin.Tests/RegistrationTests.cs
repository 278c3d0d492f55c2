using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    /// <summary>Registration checks, stock, KYC, the app member's account, Paytm tokens and the mail helpers
    /// (CommonController.RegistrationOtpAndStock, .MobileKycAndProfile). Stock tests use the seeded counter 31, each test its own product.</summary>
    public class RegistrationTests
    {
        static readonly Random Random = new Random();

        static RegistrationTests()
        {
            foreach (var dir in new[] { "tmp", "new", "cur" }) // the SMTP stand-in's Maildir needs its subfolders
                Directory.CreateDirectory(Path.Combine(Api.Root, ".run", "Maildir", dir));
        }

        /// <summary>A mobile number and e-mail address no member has.</summary>
        static (string Mobile, string Email) Applicant()
        {
            string mobile;
            lock (Random) mobile = "7" + Random.Next(100000000, 999999999);
            return (mobile, "app" + mobile + "@shop.test");
        }

        /// <summary>A query on the service's database (the SMS the phone would receive, or time passing).</summary>
        static string Sql(string query)
        {
            var start = new ProcessStartInfo("mysql", "--socket=" + Path.Combine(Api.Root, ".run", "mysql.sock") + " -uroot -N -B synelin")
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(query);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return output;
            }
        }

        static string SmsOtp(string mobile) =>
            Regex.Match(Api.Sms(mobile).Split('\n').Last(), @"^\d{6}").Value;

        static async Task<string> MailedOtp(string email, string notOtp = null)
        {
            for (int i = 0; i < 50; i++)
            {
                var otp = Api.Mails().Where(m => m.Contains(email)).Select(m => Regex.Match(m, @"<b>(\d{6})</b>").Groups[1].Value)
                    .LastOrDefault(o => o != "" && o != notOtp);
                if (otp != null) return otp;
                await Task.Delay(100);
            }
            return null;
        }

        static object Stock(int product, int qty, string extra = null) =>
            new { StoreId = "31", Pincode = "110001", OfferAction = extra, Items = new[] { new { ProductId = product, Qty = qty } } };

        static async Task<int> Available(string token, int product) =>
            (int)(await Api.Post("api/Common/MobCheckAvailStock", Stock(product, 1), token)).Body["MobCheckAvailStockOP"][0]["availQty"];

        [Fact]
        public async Task RegistrationOtpIsMailedAndCheckedOnce()
        {
            string token = await Api.GuestToken();
            var (mobile, email) = Applicant();
            var sent = (await Api.Post("api/Common/MOBRegistationOTP", new { MobileNo = mobile, Email = email, DistName = "Meera" }, token)).Body;
            Assert.Equal("SUCCESS", (string)sent["result"]);
            Assert.Equal("", (string)sent["OTP"]);
            string emailOtp = await MailedOtp(email), mobileOtp = SmsOtp(mobile);
            Assert.NotNull(emailOtp);
            Assert.Matches(@"^\d{6}$", mobileOtp);

            // A resent e-mail OTP replaces the first one.
            var resent = (await Api.Post("api/Common/MOBRegistationOTPEmail", new { MobileNo = mobile, Email = email, DistName = "Meera", Type = "Emailotp" }, token)).Body;
            Assert.Equal("SUCCESS", (string)resent["result"]);
            string newEmailOtp = await MailedOtp(email, emailOtp);
            Assert.NotNull(newEmailOtp);

            object Check(string m, string e) => new { MobileNo = mobile, MobileOTP = m, Email = email, EmailOTP = e, MailingDispatch = "2" };
            string wrong = mobileOtp == "000000" ? "111111" : "000000";
            Assert.Equal("Invalid Mobile OTP", (string)(await Api.Post("api/Common/MOBRegCheckInputs", Check(wrong, newEmailOtp), token)).Body["result"]);
            if (newEmailOtp != emailOtp)
                Assert.Equal("Invalid E-mail OTP", (string)(await Api.Post("api/Common/MOBRegCheckInputs", Check(mobileOtp, emailOtp), token)).Body["result"]);
            var ok = (await Api.Post("api/Common/MOBRegCheckInputs", Check(mobileOtp, newEmailOtp), token)).Body;
            Assert.Equal("SUCCESS", (string)ok["result"]);
            Assert.Equal("2", (string)ok["MailingDispatch"]);
            Assert.Equal("Invalid Mobile OTP", (string)(await Api.Post("api/Common/MOBRegCheckInputs", Check(mobileOtp, newEmailOtp), token)).Body["result"]);
        }

        [Fact]
        public async Task RegistrationRefusesTakenNumbersExpiredOtpsAndBadMailboxes()
        {
            string token = await Api.GuestToken();
            var taken = (await Api.Post("api/Common/MOBRegistationOTP", new { MobileNo = "9876543210", Email = "new@shop.test", DistName = "X" }, token)).Body;
            Assert.Equal("Mobile number already registered", (string)taken["result"]);

            var (mobile, email) = Applicant();
            await Api.Post("api/Common/MOBRegistationOTP", new { MobileNo = mobile, Email = email, DistName = "Meera" }, token);
            string mobileOtp = SmsOtp(mobile), emailOtp = await MailedOtp(email);
            Sql("UPDATE Otps SET ExpiresOn = NOW() - INTERVAL 1 MINUTE WHERE UserId = '" + mobile + "'");
            var expired = (await Api.Post("api/Common/MOBRegCheckInputs", new { MobileNo = mobile, MobileOTP = mobileOtp, Email = email, EmailOTP = emailOtp }, token)).Body;
            Assert.Equal("Mobile OTP expired", (string)expired["result"]);

            var (mobile2, _) = Applicant();
            string badEmail = "app" + mobile2 + "@mail.invalid";
            await Api.Post("api/Common/MOBRegistationOTP", new { MobileNo = mobile2, Email = badEmail, DistName = "Meera" }, token);
            var bad = (await Api.Post("api/Common/MOBRegCheckInputs",
                new { MobileNo = mobile2, MobileOTP = SmsOtp(mobile2), Email = badEmail, EmailOTP = await MailedOtp(badEmail) }, token)).Body;
            Assert.Equal("Please enter a valid email address", (string)bad["result"]);
        }

        [Fact]
        public async Task BlockingLowersAvailableStockAndCannotPassIt()
        {
            string token = await Api.GuestToken();
            var check = (await Api.Post("api/Common/MobCheckAvailStock", Stock(1, 4), token)).Body["MobCheckAvailStockOP"].Single();
            Assert.Equal("SUCCESS", (string)check["result"]);
            Assert.Equal("10", (string)check["availQty"]);
            Assert.Equal("7000.00", (string)check["netAmt"]);

            var blocked = (await Api.Post("api/Common/MobBlockAvailStock", Stock(1, 4), token)).Body.Single();
            Assert.Equal("SUCCESS", (string)blocked["result"]);
            Assert.Equal(6, await Available(token, 1));

            var tooMany = (await Api.Post("api/Common/MobBlockAvailStock", Stock(1, 7), token)).Body.Single();
            Assert.Equal("FAILED", (string)tooMany["result"]);
            Assert.Equal("Only 6 in stock", (string)tooMany["msg"]);

            // One short item blocks nothing.
            var both = new { StoreId = "31", Items = new[] { new { ProductId = 1, Qty = 1 }, new { ProductId = 4, Qty = 4 } } };
            Assert.All((await Api.Post("api/Common/MobBlockAvailStock", both, token)).Body, r => Assert.Equal("FAILED", (string)r["result"]));
            Assert.Equal(6, await Available(token, 1));
            Assert.Equal(3, await Available(token, 4));
            // Nor do lines of one product that together pass its stock.
            var twice = new { StoreId = "31", Items = new[] { new { ProductId = 4, Qty = 2 }, new { ProductId = 4, Qty = 2 } } };
            Assert.All((await Api.Post("api/Common/MobBlockAvailStock", twice, token)).Body, r => Assert.Equal("FAILED", (string)r["result"]));
            Assert.Equal(3, await Available(token, 4));
        }

        [Fact]
        public async Task WebClientChecksAndBlocksStock()
        {
            string token = await Api.GuestToken();
            var check = (await Api.Post("api/Common/CheckAvailStock", Api.Enc(Stock(2, 3)), token)).Body.Single();
            Assert.Equal("SUCCESS", (string)check["result"]);
            Assert.Equal(10, (int)check["availQty"]);
            Assert.Equal("SUCCESS", (string)(await Api.Post("api/Common/BlockAvailStock", Api.Enc(Stock(2, 3)), token)).Body.Single()["result"]);
            Assert.Equal(7, (int)(await Api.Post("api/Common/CheckAvailStock", Api.Enc(Stock(2, 3)), token)).Body.Single()["availQty"]);
        }

        [Fact]
        public async Task TemporaryOrderBlocksItsLinesOnce()
        {
            string token = await Api.GuestToken();
            var order = (await Api.Post("api/Common/GenerateOrderTemp", Api.Enc(new { FBONo = "910000000031", StoreId = "31",
                Items = new[] { new { ProductId = 3, Qty = 2 } } }), token)).Body.Single();
            Assert.Equal("SUCCESS", (string)order["result"]);
            Assert.Equal(2200m, (decimal)order["BillAmount"]);
            string orderNo = (string)order["OrderNo"];
            Assert.Equal(10, await Available(token, 3));

            Assert.Equal("SUCCESS", (string)(await Api.Post("api/Common/BlockAvailStockTemp", Api.Enc(new { OrderNo = orderNo }), token)).Body.Single()["result"]);
            Assert.Equal(8, await Available(token, 3));
            Assert.Equal("Order not found", (string)(await Api.Post("api/Common/BlockAvailStockTemp", Api.Enc(new { OrderNo = orderNo }), token)).Body.Single()["msg"]);

            var unknown = (await Api.Post("api/Common/GenerateOrderTemp", Api.Enc(new { StoreId = "31", Items = new[] { new { ProductId = 999, Qty = 1 } } }), token)).Body.Single();
            Assert.Equal("Unknown product", (string)unknown["msg"]);
        }

        [Fact]
        public async Task AddressProofsStatesAndTermsAreListed()
        {
            string token = await Api.GuestToken();
            var address = (await Api.Post("api/Common/GetAddressProof", new { }, token)).Body["GetAddressProofoutput"].Select(p => (string)p["Name"]).ToList();
            Assert.Contains("Electricity Bill", address);
            Assert.DoesNotContain("PAN Card", address);

            var place = (await Api.Post("api/Common/Getstatecitypostal", new { Pincode = "411001" }, token)).Body["GetstatecitypostalOp"].Single();
            Assert.Equal("Maharashtra", (string)place["StateName"]);
            Assert.Equal("Pune GPO", (string)place["PostalName"]);
            Assert.Empty((await Api.Post("api/Common/Getstatecitypostal", new { Pincode = "999999" }, token)).Body["GetstatecitypostalOp"]);

            Assert.Contains("KYC", (string)(await Api.Post("api/Common/MObAleoStrPolicie", null, token)).Body["Terms"]);
        }

        [Fact]
        public async Task AddressAndAgeProofsComeWithTheMembersKycState()
        {
            string token = await Api.GuestToken();
            var proofs = (await Api.Post("api/Common/MOBGetAddressAgeProof", new { FBONo = "910000000002" }, token)).Body;
            Assert.Contains("PAN Card", proofs["MOBGetAgeProofop"].Select(p => (string)p["Name"]));
            Assert.DoesNotContain("PAN Card", proofs["MOBGetAddressProofop"].Select(p => (string)p["Name"]));
            var items = proofs["KYCItemsStatusop"];
            Assert.Equal("Approved", (string)items.Single(i => (int)i["TypeId"] == 1)["KYCItemStatus"]);
            Assert.Equal("Not Submitted", (string)items.Single(i => (int)i["TypeId"] == 3)["KYCItemStatus"]);
        }

        [Fact]
        public async Task KycDocumentsAreSavedAndRecorded()
        {
            string token = await Api.GuestToken();
            string image = Convert.ToBase64String(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 });
            var result = (await Api.Post("api/Common/GetMobFBOKYCNew", new { FBOID = "910000000031", AddressProofId = "5", AgeProofId = "7",
                ImageAddressAliasName = image, ImageAddressAliasNameback = image, ImageAgeAliasName = image, ImageAgeAliasNameback = "", Imagescancopy = "" }, token)).Body;
            Assert.Equal("SUCCESS", (string)result["result"]);
            Assert.Equal("910000000031", (string)result["FBOId"]);
            string front = Sql("SELECT FrontFile FROM KYCDocuments WHERE FBONo = '910000000031' AND TypeId = 1");
            Assert.Equal(Convert.FromBase64String(image), File.ReadAllBytes(Path.Combine(Api.Root, "src", Api.Setting("KYCFolder"), front)));

            var items = (await Api.Post("api/Common/MOBGetAddressAgeProof", new { FBONo = "910000000031" }, token)).Body["KYCItemsStatusop"];
            Assert.Equal("Submitted", (string)items.Single(i => (int)i["TypeId"] == 2)["KYCItemStatus"]);

            // The app leaves out the images it has none of.
            var unknown = (await Api.Post("api/Common/GetMobFBOKYCNew", new { FBOID = "919999999999", ImageAddressAliasName = image }, token)).Body;
            Assert.Equal("FAILED", (string)unknown["result"]);
            Assert.Equal("", (string)unknown["FBOId"]);
        }

        [Fact]
        public async Task SecurityAnswerIsGivenForKnownMembersOnly()
        {
            string token = await Api.GuestToken();
            var answer = (await Api.Post("api/Common/MobSecuAnswer", new { FBONo = "910000000001" }, token)).Body;
            Assert.Equal("SUCCESS", (string)answer["result"]);
            Assert.Equal("Modern School", (string)answer["Answer"]);
            Assert.Equal("No security question found", (string)(await Api.Post("api/Common/MobSecuAnswer", new { FBONo = "919999999999" }, token)).Body["result"]);
        }

        [Fact]
        public async Task ProfilePictureIsSavedAndServed()
        {
            string token = await Api.GuestToken();
            byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 9, 8, 7 };
            var result = (await Api.Post("api/Common/MobUpdateProfilePic", new { FBONo = "910000000031", ImageData = Convert.ToBase64String(picture) }, token)).Body;
            Assert.Equal("SUCCESS", (string)result["Status"]);
            Assert.Equal(picture, await Api.Client.GetByteArrayAsync((string)result["imagePath"]));

            var unknown = (await Api.Post("api/Common/MobUpdateProfilePic", new { FBONo = "919999999999", ImageData = Convert.ToBase64String(picture) }, token)).Body;
            Assert.Equal("FAILED", (string)unknown["Status"]);
        }

        [Fact]
        public async Task AppNotificationSettingIsStored()
        {
            string token = await Api.GuestToken();
            var result = (await Api.Post("api/Common/MobUpdateAppNot", new { UserId = "910000000031", AppNotification = "push-3b" }, token)).Body.Single();
            Assert.Equal("SUCCESS", (string)result["Result"]);
            Assert.Equal("push-3b", Sql("SELECT AppNotification FROM AppNotifications WHERE UserId = '910000000031'"));
            Assert.Equal("FAILED", (string)(await Api.Post("api/Common/MobUpdateAppNot", new { UserId = "919999999999", AppNotification = "x" }, token)).Body.Single()["Result"]);
            Assert.Equal(404, (await Api.Post("api/Common/MobUpdateAppNot", new { UserId = "" }, token)).Status);
        }

        [Fact]
        public async Task AppLogoutEndsTheDevicesSession()
        {
            string device = "dev-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string token = (string)(await Api.Post("api/Common/MobCustLogin",
                new { UserId = "910000000031", Password = "test1234", Type = 0, DeviceId = device }, await Api.GuestToken())).Body["AccessToken"];
            Assert.Equal(200, (await Api.Post("api/Common/MobSecuAnswer", new { FBONo = "910000000031" }, token)).Status);

            var logout = (await Api.Post("api/Common/MobCustLogout", new { UserId = "910000000031", DeviceId = device })).Body.Single();
            Assert.Equal("SUCCESS", (string)logout["Result"]);
            Assert.Equal(401, (await Api.Post("api/Common/MobSecuAnswer", new { FBONo = "910000000031" }, token)).Status);
            Assert.Equal("FAILED", (string)(await Api.Post("api/Common/MobCustLogout", new { UserId = "910000000031", DeviceId = device })).Body.Single()["Result"]);
        }

        [Fact]
        public async Task PaytmTokensComeFromStagingAndLive()
        {
            string token = await Api.GuestToken();
            foreach (var action in new[] { "PaytmtokenTesting", "PaytmTokenLive" })
            {
                string orderId = "PT" + Guid.NewGuid().ToString("N").Substring(0, 10);
                var first = (await Api.Post("api/Common/" + action, new { OrderID = orderId }, token)).Body["body"];
                Assert.Equal("S", (string)first["resultInfo"]["resultStatus"]);
                Assert.False(string.IsNullOrEmpty((string)first["txnToken"]));
                Assert.Equal((string)first["txnToken"], (string)(await Api.Post("api/Common/" + action, new { OrderID = orderId }, token)).Body["body"]["txnToken"]);
            }
        }

        [Fact]
        public async Task VerificationAndWelcomeMailsAreSent()
        {
            string token = await Api.GuestToken();
            async Task Send(string action, params string[] pairs) => Assert.Equal(200, (await Api.Post("api/Common/" + action + "?" + string.Join("&",
                Enumerable.Range(0, pairs.Length / 2).Select(i => pairs[2 * i] + "=" + Uri.EscapeDataString(pairs[2 * i + 1]))), null, token)).Status);

            await Send("EmailverificationMailThroughApp", "SponFname", "Anil", "EOTP", "000000", "Email", "not-an-address");
            await Task.Delay(1000); // a bad address must not end the service: the good one below still gets its mail
            await Send("EmailverificationMailThroughApp", "SponFname", "Anil", "EOTP", "481516", "Email", "m1@shop.test");
            Assert.NotNull(await Api.Mail("m1@shop.test", "481516"));
            await Send("EmailverificationMailThroughAppMobile", "SponFname", "Anil", "EOTP", "232342", "Email", "m2@shop.test", "MobileOTP", "864209");
            Assert.NotNull(await Api.Mail("m2@shop.test", "232342", "864209"));
            await Send("MobileverificationMailThroughApp", "SponFname", "Anil", "MobileOTP", "975310", "Email", "m3@shop.test");
            Assert.NotNull(await Api.Mail("m3@shop.test", "975310"));
            await Send("EmailverificationMailThroughApptest", "SponFname", "Anil", "EOTP", "112358", "Email", "m4@shop.test");
            Assert.NotNull(await Api.Mail("m4@shop.test", "112358", "SOLSANIX_Registration.pdf"));
            await Send("NewFBOWelcomeEmailJoiningThroughApp", "FBOSpouseId", "910000000099", "SponFname", "Ravi", "DistFname", "Meera", "DistLname", "Iyer",
                "Address1", "5 Lake Road", "Statename", "Delhi", "Cityname", "New Delhi", "CountryName", "India", "Mobile1", "7000000001",
                "Mobile2", "7000000002", "PinCode", "110017", "Email", "m6@shop.test", "SponEmail", "ravi@shop.test", "SponMobile", "9876543210");
            Assert.NotNull(await Api.Mail("m6@shop.test", "5 Lake Road", "Meera"));
        }
    }
}
