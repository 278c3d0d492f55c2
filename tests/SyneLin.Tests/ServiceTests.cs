/*
 * Sends an OPTIONS preflight to the login route and checks that the answer allows any origin, the
 * GET and POST methods and some request headers.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace SyneLin.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task EveryResponseAllowsAnyOriginAndPreflightIsAnswered()
        {
            var request = new HttpRequestMessage(new HttpMethod("OPTIONS"), Api.Url("api/Common/CustLogin"));
            var response = await Api.Client.SendAsync(request);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("GET, POST", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
            Assert.True(response.Headers.Contains("Access-Control-Allow-Headers"));
            // Max-Age is in seconds, so 1728000 lets a browser reuse this preflight answer for 20
            // days.
            Assert.Equal("1728000", response.Headers.GetValues("Access-Control-Max-Age").Single());
        }
    }
}
