// Stand-in for the outside platform and training-engine servers: serves the sample packages of packages.json
// (platform, setting WEDATACENTERIP: api/services/WePlatform/WePackage/* and MessageServer/GetClient, bare JSON objects)
// and runs them like the engine (setting WEENGINEIP: api/services/Engine/Run/*, ABP envelope {"result","success","error"}),
// keeping one run tree per group in memory (the JSON shape of WeEngine.Packages.PackageDataNode, built from the package XML)
// and publishing the engine's WeMessages to the broker on "<TargetClientId>/<MessageType>/<engine client id>".
// Usage: dotnet run --project stubs/WeStandIn -- --port 5080   (broker and client settings: westandin.json)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeEngine.CommonDto;
using WeEngine.CommonDto.WeInfo;
using WeEngine.Message;
using WeEngine.Packages;

namespace WeStandIn
{
    public static class Program
    {
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);
        private static readonly Dictionary<string, Run> Runs = new Dictionary<string, Run>();
        private static readonly IMqttClient Mqtt = new MqttClientFactory().CreateMqttClient();
        private static JArray _packages;
        private static JObject _config;

        public static void Main(string[] args)
        {
            var i = Array.IndexOf(args, "--port");
            var port = i >= 0 && i + 1 < args.Length ? args[i + 1] : "5080";
            _packages = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "packages.json")));
            _config = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "westandin.json")));

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            const string platform = "/api/services/WePlatform/", engine = "/api/services/Engine/Run/";
            Map(app, platform + "WePackage/GetPackageInfos", c => _packages.Select(p => p["Info"]).ToList());
            Map(app, platform + "WePackage/GetPackageInfo", c => Package(c.Request.Query["no"])?["Info"]);
            Map(app, platform + "WePackage/GetPackageDetail", c => Package(c.Request.Query["no"])?["Detail"]);
            Map(app, platform + "WePackage/GetPackageXml", c =>
            {
                var p = Package(c.Request.Query["no"]);
                return p == null ? null : new { Id = (string)p["Info"]["Id"], Xml = Xml(p) };
            });
            Map(app, platform + "MessageServer/GetClient", c => _config["Clients"][(string)c.Request.Query["appid"] ?? ""]);
            MapRun(app, engine + "Start", Start);
            MapRun(app, engine + "ReStart", ReStart);
            MapRun(app, engine + "NextRound", (c, body, send) => NextRound(Find(c.Request.Query["groupNo"]), send));
            MapRun(app, engine + "NextGroupFlowNodes", (c, body, send) => NextNode(Find(c.Request.Query["groupNo"]), send));
            MapRun(app, engine + "MatchWord", MatchWord);
            MapRun(app, engine + "CorrectScore", (c, body, send) =>
            {
                var run = Find(c.Request.Query["groupNo"]);
                send(run, MessageType.RoundScore, new { RoundIndex = run.CurrentRoundIndex, RoundScore = decimal.Parse(c.Request.Query["score"].ToString()), TagScores = new object[0], KeyWords = "" });
            });
            Map(app, engine + "QueryPackageDataNode", c => Runs.GetValueOrDefault(c.Request.Query["id"].ToString()));
            app.Run();
        }

        /// <summary>
        /// GET or POST; the answer is the handler's object as JSON (null when nothing is found)
        /// </summary>
        private static void Map(WebApplication app, string path, Func<HttpContext, object> handler)
        {
            app.MapMethods(path, new[] { "GET", "POST" }, async c =>
            {
                await Gate.WaitAsync();
                try
                {
                    await Write(c, 200, handler(c));
                }
                finally
                {
                    Gate.Release();
                }
            });
        }

        /// <summary>
        /// Engine calls: the handler changes the run state and queues messages; they are published in order
        /// after it, and the answer is ABP's envelope ("success":false with the message when the handler throws)
        /// </summary>
        private static void MapRun(WebApplication app, string path, Action<HttpContext, JObject, Action<Run, MessageType, object>> handler)
        {
            app.MapMethods(path, new[] { "GET", "POST" }, async c =>
            {
                var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
                var messages = new List<(string Topic, string Json)>();
                await Gate.WaitAsync();
                try
                {
                    handler(c, text.Trim().StartsWith("{") ? JObject.Parse(text) : new JObject(), (run, type, content) =>
                    {
                        var message = new WeMessage { Type = type, RunningId = run.Id, Content = content as string ?? JsonConvert.SerializeObject(content), TargetClientId = run.Target };
                        messages.Add(($"{run.Target}/{type}/{_config["EngineClientId"]}", JsonConvert.SerializeObject(message)));
                    });
                    foreach (var m in messages)
                    {
                        await Publish(m.Topic, m.Json);
                    }
                    // The envelope holds only result, success and error; ABP's AjaxResponse also
                    // carries targetUrl, unAuthorizedRequest and __abp.
                    await Write(c, 200, new { result = (object)null, success = true, error = (object)null });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(path + ": " + ex.Message);
                    // Every failure answers status 500 with ex.Message; ABP instead sets 400, 401,
                    // 403 or 404 by exception type, adds code, details and validationErrors to the
                    // error, and by default hides the message of any exception that is not
                    // user-friendly.
                    await Write(c, 500, new { result = (object)null, success = false, error = new { message = ex.Message } });
                }
                finally
                {
                    Gate.Release();
                }
            });
        }

        private static Task Write(HttpContext c, int status, object value)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json; charset=utf-8";
            return c.Response.WriteAsync(JsonConvert.SerializeObject(value));
        }

        private static async Task Publish(string topic, string json)
        {
            if (!Mqtt.IsConnected)
            {
                var broker = _config["Clients"][(string)_config["EngineClientId"]];
                await Mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer((string)broker["ServerIp"], (int)broker["ServerPort"])
                    .WithClientId((string)_config["EngineClientId"]).WithCleanSession().Build());
            }
            await Mqtt.PublishStringAsync(topic, json, MqttQualityOfServiceLevel.AtLeastOnce);
            Console.WriteLine("published " + topic);
        }

        private static JObject Package(string no)
        {
            return _packages.Children<JObject>().FirstOrDefault(p => (string)p["Info"]["Id"] == no);
        }

        private static string Xml(JObject package)
        {
            return string.Join("\n", package["Xml"].Values<string>());
        }

        private static Run Find(string groupNo)
        {
            return Runs.GetValueOrDefault(groupNo ?? "") ?? throw new InvalidOperationException($"分组【{groupNo}】未运行！");
        }

        private static string Target(JObject dto)
        {
            var target = (string)dto["TargetClientId"];
            return string.IsNullOrEmpty(target) ? throw new InvalidOperationException("TargetClientId 不能为空！") : target;
        }

        private static void Start(HttpContext c, JObject dto, Action<Run, MessageType, object> send)
        {
            var package = Package((string)dto["PackageId"]) ?? throw new InvalidOperationException($"方案包【{dto["PackageId"]}】不存在！");
            var groupNos = dto["GroupNos"]?.Values<string>().ToList() ?? new List<string>();
            if (groupNos.Count == 0)
            {
                throw new InvalidOperationException("没有要启动的分组！");
            }
            foreach (var groupNo in groupNos)
            {
                var run = Build(package, groupNo);
                run.Target = Target(dto);
                run.AssessRoles = dto["AssessRoles"]?.Values<string>().ToList() ?? new List<string>();
                run.RoundScore = (decimal?)dto["RoundScore"] > 0 ? (decimal)dto["RoundScore"] : 100;
                Runs[groupNo] = run;
                send(run, MessageType.Start, new { PackageId = run.PackageNo, GroupNo = groupNo });
                StartRound(run, run.Children.First(), send);
            }
        }

        /// <summary>
        /// Resumes a run from its stored running info (its Id is the group no)
        /// </summary>
        private static void ReStart(HttpContext c, JObject dto, Action<Run, MessageType, object> send)
        {
            var run = JsonConvert.DeserializeObject<Run>((string)dto["RunningInfo"] ?? "");
            if (run?.Id == null || run.Children.Count == 0)
            {
                throw new InvalidOperationException("没有可恢复的运行信息！");
            }
            run.PackageNo = (string)dto["PackageId"] ?? run.PackageNo;
            run.Target = Target(dto);
            Runs[run.Id] = run;
            send(run, MessageType.Start, new { PackageId = run.PackageNo, GroupNo = run.Id });
            var current = run.Children.FirstOrDefault(r => r.RoundIndex == run.CurrentRoundIndex);
            if (current == null)
            {
                StartRound(run, run.Children.First(), send);
                return;
            }
            send(run, MessageType.RunningInfo, run);
            foreach (var scene in current.RunSceneInfos.Where(s => !s.IsEnd))
            {
                SendScene(run, scene, send);
            }
        }

        private static void NextRound(Run run, Action<Run, MessageType, object> send)
        {
            var current = run.Children.FirstOrDefault(r => r.RoundIndex == run.CurrentRoundIndex);
            current?.RunSceneInfos.ForEach(s => s.IsEnd = true);
            var next = run.Children.Where(r => !r.IsStart).OrderBy(r => r.RoundIndex).FirstOrDefault();
            if (next == null)
            {
                send(run, MessageType.RunningInfo, run);
                send(run, MessageType.End, new { GroupNo = run.Id });
                return;
            }
            StartRound(run, next, send);
        }

        /// <summary>
        /// Ends the scenes of the current flow node and starts the next one of the round (its next node, else the
        /// next flow, else the next block); at the end of the round only the scenes end
        /// </summary>
        private static void NextNode(Run run, Action<Run, MessageType, object> send)
        {
            var round = run.Children.First(r => r.RoundIndex == run.CurrentRoundIndex);
            var steps = round.Steps();
            var i = steps.FindLastIndex(p => p.Node.IsStart);
            steps[i].Node.SceneNodes.ForEach(s => s.IsEnd = true);
            if (i + 1 < steps.Count)
            {
                Enter(run, steps[i + 1], send);
            }
            else
            {
                send(run, MessageType.RunningInfo, run);
            }
        }

        private static void StartRound(Run run, RoundNode round, Action<Run, MessageType, object> send)
        {
            round.IsStart = true;
            run.CurrentRoundIndex = round.RoundIndex;
            run.SystemScore = 0;
            run.FullScore = RoundScenes(round).SelectMany(s => Behaviors(run, s.Id)).Sum(b => (decimal)b["Score"]);
            Enter(run, round.Steps().First(), send);
        }

        private static void Enter(Run run, (BlockNode Block, FlowNode Flow, StepNode Node) step, Action<Run, MessageType, object> send)
        {
            step.Block.IsStart = step.Flow.IsStart = step.Node.IsStart = true;
            foreach (var scene in step.Node.SceneNodes)
            {
                scene.IsStart = true;
                scene.BehaviorTagPer = Behaviors(run, scene.Id).GroupBy(b => (string)b["TagNo"])
                    .Select(g => new TagScoreInfo { TagNo = g.Key, TotalScore = g.Sum(b => (decimal)b["Score"]) }).ToList();
            }
            send(run, MessageType.RunningInfo, run);
            step.Node.SceneNodes.ForEach(s => SendScene(run, s, send));
        }

        /// <summary>
        /// Scene content is the package's scene (SceneDto: SceneModel + No); then one Guide message per guide of the scene
        /// </summary>
        private static void SendScene(Run run, SceneNode scene, Action<Run, MessageType, object> send)
        {
            var detail = Package(run.PackageNo)?["Detail"];
            var model = (JObject)detail?["Scenes"].FirstOrDefault(s => (string)s["Id"] == scene.Id)?.DeepClone()
                ?? JObject.FromObject(new { scene.Id, scene.Name, scene.Path });
            model["No"] = scene.Id;
            model["HasEnd"] = scene.IsEnd;
            send(run, MessageType.Scene, model);
            foreach (var no in ((string)model["GuideNos"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var guide = detail["Guides"].FirstOrDefault(g => (string)g["Id"] == no);
                if (guide != null)
                {
                    send(run, MessageType.Guide, guide);
                }
            }
        }

        /// <summary>
        /// Acceptor is "&lt;logId&gt;|&lt;text&gt;". Every behaviour of an open scene not yet matched whose keyword occurs in the text
        /// scores for its tag; only a match sends RoundScore (RoundScore = the round's total so far, TagScores = this
        /// match's points, KeyWords = "&lt;logId&gt;|&lt;keywords found&gt;") and MatchSuccess.
        /// </summary>
        private static void MatchWord(HttpContext c, JObject dto, Action<Run, MessageType, object> send)
        {
            var run = Find((string)dto["GroupNo"]);
            var acceptor = ((string)dto["Acceptor"] ?? "").Split('|', 2);
            var text = acceptor.Length > 1 ? acceptor[1] : acceptor[0];
            var role = (string)dto["RoleName"];
            if ((bool?)dto["CheckRole"] == true && run.AssessRoles.Count > 0 && !run.AssessRoles.Contains(role))
            {
                return;
            }
            var words = new List<string>();
            var matched = new List<JToken>();
            foreach (var scene in run.RunSceneInfos.Where(s => !s.IsEnd))
            {
                foreach (var b in Behaviors(run, scene.Id).Where(b => run.RunBehaviorInfos.All(x => x.Path != (string)b["Path"])))
                {
                    var found = ((string)b["Keywords"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Where(text.Contains).ToList();
                    if (found.Count == 0)
                    {
                        continue;
                    }
                    words.AddRange(found);
                    matched.Add(b);
                    run.RunBehaviorInfos.Add(new BehaviorDataNode { Id = (string)b["Id"], Name = (string)b["Description"], Path = (string)b["Path"], IsMatch = true });
                    scene.BehaviorTagPer.First(t => t.TagNo == (string)b["TagNo"]).SystemScore += (decimal)b["Score"];
                    run.SystemScore += (decimal)b["Score"];
                }
            }
            if (matched.Count == 0)
            {
                return;
            }
            var round = run.Children.First(r => r.RoundIndex == run.CurrentRoundIndex);
            var totals = RoundScenes(round).SelectMany(s => Behaviors(run, s.Id)).GroupBy(b => (string)b["TagNo"]).ToDictionary(g => g.Key, g => g.Sum(b => (decimal)b["Score"]));
            var tagScores = matched.GroupBy(b => (string)b["TagNo"])
                .Select(g => new TagScoreInfo { TagNo = g.Key, SystemScore = g.Sum(b => (decimal)b["Score"]), TotalScore = totals[g.Key] }).ToList();
            send(run, MessageType.RunningInfo, run);
            send(run, MessageType.RoundScore, new { RoundIndex = run.CurrentRoundIndex, RoundScore = run.SystemScore, TagScores = tagScores, KeyWords = acceptor[0] + "|" + string.Join(",", words) });
            send(run, MessageType.MatchSuccess, new { GroupNo = run.Id, RoleName = role, Behaviors = matched.Select(b => (string)b["Description"]) });
        }

        private static IEnumerable<JToken> Behaviors(Run run, string sceneNo)
        {
            var detail = Package(run.PackageNo)?["Detail"];
            var nos = ((string)detail?["Scenes"].FirstOrDefault(s => (string)s["Id"] == sceneNo)?["BehaviorNos"] ?? "").Split(',');
            return detail?["Behaviors"].Where(b => nos.Contains((string)b["Id"])) ?? Enumerable.Empty<JToken>();
        }

        private static IEnumerable<SceneNode> RoundScenes(RoundNode round)
        {
            return round.Children.SelectMany(b => b.Children).SelectMany(f => f.Children).SelectMany(StepNode.All).SelectMany(n => n.SceneNodes);
        }

        /// <summary>
        /// The run tree from the package XML: WeEngine's ToDataNode() (all nodes not started) in the stand-in's run classes
        /// </summary>
        private static Run Build(JObject package, string groupNo)
        {
            var run = JObject.FromObject(new WePackageXmlDto { Xml = Xml(package) }.ToDataNode()).ToObject<Run>();
            run.Id = groupNo;
            run.PackageNo = (string)package["Info"]["Id"];
            return run;
        }
    }

    // The run tree: property names of WeEngine.Packages (PackageDataNode, RoundDataNode, BlockDataNode, FlowDataNode,
    // FlowNodeDataNode, SceneDataNode), with the engine's state; the Run* lists are worked out from the tree.
    public class Node
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsStart { get; set; }
    }

    public class Run : Node
    {
        public string PackageNo { get; set; }
        public int CurrentRoundIndex { get; set; }
        public List<RoundNode> Children { get; set; } = new List<RoundNode>();
        public List<RoundNode> RunRoundInfos => Children.Where(r => r.IsStart).ToList();
        public List<SceneNode> RunSceneInfos => Children.SelectMany(r => r.RunSceneInfos).ToList();
        public List<BehaviorDataNode> RunBehaviorInfos { get; set; } = new List<BehaviorDataNode>();
        public decimal FullScore { get; set; }
        public decimal RoundScore { get; set; }
        public decimal SystemScore { get; set; }
        public string EvalQualitativeResult { get; set; }
        [JsonIgnore] public string Target { get; set; }
        [JsonIgnore] public List<string> AssessRoles { get; set; } = new List<string>();
    }

    public class RoundNode : Node
    {
        public int RoundIndex { get; set; }
        public List<BlockNode> Children { get; set; } = new List<BlockNode>();
        public List<FlowNode> RunFlowInfos => Steps().Where(p => p.Node.IsStart).Select(p => p.Flow).Distinct().ToList();
        public List<SceneNode> RunSceneInfos => Steps().Where(p => p.Node.IsStart).SelectMany(p => p.Node.SceneNodes).Where(s => s.IsStart).ToList();

        /// <summary>
        /// The round's flow nodes in running order: block by block, flow by flow, each first-level node followed by
        /// its chain of next nodes (the started one, else the first)
        /// </summary>
        public List<(BlockNode Block, FlowNode Flow, StepNode Node)> Steps()
        {
            return Children.SelectMany(b => b.Children.SelectMany(f => f.Children.SelectMany(StepNode.Chain).Select(n => (b, f, n)))).ToList();
        }
    }

    public class BlockNode : Node
    {
        public List<FlowNode> Children { get; set; } = new List<FlowNode>();
    }

    public class FlowNode : Node
    {
        public List<StepNode> Children { get; set; } = new List<StepNode>();
    }

    public class StepNode : Node
    {
        public List<StepNode> Children { get; set; } = new List<StepNode>();
        public List<SceneNode> SceneNodes { get; set; } = new List<SceneNode>();

        public static IEnumerable<StepNode> Chain(StepNode node)
        {
            for (; node != null; node = node.Children.FirstOrDefault(c => c.IsStart) ?? node.Children.FirstOrDefault())
            {
                yield return node;
            }
        }

        public static IEnumerable<StepNode> All(StepNode node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(All));
        }
    }

    public class SceneNode : Node
    {
        public string Path { get; set; }
        public bool IsEnd { get; set; }
        public Hashtable Variables { get; set; } = new Hashtable();
        public List<TagScoreInfo> BehaviorTagPer { get; set; } = new List<TagScoreInfo>();
    }
}
