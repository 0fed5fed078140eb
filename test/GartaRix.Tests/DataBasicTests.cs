/*
 * Drives the application services over HTTP through the shared host fixture and checks what comes
 * back. It covers create, update, read and delete for student help texts, phone questions with
 * their answers, portrait remarks and training role groups. Records are made through the Data
 * helpers, which give each one a name with a random suffix and look its id up again by that name,
 * so runs against the same database do not collide. Every read goes back through a service call,
 * so each assertion checks what a client would see. The last test checks how an update with child
 * lists adds, edits, removes or keeps child rows.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GartaRix.BaseInfo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// Basic data: help texts, phone questions, portrait remarks and role groups,
    /// and an update that reconciles child rows.
    /// </summary>
    [Collection("Host")]
    public class DataBasicTests
    {
        private static readonly HttpMethod Get = Data.Get, Post = Data.Post, Put = Data.Put, Delete = Data.Delete;
        private readonly HostFixture _host;

        public DataBasicTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Lists a question's answers as "keywords/type" strings sorted by answer id, so an answer
        /// with keywords 撤离,转移 and type 1 reads "撤離,转移/1"; sorting makes the array comparison
        /// independent of the order in which the query service returns rows.
        /// </summary>
        private async Task<string[]> Answers(string question)
        {
            return (await _host.Ok(Get, "query", "GetQuestionAnswers", "no=" + question)).OrderBy(a => (int)a["id"])
                .Select(a => a["keywords"] + "/" + a["type"]).ToArray();
        }

        [Fact]
        public async Task Student_Help_Crud()
        {
            var name = Data.Unique("提示1");
            var id = await Data.Create(_host, "studentHelp", "helpName", new JObject { ["helpName"] = name, ["helpContent"] = "先向上级报告" });
            // The id is chosen by the server, not taken from the input: prefix JY014 followed by a
            // nine-digit counter.
            Assert.Matches("^JY014[0-9]{9}$", id);
            await _host.Ok(Put, "studentHelp", "Update", new { id, helpName = name, helpContent = "立即报告" });
            Assert.Equal("立即报告", (string)(await _host.Ok(Get, "studentHelp", "GetDtoById?id=" + id))["helpContent"]);
            await _host.Ok(Delete, "studentHelp", "Delete?id=" + id);
            // After the delete, a keyword search on the unique name gives an empty items list.
            Assert.Empty((await _host.Ok(Get, "studentHelp", "GetAll", "keyWords=" + name))["items"]);
        }

        [Fact]
        public async Task Phone_Question_With_Answers()
        {
            var name = Data.Unique("Q1");
            // The question is posted with type 3 and one answer whose content is empty; only the
            // answer's keywords and type are checked later.
            var id = await Data.Create(_host, "phoneQuestion", "name", new JObject
            {
                ["name"] = name, ["content"] = "现场情况如何？", ["tag"] = "防汛", ["type"] = 3,
                ["answers"] = new JArray(new JObject { ["content"] = "", ["keywords"] = "撤离,转移", ["type"] = 1 })
            });
            Assert.Matches("^JY013[0-9]{9}$", id);
            var question = await _host.Ok(Get, "phoneQuestion", "GetDtoById?id=" + id);
            // Name and content come back as posted, while the type is expected as 1, not the 3
            // that was sent.
            Assert.Equal((name, "现场情况如何？", 1), ((string)question["name"], (string)question["content"], (int)question["type"]));
            Assert.Equal(new[] { "撤离,转移/1" }, await Answers(id));
            await _host.Ok(Delete, "phoneQuestion", "Delete?id=" + id);
            // A deleted question reads back from GetDto as a JSON null rather than an error.
            Assert.Equal(JTokenType.Null, (await _host.Ok(Get, "phoneQuestion", "GetDto?id=" + id)).Type);
        }

        [Fact]
        public async Task Portrait_Remarks_By_Type()
        {
            // One group is created, so its number is the camp number with suffix _001.
            var campNo = await Data.NewCamp(_host, 1);
            var groupNo = campNo + "_001";
            var name = Data.Unique("协同");
            // Portrait remark ids are integers, unlike the JY numbers of other records, so the id
            // is parsed to compare it with the int ids in the remark rows.
            var id = int.Parse(await Data.Create(_host, "portraitRemark", "name", new JObject { ["name"] = name, ["remarkContent"] = "协同良好", ["remarkType"] = 2 }));
            await _host.Ok(Put, "portraitRemark", "Update", new { id, name, remarkContent = "协同较好", remarkType = 2 });
            // When a group number is given, GetRemarkByType appends the manual log written here
            // after the remarks.
            await _host.Ok(Post, "eval", "ManualLog", new { no = groupNo, msg = "第一轮指挥有序" });

            var withNotes = await _host.Ok(Get, "portraitRemark", "GetRemarkByType", "type=2&no=" + groupNo);
            Assert.Equal((id, "协同较好"), withNotes.Where(r => (string)r["name"] == name).Select(r => ((int)r["id"], (string)r["remarkContent"])).Single());
            // The manual note is the last entry and comes back as a remark named 手动记录 with type 6,
            // although type 2 was asked for.
            var note = withNotes.Last();
            Assert.Equal(("手动记录", "第一轮指挥有序", 6), ((string)note["name"], (string)note["remarkContent"], (int)note["remarkType"]));
            // With an empty group number no notes are appended, so every row has the requested
            // type 2.
            Assert.All(await _host.Ok(Get, "portraitRemark", "GetRemarkByType", "type=2&no="), r => Assert.Equal(2, (int)r["remarkType"]));

            await _host.Ok(Delete, "portraitRemark", "Delete?id=" + id);
            Assert.Empty((await _host.Ok(Get, "portraitRemark", "GetAll", "keyWords=" + name))["items"]);
        }

        [Fact]
        public async Task Training_Role_Groups_And_Roles()
        {
            var id = await Data.NewRoleGroup(_host, "JY011000000001", "JY011000000002");
            var group = await Data.Row(_host, "trainingRoleGroup", "id", id);
            // The two role numbers come back in the given order, both as a comma-joined number
            // list and as the matching role names.
            Assert.Equal(("JY011000000001,JY011000000002", "总指挥,新闻发言人"), ((string)group["roles"], (string)group["roleNames"]));
            Assert.Equal(new[] { "总指挥", "新闻发言人", "舆情研判员", "协调联络员", "现场处置员" }, (await _host.Ok(Get, "trainingRoleGroup", "GetAllRoles")).Select(r => (string)r["roleName"]));
            await _host.Ok(Delete, "trainingRoleGroup", "Delete?id=" + id);
            Assert.Equal(JTokenType.Null, (await _host.Ok(Get, "trainingRoleGroup", "GetDtoById?id=" + id)).Type);
        }

        [Fact]
        public async Task Rule_Update_Reconciles_Child_Rows()
        {
            var name = Data.Unique("Q2");
            var id = await Data.Create(_host, "phoneQuestion", "name", new JObject
            {
                ["name"] = name, ["content"] = "如何处置？",
                ["answers"] = new JArray(new JObject { ["keywords"] = "撤离", ["type"] = 1 }, new JObject { ["keywords"] = "等待", ["type"] = 2 })
            });
            // The id of the 撤离 answer is kept so the update can name it; the 等待 answer is left out
            // of the update.
            var kept = (int)(await _host.Ok(Get, "query", "GetQuestionAnswers", "no=" + id)).Single(a => (string)a["keywords"] == "撤离")["id"];
            // Child rows of an update are matched by id: the kept id edits that row, id 0 adds a
            // new row, and a stored row that is not listed is removed, giving 撤离,转移/1 then 观望/2.
            var update = new JObject
            {
                ["id"] = id, ["name"] = name, ["content"] = "如何处置？", ["type"] = 1,
                ["answers"] = new JArray(new JObject { ["id"] = kept, ["keywords"] = "撤离,转移", ["type"] = 1 }, new JObject { ["id"] = 0, ["keywords"] = "观望", ["type"] = 2 })
            };
            await _host.Ok(Put, "phoneQuestion", "Update", update);
            Assert.Equal(new[] { "撤离,转移/1", "观望/2" }, await Answers(id));
            // An empty answers array does not clear the children: both answers from the previous
            // update stay.
            update["answers"] = new JArray();
            await _host.Ok(Put, "phoneQuestion", "Update", update);
            Assert.Equal(new[] { "撤离,转移/1", "观望/2" }, await Answers(id));

            var roleGroup = await Data.NewRoleGroup(_host, "JY011000000001", "JY011000000002");
            var groupName = (string)(await _host.Ok(Get, "trainingRoleGroup", "GetDtoById?id=" + roleGroup))["roleGroupName"];
            // roleNos replaces the group's roles: JY011000000001 is dropped, JY011000000002 stays
            // and JY011000000003 is added, and both roles and roleNames follow the new list.
            await _host.Ok(Put, "trainingRoleGroup", "Update", new { id = roleGroup, roleGroupName = groupName, description = "", roleNos = new[] { "JY011000000002", "JY011000000003" } });
            var dto = await _host.Ok(Get, "trainingRoleGroup", "GetDto?id=" + roleGroup);
            Assert.Equal(("JY011000000002,JY011000000003", "新闻发言人,舆情研判员"), ((string)dto["roles"], (string)dto["roleNames"]));
        }
    }
}
