/*
 * Resolves the core managers straight from the host's dependency container and calls them
 * directly. It then checks their effects in the database, on disk, in caches and in the
 * notification store. Attachments are written under the application base directory, and record ids
 * come from one counter whose value reaches an XML file only after a delay. Calls that use the
 * database directly, such as raw SQL and the cached look-ups, are wrapped in Data.InUow so each
 * runs inside a unit of work that is completed. Camps, groups and tags are set up through the HTTP
 * services first, using the same Data helpers as the service tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Abp;
using Abp.Domain.Repositories;
using Abp.Notifications;
using Abp.Runtime.Caching;
using Abp.Runtime.Session;
using Abp.UI;
using GartaRix.BaseInfo;
using GartaRix.CommonManager.AppGuids;
using GartaRix.CommonManager.AttachFiles;
using GartaRix.CommonManager.Export;
using GartaRix.CommonManager.Notifications;
using GartaRix.CommonManager.Sqls;
using GartaRix.CommonManager.States;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;
using Xunit;

namespace GartaRix.Tests
{
    /// <summary>
    /// The managers of the core layer, resolved from ABP's container: attachments, record ids, notifications, raw SQL, export, cached look-ups and states.
    /// </summary>
    [Collection("Host")]
    public class DataManagerTests
    {
        private readonly HostFixture _host;

        public DataManagerTests(HostFixture host)
        {
            _host = host;
        }

        /// <summary>
        /// Reads the nine-digit counter at the end of a record id, so JY001000000041 gives 41.
        /// </summary>
        private static int Counter(string recordId)
        {
            return int.Parse(recordId.Substring(recordId.Length - 9));
        }

        [Fact]
        public async Task Attachment_Upload()
        {
            var key = Data.Unique("P001_S01_");
            // The content is base64 and the allowed extensions are a comma list; txt is in the
            // list, so this upload is stored.
            var upload = new AttachFileCreateDto("Train", "CampPackage", key, "aGVsbG8=", "brief", "txt", "txt,pdf") { FileTitle = "简报" };
            await _host.Resolve<IAttachFileManager>().FileUpload(upload);
            var row = await _host.Resolve<IRepository<SysAttachFile>>().FirstOrDefaultAsync(a => a.SourceKey == key);
            Assert.Matches("^JY101[0-9]{9}$", row.AttachNo);
            // The stored path joins the module and category folders with the base name and a
            // 15-digit number, and the file on disk under the base directory must hold the decoded
            // content.
            Assert.Matches("^/Download/Train/CampPackage/brief-[0-9]{15}\\.txt$", row.FilePath);
            Assert.Equal(("简报", "txt"), (row.FileTitle, row.FileExt));
            Assert.Equal("hello", File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + row.FilePath));

            // Same key, but exe is not in txt,pdf, so FileUpload throws a UserFriendlyException
            // whose message names the allowed list.
            var exe = new AttachFileCreateDto("Train", "CampPackage", key, "aGVsbG8=", "tool", "exe", "txt,pdf");
            var refused = await Assert.ThrowsAsync<UserFriendlyException>(() => _host.Resolve<IAttachFileManager>().FileUpload(exe));
            Assert.Contains("txt,pdf", refused.Message);
        }

        [Fact]
        public async Task Record_Ids_Count_On_And_The_Timer_Writes_Them_Back()
        {
            var ids = _host.Resolve<IAppGuidManager>();
            // Camp and attachment ids draw on one counter and differ only in their prefix: if the
            // camp id is JY001000000041, the next attachment id must be JY101000000042.
            var camp = ids.GetNextRecordId(DataLibType.Camp);
            var attach = await ids.GetNextRecordIdAsync(DataLibType.Attach);
            Assert.Matches("^JY001[0-9]{9}$", camp);
            Assert.Equal("JY101" + (Counter(camp) + 1).ToString("000000000"), attach);

            // The counter reaches Guids.iwbx only after a delay, so the loop polls the file every
            // 200 ms, at most 100 times (about 20 seconds), until last-id on the DataLib node
            // equals the attachment counter plus one.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Guids.iwbx");
            string lastId = null;
            for (var i = 0; i < 100 && lastId != (Counter(attach) + 1).ToString(); i++)
            {
                await Task.Delay(200);
                var xml = new XmlDocument();
                try
                {
                    // A load that throws an IO or XML error leaves lastId unchanged, and the loop
                    // tries again on the next round.
                    xml.Load(file);
                    lastId = xml.SelectSingleNode("/Guids/Guid[@type='DataLib']/@last-id")?.Value;
                }
                catch (Exception e) when (e is IOException || e is XmlException)
                {
                }
            }
            Assert.Equal((Counter(attach) + 1).ToString(), lastId);

            // ids asked for at the same moment on many threads stay distinct
            var many = await Task.WhenAll(Enumerable.Range(0, 100000).Select(_ => Task.Run(() => RecordIdManager.GetNextRecordId(AppGuidType.DataLib))));
            Assert.Equal(many.Length, many.Distinct().Count());
        }

        [Fact]
        public async Task Notifications_Reach_The_User()
        {
            // Tenant 1, user 1 is the admin that the notifications are sent to and read for.
            var admin = new UserIdentifier(1, 1);
            var message = Data.Unique("hi");
            await _host.Resolve<INotificationManager>().SendMsgAsync(admin, message);
            // WelcomeToSystemAsync takes no user argument, so the session is switched to tenant 1,
            // user 1 for the call and switched back when the using block ends.
            using (_host.Resolve<IAbpSession>().Use(1, 1))
            {
                await _host.Resolve<INotificationManager>().WelcomeToSystemAsync();
            }

            // Reads up to 100 unread notifications from the first one; the message sent here is
            // found by its unique text, so unread notices left by other runs do not disturb it.
            var received = await _host.Resolve<IUserNotificationManager>().GetUserNotificationsAsync(admin, UserNotificationState.Unread, 0, 100);
            var sent = received.Single(n => (n.Notification.Data as MessageNotificationData)?.Message == message);
            Assert.Equal(("UserSendMsg", NotificationSeverity.Info), (sent.Notification.NotificationName, sent.Notification.Severity));
            // First is used, not Single, because earlier runs may have left welcome notices unread
            // too.
            var welcome = received.First(n => n.Notification.NotificationName == "UserWelcomeMsg");
            Assert.Equal(("欢迎登陆", NotificationSeverity.Success), (((MessageNotificationData)welcome.Notification.Data).Message, welcome.Notification.Severity));
            // At least two, not exactly two, for the same reason.
            Assert.True(await _host.Resolve<INotificationStore>().GetUserNotificationCountAsync(admin, UserNotificationState.Unread) >= 2);
        }

        [Fact]
        public async Task Raw_Sql()
        {
            var campNo = await Data.NewCamp(_host);
            var sql = _host.Resolve<ISqlManager>();
            // Parameters bind by position to @p0 and @p1; ExecuteAsync returns the affected row
            // count, which is 1 for the new camp.
            Assert.Equal(1, await Data.InUow(_host, () => sql.ExecuteAsync("UPDATE Train_Camps SET Remark=@p0 WHERE Id=@p1", "x", campNo)));
            // A separate unit of work reads the value back, so the update was committed when the
            // first unit of work completed.
            Assert.Equal("x", await Data.InUow(_host, async () => (await sql.SqlQueryAsync<string>("SELECT Remark FROM Train_Camps WHERE Id=@p0", campNo)).Single()));
            // No camp has the id none, so the synchronous Execute reports 0 rows.
            Assert.Equal(0, await Data.InUow(_host, () => Task.FromResult(sql.Execute("UPDATE Train_Camps SET Remark=@p0 WHERE Id=@p1", "y", "none"))));
        }

        [Fact]
        public async Task Export_A_Camp_As_Sql()
        {
            var campNo = await Data.NewCamp(_host, 2);
            // The returned path is relative to the application base directory.
            var path = await _host.Resolve<ExportManger>().ExportSql(campNo);
            Assert.Equal("Download/Sql/" + campNo + ".sql", path);
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
            Assert.Equal(new[] { "USE [We_AppDb_V2.2_Dev]", "GO" }, lines.Take(2));
            Assert.Single(lines, l => l.StartsWith("INSERT") && l.Contains("Train_Camps") && l.Contains("N'" + campNo + "'"));
            // Each of the camp's two groups gives one INSERT, numbered campNo_001 and campNo_002.
            Assert.Equal(2, lines.Count(l => l.StartsWith("INSERT") && l.Contains("Train_CampGroups") && l.Contains("N'" + campNo + "_00")));
            // The counts must fit one GO for the USE line plus one per INSERT, e.g. 3 INSERT lines
            // and 4 GO lines.
            Assert.Equal(lines.Count(l => l.StartsWith("INSERT")), lines.Count(l => l == "GO") - 1);

            var unknown = await Assert.ThrowsAsync<UserFriendlyException>(() => _host.Resolve<ExportManger>().ExportSql("none"));
            Assert.Equal("培训营不存在！", unknown.Message);
        }

        [Fact]
        public async Task Cached_Look_Ups_Read_The_Database()
        {
            var campNo = await Data.NewCamp(_host, 1);
            var cache = _host.Resolve<ICacheManager>();
            var camps = _host.Resolve<IRepository<CampInfo, string>>();
            await _host.Ok(Data.Post, "camp", "BehaviorTag", new { campNo, behaviorTagNos = "决策力,协调力" });
            // The first read lists the tags in the order they were posted.
            Assert.Equal(new[] { "决策力", "协调力" }, await Data.InUow(_host, () => cache.GetCampTags(campNo, camps)));
            await _host.Ok(Data.Post, "camp", "BehaviorTag", new { campNo, behaviorTagNos = "研判力" });
            // The second read returns only 研判力, so a change made through BehaviorTag is not hidden
            // by the earlier list.
            Assert.Equal(new[] { "研判力" }, await Data.InUow(_host, () => cache.GetCampTags(campNo, camps)));

            // A group that has not run has no running info and no score for round 1, so both
            // look-ups give null.
            Assert.Null(await Data.InUow(_host, () => cache.GetGroupRunningInfo(campNo + "_001", _host.Resolve<IRepository<CampGroupInfo, string>>())));
            Assert.Null(await Data.InUow(_host, () => cache.GetGroupRoundScore(campNo + "_001", 1, _host.Resolve<IRepository<GroupScoreInfo>>())));
        }

        [Fact]
        public async Task States()
        {
            var states = _host.Resolve<IStatesManager>();
            Assert.Equal("已审核", await states.GetDisplayValueAsync("Camp", "State", "2"));
            // Code 2 of the camp states has a display text; code 7 has none and gives null rather
            // than throwing.
            Assert.Null(await states.GetDisplayValueAsync("Camp", "State", "7"));
            // The codes given after the field are left out: camp states 1, 2, 3, 8 and 9 without 2
            // and 9 leave 1, 3 and 8.
            Assert.Equal(new[] { "1", "3", "8" }, (await states.GetStateListAsync("Camp", "State", "2", "9")).Select(s => s.CodeValue));
            // The predicate keeps three-character codes, so of the group states 1 to 4, 9 and 101
            // to 103, only the last three stay.
            Assert.Equal(new[] { "101", "102", "103" }, (await states.GetSelectListAsync("CampGroup", "State", a => a.CodeValue.Length == 3)).Select(s => s.Value));
            // The answer-type options come without a placeholder or selected mark, value 1 first.
            Assert.Equal("<option value=\"1\">正确</option><option value=\"2\">错误</option>", await states.GetSelectListStrsReversalAsync("PhoneAnswer", "Type", "1"));
        }
    }
}
