/*
 * Runs the common controller's app and web list actions end to end over HTTP against one seeded
 * member's data. Every call goes through Call, which posts under a guest token and fails the test
 * unless the status is 200. The web variants send their fields wrapped by Api.Enc and are read
 * from a Table or an array. Several tests change the member's rows (favourites, reviews, shipping
 * addresses, payment gateway), so their assertions hold against freshly seeded data. The checksum
 * test rebuilds the signature locally from configuration settings and compares it with the
 * server's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SyneLin.Tests
{
    /// <summary>CommonController.MobileLists.cs: category filters, favourites, reviews, wallet desk, member and sponsor, lists, checksum.
    /// Seeded member 910000000801 (Mohan Das, store 1) belongs to these tests.</summary>
    public class MobileListsTests
    {
        /// <summary>
        /// Seeded member number used by every test here; the favourites list is expected to hold
        /// only what FavouritesAreAddedListedAndDeletedOnce adds.
        /// </summary>
        const string Fbo = "910000000801";

        /// <summary>
        /// Posts to api/Common/{action} with a fresh guest token and asserts HTTP 200 before
        /// returning the body, so business failures must be read from the body's Status, status or
        /// Res field and not from the status code.
        /// </summary>
        static async Task<JToken> Call(string action, object body)
        {
            var (status, result) = await Api.Post("api/Common/" + action, body, await Api.GuestToken());
            Assert.Equal(200, status);
            return result;
        }

        [Fact]
        public async Task CategoryBrowsingListsCategoriesSizesSubcategoriesAndProducts()
        {
            // A null body is enough, since the category filters need no input.
            var filters = await Call("MobGetFiltersCategory", null);
            Assert.Contains(filters["Category"], c => (string)c["Name"] == "Drinks" && (int)c["Id"] == 1);
            // Exactly four sizes are seeded.
            Assert.Equal(4, filters["Sizes"].Count());
            // CategorysubCategory carries each subcategory together with its parent category's
            // name.
            Assert.Contains(filters["CategorysubCategory"], c => (string)c["subcatName"] == "Aloe Drinks" && (string)c["CatName"] == "Drinks");

            // CategoryId goes as a string; category 2 has exactly one subcategory.
            var sub = (await Call("MobGetFiltersSubCategory", new { CategoryId = "2" }))["SubCategory"];
            Assert.Equal("Skin Care", (string)sub.Single()["Name"]);

            // Category 1's products for this member come back in the order SKU001, SKU002.
            var products = (await Call("MobLaunchDatacattag", new { FBONo = Fbo, CategoryId = "1" }))["CatTagProdcuts"];
            Assert.Equal(new[] { "SKU001", "SKU002" }, products.Select(p => (string)p["MasterSKU"]));
            var nectar = products.Single(p => (string)p["ProductId"] == "2");
            // Numeric fields such as Rating and IsStockAvail are compared as strings, for example
            // 4.5 and 1.
            Assert.Equal("4.5", (string)nectar["Rating"]);
            Assert.Equal("1", (string)nectar["IsStockAvail"]);
            // Only the file-name suffix is checked, so the image host part of the URL may vary.
            Assert.EndsWith("p2.png", (string)nectar["ImgUrl"]);
        }

        [Fact]
        public async Task FavouritesAreAddedListedAndDeletedOnce()
        {
            // The first ADD of product 3 succeeds and a repeat is refused with a message
            // containing 'already', so a favourite is stored once.
            var added = await Call("MobFavoritesAddandDelete", new { FBONo = Fbo, ProductId = 3, Action = "ADD" });
            Assert.Equal("SUCCESS", (string)added["Status"]);
            var twice = await Call("MobFavoritesAddandDelete", new { FBONo = Fbo, ProductId = 3, Action = "ADD" });
            Assert.Equal("FAILED", (string)twice["Status"]);
            Assert.Contains("already", (string)twice["Message"]);
            // An unknown ProductId is refused rather than stored.
            var unknown = await Call("MobFavoritesAddandDelete", new { FBONo = Fbo, ProductId = 999, Action = "ADD" });
            Assert.Equal("FAILED", (string)unknown["Status"]);

            // After the refusals the list holds exactly product 3 with IsFav 1, which also shows
            // the failed adds left nothing behind.
            var all = (await Call("MobFavoritesgetall", new { FBONo = Fbo }))["NewArrivalproducts"];
            Assert.Equal("SKU003", (string)all.Single()["MasterSKU"]);
            Assert.Equal("1", (string)all.Single()["IsFav"]);

            // The web path deletes through Api.Enc and answers an array, so the status is read
            // from element 0.
            var web = await Call("FLPFavorites", Api.Enc(new { FBONo = Fbo, ProductId = 3, Action = "DELETE" }));
            Assert.Equal("SUCCESS", (string)web[0]["Status"]);
            Assert.Empty((await Call("MobFavoritesgetall", new { FBONo = Fbo }))["NewArrivalproducts"]);
            // Deleting a favourite that is no longer there reports FAILED.
            var again = await Call("MobFavoritesAddandDelete", new { FBONo = Fbo, ProductId = 3, Action = "DELETE" });
            Assert.Equal("FAILED", (string)again["Status"]);
        }

        [Fact]
        public async Task ReviewsAreStoredAndListedWithTheAverage()
        {
            // Reviews answer under a lower-case status key; the stored row is found in the list by
            // the reviewer's first name.
            var saved = await Call("MobFLPReview", new { FBONo = Fbo, ProductId = 4, Ratings = 3, Reviews = "Fine", Comments = "Mixes well" });
            Assert.Equal("SUCCESS", (string)saved["status"]);
            var list = (await Call("MobRatingslist", new { ProductId = 4 }))["MobRatingslist"];
            var mine = list.Single(r => (string)r["FirstName"] == "Mohan");
            Assert.Equal("3", (string)mine["Ratings"]);
            Assert.Equal("Mixes well", (string)mine["Comments"]);

            // A rating of 7 and the unknown product 999 are both refused with HTTP 200 and status
            // FAILED.
            Assert.Equal("FAILED", (string)(await Call("MobFLPReview", new { FBONo = Fbo, ProductId = 4, Ratings = 7 }))["status"]);
            Assert.Equal("FAILED", (string)(await Call("MobFLPReview", new { FBONo = Fbo, ProductId = 999, Ratings = 4 }))["status"]);
        }

        [Fact]
        public async Task WalletDeskGivesTheBalanceAndMailsAFreshOtp()
        {
            // The web desk returns the balance in a Table row with OTP blank; the mail check uses
            // the code Api.SmsOtp reads for the member's mobile.
            var web = (await Call("FLPWalletDeskTop", Api.Enc(new { FBONo = Fbo })))["Table"].Single();
            Assert.Equal(2500m, (decimal)web["AvlAmount"]);
            Assert.Equal("", (string)web["OTP"]);
            Assert.NotNull(await Api.Mail("mohan@shop.test", Api.SmsOtp("9876500801")));

            // The app desk returns amounts as two-decimal strings and OTP as null rather than
            // blank.
            var app = await Call("MobFLPWalletDeskTop", new { FBONo = Fbo });
            Assert.Equal("500.00", (string)app["NineMonthsAvl"]);
            Assert.Equal("2500.00", (string)app["TotalBal"]);
            Assert.Null((string)app["OTP"]);
            // The code currently held for the member's mobile is six digits.
            Assert.Matches("^[0-9]{6}$", Api.SmsOtp("9876500801"));

            // The resend answers an SMS status string that starts with a fixed prefix, the mobile
            // and a separator; the OTP stays hidden and the mobile is echoed.
            var resent = await Call("MobFLPWalletDeskTopROTP", new { FBONo = Fbo });
            Assert.StartsWith("1701|9876500801|", (string)resent["SmsSts"]);
            Assert.Null((string)resent["OTP"]);
            Assert.Equal("9876500801", (string)resent["MobileNo"]);
            Assert.NotNull(await Api.Mail("mohan@shop.test", Api.SmsOtp("9876500801")));

            // An unknown member gets a 0.00 balance and a blank OTP instead of an error.
            var unknown = await Call("MobFLPWalletDeskTop", new { FBONo = "919999999999" });
            Assert.Equal("0.00", (string)unknown["AvlAmount"]);
            Assert.Equal("", (string)unknown["OTP"]);
        }

        [Fact]
        public async Task SponsorAndMemberDetailsPaymentGatewayAndShippingAddress()
        {
            // A known sponsor gives SUCCESS, a name and a positive FBOId.
            var sponsor = await Call("MobSponsorCheck", new { SponsorNo = "910000000001" });
            Assert.Equal("SUCCESS", (string)sponsor["Res"]);
            Assert.Equal("Ravi Kumar", (string)sponsor["Name"]);
            Assert.True((int)sponsor["FBOId"] > 0);
            // Both an unregistered number and a customer-style number are rejected with FBOId 0.
            foreach (var no in new[] { "919999999999", "CUST00000001" })
            {
                var unknown = await Call("MobSponsorCheck", new { SponsorNo = no });
                Assert.Equal("FAILED", (string)unknown["Res"]);
                Assert.Equal(0, (int)unknown["FBOId"]);
            }

            var details = (await Call("MobgetFBODetails", new { FBONo = Fbo }))["getFBODetails"].Single();
            Assert.Equal("Mohan", (string)details["FirstName"]);
            Assert.Equal("2500.00", (string)details["FBOAvalBal"]);
            // FullAddress is a single string of the address parts joined by comma and space,
            // ending with the PIN.
            Assert.Equal("8 Lodhi Road, New Delhi, New Delhi, Delhi, 110017", (string)details["FullAddress"]);

            // This web-only action takes its body through Api.Enc and answers an array; an unknown
            // member yields FAILED.
            Assert.Equal("SUCCESS", (string)(await Call("UpdateFBOPaymentGateway", Api.Enc(new { FBONo = Fbo, PGType = "3" })))[0]["Res"]);
            Assert.Equal("FAILED", (string)(await Call("UpdateFBOPaymentGateway", Api.Enc(new { FBONo = "919999999999", PGType = "3" })))[0]["Res"]);

            // With no ShipID the address is inserted and the new row's ID comes back positive.
            var added = (await Call("MobShippingAddress", new { FBONo = Fbo, Name = "Mohan Office", Residence = "2 Fort Road", PINID = 3, IsDefault = 1 }))["MobShippingAddin"].Single();
            int shipId = (int)added["ID"];
            Assert.True(shipId > 0);
            // Sending the ShipID updates that row in place, so the same ID comes back.
            var changed = (await Call("MobShippingAddress", new { ShipID = shipId, FBONo = Fbo, Name = "Mohan Works", Residence = "3 Fort Road", PINID = 3 }))["MobShippingAddin"].Single();
            Assert.Equal(shipId.ToString(), (string)changed["ID"]);
            // Addresses are read back with the member's password, and the updated residence must
            // sit on the row with that ShipID.
            var addresses = await Call("MobGetShippingDetailsPwd", new { FBONo = Fbo, Password = "Leaf#Green9" });
            Assert.Equal("3 Fort Road", (string)addresses.Single(a => (int)a["ShipID"] == shipId)["Residence"]);
            // An unknown PINID is not an error: the save answers ID 0.
            var badPin = (await Call("MobShippingAddress", new { FBONo = Fbo, Name = "X", PINID = 999 }))["MobShippingAddin"].Single();
            Assert.Equal("0", (string)badPin["ID"]);
        }

        [Fact]
        public async Task ListsOfPinCodesDropDownsStoresPoliciesInvoicesApprovalsAndOrders()
        {
            // The partial pincode 110 returns two PIN rows, with Value 1 and 2.
            var pins = (await Call("MobGetPostalCodes", new { Pincode = "110" }))["MobGetPostalCodesoutput"];
            Assert.Equal(new[] { "1", "2" }, pins.Select(p => (string)p["Value"]));
            // Web dropdowns take a Type and a parent Id; CITY with Id 2 lists that state's cities
            // in the order Mumbai, Pune.
            var cities = await Call("StpPOSGetCommonDropDowns", Api.Enc(new { Type = "CITY", Id = "2" }));
            Assert.Equal(new[] { "Mumbai", "Pune" }, cities.Select(c => (string)c["Text"]));
            // The app dropdown needs no parent for STATE and answers three states.
            Assert.Equal(3, (await Call("MOBStpPOSGetCommonDropDowns", new { Type = "STATE" }))["Dropdownoutput"].Count());

            // GetRDOAddress answers an array whose first row names the regional office and state
            // for the member.
            var rdo = (await Call("GetRDOAddress", Api.Enc(new { FBONo = Fbo })))[0];
            Assert.Equal("Delhi RDO", (string)rdo["RDO"]);
            Assert.Equal("Delhi", (string)rdo["StateName"]);
            // Four policies are seeded for user type FBO.
            Assert.Equal(4, (await Call("GetTorviRioPolicies", Api.Enc(new { UserType = "FBO" }))).Count());

            // In the app invoice list, quantity and tracking number come back as strings.
            var invoice = (await Call("MobGetFBOInvList", new { FBONo = Fbo }))["MobGetFBOInvList"].Single();
            Assert.Equal("INV8000001", (string)invoice["VoucherNo"]);
            Assert.Equal("2", (string)invoice["TotQty"]);
            Assert.Equal("AWB8000001", (string)invoice["TrackNo"]);
            // The web invoice list gives the order number from its Table.
            Assert.Equal("ORD8000001", (string)(await Call("GetFBOInvList", Api.Enc(new { FBONo = Fbo })))["Table"].Single()["OrderNo"]);

            // Approvals come back in the order Pending, then Approved.
            var approvals = (await Call("GetBulkApproval", Api.Enc(new { FBONo = Fbo })))["Table"];
            Assert.Equal(new[] { "Pending", "Approved" }, approvals.Select(a => (string)a["Status"]));
            // The web orders list answers a bare array with one invoice.
            var orders = await Call("GetFBOOrders", Api.Enc(new { FBONo = Fbo }));
            Assert.Equal("INV8000001", (string)orders.Single()["InvNo"]);
        }

        [Fact]
        public async Task MobchecksumSignsTheOrderWithTheMerchantKey()
        {
            // BalPmtAmt 1500.50m must be signed as the TXN_AMOUNT string 1500.50.
            var result = await Call("Mobchecksum", new { OrderNo = "ORD8009999", CustID = Fbo, BalPmtAmt = 1500.50m });
            // The first four characters of the checksum are the salt it was built with.
            string checksum = (string)result["checksum"], salt = checksum.Substring(0, 4);
            // The ordinal SortedDictionary fixes the joined order to CALLBACK_URL, CHANNEL_ID,
            // CUST_ID, INDUSTRY_TYPE_ID, MID, ORDER_ID, TXN_AMOUNT, WEBSITE, so the values are
            // signed in key order.
            var values = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                ["MID"] = Api.Setting("PaytmMerchantid"), ["ORDER_ID"] = "ORD8009999", ["CUST_ID"] = Fbo, ["TXN_AMOUNT"] = "1500.50",
                ["CHANNEL_ID"] = Api.Setting("PaytmCHANNEL_ID"), ["INDUSTRY_TYPE_ID"] = Api.Setting("PaytmINDUSTRY_TYPE_ID"),
                ["WEBSITE"] = Api.Setting("PaytmWEBSITE"), ["CALLBACK_URL"] = Api.Setting("redirect_PGW_API_url") + "PaymentGateway/ReturnResponsePAYTM"
            };
            // Expected checksum is salt + Base64(HMAC-SHA256 keyed by the merchant key setting
            // over the values joined by '|', then '|' and the salt).
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Api.Setting("PaytmMerchantKey"))))
                Assert.Equal(salt + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", values.Values) + "|" + salt))), checksum);
        }

        [Fact]
        public async Task WebPagesWithoutInfoAnswerNotFound()
        {
            // One guest token serves every call in the loop.
            string token = await Api.GuestToken();
            // Each web action given an empty Info answers 404 rather than 200 with a FAILED body.
            foreach (var action in new[] { "UpdateFBOPaymentGateway", "FLPFavorites", "StpPOSGetCommonDropDowns", "FLPWalletDeskTop",
                         "GetRDOAddress", "GetTorviRioPolicies", "GetFBOInvList", "GetBulkApproval", "GetFBOOrders" })
                Assert.Equal(404, (await Api.Post("api/Common/" + action, new { Info = "" }, token)).Status);
        }
    }
}
