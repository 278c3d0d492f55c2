using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    // Member registration from the app (CommonController.MemberRegistration, .RegistrationFormAndAddresses, .JoiningFormTablePdf, .JoiningFormTemplatePdf), dashboard, invoices, addresses.
    // Seeded: 910000060001 (orders, invoices, bonuses), 910000060002 (sponsor of the registrations here, neha@shop.test).
    public class MemberRegistrationTests
    {
        const string Sponsor = "910000060002";
        static int seq = Environment.TickCount & 0xFFFFF;
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        static object NewMember(string sponsor = Sponsor, string fboNumber = null, string mobile = null, string email = null, string lastName = "Verma")
        {
            int n = Interlocked.Increment(ref seq);
            return new
            {
                FBoNumber = fboNumber, SponsorNo = sponsor, Salutation = "Mr", FirstName = "Arun", LastName = lastName, mothermedian = "Lata",
                DateOfBirth = "1991-07-15", MaritalStatus = 2, Address1 = "12 Hill Road", Address2 = "Bandra", Address3 = "West", Address4 = "",
                Pincode = "400001", Mobile1 = mobile ?? "7" + (100000000 + n).ToString().Substring(0, 9), Email = email ?? "arun" + n + "@reg.test",
                PANNo = "ARUNV" + (n % 10000).ToString("D4") + "K", AAdharCardNo = "998877665544",
                Latitude = "19.05", Longitude = "72.83", IpAddress = "10.1.2.3", Password = "pass1234"
            };
        }

        static async Task<JToken> Post(string path, object body) => (await Api.Post("api/Common/" + path, body, await Api.GuestToken())).Body;

        static async Task<string> Register(object member)
        {
            var body = await Post("MobInsUpdFBORegi", member);
            Assert.Equal("Success", (string)body["result"]);
            return (string)body["FBONo"];
        }

        /// <summary>The text a PDF holds: its raw bytes plus every Flate stream inflated.</summary>
        static string PdfText(byte[] pdf)
        {
            Assert.Equal("%PDF", Latin1.GetString(pdf, 0, 4));
            string raw = Latin1.GetString(pdf);
            var text = new StringBuilder(raw);
            for (int at = raw.IndexOf("stream"); at >= 0; at = raw.IndexOf("stream", at))
            {
                int start = raw.IndexOf('\n', at) + 1, end = raw.IndexOf("endstream", start);
                if (end < 0) break;
                try
                {
                    using (var z = new DeflateStream(new MemoryStream(pdf, start + 2, end - start - 2), CompressionMode.Decompress))
                        text.Append(new StreamReader(z, Latin1).ReadToEnd());
                }
                catch (IOException) { }
                at = end + 9;
            }
            return text.ToString();
        }

        /// <summary>The PDF attached to a mail (base64 part named SOLSANIX_Registration.pdf).</summary>
        static byte[] Attachment(string mail)
        {
            int name = mail.IndexOf("SOLSANIX_Registration.pdf");
            Assert.True(name > 0, "no PDF attachment");
            int start = mail.IndexOf("\n\n", name) + 2, end = mail.IndexOf("--", start);
            return Convert.FromBase64String(mail.Substring(start, end - start).Replace("\n", "").Replace("\r", ""));
        }

        [Fact]
        public async Task RegisteringFromTheAppStoresTheMemberAndItsProofAndCongratulatesTheSponsor()
        {
            var proof = Encoding.ASCII.GetBytes("age proof " + Guid.NewGuid());
            var before = Directory.GetFiles(Path.Combine(Api.Root, "src", "RegDocs"), "panpr_*.jpg");
            var member = JObject.FromObject(NewMember());
            member["AgeProof"] = Convert.ToBase64String(proof);

            var body = await Post("MobInsUpdFBO", member);

            Assert.Equal("Success", (string)body["result"]);
            Assert.StartsWith("9100001", (string)body["FBONo"]);
            Assert.Equal("10000", (string)body["PurchaseLimitFromMaster"]);
            var saved = Directory.GetFiles(Path.Combine(Api.Root, "src", "RegDocs"), "panpr_*.jpg").Except(before);
            Assert.Contains(saved, f => File.ReadAllBytes(f).SequenceEqual(proof));
            Assert.NotNull(await Api.Mail("To: neha@shop.test", (string)body["FBONo"], "Dear Neha Iyer,", "<td>Arun Verma</td>"));
        }

        [Fact]
        public async Task TheRegistrationFormIsFilledMailedAndShownForARegisteredMember()
        {
            var member = NewMember(lastName: "Kapoor");
            string fbo = await Register(member);
            string email = (string)JObject.FromObject(member)["Email"];

            var body = await Post("MOBGETRegistation", new { FBoNumber = fbo });
            Assert.Equal("Success", (string)body["result"]);
            Assert.Equal(fbo, (string)body["FBONo"]);
            var mail = await Api.Mail("To: " + email);
            Assert.Contains(fbo, PdfText(Attachment(mail)));
            Assert.NotNull(await Api.Mail("To: neha@shop.test", fbo));

            var response = await Api.Client.GetAsync(Api.Url("api/Common/MOBGETRegistationDisplaypdf?FBoNumber=" + fbo));
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            string pdf = PdfText(await response.Content.ReadAsByteArrayAsync());
            Assert.Contains(fbo, pdf);
            Assert.Contains("Kapoor", pdf);

            var unknown = await Api.Client.GetAsync(Api.Url("api/Common/MOBGETRegistationDisplaypdf?FBoNumber=919999999999"));
            Assert.Equal(400, (int)unknown.StatusCode);
        }

        [Fact]
        public async Task TheWelcomeFormIsMailedWithoutAnAlternateMobile()
        {
            string query = "FBOSpouseId=&SponFname=Ravi&DistFname=Meera&DistLname=Iyer&Address1=5 Lake Road&Statename=Delhi&Cityname=Delhi&CountryName=India" +
                "&Mobile1=7000000001&Mobile2=&PinCode=110017&Email=welcome12@reg.test&SponEmail=ravi@shop.test&SponMobile=9876543210&sFullname=Meera Iyer" +
                "&smothermedian=Lata&SMaritalStatus=Single&sAddress1=5 Lake Road&sDateOfBirth=1990-01-02&SAAdharCardNo=998877665544&sPANNo=MEERA1234K" +
                "&SponLname=Kumar&FBONo=910000000099&Salutations=Ms&SponSalutation=Mr&PostalOfficeName=GPO&SponMname=&DistMname=&FboAddress1=5 Lake Road" +
                "&FboAddress2=Saket&FboAddress3=&FboAddress4=&SponAddress=Delhi&sponfirstname=Ravi&DistFirstname=Meera&MailerDispatch=1&Latitude=28.5" +
                "&Longitude=77.2&IpAddress=10.1.2.3";
            var (status, _) = await Api.Post("api/Common/NewFBOWelcomeEmailJoiningThroughAppwithPDF12?" + query.Replace(" ", "%20"), null, await Api.GuestToken());
            Assert.Equal(200, status);
            Assert.NotNull(await Api.Mail("To: welcome12@reg.test", "Mobile: 7000000001, <"));
        }

        [Fact]
        public async Task TheTestRegistrationMailsTheDrawnWelcomeFormWithItsImages()
        {
            var body = await Post("MobInsUpdFBOTest", NewMember());
            Assert.Equal("910700000311", (string)body["FBONo"]);
            var mail = await Api.Mail("To: testuser@example.com", "SOLSANIX_Registration.pdf");
            string pdf = PdfText(Attachment(mail));
            Assert.Contains("910700000311", pdf);
            Assert.Contains("/Subtype/Image", pdf.Replace(" ", ""));
        }

        [Fact]
        public async Task AnAddressProofIsSavedUnderTheNameGiven()
        {
            var proof = Encoding.ASCII.GetBytes("address proof " + Guid.NewGuid());
            var body = await Post("MobInsUpdFBOAddressProof", new { AddressProof = Convert.ToBase64String(proof) });
            Assert.Equal("OK", (string)body["result"]);
            Assert.StartsWith("aadpr_", (string)body["AddressProofName"]);
            Assert.Equal(proof, File.ReadAllBytes(Path.Combine(Api.Root, "src", "RegDocs", (string)body["AddressProofName"])));
        }

        [Fact]
        public async Task TheJsonSaveRegistersAndUpdatesAMember()
        {
            var body = await Post("InsUpdFBOJson", NewMember());
            Assert.Equal("Success", (string)body["result"]);
            string fbo = (string)body["FBONo"];

            var changed = JObject.FromObject(NewMember(fboNumber: fbo, lastName: "Sharma"));
            body = await Post("InsUpdFBOJson", changed);
            Assert.Equal("Success", (string)body["result"]);
            Assert.Equal(fbo, (string)body["FBONo"]);
            var response = await Api.Client.GetAsync(Api.Url("api/Common/MOBGETRegistationDisplaypdf?FBoNumber=" + fbo));
            Assert.Contains("Sharma", PdfText(await response.Content.ReadAsByteArrayAsync()));
        }

        [Fact]
        public async Task ARegistrationNeedsAFreeMobileAndEmailAKnownSponsorAndAKnownMemberToUpdate()
        {
            var first = JObject.FromObject(NewMember());
            await Register(first);

            Assert.Equal("PAN/Mobile/Email is Empty Please try again", (string)(await Post("MobInsUpdFBO", NewMember(mobile: "98765")))["result"]);
            Assert.Equal("Mobile and Email are required", (string)(await Post("InsUpdFBOJson", NewMember(email: "")))["result"]);
            var duplicate = await Post("MobInsUpdFBORegi", NewMember(mobile: (string)first["Mobile1"]));
            Assert.Equal("Mobile number is already registered", (string)duplicate["result"]);
            Assert.Equal("", (string)duplicate["FBONo"]);
            Assert.Equal("Email is already registered", (string)(await Post("MobInsUpdFBORegi", NewMember(email: (string)first["Email"])))["result"]);
            Assert.Equal("Invalid Sponsor ID", (string)(await Post("MobInsUpdFBORegi", NewMember(sponsor: "919999999999")))["result"]);
            Assert.Equal("Invalid FBO Number", (string)(await Post("InsUpdFBOJson", NewMember(fboNumber: "919999999999")))["result"]);
        }

        [Fact]
        public async Task TheDashboardShowsTheMembersFiguresAndNotices()
        {
            var body = await Post("MobDashboard", new { FBONo = "910000060001" });
            Assert.Equal("SUCCESS", (string)body["Msg"]);
            Assert.Equal("Supervisor", (string)body["Rankname"]);
            Assert.Equal("INV6000002", (string)body["InvNo"]);
            Assert.Equal(new[] { "0.100", "0.205", "0.100", "0.305" },
                new[] { "LastpurchaseCC", "PrevCC", "CurrCC", "totalCC" }.Select(k => (string)body[k]));
            Assert.Equal(new[] { "1200.00", "2000.00", "2000.00" }, new[] { "LastMonBonus", "TotalBonus", "FBOAvalBal" }.Select(k => (string)body[k]));
            Assert.Equal("2", (string)body["FboOrderCount"]);
            Assert.Equal("REPEAT", (string)body["FboOrderType"]);
            Assert.Equal("Stock is held for 15 minutes while you pay", (string)body["cartmsg"]);

            var unknown = await Post("MobDashboard", new { FBONo = "919999999999" });
            Assert.Null((string)unknown["Msg"]);
            Assert.Null((string)unknown["Rankname"]);
        }

        [Fact]
        public async Task InvoicesWithTheirCCAndPrintLinesAndThePaymentOptionsAreListed()
        {
            var invoices = await Post("GetNCPInvCC", Api.Enc(new { FBONo = "910000060001" }));
            Assert.Equal(new[] { "INV6000002", "INV6000001" }, invoices.Select(r => (string)r["InvNo"]));
            Assert.Equal(0.205m, (decimal)invoices[1]["InvCC"]);
            var recent = await Post("GetNCPInvCC", Api.Enc(new { FBONo = "910000060001", FromDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") }));
            Assert.Equal("INV6000002", (string)recent.Single()["InvNo"]);

            var lines = await Post("InvoicePrintOrder", Api.Enc(new { InvNo = "INV6000001" }));
            Assert.Equal(new[] { "Aloe Vera Gel 1L", "Aloe Berry Nectar 1L" }, lines.Select(r => (string)r["DisplayName"]));
            Assert.Equal("Kiran Mehta", (string)lines[0]["FBOName"]);
            Assert.Empty(await Post("InvoicePrintOrder", Api.Enc(new { InvNo = "INV0000000" })));

            var options = await Post("PAYMENTSELECT", null);
            Assert.Equal(new[] { "Paytm", "Billdesk" }, options.Select(r => (string)r["PGName"]));
        }

        [Fact]
        public async Task PinCodesPostOfficesAndStoredShippingAddressesAreListed()
        {
            Assert.Contains("400001", (await Post("GetPincodes", Api.Enc(new { CityId = 2 }))).Select(r => (string)r["Pincode"]));
            var office = (await Post("GetPostalCodes", Api.Enc(new { Pincode = "110001" }))).Single(r => (string)r["PostOffice"] == "Connaught Place");
            Assert.Equal(new[] { "Connaught Place", "New Delhi", "Delhi" }, new[] { "PostOffice", "CityName", "StateName" }.Select(k => (string)office[k]));

            string fbo = await Register(NewMember());
            await Post("ShippingAddress", Api.Enc(new { FBONo = fbo, Name = "Home", Residence = "1 Lake View", MobileNo = "9000000001", PostOfficeId = 4, IsDefault = 1 }));
            var list = await Post("ShippingAddress", Api.Enc(new { FBONo = fbo, Name = "Office", Residence = "2 Tower", MobileNo = "9000000002", PostOfficeId = 5, IsDefault = 1 }));
            Assert.Equal(new[] { "Office", "Home" }, list.Select(r => (string)r["Name"]));
            Assert.Equal(new[] { "true", "false" }, list.Select(r => (string)r["Checked"]));

            var details = await Post("MobGetShippingDetails", new { FBONo = fbo });
            Assert.Equal(new[] { "Bengaluru GPO", "Pune GPO" }, details.Select(r => (string)r["PostOffice"]));
            Assert.Equal("Pune", (string)details[1]["CityName"]);
        }

        [Fact]
        public async Task SubscriptionsOfferReportsAndNoticesAreHandled()
        {
            string email = "news" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@reg.test";
            Assert.Equal("1", (string)(await Post("EmailSubscription", Api.Enc(new { Email = email })))["Status"]);
            Assert.Equal("This e-mail address is already subscribed", (string)(await Post("EmailSubscription", Api.Enc(new { Email = email })))["Msg"]);
            Assert.Equal("0", (string)(await Post("EmailSubscription", Api.Enc(new { Email = "no-address" })))["Status"]);

            var report = (await Post("InsofferMissinginsert", Api.Enc(new { FBONo = "910000060001", OrderNo = "ORD6000001", Remarks = "Free gift missing" }))).Single();
            Assert.Equal("SUCCESS", (string)report["Status"]);
            Assert.True((int)report["RequestId"] > 0);
            var foreign = (await Post("InsofferMissinginsert", Api.Enc(new { FBONo = "910000060002", OrderNo = "ORD6000001" }))).Single();
            Assert.Equal("FAILED", (string)foreign["Status"]);

            Assert.Equal("Prices include GST", (string)(await Post("NoticeBoardMessagesSelect", Api.Enc(new { PageID = 6 }))).Single()["NoticeMsg"]);
            Assert.Equal(6, (await Post("NoticeBoardMessagesSelect", Api.Enc(new { PageID = 0 }))).Count());
        }
    }
}
