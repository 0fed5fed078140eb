/*
 * Drives drills through the HTTP services of the shared host while the engine answers over the
 * MQTT broker, then checks both the service responses and the database rows read through
 * Drill.Rows. Each test builds its own camp with Drill.CreateAsync or Drill.StartAsync, but all
 * tests share the one HostFixture of the "Host" collection, including its caches. Some effects
 * arrive only when the engine replies, so the tests wait for them with Drill.WaitAsync or a
 * polling loop before asserting. Score turns a round's score row into one object so a test can
 * compare system, phone and tag scores in a single assertion.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// Running a drill through the engine stand-in and the broker: packages, start, words scored, nodes, rounds, steps, phone questions, stop and end.
    /// Scores follow stubs/WeStandIn/packages.json: round 1 opens with scene S001 (B01 研判力 5 "研判,会商,报告",
    /// B02 决策力 5 "预警,发布"), then S002, then S003; round 1 holds 研判力 5, 决策力 20, 协调力 5 in all.
    /// </summary>
    [Collection("Host")]
    public class DrillTests
    {
        private static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post;
        /// <summary>
        /// Supplied by xUnit from the "Host" collection, so every test in the class talks to the
        /// same running host.
        /// </summary>
        private readonly HostFixture _host;

        public DrillTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Returns {system, phone, tags}, where tags maps each tagNo in the row's
        /// BehaviorTagScoreInfo JSON array to its systemScore. A null column is read as "[]", which
        /// gives an empty tags object. Single fails the test if the group has no row for that round
        /// or has more than one.
        /// </summary>
        private JObject Score(string groupNo, int round)
        {
            var row = Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == groupNo && a.RoundIndex == round)).Single();
            return new JObject
            {
                ["system"] = row.SystemScore, ["phone"] = row.PhoneScore,
                ["tags"] = new JObject(JArray.Parse(row.BehaviorTagScoreInfo ?? "[]").Select(t => new JProperty((string)t["tagNo"], (decimal)t["systemScore"])))
            };
        }

        /// <summary>
        /// Checks the package look-ups and the cache entries they leave: the "PD" entry after
        /// GetPackageDetail, the "PI" entry after GetPackageSetting, the round tree, and the
        /// per-camp setting and tag look-ups with their refusals.
        /// </summary>
        [Fact]
        public async Task Package_LookUps_Settings_And_Tags()
        {
            // The whole HTML is compared exactly: a selected empty placeholder option, then one
            // option per package carrying its model type and name. Any further package from the
            // engine would make this test fail.
            var select = (string)await _host.Ok(Get, "camp", "GetPackageSelectStr");
            Assert.Equal("<option value=\"\" selected>请选择方案包...</option>" +
                         "<option value=\"P001\" data-model-type=\"1\" data-model-name=\"情景推演\">城市内涝应急处置</option>", select);
            var detail = await _host.Ok(Get, "camp", "GetPackageDetail", "no=" + Drill.PackageNo);
            Assert.Equal(new[] { "S001", "S002", "S003", "S004", "S005", "S006" }, detail["scenes"].Select(s => (string)s["id"]));
            var packages = _host.Resolve<ICacheManager>().GetCache("PackageInfoCache");
            Assert.NotNull(packages.GetOrDefault("PD" + Drill.PackageNo));

            // The root's children are rounds 1 and 2. Four first-child steps lead down to the node
            // holding Round1/S001, whose Rainfall variable is 80mm, and whose own first child
            // opens Round1/S002.
            var tree = _host.Resolve<ICacheManager>().GetPackageDataNode(Drill.PackageNo, "http://127.0.0.1:5080/");
            Assert.Equal(new[] { 1, 2 }, tree.Children.Select(r => r.RoundIndex));
            var first = tree.Children[0].Children[0].Children[0].Children[0];
            Assert.Equal(("Round1/S001", "80mm", "Round1/S002"), (first.SceneNodes[0].Path, (string)first.SceneNodes[0].Variables["Rainfall"], first.Children[0].SceneNodes[0].Path));

            // With id=none no camp is read, so the settings come from the package alone: three
            // roles, the assess roles, and a roundScore of 0.
            var setting = await _host.Ok(Get, "camp", "GetPackageSetting", "id=none&packageNo=P001");
            Assert.Equal(new[] { "指挥长", "副指挥长", "新闻发言人" }, setting["allRoles"].Select(r => (string)r["name"]));
            Assert.Equal(Drill.AssessRoles, (string)setting["assessRoleNames"]);
            Assert.Equal(0m, (decimal)setting["roundScore"]);
            Assert.NotNull(packages.GetOrDefault("PI" + Drill.PackageNo));

            var camp = await Drill.CreateAsync(_host, 1, true);
            // A camp created with roundScore 100 returns its own value in place of the package's
            // 0.
            Assert.Equal(100m, (decimal)(await _host.Ok(Get, "camp", "GetPackageSetting", $"id={camp.CampNo}&packageNo=P001"))["roundScore"]);
            Assert.Equal("方案包编号不能为空！", await Data.Refused(_host, Get, "camp", "GetPackageSetting", "id=none&packageNo="));

            var tags = await _host.Ok(Get, "camp", "GetBehaviorTags", "no=" + camp.CampNo);
            Assert.Equal(Drill.Tags, (string)tags["behaviorTagNos"]);
            // Both sides are sorted because the order of allTags is not fixed. The five tags
            // include two that the camp did not select.
            Assert.Equal(new[] { "协调力", "决策力", "对上级", "对媒体", "研判力" }.OrderBy(t => t), tags["allTags"].Select(t => (string)t["tagNo"]).OrderBy(t => t));
            Assert.Equal("至少选择一个评估标签！", await Data.Refused(_host, Post, "camp", "BehaviorTag", new { campNo = camp.CampNo, behaviorTagNos = "" }));
        }

        /// <summary>
        /// Follows one group from start through scoring, node and round changes, step updates and
        /// the wait for the report, to the end of the camp.
        /// </summary>
        [Fact]
        public async Task Drill_Runs_From_Ready_To_End()
        {
            var drill = await Drill.StartAsync(_host);
            var g = drill.GroupNos[0];
            var camp = await _host.Ok(Get, "camp", "GetDtoById", "id=" + drill.CampNo);
            Assert.Equal(CampStateDefinition.Run, (int)camp["campState"]);
            Assert.NotNull((DateTime?)camp["startDate"]);
            // The camp step is "1_1" right after start; after NextRound below it becomes "2_1".
            Assert.Equal("1_1", (string)(await _host.Ok(Get, "query", "GetCampStep", "no=" + drill.CampNo))["id"]);
            // Start writes one "开始演练" log per group. Group numbers end in _001, _002 and so on, so
            // sorting them by name matches the order of GroupNos.
            Assert.Equal(drill.GroupNos, Drill.Rows<GroupLogInfo>(_host, q => q.Where(a => a.CampNo == drill.CampNo && a.LogCommand == "开始演练"))
                .Select(l => l.GroupNo).OrderBy(n => n));

            // a role's words: one matches B01 and B02 (5 + 5), one matches nothing
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = "立即会商研判并发布预警" });
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "副指挥长", behaviorWord = "原地待命" });
            // The test takes index 1 as the 指挥长 line saved first and index 0 as the later 副指挥长
            // line, so the list is read newest first.
            var logs = await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + g);
            Assert.Equal(new[] { 1, 1 }, logs.Select(l => (int)l["logState"]));
            int matched = (int)logs[1]["id"], unmatched = (int)logs[0]["id"];
            // The text can be edited before submission; GetAllRoleLog for that role then shows
            // only the edited word.
            await _host.Ok(HttpMethod.Put, "eval", "UpdateLog", new { id = unmatched, text = "原地待命，等待指示" });
            Assert.Equal("原地待命，等待指示", (string)(await _host.Ok(Get, "eval", "GetAllRoleLog", $"no={g}&roleName=副指挥长")).Single()["word"]);
            // The engine scores a line only after it is submitted. Here the unmatched line goes
            // first and the matched one second.
            await _host.Ok(Post, "eval", "OperationScene?id=" + unmatched);
            await _host.Ok(Post, "eval", "OperationScene?id=" + matched);
            // The round score comes back over MQTT, so the test polls until groupScore holds an
            // entry.
            await Drill.WaitAsync(_host, g, d => d["groupScore"].Any(), "a round score");
            // Worked example: the words contain 会商 and 研判 (B01, 研判力 5) and 发布 and 预警 (B02, 决策力 5),
            // giving system 5 + 5 = 10. 协调力 stays 0, and phone is 0 because no phone question was
            // asked.
            Assert.Equal(new JObject { ["system"] = 10m, ["phone"] = 0m, ["tags"] = new JObject { ["研判力"] = 5m, ["决策力"] = 5m, ["协调力"] = 0m } }, Score(g, 1));
            var states = (await _host.Ok(Get, "eval", "GetRoundLog", "no=" + g)).ToDictionary(l => (int)l["id"], l => (int)l["logState"]);
            // A submitted line that matched ends in state 5; one that matched nothing ends in
            // state 2.
            Assert.Equal(5, states[matched]);
            Assert.Equal(2, states[unmatched]);

            // next node: the engine opens S002; the scored log 5 -> 6, the submitted one 2 -> 3
            await _host.Ok(Post, "eval", $"NextFlowNode?campNo={drill.CampNo}&groupNo={g}");
            // Scene S002 shows up only after the engine replies, so the test waits for it. S001
            // stays in the list, marked as ended.
            var detail = await Drill.WaitAsync(_host, g, d => d["runningInfo"]["runSceneInfos"].Any(s => (string)s["path"] == "Round1/S002"), "scene S002");
            Assert.True((bool)detail["runningInfo"]["runSceneInfos"].Single(s => (string)s["path"] == "Round1/S001")["isEnd"]);
            states = (await _host.Ok(Get, "eval", "GetRoundLog", "no=" + g)).ToDictionary(l => (int)l["id"], l => (int)l["logState"]);
            Assert.Equal(6, states[matched]);
            Assert.Equal(3, states[unmatched]);

            await _host.Ok(Post, "eval", $"NextRound?campNo={drill.CampNo}&groupNo={g}");
            await Drill.WaitAsync(_host, g, d => (int)d["roundIndex"] == 2, "round 2");
            // The database row is checked as well as the service view: the round index is stored
            // on the group row.
            Assert.Equal(2, Drill.Rows<CampGroupInfo>(_host, q => q.Where(a => a.Id == g)).Single().RoundIndex);
            Assert.Equal("2_1", (string)(await _host.Ok(Get, "query", "GetCampStep", "no=" + drill.CampNo))["id"]);

            await _host.Ok(HttpMethod.Put, "eval", "UpdateStep", new { campNo = drill.CampNo, stepId = "0_5" });
            await _host.Ok(HttpMethod.Put, "eval", "UpdateStep", new { campNo = drill.CampNo, stepId = "9_9" });
            // Start logged steps 0_1 and 1_1, NextRound logged 2_1, and the call above logged 0_5.
            // The call with 9_9 succeeded but wrote no step log.
            Assert.Equal(new[] { "0_1", "1_1", "2_1", "0_5" }, Drill.Rows<GroupLogInfo>(_host, q => q.Where(a => a.CampNo == drill.CampNo && a.LogCommand == "演练阶段更新").OrderBy(a => a.Id))
                .Select(l => (string)JObject.Parse(l.LogMessage)["Id"]));

            await _host.Ok(Post, "eval", $"WaitReport?campNo={drill.CampNo}&groupNo={g}");
            // This is read right away with no polling, so WaitReport sets state 3 inside the call
            // itself.
            Assert.Equal(3, (int)(await _host.Ok(Get, "eval", "GetGroupDetail", "no=" + g))["campGroupState"]);
            await _host.Ok(Post, "eval", "EndCamp?campNo=" + drill.CampNo);
            camp = await _host.Ok(Get, "camp", "GetDtoById", "id=" + drill.CampNo);
            // EndCamp sets the camp state to 9 and fills engDate.
            Assert.Equal(9, (int)camp["campState"]);
            Assert.NotNull((DateTime?)camp["engDate"]);
        }

        /// <summary>
        /// Maps a phone question onto scene S002 before the drill starts. The question appears once
        /// the engine opens S002 and is then answered and scored.
        /// </summary>
        [Fact]
        public async Task Scene_Map_Brings_A_Phone_Question_That_Is_Scored()
        {
            // The Guid makes the name unique, so the question can be found by name among the
            // questions left by other tests.
            var name = "现场询问" + Guid.NewGuid().ToString("N");
            // Answer type 1 carries the keywords 撤离 and 转移, and type 2 carries 等待.
            await _host.Ok(Post, "phoneQuestion", "Create", new
            {
                name, content = "积水情况如何？", tag = "防汛",
                answers = new[] { new { content = "", keywords = "撤离,转移", type = 1 }, new { content = "", keywords = "等待", type = 2 } }
            });
            var questionNo = (string)(await _host.Ok(Get, "phoneQuestion", "GetAll", "maxResultCount=1000"))["items"].Single(q => (string)q["name"] == name)["id"];
            // The mapping runs on the approved camp before the group is made ready, so the engine
            // run includes it.
            var drill = await Drill.StartAsync(_host, 1, async campNo =>
            {
                await _host.Ok(Post, "camp", "AttachFile", new { campNo, sceneNo = "S002", sceneName = "启动应急响应", attachNos = "JY101000000007", phoneQuestionNos = questionNo });
                var scenes = await _host.Ok(Get, "camp", "GetSceneAttaches", $"maxResultCount=10&no={campNo}");
                Assert.Equal(questionNo, (string)scenes["items"].Single(s => (string)s["sceneNo"] == "S002")["questionInfo"]["id"]);
                // Once the attachment is mapped to a scene, deleting it is refused.
                Assert.Equal("此附件已被配置，无法删除！", await Data.Refused(_host, HttpMethod.Delete, "camp", "DeleteAttach?no=JY101000000007"));
            });
            var g = drill.GroupNos[0];
            // While S001 is still running, no question is waiting.
            Assert.Empty(await _host.Ok(Get, "query", "GetQuestionLogs", "no=" + g));

            await _host.Ok(Post, "eval", $"NextFlowNode?campNo={drill.CampNo}&groupNo={g}");
            JToken ids = null;
            // The loop polls every 100 ms, up to 100 times, until a question log id appears. If
            // time runs out, the Single and equality checks below fail instead.
            for (var i = 0; i < 100 && !(ids = await _host.Ok(Get, "query", "GetQuestionLogs", "no=" + g)).Any(); i++)
            {
                await Task.Delay(100);
            }
            var log = Drill.Rows<GroupLogInfo>(_host, q => q.Where(a => a.GroupNo == g && a.LogCommand == "电话提问")).Single();
            Assert.Equal(new[] { log.Id }, ids.Select(id => (int)id));
            // ExtendInfo1 holds the question number and ExtendInfo2 the scene. The log belongs to
            // round 1.
            Assert.Equal((questionNo, "S002", 1), (log.ExtendInfo1, log.ExtendInfo2, log.RoundIndex));

            await _host.Ok(Post, "eval", "OperationPhone", new { id = log.Id, handleContent = "马上组织转移" });
            // "马上组织转移" contains 转移, a type-1 keyword, so round 1's phone score becomes 10. It is
            // read without waiting, so OperationPhone writes the score directly.
            Assert.Equal(10m, (decimal)Score(g, 1)["phone"]);
            Assert.Empty(await _host.Ok(Get, "query", "GetQuestionLogs", "no=" + g));
        }

        /// <summary>
        /// Covers feedback, restarting one group, stopping one group, and then stopping the whole
        /// camp.
        /// </summary>
        [Fact]
        public async Task Stop_Restart_And_Feedback()
        {
            var drill = await Drill.StartAsync(_host);
            string g1 = drill.GroupNos[0], g2 = drill.GroupNos[1];
            Assert.True((bool)await _host.Ok(Post, "eval", "StartFeedback?no=" + g1));

            // restart resumes the engine's run from the stored running info: a new Start message stamps the group again
            var started = (DateTime)(await _host.Ok(Get, "eval", "GetGroupDetail", "no=" + g1))["startDate"];
            await _host.Ok(Post, "eval", $"ReStartCamp?campNo={drill.CampNo}&groupNo={g1}");
            // The wait needs a strictly later startDate, which only a new Start message from the
            // engine sets.
            await Drill.WaitAsync(_host, g1, d => (DateTime)d["startDate"] > started, "a new start");

            await _host.Ok(Post, "eval", $"StopCamp?campNo={drill.CampNo}&groupNo={g2}");
            // Task.WhenAll keeps the order of GroupNos: g1 keeps running in state 2, and the
            // stopped g2 is in state 9.
            Assert.Equal(new[] { 2, 9 }, await Task.WhenAll(drill.GroupNos.Select(async n => (int)(await _host.Ok(Get, "eval", "GetGroupDetail", "no=" + n))["campGroupState"])));
            Assert.Equal("培训营已结束，不能操作！", await Data.Refused(_host, Post, "eval", $"NextRound?campNo={drill.CampNo}&groupNo={g2}"));
            await _host.Ok(Post, "eval", $"StopCamp?campNo={drill.CampNo}&groupNo=none");
            Assert.Equal(9, (int)(await _host.Ok(Get, "eval", "GetGroupDetail", "no=" + g1))["campGroupState"]);
            // Two stopped groups give exactly two "结束演练" logs across both stop calls.
            Assert.Equal(2, Drill.Rows<GroupLogInfo>(_host, q => q.Where(a => a.CampNo == drill.CampNo && a.LogCommand == "结束演练")).Count);
        }

        /// <summary>
        /// Checks the refusal messages for an unapproved camp, a group that is not running, an
        /// unknown group, and a camp that is already running.
        /// </summary>
        [Fact]
        public async Task Refused_Operations()
        {
            var camp = await Drill.CreateAsync(_host, 1, false);
            var g = camp.GroupNos[0];
            Assert.Equal("培训营未审核，请先通过审核后再试！", await Data.Refused(_host, Post, "eval", $"StartCamp?campNo={camp.CampNo}&groupNo=none"));
            Assert.Equal("培训营未审核，请先通过审核后再试！", await Data.Refused(_host, Post, "eval", $"ChangeState?campNo={camp.CampNo}&groupNo=none&groupState=101"));
            // Through ChangeState, state 2 is refused as invalid; only ready (101) is accepted, as
            // Drill.StartAsync uses it.
            Assert.Equal("非法状态！", await Data.Refused(_host, Post, "eval", $"ChangeState?campNo={camp.CampNo}&groupNo=none&groupState=2"));
            // None of the refused calls writes a group log.
            Assert.Empty(Drill.Rows<GroupLogInfo>(_host, q => q.Where(a => a.CampNo == camp.CampNo)));

            // a group that is not running (state 1)
            Assert.Equal("培训营未运行，不能操作！", await Data.Refused(_host, Post, "eval", $"NextRound?campNo={camp.CampNo}&groupNo={g}"));
            Assert.Equal("培训营未运行，不能操作！", await Data.Refused(_host, Post, "eval", $"NextFlowNode?campNo={camp.CampNo}&groupNo={g}"));
            // Saving words needs no running group, but submitting them is refused below.
            await _host.Ok(Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = "发布预警" });
            var id = (int)(await _host.Ok(Get, "eval", "GetCurrentSceneLog", "no=" + g))[0]["id"];
            Assert.Equal("培训营未运行！", await Data.Refused(_host, Post, "eval", "OperationScene?id=" + id));
            Assert.Equal("未查询编号为【nope】到培训营！", await Data.Refused(_host, Post, "eval", "SaveOperationScene", new { groupNo = "nope", behaviorRole = "指挥长", behaviorWord = "x" }));

            var running = await Drill.StartAsync(_host, 1);
            Assert.Equal("培训营已运行，不能操作！", await Data.Refused(_host, Post, "eval", $"StartCamp?campNo={running.CampNo}&groupNo=none"));
            // A ready request on a group that is already running gets its own message, separate
            // from the camp-level StartCamp refusal.
            Assert.Equal("培训营已运行！", await Data.Refused(_host, Post, "eval", $"ChangeState?campNo={running.CampNo}&groupNo={running.GroupNos[0]}&groupState=101"));
        }
    }
}
