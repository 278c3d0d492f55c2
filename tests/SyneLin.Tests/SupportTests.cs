/*
 * Calls the support actions of api/Common and checks their answers against seeded members,
 * products, receipts and query types. Call fetches a new guest token for each request and fails
 * the test unless the status is 200, so its callers assert only on parsed bodies. Some actions
 * take plain JSON and others need the body passed through Api.Enc. Given a null body or a bare
 * Info field, several of them answer 404, which the tests check by posting directly.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    /// <summary>CommonController.Support.cs: JSON launch data, password-checked reads, support tickets, seller search, stock
    /// and receipts. Seeded members 910000001001 (Lata Menon, store 2) and 910000001002 belong to these tests.</summary>
    public class SupportTests
    {
        /// <summary>
        /// The seeded member number and its exact password; the wrong passwords below differ from
        /// it only by letter case or by one digit.
        /// </summary>
        const string Fbo = "910000001001", Password = "Sun#Rise75";

        static async Task<JToken> Call(string action, object body)
        {
            var (status, result) = await Api.Post("api/Common/" + action, body, await Api.GuestToken());
            Assert.Equal(200, status);
            return result;
        }

        [Fact]
        public async Task LaunchDataAndProductListComeAsJson()
        {
            // Launch data is one object with separate Category, SubCategory and Products arrays,
            // each searched by content so the seed order does not matter.
            var launch = await Call("MobLaunchDataJson", new { FBONo = Fbo });
            Assert.Contains(launch["Category"], c => (string)c["Name"] == "Nutrition");
            Assert.Contains(launch["SubCategory"], c => (string)c["Name"] == "Skin Care" && (int)c["CatId"] == 2);
            Assert.Contains(launch["Products"], p => (string)p["MasterSKU"] == "SKU005");
            Assert.Equal("Out of Stock", (string)launch["Products"].Single(p => (int)p["ProductId"] == 3)["StockMsg"]);

            var list = await Call("MobGetProductListAllJson", new { FBONo = Fbo, SearchText = "Protein" });
            Assert.Equal("SKU004", (string)list["Products"].Single()["MasterSKU"]);

            string token = await Api.GuestToken();
            // Without a body both JSON actions answer 404, like an unknown route.
            Assert.Equal(404, (await Api.Post("api/Common/MobLaunchDataJson", null, token)).Status);
            Assert.Equal(404, (await Api.Post("api/Common/MobGetProductListAllJson", null, token)).Status);
        }

        [Fact]
        public async Task MemberReadsNeedTheRightPassword()
        {
            // The password-checked reads differ in shape: details and invoices sit in a named
            // array, while shipping addresses form a bare array.
            var details = (await Call("MobgetFBODetailsPwd", new { FBONo = Fbo, Password }))["getFBODetails"].Single();
            Assert.Equal("Lata", (string)details["FirstName"]);
            Assert.Equal("Bengaluru", (string)details["CityName"]);
            var shipping = await Call("MobGetShippingDetailsPwd", new { FBONo = Fbo, Password });
            Assert.Equal("560001", (string)shipping.Single()["Pincode"]);
            var invoice = (await Call("MobGetFBOInvListPwd", new { FBONo = Fbo, Password }))["MobGetFBOInvList"].Single();
            Assert.Equal("RC1000001", (string)invoice["ReceiptNo"]);
            Assert.Equal("3", (string)invoice["TotQty"]);

            // The first wrong password differs only in the case of one letter, so passing here
            // shows the check is case-sensitive; a wrong password still gives status 200, just
            // with empty results.
            foreach (var wrong in new[] { "sun#rise75", "nope" })
            {
                Assert.Empty((await Call("MobgetFBODetailsPwd", new { FBONo = Fbo, Password = wrong }))["getFBODetails"]);
                Assert.Empty(await Call("MobGetShippingDetailsPwd", new { FBONo = Fbo, Password = wrong }));
                Assert.Empty((await Call("MobGetFBOInvListPwd", new { FBONo = Fbo, Password = wrong }))["MobGetFBOInvList"]);
            }
        }

        [Fact]
        public async Task LoginChecksThePasswordItsRulesAndGivesAnOtpWhenAsked()
        {
            // Type 2 logs in with the member number and returns the member's store in StockRDOID,
            // with no OTP in the body.
            var login = await Call("MobCustLoginPwd", new { UserId = Fbo, Password, Type = 2 });
            Assert.Equal("SUCCESS", (string)login["Res"]);
            Assert.Equal(1, (int)login["UserType"]);
            Assert.Equal("2", (string)login["StockRDOID"]);
            Assert.Null((string)login["OTP"]);

            // Type 1 logs in with the mobile number; its OTP does not appear in the response and
            // is read through Api.SmsOtp instead.
            var withOtp = await Call("MobCustLoginPwd", new { UserId = "9876501001", Password, Type = 1 });
            Assert.Equal("SUCCESS", (string)withOtp["Res"]);
            Assert.Null((string)withOtp["OTP"]);
            Assert.Matches("^[0-9]{6}$", Api.SmsOtp("9876501001"));

            var wrong = await Call("MobCustLoginPwd", new { UserId = Fbo, Password = "Sun#Rise76", Type = 2 });
            Assert.Equal("FAILED", (string)wrong["Res"]);
            Assert.Null((string)wrong["UserNo"]);

            // The second member's password is not refused outright but fails a content rule, so
            // the login asks for a new one and flags the name part found in it, here the last
            // name.
            var weak = await Call("MobCustLoginPwd", new { UserId = "910000001002", Password = "Menon@2024", Type = 2 });
            Assert.Equal("UPDATEPASSWORD", (string)weak["Res"]);
            Assert.Equal("1", (string)weak["isLastName"]);
            Assert.Equal("0", (string)weak["isFirstName"]);
        }

        [Fact]
        public async Task SupportTicketIsStoredAndMailedToTheAdmin()
        {
            // With an unencoded body naming no type, the top-level types come back in the asserted
            // order; an encoded QueryTypeId returns that type's sub-types instead.
            var types = await Call("GetQueryTypes", new { Info = "" });
            Assert.Equal(new[] { "Orders", "Wallet", "Registration" }, types.Select(t => (string)t["QueryType"]));
            var subs = await Call("GetQueryTypes", Api.Enc(new { QueryTypeId = 2 }));
            Assert.Equal(new[] { 21, 22 }, subs.Select(t => (int)t["QueryTypeId"]));

            var ticket = (await Call("SaveCustomerTicket", Api.Enc(new
            {
                FBONumber = Fbo, Name = "Lata Menon", EmailId = "lata@shop.test", MobileNumber = "9876501001",
                QueryTypeId = 2, SubQueryId = 21, Description = "Refund for wallet top-up 4711 please"
            }))).Single();
            string number = (string)ticket["TicketNumber"];
            Assert.StartsWith("TKT", number);
            Assert.Equal("Wallet refund", (string)ticket["SubQuery"]);
            // The mail is found by ticket number, admin address and description, and it must also
            // carry the member's email address.
            string mail = await Api.Mail(number, "admin@shop.test", "Refund for wallet top-up 4711 please");
            Assert.NotNull(mail);
            Assert.Contains("lata@shop.test", mail);

            var (status, documents) = await Api.Get("api/Common/GetDocumentList", await Api.GuestToken());
            Assert.Equal(200, status);
            Assert.Equal("PAN Card", (string)documents.First()["DocumentName"]);
            Assert.Equal(404, (await Api.Post("api/Common/SaveCustomerTicket", new { Info = "" }, await Api.GuestToken())).Status);
        }

        [Fact]
        public async Task SellersAreFoundByNameAndPlace()
        {
            // The web search takes an encoded body and is checked for exact order, with
            // 910000001002 listed before 910000001001.
            var web = await Call("GetSearchDirectSellar", Api.Enc(new { SearchText = "Menon" }));
            Assert.Equal(new[] { "910000001002", "910000001001" }, web.Select(s => (string)s["FBONo"]));
            // The app search takes plain JSON and narrows by pincode to the one member at 560001.
            var app = (await Call("MobGetSearchDirectSellar", new { SearchText = "Lata", Pincode = "560001" }))["MobFBOSearchList"];
            Assert.Equal("Bengaluru", (string)app.Single()["City"]);
            Assert.Empty((await Call("MobGetSearchDirectSellar", new { SearchText = "Menon", StateId = "1" }))["MobFBOSearchList"]);
            Assert.Equal(404, (await Api.Post("api/Common/GetSearchDirectSellar", new { Info = "" }, await Api.GuestToken())).Status);
        }

        [Fact]
        public async Task StockLimitsAndReceipts()
        {
            // Called without a guest token; the space after the comma does not stop SKU004 from
            // matching, so the SKU list entries are trimmed.
            var (status, stock) = await Api.Get("api/Common/GetProductStockList?rdo=Mumbai%20RDO&skus=SKU003,%20SKU004");
            Assert.Equal(200, status);
            Assert.Equal(new[] { "SKU003", "SKU004" }, stock.Select(s => (string)s["MasterSKU"]));
            Assert.Equal(0, (int)stock.First()["AvailableQty"]);

            var web = (await Call("GetMaxAvalQtyBasedOnFBo", Api.Enc(new { FBONo = Fbo, ProductId = 1 }))).Single();
            Assert.Equal(10, (int)web["maxallowedquantity"]);
            Assert.Equal(5, (int)web["total"]);
            var app = (await Call("MobGetMaxAvalQtyBasedOnFBo", new { FBONo = Fbo }))["MobFBOMaxQtyList"];
            Assert.Equal(new[] { 1, 2, 4 }, app.Select(a => (int)a["productid"]));
            var aloe = app.First();
            // For product 1, quantity 3 plus reserved quantity 2 gives the 5 shown as
            // availablemaxquantity and as the web call's total, under the limit of 10.
            Assert.Equal(3, (int)aloe["quantity"]);
            Assert.Equal(2, (int)aloe["reservedquantity"]);
            Assert.Equal(5, (int)aloe["availablemaxquantity"]);
            Assert.False((bool)aloe["maxallowedquantityexceeded"]);
            Assert.Equal(2, (int)aloe["availablereservedquantity"]);
            // Another member gets a limit of 30 on the same product, so limits depend on the
            // member.
            var bulk = (await Call("MobGetMaxAvalQtyBasedOnFBo", new { FBONo = "910000000801", ProductId = 1 }))["MobFBOMaxQtyList"].Single();
            Assert.Equal(30, (int)bulk["maxallowedquantity"]);

            // A receipt comes back as Table for the order and Table1 for its lines; an unknown
            // number still gives a body with Table empty, and an empty number gives 404.
            var (receiptStatus, receipt) = await Api.Get("api/Common/GetReceiptDetailsBasedOnReceiptId?receiptNumber=RC1000001", await Api.GuestToken());
            Assert.Equal(200, receiptStatus);
            Assert.Equal("ORD1000001", (string)receipt["Table"].Single()["OrderNo"]);
            Assert.Equal(3, (int)receipt["Table1"].Single()["Qty"]);
            var (_, unknown) = await Api.Get("api/Common/GetReceiptDetailsBasedOnReceiptId?receiptNumber=RC0000000", await Api.GuestToken());
            Assert.Empty(unknown["Table"]);
            Assert.Equal(404, (await Api.Get("api/Common/GetReceiptDetailsBasedOnReceiptId?receiptNumber=", await Api.GuestToken())).Status);
        }
    }
}
