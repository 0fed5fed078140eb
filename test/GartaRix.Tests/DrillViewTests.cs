using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GartaRix.TrainingCamp;
using Xunit;
using Xunit.Abstractions;

namespace GartaRix.Tests
{
    [Collection("Host")]
    public class DrillViewTests
    {
        private readonly HostFixture _host;
        private readonly ITestOutputHelper _out;

        public DrillViewTests(HostFixture host, ITestOutputHelper output)
        {
            _host = host;
            _out = output;
        }

        private async Task P(string what, HttpMethod m, string s, string a, object body = null)
        {
            System.IO.File.AppendAllText("/tmp/dvprobe.log", DateTime.Now.ToString("HH:mm:ss.fff") + " call " + what + "\n");
            var r = await _host.App(m, s, a, body);
            var t = r.ToString();
            System.IO.File.AppendAllText("/tmp/dvprobe.log", DateTime.Now.ToString("HH:mm:ss.fff") + " == " + what + ": " + (t.Length > 3000 ? t.Substring(0, 3000) : t) + "\n");
            _out.WriteLine("== " + what + ": " + (t.Length > 3000 ? t.Substring(0, 3000) : t));
        }

        [Fact]
        public async Task ProbeViews()
        {
            var sw = Stopwatch.StartNew();
            var d = await Drill.StartAsync(_host, 2, async camp =>
            {
                await P("CreateGroupRole", HttpMethod.Post, "eval", "CreateGroupRole", new { groupNo = camp + "_001", roleGroupNos = new string[0], selfRoleNames = new[] { "记录员" } });
                await P("detail after role", HttpMethod.Get, "eval", "GetGroupDetail", "no=" + camp + "_001");
            });
            System.IO.File.AppendAllText("/tmp/dvprobe.log", "started " + sw.ElapsedMilliseconds + "\n");
            _out.WriteLine("start took " + sw.ElapsedMilliseconds);
            var g = d.GroupNos[0];
            await P("ManualLog", HttpMethod.Post, "eval", "ManualLog", new { no = g, msg = "水位上涨" });
            await P("ZhuanJiaLog", HttpMethod.Post, "eval", "ZhuanJiaLog", new { no = g, msg = "研判及时" });
            await P("Remarks2", HttpMethod.Get, "portraitRemark", "GetRemarkByType", "type=2&groupNo=" + g);
            await P("Remarks5", HttpMethod.Get, "portraitRemark", "GetRemarkByType", "type=5&groupNo=" + g);
            await _host.Ok(HttpMethod.Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "指挥长", behaviorWord = "立即会商研判并发布预警" });
            await _host.Ok(HttpMethod.Post, "eval", "SaveOperationScene", new { groupNo = g, behaviorRole = "副指挥长", behaviorWord = "收到" });
            var logs = await _host.Ok(HttpMethod.Get, "eval", "GetCurrentSceneLog", "no=" + g);
            foreach (var l in logs) await _host.Ok(HttpMethod.Post, "eval", "OperationScene?id=" + (int)l["id"]);
            await P("Review1", HttpMethod.Post, "eval", "SendLogReviews", new { groupNo = g, id = (int)logs[0]["id"], reviewsType = "赞" });
            await P("Review2", HttpMethod.Post, "eval", "SendLogReviews", new { groupNo = g, id = (int)logs[0]["id"], reviewsType = "赞" });
            await Task.Delay(1500);
            await P("query current log", HttpMethod.Get, "query", "GetCurrentSceneLog", "no=" + g);
            foreach (var s in Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == g)))
                _out.WriteLine($"{s.GroupNo} {s.RoundIndex} {s.SystemScore} {s.FinalTotalScore} {s.BehaviorTagScoreInfo}");
            await P("GroupDetail", HttpMethod.Get, "eval", "GetGroupDetail", "no=" + g);
            await P("CampDetail", HttpMethod.Get, "eval", "GetCampDetail", "no=" + d.CampNo);
            await P("GroupScoreInfo", HttpMethod.Get, "query", "GetGroupScoreInfo", "no=" + g);
            await P("ScoreInfo", HttpMethod.Get, "query", "GetScoreInfo", "no=" + d.CampNo);
            await P("ScoreChart", HttpMethod.Get, "query", "GetScoreChart", "no=" + d.CampNo);
            await P("CampRunningInfos", HttpMethod.Get, "query", "GetCampRunningInfos", "no=" + d.CampNo);
            await P("GroupLogs", HttpMethod.Get, "query", "GetGroupLogs", "no=" + g);
            await P("GroupScenes", HttpMethod.Get, "query", "GetGroupScenes", "no=" + g);
            await P("GroupSceneInfo", HttpMethod.Get, "query", "GetGroupSceneInfo", "no=" + g + "&scenePath=Round1/S001");
            await P("CampLogs", HttpMethod.Get, "query", "GetCampLogs", "no=" + d.CampNo);
            await P("CampStep", HttpMethod.Get, "query", "GetCampStep", "no=" + d.CampNo);
            await P("CampLogChart", HttpMethod.Get, "query", "GetCampLogChart", "no=" + d.CampNo);
            await P("NextFlowNode", HttpMethod.Post, "eval", $"NextFlowNode?campNo={d.CampNo}&groupNo={g}");
            await Task.Delay(1000);
            await P("Portrait", HttpMethod.Post, "portrait", "GenerateGroupPortrait?no=" + g);
            await P("Report", HttpMethod.Get, "portrait", "GetGroupReportData", "no=" + g);
            await P("ReportBase", HttpMethod.Get, "portrait", "GetGroupReportBase", "no=" + g);
            await P("SaveScore", HttpMethod.Post, "eval", "SaveGroupScore", new[] { new { campNo = d.CampNo, groupNo = g, roundIndex = 1, finalTotalScore = 85, isSend = true } });
            await Task.Delay(1500);
            foreach (var s in Drill.Rows<GroupScoreInfo>(_host, q => q.Where(a => a.GroupNo == g)))
                _out.WriteLine($"{s.GroupNo} {s.RoundIndex} {s.SystemScore} {s.FinalTotalScore} {s.BehaviorTagScoreInfo}");
            await P("UpdateRemark", HttpMethod.Post, "portrait", "UpdateRemark", new { groupNo = g, type = 2, remark = "协同良好" });
            await P("Clean", HttpMethod.Post, "portrait", "CleanPortrait?no=" + d.CampNo);
            await P("Report2", HttpMethod.Get, "portrait", "GetGroupReportData", "no=" + g);
            _out.WriteLine("total " + sw.ElapsedMilliseconds);
        }
    }
}
