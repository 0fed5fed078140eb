/*
 * Checks the host's entry points end to end: login and authorization over HTTP, login statistics,
 * a per-user setting, SignalR group messaging and speech output. Login results are checked both in
 * the replies and in the UserLoginAttempt rows, which Attempts reads in a unit of work. Counts are
 * compared before and after, because the shared database keeps rows from other tests. Hub tests
 * read each client's messages in arrival order from its channel, with a ten-second limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Channels;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Notifications;
using GartaRix.Hubs;
using IwbZero.Authorization.Base.Users;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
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
        public async Task Login_Attempts_Session_And_Refusals()
        {
            // Tenant 1, user 1 is the admin account that the fixture logs in.
            var admin = new UserIdentifier(1, 1);
            var welcomes = await _host.Resolve<IUserNotificationManager>().GetUserNotificationCountAsync(admin);
            // The fixture's own login has already stored an attempt, so Max has a row to read;
            // only attempts after this id belong to this test.
            var since = Attempts().Max(a => a.Id);
            // A new client has no cookie, so the first calls below run anonymous.
            var client = _host.NewClient();

            var refused = await HostFixture.Send(client, HttpMethod.Get, "/api/services/app/studentHelp/GetAll", null);
            Assert.True(refused.Value<bool>("unAuthorizedRequest"));
            var anonymousSession = await HostFixture.Send(client, HttpMethod.Get, "/api/services/app/session/GetCurrentLoginInformations", null);
            // Anonymous session info succeeds with a null user rather than being refused.
            Assert.Null(anonymousSession["result"]["user"].ToObject<object>());
            Assert.True((await HostFixture.Send(client, HttpMethod.Get, "/api/services/app/query/GetCampGroupStateSelectStr", null)).Value<bool>("success")); // no [AbpAuthorize]
            Assert.True((await HostFixture.Send(client, HttpMethod.Post, "/api/services/app/query/QueryUsers", new { maxResultCount = 10 })).Value<bool>("unAuthorizedRequest"));

            var wrong = await HostFixture.Login(client, "admin", "nope");
            Assert.Equal("用户名或密码错误！", (string)wrong["error"]["message"]);
            var ok = await HostFixture.Login(client, "admin", "123qwe");
            Assert.Equal("admin", (string)ok["result"]["userName"]);

            var session = await HostFixture.Send(client, HttpMethod.Get, "/api/services/app/session/GetCurrentLoginInformations", null);
            Assert.Equal("系统管理员", (string)session["result"]["user"]["name"]);
            Assert.True((await HostFixture.Send(client, HttpMethod.Get, "/api/services/app/studentHelp/GetAll", null)).Value<bool>("success"));

            var attempts = Attempts().Where(a => a.Id > since).ToList();
            // Exactly two new attempts must exist, in order: the wrong password, then the right
            // one.
            Assert.Equal(new[] { AbpLoginResultType.InvalidPassword, AbpLoginResultType.Success }, attempts.Select(a => a.Result));
            // Both must carry user 1 and the name admin, and be under a minute old by local time.
            Assert.All(attempts, a => Assert.Equal((1L, "admin", true), (a.UserId.Value, a.UserNameOrEmailAddress, (DateTime.Now - a.CreationTime).TotalMinutes < 1)));
            // Only one new notification appears across the two logins.
            Assert.Equal(welcomes + 1, await _host.Resolve<IUserNotificationManager>().GetUserNotificationCountAsync(admin));
        }

        [Fact]
        public async Task Statistic_Counts_Recorded_Logins()
        {
            var anonymous = _host.NewClient();
            var before = await HostFixture.Send(anonymous, HttpMethod.Post, "/api/services/app/exQuery/Statistic", null); // [AllowAnonymous]
            await HostFixture.Login(_host.NewClient(), "admin", "123qwe");
            await HostFixture.Login(_host.NewClient(), "admin", "wrong");
            var after = (await HostFixture.Send(anonymous, HttpMethod.Post, "/api/services/app/exQuery/Statistic", null))["result"]["userInfo"];

            // One successful and one failed login raise totalLogin by exactly one, so only
            // successes are counted.
            Assert.Equal((int)before["result"]["userInfo"]["totalLogin"] + 1, (int)after["totalLogin"]);
            var successes = Attempts().Where(a => a.Result == AbpLoginResultType.Success).ToList();
            // totalLogin equals all stored successful attempts, and todayLogin is the larger of
            // today's successes and online: 4 successes today with 2 online gives 4.
            Assert.Equal(successes.Count, (int)after["totalLogin"]);
            Assert.Equal(Math.Max(successes.Count(a => a.CreationTime >= DateTime.Today), (int)after["online"]), (int)after["todayLogin"]);
        }

        [Fact]
        public async Task ChangeUiTheme_Persists_For_The_User()
        {
            await _host.Ok(HttpMethod.Post, "configuration", "ChangeUiTheme", new { theme = "blue" });
            // The theme is stored as a user-level App.UiTheme setting for tenant 1, user 1, and
            // the setting manager returns the same value.
            Assert.Equal("blue", (await _host.Resolve<ISettingStore>().GetSettingOrNullAsync(1, 1, "App.UiTheme")).Value);
            Assert.Equal("blue", await _host.Resolve<ISettingManager>().GetSettingValueForUserAsync("App.UiTheme", 1, 1));

            // A 33-character theme is refused by input validation, and the errors come back in the
            // envelope.
            var tooLong = await _host.App(HttpMethod.Post, "configuration", "ChangeUiTheme", new { theme = new string('x', 33) });
            Assert.NotEmpty(tooLong["error"]["validationErrors"]);
        }

        [Fact]
        public async Task Hub_Register_Sends_And_HubContext_Push()
        {
            const string camp = "JY001000000043";
            // Three separate connections: sender and member join one camp group, and outsider
            // joins another.
            var (sender, senderGot) = await Connect();
            var (member, got) = await Connect();
            var (outsider, outsiderGot) = await Connect();
            await sender.InvokeAsync("Register", camp);
            await member.InvokeAsync("Register", camp);
            await outsider.InvokeAsync("Register", "JY001000000044");

            // With 3, the call pushes getReloadLeader with the camp to the whole group, the sender
            // included.
            await sender.InvokeAsync("SendReload", camp, 3);
            Assert.Equal("getReloadLeader {\"data\":\"JY001000000043\"}", await Next(got));
            Assert.Equal("getReloadLeader {\"data\":\"JY001000000043\"}", await Next(senderGot));
            // With 20, it pushes getShowTotalRoundScore with true instead; only the member's
            // channel is read here.
            await sender.InvokeAsync("SendReload", camp, 20);
            Assert.Equal("getShowTotalRoundScore {\"data\":\"JY001000000043\"} True", await Next(got));
            await sender.InvokeAsync("SendRefreshCurrentTime", camp, 2m, new DateTime(2024, 6, 1, 10, 0, 0));
            Assert.Equal("getRefreshCurrentTime {\"camp\":\"JY001000000043\",\"rate\":2,\"date\":\"2024-06-01T10:00:00\"}", await Next(got));
            await sender.InvokeAsync("SendRefreshDownTime", camp, 1m, 15);
            Assert.Equal("getRefreshDownTime {\"camp\":\"JY001000000043\",\"rate\":1,\"minute\":15}", await Next(got));
            await sender.InvokeAsync("SendEffectCmd", camp, "赞");
            Assert.Equal("getEffectCmd {\"camp\":\"JY001000000043\",\"effect\":\"赞\"}", await Next(got));
            await sender.InvokeAsync("SendOperationLog", camp, "指挥长", "转移");
            Assert.Equal("getOperationLog {\"camp\":\"JY001000000043\",\"role\":\"指挥长\",\"word\":\"转移\"}", await Next(got));

            // The hub context from the ASP.NET SignalR GlobalHost must reach the same clients; the
            // anonymous object's properties arrive in camelCase.
            GlobalHost.ConnectionManager.GetHubContext<IwbHub>().Clients.Group(camp).getHeadquarter(new { No = camp, Msg = "演练已就绪" });
            Assert.Equal("getHeadquarter {\"no\":\"JY001000000043\",\"msg\":\"演练已就绪\"}", await Next(got));
            GlobalHost.ConnectionManager.GetHubContext<IwbHub>().Clients.Group("JY001000000044").getHeadquarter(new { No = "JY001000000044" });
            // The outsider's first message is its own camp's push, so the push to the other camp
            // never reached it.
            Assert.Equal("getHeadquarter {\"no\":\"JY001000000044\"}", await Next(outsiderGot));
            await Task.WhenAll(sender.DisposeAsync().AsTask(), member.DisposeAsync().AsTask(), outsider.DisposeAsync().AsTask());
        }

        [Fact]
        public async Task Voice_Writes_Wav_Through_EspeakNg()
        {
            var path = (string)await _host.Ok(HttpMethod.Post, "query", "Voice?txt=" + Uri.EscapeDataString("开始演练"));
            // The reply is a site-relative path to a .wav file under Download/Voice, whose name
            // has 17 digits and 32 hex characters.
            Assert.Matches(@"^/Download/Voice/\d{17}-[0-9a-f]{32}\.wav$", path);
            var wav = await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, path.TrimStart('/')));
            // The file must start with the RIFF header and be longer than 1000 bytes, so it holds
            // more than a header.
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
            Assert.True(wav.Length > 1000);
        }

        private System.Collections.Generic.List<UserLoginAttempt> Attempts()
        {
            // The repository needs a unit of work, and Complete ends it before the list is
            // returned.
            using (var uow = _host.Resolve<IUnitOfWorkManager>().Begin())
            {
                var list = _host.Resolve<IRepository<UserLoginAttempt, long>>().GetAllList();
                uow.Complete();
                return list;
            }
        }

        private async Task<(HubConnection, ChannelReader<string>)> Connect()
        {
            var (connection, got) = await _host.Hub("getReloadLeader", "getRefreshCurrentTime", "getRefreshDownTime", "getEffectCmd", "getOperationLog", "getHeadquarter");
            // This method takes two arguments, so it is bound here with its own signature and
            // written as "name arg0 arg1", with the bool printed as True or False.
            connection.On("getShowTotalRoundScore", new[] { typeof(JsonElement), typeof(bool) }, (args, _) => got.Writer.WriteAsync("getShowTotalRoundScore " + args[0] + " " + args[1]).AsTask(), null);
            return (connection, got.Reader);
        }

        private static async Task<string> Next(ChannelReader<string> got)
        {
            // WaitAsync throws a TimeoutException after ten seconds, so a missing message fails
            // the test instead of hanging it.
            return await got.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
