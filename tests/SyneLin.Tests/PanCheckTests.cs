using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SyneLin.Tests
{
    public class PanCheckTests
    {
        [Fact]
        public async Task PanCheckNamesTheHolderAndGivesTheFormLists()
        {
            var guest = await Api.GuestToken();
            var known = (await Api.Post("api/Common/MOBPancheck", new { PANNo = "AFGPM4321L" }, guest)).Body;
            Assert.Equal("Success", (string)known["result"]);
            Assert.Equal("SUCCESS", (string)known["PANResp"]);
            Assert.Equal("MEENA KRISHNAN", (string)known["PANname"]);
            Assert.Equal(2, known["FboDispatchdetails"].Count());
            Assert.Equal(3, known["FboSecuQuestions"].Count());
            Assert.Contains(known["FBONationality"], n => (string)n["Code"] == "IN");
            Assert.Equal(3, known["NationalityOthers"].Count());

            var unknown = (await Api.Post("api/Common/MOBPancheck", new { PANNo = "ZZZZZ9999Z" }, guest)).Body;
            Assert.Equal("No Record Found", (string)unknown["PANResp"]);
            Assert.Equal("", (string)unknown["PANname"]);

            var noPan = (await Api.Post("api/Common/MOBNoPancheck", new { PANNo = "" }, guest)).Body;
            Assert.Equal("Success", (string)noPan["result"]);
            Assert.Null((string)noPan["PANname"]);
            Assert.Equal(3, noPan["FboSecuQuestions"].Count());
        }

        [Fact]
        public async Task RegisteredPanIsRefused()
        {
            var guest = await Api.GuestToken();
            foreach (var path in new[] { "api/Common/MOBPancheck", "api/Common/MOBNoPancheck" })
            {
                var refused = (await Api.Post(path, new { PANNo = "ABCDE1234F" }, guest)).Body;
                Assert.Equal("PAN No. already registered", (string)refused["result"]);
                Assert.Null((string)refused["PANname"]);
                Assert.Empty(refused["FboDispatchdetails"]);
            }
        }

        [Fact]
        public async Task EmailTestSendsAMail()
        {
            string email = "mailtest-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.test";
            var result = (await Api.Post("api/Common/EmailTesting", new { EmailId = email }, await Api.GuestToken())).Body;
            Assert.StartsWith("YES MAIL RECEIVED TO :" + email, (string)result["Msg"]);
            Assert.NotNull(await Api.Mail(email));
        }

        [Fact]
        public async Task EncryptedValueDecryptsWithItsToken()
        {
            const string json = "{\"docNumber\":\"AFGPM4321L\"}";
            var encrypted = (string)(await Api.Post("api/Common/doEncryption?jsonstring=" + Uri.EscapeDataString(json) + "&token=tok-123", null)).Body;
            Assert.Contains(":", encrypted);
            var decrypted = await Api.Post("api/Common/doDecryption?encryptedString=" + Uri.EscapeDataString(encrypted) + "&token=tok-123", null);
            Assert.Equal(json, (string)decrypted.Body);
        }
    }
}
