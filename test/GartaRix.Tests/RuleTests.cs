/*
 * Checks rules and error paths of the drill services against the live host from HostFixture. Most
 * tests build a camp with Drill, call application services through Ok or App as a page would, and
 * read the outcome back through another service, a repository row, a cache or an exported file.
 * Work on managers and repositories runs inside Data.InUow. Asynchronous outcomes, from the MQTT
 * score topic or the delayed score sync, are polled for with a bounded wait instead of being read
 * once.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Abp.UI;
using GartaRix.BaseInfo;
using GartaRix.CommonManager.AttachFiles;
using GartaRix.CommonManager.Export;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;
using Microsoft.AspNetCore.SignalR.Client;
using MQTTnet;
using Newtonsoft.Json.Linq;
using WeEngine.Packages;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// Rules and error paths the jobs rest on, each through the service or manager that shows it.
    /// </summary>
    [Collection("Host")]
    public class RuleTests
    {
        private static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post;
        private readonly HostFixture _host;

        public RuleTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>Uploads a camp-package attachment (Train/CampPackage) through the attachment manager.</summary>
        private async Task<SysAttachFile> Upload(string sourceKey, string description)
        {
            // The source key is how the saved row is found again below, so callers pass one no
            // other test uses, such as a key built from the camp number.
            var input = new AttachFileCreateDto("Train", "CampPackage", sourceKey, Convert.ToBase64String(Encoding.UTF8.GetBytes("预案")), "plan", "txt")
            {
                FileTitle = "预案", FileType = "text", Description = description
            };
            return await Data.InUow(_host, async () =>
            {
                await _host.Resolve<IAttachFileManager>().FileUpload(input);
                // Saving before the lookup lets the repository query by SourceKey see the row that
                // FileUpload added.
                await _host.Resolve<IUnitOfWorkManager>().Current.SaveChangesAsync();
                return await _host.Resolve<IRepository<SysAttachFile>>().FirstOrDefaultAsync(a => a.SourceKey == sourceKey);
            });
        }

        #region ExportManger

        [Fact]
        public async Task Export_Writes_Package_Attachments_And_Exact_Log_Commands()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            // The apostrophe in the description checks quoting: the export must write it doubled,
            // as N'O''Neil…'.
            var attach = await Upload(Drill.PackageNo + "-" + camp.CampNo, "O'Neil的预案");
            await _host.Ok(Post, "eval", "ZhuanJiaLog", new { no = camp.GroupNos[0], msg = "处置得当" });

            var path = await Data.InUow(_host, () => _host.Resolve<ExportManger>().ExportSql(camp.CampNo));
            var sql = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, path));

            // The leading space and trailing ", " pin remark type 5 and the comment as whole
            // columns of the remark row, not as part of a longer value.
            Assert.Contains(" 5, N'专家评语', N'处置得当', ", sql);
            // Single fails unless exactly one attachment INSERT line carries this AttachNo.
            var row = sql.Split('\n').Single(l => l.StartsWith("INSERT [dbo].[Sys_AttachFiles]") && l.Contains("N'" + attach.AttachNo + "'"));
            // The expected text writes the tenant as NULL when the stored attachment has none,
            // otherwise as its number, followed by 0.
            Assert.Contains("N'txt', N'O''Neil的预案', " + (attach.TenantId == null ? "NULL" : attach.TenantId.ToString()) + ", 0, ", row);
        }

        #endregion

        #region AttachFileManager.FileUpload

        [Fact]
        public async Task FileUpload_Of_Base64_Checks_The_Extension_Against_The_Setting()
        {
            var manager = _host.Resolve<IAttachFileManager>();
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes("hello"));
            var allowed = await Data.InUow(_host, () => _host.Resolve<ISettingManager>().GetSettingValueAsync("SYSTEMUPLOADFILEEXT"));
            // A fresh name means a file left by an earlier run cannot satisfy the checks below.
            var name = "note" + Guid.NewGuid().ToString("N");

            // The lambda returns 0 only so InUow has a result; the exe upload must throw a
            // UserFriendlyException naming the file and listing the allowed extensions from the
            // SYSTEMUPLOADFILEEXT setting.
            var refused = await Assert.ThrowsAsync<UserFriendlyException>(() => Data.InUow(_host, async () =>
            {
                await manager.FileUpload(data, "Download/RuleTests", name, "exe");
                return 0;
            }));
            Assert.Contains(name + ".exe", refused.Message);
            Assert.Contains(allowed, refused.Message);
            Assert.False(File.Exists(Path.Combine(AppContext.BaseDirectory, "Download/RuleTests/" + name + ".exe")));

            await Data.InUow(_host, async () =>
            {
                await manager.FileUpload(data, "Download/RuleTests", name, "txt");
                return 0;
            });
            // The accepted upload decodes the base64 back to the original text on disk.
            Assert.Equal("hello", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Download/RuleTests/" + name + ".txt")));
        }

        #endregion

        #region CacheMangerEx

        [Fact]
        public async Task Scene_Attaches_Carry_The_Camp_No_And_Caches_Hold_Values()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            // The key is the camp number plus "-1", and the scene info is expected to report that
            // same camp number on the attachment.
            var attach = await Upload(camp.CampNo + "-1", "");
            await _host.Ok(Post, "camp", "AttachFile", new { campNo = camp.CampNo, sceneNo = "S001", sceneName = "接到暴雨预警", attachNos = attach.AttachNo, phoneQuestionNos = "" });

            // A GET string body becomes the query; the scene path joins the round folder and the
            // scene number given to AttachFile above.
            var scene = await _host.Ok(Get, "query", "GetGroupSceneInfo", $"no={camp.GroupNos[0]}&scenePath=Round1/S001");
            var attaches = scene["attaches"];
            Assert.Equal(new[] { (attach.AttachNo, camp.CampNo) }, attaches.Select(a => ((string)a["attachNo"], (string)a["campNo"])));

            // GetCampTags: a camp without tags gives null and leaves nothing cached
            var tagged = await Drill.CreateAsync(_host, 1, true);
            var campInfoCache = _host.Resolve<ICacheManager>().GetCache("CampInfoCache");
            var campRepository = _host.Resolve<IRepository<CampInfo, string>>();
            Assert.Null(await Data.InUow(_host, () => CacheMangerEx.GetCampTags(_host.Resolve<ICacheManager>(), camp.CampNo, campRepository)));
            // The cache key looked at is "TAG" followed by the camp number.
            Assert.Null(campInfoCache.GetOrDefault("TAG" + camp.CampNo));
            // A tagged camp must give Drill.Tags split at its commas, in order.
            Assert.Equal(Drill.Tags.Split(','), await Data.InUow(_host, () => CacheMangerEx.GetCampTags(_host.Resolve<ICacheManager>(), tagged.CampNo, campRepository)));
        }

        #endregion

        #region Select lists

        [Fact]
        public async Task Select_Lists_Hold_One_Item_Per_Row()
        {
            // Angle brackets in the name check HTML encoding in GetSelectStr, where '<' becomes
            // &lt;; the Guid part keeps the name unique for the Single lookups.
            var helpName = "提示<" + Guid.NewGuid().ToString("N").Substring(0, 6) + ">";
            await _host.Ok(Post, "studentHelp", "Create", new { helpName, helpContent = "先向上级报告" });
            // maxResultCount=1000 asks for a page large enough to hold the new row among rows left
            // by earlier tests.
            var helpId = (string)(await _host.Ok(Get, "studentHelp", "GetAll", "maxResultCount=1000"))["items"].Single(h => (string)h["helpName"] == helpName)["id"];
            await SelectListHas("studentHelp", helpId, helpName);

            var remarkName = "评语" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await _host.Ok(Post, "portraitRemark", "Create", new { name = remarkName, remarkContent = "研判及时", remarkType = 2 });
            var remarkId = (string)(await _host.Ok(Get, "portraitRemark", "GetAll", "maxResultCount=1000"))["items"].Single(h => (string)h["name"] == remarkName)["id"];
            await SelectListHas("portraitRemark", remarkId, remarkName);

            var camp = await Drill.CreateAsync(_host, 2, false);
            await SelectListHas("campGroup", camp.GroupNos[1], "第2组");
            await SelectListHas("camp", camp.CampNo, camp.CampName);
            await SelectListHas("trainingRoleGroup", camp.RoleGroupNo, camp.CampName);
        }

        private async Task SelectListHas(string service, string value, string text)
        {
            var list = await _host.Ok(Get, service, "GetSelectList");
            // The first item must be the placeholder, and Single fails if the value appears more
            // than once, which is the one-item-per-row rule.
            Assert.Equal("请选择...", (string)list[0]["text"]);
            Assert.Equal(text, (string)list.Single(i => (string)i["value"] == value)["text"]);
            var str = (string)await _host.Ok(Get, service, "GetSelectStr");
            // The HTML form must start with the selected empty placeholder option and hold the
            // item as an option whose text is HTML-encoded.
            Assert.StartsWith("<option value=\"\" selected>请选择...</option>", str);
            Assert.Contains("<option value=\"" + value + "\">" + System.Net.WebUtility.HtmlEncode(text) + "</option>", str);
        }

        #endregion

        #region PortraitRemarkAppService.GetRemarkByType

        [Fact]
        public async Task Expert_Comments_Come_Back_As_Type_5()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            await _host.Ok(Post, "eval", "ZhuanJiaLog", new { no = camp.GroupNos[0], msg = "处置得当" });
            // Type 5 with the group number must return the comment saved by ZhuanJiaLog as exactly
            // one remark.
            var remarks = await _host.Ok(Get, "portraitRemark", "GetRemarkByType", "type=5&no=" + camp.GroupNos[0]);
            Assert.Equal(new[] { ("专家评语", "处置得当", 5) }, remarks.Select(r => ((string)r["name"], (string)r["remarkContent"], (int)r["remarkType"])));
        }

        #endregion

        #region TrainingRoleGroupAppService.GetDto*

        [Fact]
        public async Task Role_Group_Dtos_Carry_Their_Roles()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            // GetDto is read after an update in DataBasicTests.Rule_Update_Reconciles_Child_Rows
            foreach (var action in new[] { "GetDtoById?id=", "GetDtoByNo?no=" })
            {
                // The role group number is passed both as id and as no; each read must list the
                // same two roles, compared after sorting.
                var dto = await _host.Ok(Get, "trainingRoleGroup", action + camp.RoleGroupNo);
                Assert.Equal(new[] { "JY011000000001", "JY011000000002" }, dto["roleNos"].Select(n => (string)n).OrderBy(n => n));
            }
        }

        #endregion

        #region CampAppService.GetSceneAttaches

        [Fact]
        public async Task Scene_Attaches_Count_Only_The_Filtered_Scenes()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            var scenes = (await _host.Ok(Get, "camp", "GetPackageDetail", "no=" + Drill.PackageNo))["scenes"];
            var matching = scenes.Where(s => ((string)s["name"]).Contains("暴雨")).Select(s => (string)s["id"]).ToList();
            // At least one scene matches and at least one does not, so the keyword filter is
            // really exercised.
            Assert.True(matching.Count > 0 && matching.Count < scenes.Count());
            // With a page size of 10, the items check below holds only while no more than ten
            // scenes match; totalCount must count only the filtered scenes.
            var page = await _host.Ok(Get, "camp", "GetSceneAttaches", $"maxResultCount=10&keyField=name&keyWords={Uri.EscapeDataString("暴雨")}&no={camp.CampNo}");
            Assert.Equal(matching, page["items"].Select(s => (string)s["sceneNo"]));
            Assert.Equal(matching.Count, (int)page["totalCount"]);
        }

        #endregion

        #region EvalAppService.GetAllRoleLog

        [Fact]
        public async Task Role_Logs_Carry_Their_Ids()
        {
            var camp = await Drill.StartAsync(_host, 1);
            var g = camp.GroupNos[0];
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = "发布预警" });
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "副指挥长", behaviorWord = "原地待命" });
            var all = await _host.Ok(Get, "eval", "GetAllLog", "no=" + g);
            // Two logs with different roles are saved; exactly one belongs to the queried role,
            // and GetAllRoleLog must return that log's id.
            var expected = all.Where(l => (string)l["role"] == "指挥长").Select(l => (int)l["id"]).ToList();
            Assert.Single(expected);
            var roleLogs = await _host.Ok(Get, "eval", "GetAllRoleLog", $"no={g}&roleName={Uri.EscapeDataString("指挥长")}");
            Assert.Equal(expected, roleLogs.Select(l => (int)l["id"]));
            Assert.Equal(1, (int)await _host.Ok(Post, "eval", "SendLogReviews", new { groupNo = g, id = (int)roleLogs[0]["id"], reviewsType = "赞" }));
        }

        #endregion

        #region GartaRixMsgClientManager.ReceiveRoundScore

        [Fact]
        public async Task Round_Score_Correction_Adds_Only_This_Rounds_System_Score()
        {
            var camp = await Drill.CreateAsync(_host, 1, true);
            var g = camp.GroupNos[0];
            using (var mqtt = await Drill.EngineClientAsync())
            {
                // a truncated message on the topic is dropped, and the next one still lands
                await mqtt.PublishStringAsync("GartaRix/RoundScore/WeEngine", "{\"Type\":4,\"RunningId\":");
                await Drill.RoundScore(mqtt, g, new { TagNo = "决策力", SystemScore = 3, CorrectionScore = 5, TotalScore = 10 });
                await WaitTag(g, t => (decimal)t["systemScore"] == 3);
                await Drill.RoundScore(mqtt, g, new { TagNo = "决策力", SystemScore = 4, CorrectionScore = 0, TotalScore = 10 });
                // In numbers: the first message stores system 3 and correction 5; the second adds
                // system 4, giving 7, and the correction grows by this round's 4 to 9, not by the
                // message's correction of 0.
                var tag = await WaitTag(g, t => (decimal)t["systemScore"] == 7);
                Assert.Equal(5m + 4m, (decimal)tag["correctionScore"]);
            }
        }

        private async Task<JToken> WaitTag(string groupNo, Func<JToken, bool> done)
        {
            JToken tag = null;
            for (var i = 0; i < 100; i++)
            {
                // Reads the group's round-1 score row; SingleOrDefault throws if there are two,
                // and the tag lookup throws unless the stored JSON array holds exactly one entry
                // for the tag.
                var row = Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == groupNo && a.RoundIndex == 1)).SingleOrDefault();
                tag = row == null ? null : JArray.Parse(row.BehaviorTagScoreInfo).Single(t => (string)t["tagNo"] == "决策力");
                if (tag != null && done(tag))
                {
                    return tag;
                }
                // Polls for up to 100 × 100 ms, about ten seconds, before the test fails showing
                // the last tag it read.
                await Task.Delay(100);
            }
            Assert.Fail("score not stored: " + tag);
            return null;
        }

        #endregion

        #region EvalAppService.StartCamp

        [Fact]
        public async Task Refused_Start_Of_A_Running_Group_Announces_Nothing()
        {
            var drill = await Drill.StartAsync(_host, 1);
            var (connection, got) = await _host.Hub("getSysLog", "getEffectCmd");
            await connection.InvokeAsync("Register", drill.CampNo);

            var res = await _host.App(Post, "eval", $"StartCamp?campNo={drill.CampNo}&groupNo={drill.GroupNos[0]}");
            Assert.Equal("培训营[第1组]已运行，不能操作！", (string)res["error"]["message"]);
            // The marker is sent after the refused start, and the channel yields messages in
            // arrival order, so a getSysLog from the refused start would come out first and fail
            // the StartsWith.
            await connection.InvokeAsync("SendEffectCmd", drill.CampNo, "marker");
            Assert.StartsWith("getEffectCmd", await got.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10)));
            await connection.DisposeAsync();
        }

        #endregion

        #region EvalAppService.SyncSysScore

        [Fact]
        public async Task Next_Node_Syncs_The_System_Score_After_Ten_Seconds()
        {
            var drill = await Drill.StartAsync(_host, 1);
            var g = drill.GroupNos[0];
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = "立即会商研判并发布预警" });
            // Runs the first entry returned by GetCurrentSceneLog so that a round score gets
            // recorded.
            await _host.Ok(Post, "eval", "OperationScene?id=" + (int)(await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + g))[0]["id"]);
            await Drill.WaitAsync(_host, g, d => d["groupScore"].Any(), "a round score");
            await _host.Ok(Post, "eval", $"NextFlowNode?campNo={drill.CampNo}&groupNo={g}");

            // The node cached for the group after NextFlowNode supplies the inputs of the expected
            // score.
            var running = Assert.IsType<PackageDataNode>(_host.Resolve<ICacheManager>().GetCache("GroupRunningInfoCache").GetOrDefault(g));
            // For example, RoundScore 10, SystemScore 6 and FullScore 20 give 10 × 6 / 20 = 3.00.
            var expected = Math.Round(running.RoundScore * running.SystemScore / running.FullScore, 2);
            var stored = Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == g && a.RoundIndex == 1)).Single().SystemScore;
            // Right after NextFlowNode the stored score must still differ, which shows the sync
            // happens later and not inside the call.
            Assert.NotEqual(expected, Math.Round(stored, 2));
            // Polls for up to 150 × 100 ms, about fifteen seconds, which covers the ten-second
            // delay.
            for (var i = 0; i < 150 && Math.Round(stored, 2) != expected; i++)
            {
                await Task.Delay(100);
                stored = Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == g && a.RoundIndex == 1)).Single().SystemScore;
            }
            Assert.Equal(expected, Math.Round(stored, 2));
        }

        #endregion
    }
}
