using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace GartaRix.Tests
{
    [Collection("Host")]
    public class StartTests
    {
        private readonly HostFixture _host;

        public StartTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Login_Session_And_Refusals()
        {
            var session = await _host.Ok(HttpMethod.Get, "session", "GetCurrentLoginInformations");
            Assert.Equal("admin", (string)session["user"]["userName"]);

            var anonymous = _host.NewClient();
            var refused = await HostFixture.Send(anonymous, HttpMethod.Get, "/api/services/app/studentHelp/GetAll", null);
            Assert.False(refused.Value<bool>("success"));
            Assert.True(refused.Value<bool>("unAuthorizedRequest"));

            var wrong = await HostFixture.Login(anonymous, "admin", "nope");
            Assert.False(wrong.Value<bool>("success"));
        }
    }
}
