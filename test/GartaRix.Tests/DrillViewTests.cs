/*
 * Checks what a running drill shows through the query, eval and portrait services and what it
 * stores: manual notes, like and dislike reviews, saved and sent scores, headquarters roles, live
 * views, the group portrait and the report. PlayAsync plays round 1 for a group: one matching line
 * and one idle line, both submitted, then a wait for the engine's round score.
 * PlayAndCloseNodeAsync adds a saved final score of 85 and moves on to scene S002, which the
 * portrait and report tests need. The expected tag percents follow from round 1's totals: 研判力 5 of
 * 5 is 100, 决策力 5 of 20 is 25, and 协调力 0 of 5 is 0. A client with no login is used to show which
 * endpoints answer without one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// What a running drill shows and keeps: notes, reviews, scores, headquarters roles, live views, portrait and report. Scores follow stubs/WeStandIn/packages.json:
    /// "立即会商研判并发布预警" matches S001's B01 (研判力 5 of round 1's 5) and B02 (决策力 5 of 20); 协调力 (5) stays 0.
    /// The settings file splits tags into SIGONGWULITAG "对媒体,…|决策力,协调力,研判力,舆论引导力,掌控力", REPORTTAGLEVEL "90:优秀,75:良好,60:合格,0:待提高".
    /// </summary>
    [Collection("Host")]
    public class DrillViewTests
    {
        private static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put;
        /// <summary>
        /// Idle matches no behavior, so its log ends in state 2, while the Matching log ends in 5.
        /// </summary>
        private const string Matching = "立即会商研判并发布预警", Idle = "原地待命";
        private readonly HostFixture _host;

        public DrillViewTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>指挥长 says the matching words, 副指挥长 the idle ones; both are submitted; waits for the engine's round score.</summary>
        private async Task PlayAsync(string groupNo)
        {
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo, behaviorRole = "指挥长", behaviorWord = Matching });
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo, behaviorRole = "副指挥长", behaviorWord = Idle });
            // Every current log is submitted, one call per id; the engine scores only submitted
            // lines.
            foreach (var log in await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + groupNo))
            {
                await _host.Ok(Post, "eval", "OperationScene?id=" + (int)log["id"]);
            }
            await Drill.WaitAsync(_host, groupNo, d => d["groupScore"].Any(), "a round score");
        }

        /// <summary>Plays round 1, saves a final score of 85, closes the node (logs 5 -> 6, 2 -> 3) and waits for scene S002.</summary>
        private async Task PlayAndCloseNodeAsync(DrillInfo drill, string groupNo)
        {
            await PlayAsync(groupNo);
            // The round-1 row is read back, its final total is changed, and it is posted as a
            // one-element array, the list form SaveGroupScore takes.
            var row = (JObject)await _host.Ok(Get, "query", "GetGroupScoreInfo", "no=" + groupNo);
            row["finalTotalScore"] = 85;
            await _host.Ok(Post, "eval", "SaveGroupScore", new[] { row });
            await _host.Ok(Post, "eval", $"NextFlowNode?campNo={drill.CampNo}&groupNo={groupNo}");
            // Two scene infos mean S001, now ended, plus the newly opened S002.
            await Drill.WaitAsync(_host, groupNo, d => d["runningInfo"]["runSceneInfos"].Count() == 2, "scene S002");
        }

        /// <summary>"tag:percent,…" per tag of a portrait's SiGongInfos or WuLiInfos</summary>
        private static IEnumerable<string> TagSeries(JToken json)
        {
            // The token is a string holding a JSON array. Each item becomes name:percents with
            // "0.##" formatting, so 25.00 prints as "25". A tag with no values gives "name:" with
            // nothing after the colon.
            return JArray.Parse((string)json).Select(t => t["name"] + ":" + string.Join(",", t["tagScoreInfos"].Select(v => ((decimal)v).ToString("0.##"))));
        }

        [Fact]
        public async Task Manual_Notes_And_Reviews_Are_Kept_On_The_Group()
        {
            var drill = await Drill.StartAsync(_host, 1);
            var g = drill.GroupNos[0];
            await _host.Ok(Post, "eval", "ManualLog", new { no = g, msg = "水位持续上涨" });
            var notes = await _host.Ok(Get, "portraitRemark", "GetRemarkByType", "type=2&no=" + g);
            // The manual note appears among the results for type=2 under the name 手动记录, stored
            // with remarkType 6.
            Assert.Equal(("水位持续上涨", 6), notes.Where(r => (string)r["name"] == "手动记录").Select(r => ((string)r["remarkContent"], (int)r["remarkType"])).Single());

            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = Matching });
            var id = (int)(await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + g)).Single()["id"];
            var counts = new List<int>();
            foreach (var kind in new[] { "赞", "赞", "踩" })
            {
                // Each call returns the new count for its own kind, so two likes and one dislike
                // give 1, 2, then 1.
                counts.Add((int)await _host.Ok(Post, "eval", "SendLogReviews", new { groupNo = g, id, reviewsType = kind }));
            }
            Assert.Equal(new[] { 1, 2, 1 }, counts);
            var log = (await _host.Ok(Get, "query", "GetCurrentSceneLog", "no=" + g)).Single();
            // The counts are stored on the log as a JSON array of kind/count pairs, with the count
            // written as a string.
            Assert.Equal("[{\"N\":\"赞\",\"V\":\"2\"},{\"N\":\"踩\",\"V\":\"1\"}]", (string)log["extendInfo1"]);
        }

        [Fact]
        public async Task Saved_And_Sent_Score_Shows_In_Detail_And_Score_Views()
        {
            var drill = await Drill.StartAsync(_host);
            string g = drill.GroupNos[0], other = drill.GroupNos[1];
            await PlayAsync(g);
            var row = (JObject)await _host.Ok(Get, "query", "GetGroupScoreInfo", "no=" + g);
            row["finalTotalScore"] = 85;
            // With isSend set, the score is also sent to the engine. This works only because the
            // group is running (see the refusals in the last test).
            row["isSend"] = true;
            await _host.Ok(Post, "eval", "SaveGroupScore", new[] { row });

            var saved = await _host.Ok(Get, "query", "GetGroupScoreInfo", "no=" + g);
            Assert.Equal(85m, (decimal)saved["finalTotalScore"]);
            // The tag score JSON posted back unchanged is stored unchanged.
            Assert.Equal((string)row["behaviorTagScoreInfo"], (string)saved["behaviorTagScoreInfo"]);

            var camp = await _host.Ok(Get, "eval", "GetCampDetail", "no=" + drill.CampNo);
            Assert.Equal((3, Drill.Tags), ((int)camp["campState"], (string)camp["evalBehaviorTags"]));
            Assert.Equal(drill.GroupNos, camp["groups"].Select(x => (string)x["id"]));
            // Only g has a score row, for round 1 with the saved 85; the other group's list is
            // empty.
            Assert.Equal((1, 85m), camp["groups"][0]["groupScore"].Select(s => ((int)s["roundIndex"], (decimal)s["finalTotalScore"])).Single());
            Assert.Empty(camp["groups"][1]["groupScore"]);
            var running = await _host.Ok(Get, "eval", "GetGroupRunningInfo", "no=" + g);
            Assert.Equal((1, "Round1/S001"), ((int)running["currentRoundIndex"], (string)running["runSceneInfos"].Single()["path"]));
            // Group detail answers without a login, and the body is wrapped in "result".
            var anonymous = await HostFixture.Send(_host.NewClient(), Get, "/api/services/app/eval/GetGroupDetail?no=" + g, null);
            Assert.Equal(85m, (decimal)anonymous["result"]["groupScore"].Single()["finalTotalScore"]);

            var info = await _host.Ok(Get, "query", "GetScoreInfo", "no=" + drill.CampNo);
            // The saved final 85 is reported as systemScore, and totalScore is the camp's
            // roundScore of 100.
            Assert.Equal(new[] { (g, 1, 85m, 100m) }, info.Select(s => ((string)s["groupNo"], (int)s["roundIndex"], (decimal)s["systemScore"], (decimal)s["totalScore"])));
            var chart = await _host.Ok(Get, "query", "GetScoreChart", "no=" + drill.CampNo);
            // Each group gets rows for rounds 1 to 3 in group order, with 0 wherever no score was
            // saved.
            Assert.Equal(new[] { (g, 1, 85m), (g, 2, 0m), (g, 3, 0m), (other, 1, 0m), (other, 2, 0m), (other, 3, 0m) },
                chart.Select(s => ((string)s["groupNo"], (int)s["roundIndex"], (decimal)s["systemScore"])));
        }

        [Fact]
        public async Task Headquarters_Roles_Join_Role_Groups_And_Own_Names()
        {
            var camp = await Drill.CreateAsync(_host, 1, true);
            var g = camp.GroupNos[0];
            // State 102 lets a headquarters be set up. After CreateGroupRole the group moves to
            // 103.
            await _host.Ok(Post, "eval", $"ChangeState?campNo={camp.CampNo}&groupNo={g}&groupState=102");
            await _host.Ok(Post, "eval", "CreateGroupRole", new { groupNo = g, roleGroupNos = new[] { camp.RoleGroupNo }, selfRoleNames = new[] { "记录员", "总指挥" } });
            Assert.Equal(103, (int)(await _host.Ok(Get, "eval", "GetGroupDetail", "no=" + g))["campGroupState"]);
            // The role names combine the own names with the role group's roles. 总指挥 is in both but
            // is listed once.
            Assert.Equal(new[] { "记录员", "总指挥", "新闻发言人" }, (await _host.Ok(Get, "query", "GetGroupRoleInfos", "no=" + g)).Select(r => (string)r));
            var plans = (await _host.Ok(Get, "query", "GetGroupRolePlans", "no=" + g))["plans"];
            // The role group plan takes the camp's name because CreateAsync names the role group
            // and the camp alike; the own names form the "自定义角色" plan.
            Assert.Equal(new[] { (camp.CampName, "总指挥,新闻发言人"), ("自定义角色", "记录员,总指挥") }, plans.Select(p => ((string)p["name"], string.Join(",", p["roleName"]))));

            // a second headquarters replaces the first, and the cached plan with it
            await _host.Ok(Post, "eval", "CreateGroupRole", new { groupNo = g, selfRoleNames = new[] { "观察员" } });
            plans = (await _host.Ok(Get, "query", "GetGroupRolePlans", "no=" + g))["plans"];
            Assert.Equal(new[] { ("自定义角色", "观察员") }, plans.Select(p => ((string)p["name"], string.Join(",", p["roleName"]))));
        }

        [Fact]
        public async Task Live_Views_Show_The_Run_Logs_And_Scenes()
        {
            var drill = await Drill.StartAsync(_host);
            string g = drill.GroupNos[0], other = drill.GroupNos[1];
            await PlayAsync(g);
            Assert.Equal(drill.GroupNos, (await _host.Ok(Get, "query", "GetCampRunningInfos", "no=" + drill.CampNo)).Select(n => (string)n["id"]));
            var logs = await _host.Ok(Get, "query", "GetGroupLogs", "no=" + g);
            // The group logs come newest first, each with its role, word and state after scoring
            // (2 for idle, 5 for matched).
            Assert.Equal(new[] { ("副指挥长", Idle, 2), ("指挥长", Matching, 5) }, logs.Select(l => ((string)l["role"], (string)l["word"], (int)l["logState"])));
            // While S001 is still open, the current scene logs are the same logs in the same
            // order.
            Assert.Equal(logs.Select(l => (int)l["id"]), (await _host.Ok(Get, "query", "GetCurrentSceneLog", "no=" + g)).Select(l => (int)l["id"]));
            var scene = (await _host.Ok(Get, "query", "GetGroupScenes", "no=" + g)).Single();
            // The running scene is S001, with guide G01 and the Rainfall value 80mm.
            Assert.Equal(("S001", "G01", "80mm"), ((string)scene["id"], (string)scene["guideInfos"].Single()["id"], (string)scene["variables"]["Rainfall"]));
            var started = (await _host.Ok(Get, "query", "GetCampLogs", "no=" + drill.CampNo)).Where(l => (string)l["msg"] == "开始演练");
            Assert.Equal(new[] { "第1组", "第2组" }, started.Select(l => (string)l["name"]));
            var chart = await _host.Ok(Get, "query", "GetCampLogChart", "no=" + drill.CampNo);
            // g has one matched line and one unmatched line; the group that did not play has none.
            Assert.Equal(new[] { (g, 1, 1), (other, 0, 0) }, chart.Select(c => ((string)c["groupNo"], (int)c["matched"], (int)c["notMatched"])));
        }

        [Fact]
        public async Task Portrait_Counts_The_Drills_Commands_Scenes_And_Scores()
        {
            var drill = await Drill.StartAsync(_host, 1);
            var g = drill.GroupNos[0];
            await PlayAndCloseNodeAsync(drill, g);
            var portrait = await _host.Ok(Post, "portrait", "GenerateGroupPortrait?no=" + g);
            // Two commands from two roles across the two scenes S001 and S002. The round scores
            // list holds the saved final 85.
            Assert.Equal((2, 2, 2, "[85.0]"), ((int)portrait["cmdCount"], (int)portrait["roleCount"], (int)portrait["sceneCount"], (string)portrait["roundScoreInfos"]));
            // Each command is stored as "state|word", using the states after the node closed: 6
            // for matched and 3 for the submitted idle line.
            Assert.Equal("[{\"roundIndex\":1,\"roleCmdInfos\":[{\"roleName\":\"指挥长\",\"cmdInfo\":[\"6|" + Matching + "\"]},{\"roleName\":\"副指挥长\",\"cmdInfo\":[\"3|" + Idle + "\"]}]}]",
                (string)portrait["roleCmdInfos"]);
            // The tags follow the settings order. Tags that were not assessed in this camp (舆论引导力,
            // 掌控力) carry no values.
            Assert.Equal(new[] { "决策力:25", "协调力:0", "研判力:100", "舆论引导力:", "掌控力:" }, TagSeries(portrait["wuLiInfos"]));
            // No 对… tag was assessed, so every SiGong series is empty.
            Assert.Equal(new[] { "对媒体:", "对上级:", "对下级:", "对相关单位:" }, TagSeries(portrait["siGongInfos"]));
            var scenes = JArray.Parse((string)portrait["sceneInfos"]).Single()["sceneInfos"];
            Assert.Equal(new[] { "S001", "S002" }, scenes.Select(s => (string)s["id"]));
            Assert.Equal("80mm", (string)scenes[0]["variables"]["Rainfall"]);

            await _host.Ok(Put, "portrait", "UpdateRemark", new { groupNo = g, type = 2, remark = "协同良好" });
            portrait = await _host.Ok(Post, "portrait", "GenerateGroupPortrait?no=" + g);
            // Regenerating keeps the type-2 remark as siGongRemark and leaves the counts
            // unchanged.
            Assert.Equal(("协同良好", 2), ((string)portrait["siGongRemark"], (int)portrait["cmdCount"]));
        }

        [Fact]
        public async Task Report_Grades_The_Drills_Scenes_And_Tags()
        {
            // Before start, a headquarters with the own role 记录员 is set up on group _001. It
            // becomes roleNames in the report header.
            var drill = await Drill.StartAsync(_host, 1, camp =>
                _host.Ok(Post, "eval", "CreateGroupRole", new { groupNo = camp + "_001", selfRoleNames = new[] { "记录员" } }));
            var g = drill.GroupNos[0];
            await PlayAndCloseNodeAsync(drill, g);
            await _host.Ok(Post, "portrait", "GenerateGroupPortrait?no=" + g);
            // The report data is read with a client that has no login.
            var report = (await HostFixture.Send(_host.NewClient(), Get, "/api/services/app/portrait/GetGroupReportData?no=" + g, null))["result"];

            Assert.Equal(new[] { 1, 2 }, report["scenes"].Select(r => (int)r["roundIndex"]));
            var round = report["scenes"][0];
            Assert.Equal(new[] { "S001", "S002" }, round["sceneInfos"].Select(s => (string)s["id"]));
            Assert.Equal(new[] { ("B01", true), ("B02", true) }, round["sceneInfos"][0]["behaviors"].Select(b => ((string)b["id"], (bool)b["isMatch"])));
            // Tags with an empty level are left out. With the 90/75/60/0 thresholds, 25 falls
            // below 60 and gets 待提高, and 100 reaches 90 and gets 优秀.
            var graded = round["behaviorTags"].Where(t => (string)t["level"] != "").Select(t => ((string)t["tagNo"], (decimal)t["score"], (string)t["level"]));
            Assert.Equal(new[] { ("决策力", 25m, "待提高"), ("研判力", 100m, "优秀") }, graded);
            // Round 2 is listed even though no scene of it was reached.
            Assert.Empty(report["scenes"][1]["sceneInfos"]);
            Assert.Equal(new[] { 85m }, report["scoreData"]["scoreInfos"].Select(v => (decimal)v));
            Assert.Equal(new[] { "接到暴雨预警", "启动应急响应" }, report["chartData"].Single()["fcFlowInfos"].Single()["flowInfos"].Select(p => (string)p["name"]));
            // The four evaluation strings have types 2 to 5; type 5 receives the remark below.
            Assert.Equal(new[] { 2, 3, 4, 5 }, report["reportEvalStrings"].Select(e => (int)e["type"]));

            var header = await _host.Ok(Get, "portrait", "GetGroupReportBase", "no=" + g);
            Assert.Equal((drill.CampName, "城市内涝应急处置", "第1组", "记录员"), ((string)header["campName"], (string)header["packageName"], (string)header["name"], (string)header["roleNames"]));

            // a remark reaches the report already read and cached
            await _host.Ok(Put, "portrait", "UpdateRemark", new { groupNo = g, type = 5, remark = "指挥有序" });
            report = await _host.Ok(Get, "portrait", "GetGroupReportData", "no=" + g);
            Assert.Equal("指挥有序", (string)report["reportEvalStrings"].Single(e => (int)e["type"] == 5)["content"]);
            await _host.Ok(Post, "portrait", "CleanPortrait?no=" + drill.CampNo);
            // CleanPortrait on the camp removes the group's "GR-" cache entry.
            Assert.Null(_host.Resolve<Abp.Runtime.Caching.ICacheManager>().GetCache("CampPortraitInfoCache").GetOrDefault("GR-" + g));
        }

        [Fact]
        public async Task Scores_Reviews_Remarks_And_Details_Need_A_Running_Group()
        {
            // An unapproved camp whose group stays in state 1 gives the refusals below.
            var idle = await Drill.CreateAsync(_host, 1, false);
            var g = idle.GroupNos[0];
            var score = new { campNo = idle.CampNo, groupNo = g, roundIndex = 1, finalTotalScore = 85, isSend = true };
            // The message names the group that is not running.
            Assert.Equal($"分组【{g}】不在运行状态，不能操作", await Data.Refused(_host, Post, "eval", "SaveGroupScore", new[] { score }));
            Assert.Equal("培训营未审核，请先通过审核后再试！", await Data.Refused(_host, Get, "eval", "GetCampDetail", "no=" + idle.CampNo));
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = Matching });
            var id = (int)(await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + g)).Single()["id"];
            Assert.Equal("培训营未运行！", await Data.Refused(_host, Post, "eval", "SendLogReviews", new { groupNo = g, id, reviewsType = "赞" }));
            // An id with no log is refused with "未查询到处理记录！".
            Assert.Equal("未查询到处理记录！", await Data.Refused(_host, Post, "eval", "SendLogReviews", new { groupNo = g, id = 0, reviewsType = "赞" }));
            Assert.Equal("未查询编号为【none】到培训营！", await Data.Refused(_host, Post, "eval", "ManualLog", new { no = "none", msg = "x" }));
            // A remark needs a generated portrait first.
            Assert.Equal("演练画像还未生成！", await Data.Refused(_host, Put, "portrait", "UpdateRemark", new { groupNo = g, type = 2, remark = "x" }));
            // Report data for a group with no portrait comes back as JSON null, not as an error.
            Assert.Equal(JTokenType.Null, (await _host.Ok(Get, "portrait", "GetGroupReportData", "no=" + g)).Type);

            // a ready group passes the state check, but the engine does not run it and refuses the sent score
            var ready = await Drill.CreateAsync(_host, 1, true);
            await _host.Ok(Post, "eval", $"ChangeState?campNo={ready.CampNo}&groupNo=none&groupState=101");
            // In state 101 the group passes the service's state check, so this refusal comes from
            // the failed send to the engine.
            Assert.Equal("培训营评分发送失败！", await Data.Refused(_host, Post, "eval", "SaveGroupScore", new[] { new { campNo = ready.CampNo, groupNo = ready.GroupNos[0], roundIndex = 1, finalTotalScore = 85, isSend = true } }));

            var anonymous = _host.NewClient();
            var portrait = await HostFixture.Send(anonymous, Post, "/api/services/app/portrait/GenerateGroupPortrait?no=" + g, null);
            // Generating a portrait and saving a score both answer a client with no login by
            // setting unAuthorizedRequest.
            Assert.True(portrait.Value<bool>("unAuthorizedRequest"), portrait.ToString());
            var save = await HostFixture.Send(anonymous, Post, "/api/services/app/eval/SaveGroupScore", new[] { score });
            Assert.True(save.Value<bool>("unAuthorizedRequest"), save.ToString());
        }
    }
}
