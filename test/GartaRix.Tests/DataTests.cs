/*
 * Holds the shared Data helpers and the service tests for camps, camp groups, role plans and the
 * query service. Data builds records through HTTP: Create posts a JSON body, then finds the new
 * row by searching GetAll for the unique value it sent, which is how the server-chosen id is
 * learnt, so that value must match exactly one row. Refused reads the raw response envelope so an
 * error message can be compared, and InUow wraps direct manager calls in a unit of work. DataTests
 * follows a camp through creation with its help texts, splitting into groups, role plans, the HTML
 * option strings and lists of the query service, the data for the pages, and the rules that refuse
 * approval or changes once a camp runs.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>Records the data tests make through the services, each with a name of its own.</summary>
    public static class Data
    {
        public static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;

        public static string Unique(string name)
        {
            // Appends the first six hex digits of a new GUID, so 提示 becomes 提示 plus six characters
            // such as 3f9a0c; this keeps names distinct across runs on the same database and lets
            // a keyword search pick out one record.
            return name + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        /// <summary>The one row of <paramref name="service"/>'s GetAll whose <paramref name="field"/> is <paramref name="value"/>.</summary>
        public static async Task<JToken> Row(HostFixture host, string service, string field, string value)
        {
            // The value is URL-encoded for the query string and sent as the search keyword; up to
            // 1000 rows sorted by Id are fetched, because the keyword may match more rows than the
            // wanted one.
            var all = await host.Ok(Get, service, "GetAll", "maxResultCount=1000&sorting=Id&keyWords=" + WebUtility.UrlEncode(value));
            // Single throws if no row, or more than one row, has exactly this value in the field.
            return all["items"].Single(r => (string)r[field] == value);
        }

        public static async Task<string> Create(HostFixture host, string service, string field, JObject input)
        {
            await host.Ok(Post, service, "Create", input);
            // Create's reply is not used; the id is read back by searching for the field value
            // that was just posted.
            return (string)(await Row(host, service, field, (string)input[field]))["id"];
        }

        public static JObject Camp(string name, string stuHelp = "")
        {
            // A camp on package P001 in state 1 with automatic assessment on; stuHelp holds the
            // number of a help text, or an empty string for none.
            return new JObject
            {
                ["name"] = name, ["packageNo"] = "P001", ["packageName"] = "防汛", ["planDate"] = "2024-06-01",
                ["assessRoleNames"] = "", ["assessAuto"] = true, ["stuHelp"] = stuHelp, ["campState"] = 1
            };
        }

        /// <summary>A new camp on P001 (state 1) with <paramref name="groups"/> groups.</summary>
        public static async Task<string> NewCamp(HostFixture host, int groups = 0, string stuHelp = "")
        {
            var campNo = await Create(host, "camp", "name", Camp(Unique("防汛演练"), stuHelp));
            // With zero groups the camp is left ungrouped, so a test can call Group on it itself.
            if (groups > 0)
            {
                // Group splits the camp into count groups, numbered from campNo_001 upward.
                await host.Ok(Post, "camp", "Group", new { campNo, count = groups });
            }
            return campNo;
        }

        public static Task<string> NewRoleGroup(HostFixture host, params string[] roleNos)
        {
            return Create(host, "trainingRoleGroup", "roleGroupName", new JObject { ["roleGroupName"] = Unique("指挥组"), ["description"] = "", ["roleNos"] = new JArray(roleNos) });
        }

        public static Task<string> NewHelp(HostFixture host, string content)
        {
            return Create(host, "studentHelp", "helpName", new JObject { ["helpName"] = Unique("提示"), ["helpContent"] = content });
        }

        public static async Task<string> Refused(HostFixture host, HttpMethod method, string service, string action, object body = null)
        {
            // App returns the whole response envelope rather than failing on an error, so success
            // and error.message can be read; if the call succeeds anyway, the envelope text
            // becomes the assertion's failure message.
            var res = await host.App(method, service, action, body);
            Assert.False(res.Value<bool>("success"), res.ToString());
            return (string)res["error"]["message"];
        }

        public static async Task<T> InUow<T>(HostFixture host, Func<Task<T>> work)
        {
            // CompleteAsync runs only if work finishes without throwing; disposing a unit of work
            // that was not completed does not save its changes.
            using (var uow = host.Resolve<IUnitOfWorkManager>().Begin())
            {
                var result = await work();
                await uow.CompleteAsync();
                return result;
            }
        }
    }

    /// <summary>
    /// Camps, their groups and role plans, and the Query service's lists and page data,
    /// with the refused creates and state changes they rest on.
    /// </summary>
    [Collection("Host")]
    public class DataTests
    {
        private static readonly HttpMethod Get = Data.Get, Post = Data.Post, Put = Data.Put, Delete = Data.Delete;
        private readonly HostFixture _host;

        public DataTests(HostFixture host)
        {
            _host = host;
        }

        private async Task<string[]> HelpsOf(string campNo)
        {
            // GetStuHelpStrByCamp returns the numbers of the help texts linked to the camp as a
            // JSON string array.
            return (await _host.Ok(Get, "query", "GetStuHelpStrByCamp", "no=" + campNo)).Select(h => (string)h).ToArray();
        }

        [Fact]
        public async Task Camp_Crud_And_Select_Lists()
        {
            var help1 = await Data.NewHelp(_host, "先向上级报告");
            var help2 = await Data.NewHelp(_host, "再组织转移");
            var camp = Data.Camp(Data.Unique("防汛演练"), help1);
            // State 5 and assessAuto true are posted, but the stored row has state 1 and
            // assessAuto false, so Create sets both values itself.
            camp["campState"] = 5;
            var id = await Data.Create(_host, "camp", "name", camp);
            var row = await Data.Row(_host, "camp", "id", id);
            Assert.Matches("^JY001[0-9]{9}$", id);
            Assert.Equal((1, false), ((int)row["campState"], (bool)row["assessAuto"]));
            Assert.Equal(new[] { help1 }, await HelpsOf(id));

            camp["id"] = id;
            camp["campState"] = 1;
            camp["name"] = camp["name"] + "<改>";
            // Putting another help number in stuHelp swaps the camp's help, and only help2
            // remains.
            camp["stuHelp"] = help2;
            await _host.Ok(Put, "camp", "Update", camp);
            Assert.Equal(new[] { help2 }, await HelpsOf(id));
            // An empty stuHelp keeps the existing link rather than removing it.
            camp["stuHelp"] = "";
            await _host.Ok(Put, "camp", "Update", camp);
            Assert.Equal(new[] { help2 }, await HelpsOf(id));

            await _host.Ok(Delete, "camp", "Delete?id=" + id);
            // A deleted camp reads back from GetDtoById as a JSON null.
            Assert.Equal(JTokenType.Null, (await _host.Ok(Get, "camp", "GetDtoById?id=" + id)).Type);
        }

        [Fact]
        public async Task Group_Splits_A_Camp()
        {
            var campNo = await Data.NewCamp(_host);
            // CheckCampGroup gives an empty string for an ungrouped camp and the address of the
            // group page once groups exist.
            Assert.Equal("", (string)await _host.Ok(Post, "camp", "CheckCampGroup?no=" + campNo));
            Assert.Equal("/Train/CampGroup/" + campNo, (string)await _host.Ok(Post, "camp", "Group", new { campNo, count = 3 }));
            Assert.Equal("/Train/CampGroup/" + campNo, (string)await _host.Ok(Post, "camp", "CheckCampGroup?no=" + campNo));
            var groups = await _host.Ok(Get, "campGroup", "GetAll", "maxResultCount=100&keyWords=" + campNo);
            // Groups are numbered campNo_001 to campNo_003, named 第1组 to 第3组 and start in state 1;
            // the _00{i} format only fits the single-digit counts used here.
            Assert.Equal(new[] { 1, 2, 3 }.Select(i => ($"{campNo}_00{i}", $"第{i}组", 1, campNo)),
                groups["items"].Select(g => ((string)g["id"], (string)g["name"], (int)g["campGroupState"], (string)g["campNo"])));
        }

        [Fact]
        public async Task Role_Plans_Of_A_Camp()
        {
            var campNo = await Data.NewCamp(_host);
            var rg1 = await Data.NewRoleGroup(_host, "JY011000000001");
            var rg2 = await Data.NewRoleGroup(_host, "JY011000000002");
            // A new camp has no role plans chosen, while allGroups offers the role groups,
            // including the one just made.
            var plans = await _host.Ok(Get, "camp", "GetGroupRoles", "no=" + campNo);
            Assert.Empty(plans["groupNos"]);
            Assert.Contains(rg1, plans["allGroups"].Select(g => (string)g["id"]));

            await _host.Ok(Post, "camp", "RoleGroup", new { campNo, groupNos = new[] { rg1 } });
            // Each RoleGroup post replaces the camp's plan list, so after the second post only rg2
            // is left.
            await _host.Ok(Post, "camp", "RoleGroup", new { campNo, groupNos = new[] { rg2 } });
            Assert.Equal(new[] { rg2 }, (await _host.Ok(Get, "camp", "GetGroupRoles", "no=" + campNo))["groupNos"].Select(g => (string)g));
            // An empty list is refused rather than clearing the plans.
            Assert.Equal("至少选择一个角色预案！", await Data.Refused(_host, Post, "camp", "RoleGroup", new { campNo, groupNos = new string[0] }));
        }

        [Fact]
        public async Task Camp_Groups_Crud()
        {
            var campNo = await Data.NewCamp(_host);
            await _host.Ok(Post, "campGroup", "Create", new { name = "甲组", campNo });
            await _host.Ok(Post, "campGroup", "Create", new { name = "乙组", campNo });
            // Groups created one at a time get _001 and _002 in order; this renames _001.
            await _host.Ok(Put, "campGroup", "Update", new { id = campNo + "_001", name = "丙组", campNo });
            await _host.Ok(Delete, "campGroup", "Delete?id=" + campNo + "_002");
            // the deleted number _002 is not handed out again
            await _host.Ok(Post, "campGroup", "Create", new { name = "丁组", campNo });
            var groups = await _host.Ok(Get, "campGroup", "GetAll", "maxResultCount=100&keyWords=" + campNo);
            Assert.Equal(new[] { (campNo + "_001", "丙组"), (campNo + "_003", "丁组") }, groups["items"].Select(g => ((string)g["id"], (string)g["name"])));
            Assert.Equal("丁组", (string)(await _host.Ok(Get, "campGroup", "GetDtoById?id=" + campNo + "_003"))["name"]);
        }

        [Fact]
        public async Task State_Lists()
        {
            // Builds the expected option tags from code:text pairs, so 2:已审核 gives <option
            // value="2">已审核</option>; the spacing must match exactly because whole strings are
            // compared.
            string Options(params string[] codes) => string.Concat(codes.Select(c => c.Split(':')).Select(c => $"<option value=\"{c[0]}\">{c[1]}</option>"));
            // The placeholder tag has two spaces after option and a space before the closing
            // bracket, unlike the plain tags that Options builds.
            const string campHead = "<option  value=\"\" selected >请选择培训营状态.</option>";
            Assert.Equal(campHead + Options("1:新建", "2:已审核", "3:运行中", "8:异常", "9:已结束"), (string)await _host.Ok(Get, "query", "GetCampStateSelectStr"));
            // Each wanted state is a separate states parameter; only 2 and 9 follow the
            // placeholder.
            Assert.Equal(campHead + Options("2:已审核", "9:已结束"), (string)await _host.Ok(Get, "query", "GetCampStateSelectStrByStates", "states=2&states=9"));
            Assert.Equal(new[] { "新建", "已审核", "运行中", "异常", "已结束" }, (await _host.Ok(Get, "query", "GetCampStateSelectList")).Select(i => (string)i["text"]));
            // Group states include 101 to 103 after 9, and the next call lists the same codes as
            // option tags with no placeholder.
            Assert.Equal(new[] { "1", "2", "3", "4", "9", "101", "102", "103" }, (await _host.Ok(Get, "query", "GetCampGroupStateSelectList")).Select(i => (string)i["value"]));
            Assert.Equal(Options("1:新建", "2:运行中", "3:生成报告", "4:异常", "9:已结束", "101:演练已就绪", "102:组建指挥部中", "103:指挥部已组建"),
                (string)await _host.Ok(Get, "query", "GetCampGroupStateSelectStr"));
            Assert.Equal("<option  value=\"\" selected >请选择问题类型...</option>" + Options("1:部分回答", "2:单选", "3:多选"), (string)await _host.Ok(Get, "query", "GetQuestionTypeSelectStr"));
            Assert.Equal("<option  value=\"\" selected >请选择答案类型...</option>" + Options("1:正确", "2:错误"), (string)await _host.Ok(Get, "query", "GetAnswerTypeSelectStr"));
            // Only the end is checked: the remark types finish with 5 and 6.
            Assert.EndsWith(Options("5:专家点评", "6:手动留痕"), (string)await _host.Ok(Get, "query", "GetPortraitRemarkTypeSelectStr"));
        }

        [Fact]
        public async Task Pick_Lists()
        {
            // The help content contains < and >, so the content list further down must escape
            // them.
            var help = await Data.NewHelp(_host, "先报<告>");
            var campNo = await Data.NewCamp(_host, 2, help);
            var campName = (string)(await _host.Ok(Get, "camp", "GetDtoById?id=" + campNo))["name"];
            var question = await Data.Create(_host, "phoneQuestion", "name", new JObject { ["name"] = Data.Unique("Q"), ["content"] = "现场情况如何？", ["tag"] = "防汛" });

            // A new camp is in state 1, so it is listed when states 1 and 2 are asked for and
            // missing for state 3.
            Assert.Contains($"<option  value=\"{campNo}\"  >{campName}</option>", (string)await _host.Ok(Get, "query", "GetCampSelectStr", "states=1&states=2"));
            Assert.DoesNotContain(campNo, (string)await _host.Ok(Get, "query", "GetCampSelectStr", "states=3"));
            Assert.Equal($"<option  value=\"\" selected >请选择培训营分组...</option><option  value=\"{campNo}_001\"  >第1组</option><option  value=\"{campNo}_002\"  >第2组</option>",
                (string)await _host.Ok(Get, "query", "GetCampGroupSelectStr", "no=" + campNo));
            Assert.Equal(new[] { campNo + "_001", campNo + "_002" }, (await _host.Ok(Get, "query", "GetCampGroups", "no=" + campNo)).Select(g => (string)g["id"]));
            Assert.Contains($"<option  value=\"{help}\">", (string)await _host.Ok(Get, "query", "GetStuHelpSelectStr"));
            // This list shows the HTML-escaped help content with the help number as value; for
            // GetStuHelpSelectStr only the value is checked.
            Assert.Equal($"<option value=\"{help}\">先报&lt;告&gt;</option>", (string)await _host.Ok(Get, "query", "GetStuHelpContentSelectStrByCamp", "no=" + campNo));
            Assert.Contains($"<option  value=\"{question}\" title=\"现场情况如何？\" >", (string)await _host.Ok(Get, "query", "GetQuestionsSelectStr"));
            // User 1 is listed under the display name 系统管理员, and QueryUsers finds admin by keyword
            // in its items.
            Assert.Contains("<option  value=\"1\"  >系统管理员</option>", (string)await _host.Ok(Get, "query", "GetUserSelectStr"));
            Assert.Contains("系统管理员", (await _host.Ok(Get, "query", "GetUserSelectList")).Select(i => (string)i["text"]));
            var users = await _host.Ok(Post, "query", "QueryUsers", new { maxResultCount = 10, keyWords = "admin" });
            Assert.Contains("admin", users["items"].Select(u => (string)u["userName"]));
        }

        [Fact]
        public async Task Design_Data_For_The_Pages()
        {
            var help = await Data.NewHelp(_host, "先向上级报告");
            var campNo = await Data.NewCamp(_host, 1, help);
            var groupNo = campNo + "_001";
            var rg = await Data.NewRoleGroup(_host, "JY011000000001", "JY011000000002");
            var rgName = (string)(await _host.Ok(Get, "trainingRoleGroup", "GetDtoById?id=" + rg))["roleGroupName"];
            await _host.Ok(Post, "camp", "RoleGroup", new { campNo, groupNos = new[] { rg } });
            // The group takes the role plan rg and one self-defined role, 记录员.
            await _host.Ok(Post, "eval", "CreateGroupRole", new { groupNo, roleGroupNos = new[] { rg }, selfRoleNames = new[] { "记录员" } });

            var roleGroups = await _host.Ok(Get, "query", "GetCampRoleGroupInfos", "no=" + campNo);
            Assert.Equal((rg, "总指挥,新闻发言人"), ((string)roleGroups.Single()["id"], (string)roleGroups.Single()["roleNames"]));
            // Group roles list the self-defined role first, then the plan's roles in the plan's
            // order.
            Assert.Equal(new[] { "记录员", "总指挥", "新闻发言人" }, (await _host.Ok(Get, "query", "GetGroupRoleInfos", "no=" + groupNo)).Select(r => (string)r));
            Assert.Equal("<option  value=\"\" selected >请选择角色...</option><option  value=\"记录员\"  >记录员</option><option  value=\"总指挥\"  >总指挥</option><option  value=\"新闻发言人\"  >新闻发言人</option>",
                (string)await _host.Ok(Get, "query", "GetGroupRoleSelectStr", "no=" + groupNo));
            var plans = await _host.Ok(Get, "query", "GetGroupRolePlans", "no=" + groupNo);
            Assert.Equal(groupNo, (string)plans["groupNo"]);
            // Plans are named by role group name, and the self-defined roles form a plan named
            // 自定义角色.
            Assert.Equal(new[] { rgName + ":总指挥,新闻发言人", "自定义角色:记录员" }, plans["plans"].Select(p => p["name"] + ":" + string.Join(",", p["roleName"].Select(r => (string)r))));
            Assert.Equal(new[] { help }, (await _host.Ok(Get, "query", "GetStuHelpStrByCamp", "no=" + campNo)).Select(h => (string)h));
            // A group that has not run has no question logs.
            Assert.Empty(await _host.Ok(Get, "query", "GetQuestionLogs", "no=" + groupNo));

            var question = await Data.Create(_host, "phoneQuestion", "name", new JObject { ["name"] = Data.Unique("Q"), ["content"] = "水位多少？", ["tag"] = "防汛" });
            Assert.Equal("水位多少？", (string)(await _host.Ok(Get, "query", "GetQuestion", "no=" + question))["content"]);
            Assert.Contains(question, (await _host.Ok(Get, "query", "GetQuestions")).Select(q => (string)q["id"]));
            // Loading with the group number and type 1 fills PackageInfoCache with an entry whose
            // key ends with the camp's package number P001.
            await _host.Ok(Post, "query", "LoadCampPre?no=" + groupNo + "&type=1");
            Assert.NotNull(_host.Resolve<Abp.Runtime.Caching.ICacheManager>().GetCache("PackageInfoCache").GetOrDefault("XML_DATA_NODEP001"));
        }

        [Fact]
        public async Task Rule_Refused_Creates_And_State_Changes()
        {
            // An empty roleGroupName fails input validation, and validationErrors names that
            // single member.
            var empty = await _host.App(Post, "trainingRoleGroup", "Create", new { roleGroupName = "", roleNos = new[] { "JY011000000001" } });
            Assert.Equal("roleGroupName", (string)empty["error"]["validationErrors"].Single()["members"].Single());
            Assert.False(empty.Value<bool>("success"));

            var campNo = await Data.NewCamp(_host);
            // The update body reuses the stored name, so only the state differs from the camp as
            // created.
            var camp = Data.Camp((string)(await _host.Ok(Get, "camp", "GetDtoById?id=" + campNo))["name"]);
            camp["id"] = campNo;
            camp["campState"] = 2;
            // Approval (state 2) first needs behavior tags and then role plans; each missing one
            // gives its own message, and they are checked in that order.
            Assert.Equal("请先配置好行为评估标签，再通过审核！", await Data.Refused(_host, Put, "camp", "Update", camp));
            await _host.Ok(Post, "camp", "BehaviorTag", new { campNo, behaviorTagNos = "决策力" });
            Assert.Equal("请先配置好角色预案，再通过审核！", await Data.Refused(_host, Put, "camp", "Update", camp));

            camp["campState"] = 3;
            // Moving straight to state 3 is accepted; after that, the camp's Update and Group are
            // refused, and campGroup Create gives a message of its own.
            await _host.Ok(Put, "camp", "Update", camp);
            Assert.Equal("培训营已运行，不能操作！", await Data.Refused(_host, Put, "camp", "Update", camp));
            Assert.Equal("培训营已运行，不能操作！", await Data.Refused(_host, Post, "camp", "Group", new { campNo, count = 1 }));
            Assert.Equal("培训营已运行(或结束)，不能再操作！", await Data.Refused(_host, Post, "campGroup", "Create", new { name = "甲组", campNo }));
            // Deleting an unknown camp number is refused with a message that quotes the number.
            Assert.Equal("未查询编号为【none】到培训营！", await Data.Refused(_host, Delete, "camp", "Delete?id=none"));
        }
    }
}
