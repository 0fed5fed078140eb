using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Data.Entity;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using MQTTnet;
using Newtonsoft.Json;
using GartaRix.EntityFramework;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>What a started drill hands on: the camp and its running groups (package P001 of the stand-in).</summary>
    public class DrillInfo
    {
        public string CampNo { get; set; }
        public string CampName { get; set; }
        public string RoleGroupNo { get; set; }
        public List<string> GroupNos { get; set; }
    }

    /// <summary>
    /// Runs a drill through the services as the pages do: a role group, a camp on package P001 with tags and the role plan,
    /// approval, groups, ready (101), Start; then waits until the engine's Start message has set every group to state 2.
    /// </summary>
    public static class Drill
    {
        public const string PackageNo = "P001";
        public const string AssessRoles = "指挥长,副指挥长";
        public const string Tags = "研判力,决策力,协调力";

        /// <param name="beforeStart">runs on the approved camp (its no) before the groups are made ready, e.g. to map scenes</param>
        public static async Task<DrillInfo> StartAsync(HostFixture host, int groups = 2, Func<string, Task> beforeStart = null)
        {
            var info = await CreateAsync(host, groups, true);
            if (beforeStart != null)
            {
                await beforeStart(info.CampNo);
            }
            await host.Ok(HttpMethod.Post, "eval", $"ChangeState?campNo={info.CampNo}&groupNo=none&groupState=101");
            await host.Ok(HttpMethod.Post, "eval", $"StartCamp?campNo={info.CampNo}&groupNo=none");
            foreach (var groupNo in info.GroupNos)
            {
                await WaitAsync(host, groupNo, g => (int)g["campGroupState"] == 2, "state 2");
            }
            return info;
        }

        /// <summary>A camp on P001 with <paramref name="groups"/> groups in state 1; approved (tags, role plan, state 2) if asked.</summary>
        public static async Task<DrillInfo> CreateAsync(HostFixture host, int groups, bool approve)
        {
            var name = Data.Unique("内涝演练");
            var roleGroupNo = await Data.Create(host, "trainingRoleGroup", "roleGroupName",
                new JObject { ["roleGroupName"] = name, ["description"] = "", ["roleNos"] = new JArray("JY011000000001", "JY011000000002") });

            var camp = new JObject
            {
                ["name"] = name, ["packageNo"] = PackageNo, ["packageName"] = "城市内涝应急处置", ["engineModelType"] = 1,
                ["planDate"] = "2024-06-01", ["assessRoleNames"] = AssessRoles, ["assessAuto"] = true, ["roundScore"] = 100,
                ["variable"] = "", ["stuHelp"] = ""
            };
            var campNo = await Data.Create(host, "camp", "name", camp);

            if (approve)
            {
                await host.Ok(HttpMethod.Post, "camp", "BehaviorTag", new { campNo, behaviorTagNos = Tags });
                await host.Ok(HttpMethod.Post, "camp", "RoleGroup", new { campNo, groupNos = new[] { roleGroupNo } });
                camp["id"] = campNo;
                camp["campState"] = 2;
                await host.Ok(HttpMethod.Put, "camp", "Update", camp);
            }
            await host.Ok(HttpMethod.Post, "camp", "Group", new { campNo, count = groups });
            return new DrillInfo
            {
                CampNo = campNo,
                CampName = name,
                RoleGroupNo = roleGroupNo,
                GroupNos = Enumerable.Range(1, groups).Select(i => campNo + "_" + i.ToString("000")).ToList()
            };
        }

        /// <summary>Polls eval/GetGroupDetail until <paramref name="done"/> holds (the engine answers over MQTT); fails after 15 s.</summary>
        public static async Task<JToken> WaitAsync(HostFixture host, string groupNo, Func<JToken, bool> done, string what)
        {
            JToken group = null;
            for (var i = 0; i < 150; i++)
            {
                group = await host.Ok(HttpMethod.Get, "eval", "GetGroupDetail", "no=" + groupNo);
                if (done(group))
                {
                    return group;
                }
                await Task.Delay(100);
            }
            Assert.Fail($"group {groupNo} did not reach {what}: {group}");
            return null;
        }

        /// <summary>A client on the broker that plays the engine towards the bridge.</summary>
        public static async Task<IMqttClient> EngineClientAsync()
        {
            var mqtt = new MqttClientFactory().CreateMqttClient();
            await mqtt.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).WithClientId("Tests-" + Guid.NewGuid().ToString("N")).Build());
            return mqtt;
        }

        /// <summary>Publishes the engine's RoundScore of round 1 (round score 8) with one tag score to the bridge.</summary>
        public static Task RoundScore(IMqttClient mqtt, string groupNo, object tagScore)
        {
            var content = new { RoundIndex = 1, RoundScore = 8, TagScores = new[] { tagScore }, KeyWords = "" };
            return mqtt.PublishStringAsync("GartaRix/RoundScore/WeEngine", JsonConvert.SerializeObject(new { Type = 4, RunningId = groupNo, Content = JsonConvert.SerializeObject(content) }));
        }

        /// <summary>Reads rows of a table in a unit of work of its own (to check what MQTT handlers wrote).</summary>
        public static List<T> Rows<T>(HostFixture host, Func<IQueryable<T>, IQueryable<T>> query) where T : class
        {
            using (var uow = host.Resolve<IUnitOfWorkManager>().Begin())
            {
                var rows = query(host.Resolve<IDbContextProvider<GartaRixDbContext>>().GetDbContext().Set<T>().AsNoTracking()).ToList();
                uow.Complete();
                return rows;
            }
        }
    }
}
