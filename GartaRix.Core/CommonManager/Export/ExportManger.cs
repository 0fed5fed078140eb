/*
 * Builds a SQL Server script that recreates one training camp and the records tied to it, then
 * writes the script to a file under the configured download folder. ExportSql stores the camp
 * number and a fresh StringBuilder in two private fields. BuildSql then calls one private method
 * per table in a fixed order; each method queries its repository by that camp number and appends
 * one INSERT statement plus a GO line per row. Text values pass through EscapeSql, nullable ids
 * and times become the literal NULL, and dates are written as a CAST of a yyyy-MM-dd HH:mm:ss
 * string. If the camp record is missing, the first step throws a user-facing exception and no file
 * is written.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.UI;
using GartaRix.BaseInfo;
using GartaRix.BasicInfo;
using GartaRix.TrainingCamp;

namespace GartaRix.CommonManager.Export
{
    /// <summary>
    /// Domain service that reads camp data through the injected repositories and turns each row
    /// into literal INSERT text, with no parameters or database connection of its own for the
    /// output.
    /// </summary>
    public class ExportManger : DomainService
    {
        /// <summary>
        /// Only stores the injected repositories and setting manager; no query runs until ExportSql
        /// is called.
        /// </summary>
        public ExportManger(IRepository<CampInfo, string> campRepository,
            IRepository<CampGroupInfo, string> groupRepository,
            IRepository<GroupScoreInfo> gsRepository,
            IRepository<GroupLogInfo> glRepository,
            IRepository<TrainingGroupRelateRoleInfo> grrRepository,
            IRepository<GroupRoleInfo> groupRoleRepository,
            IRepository<CampSceneMapInfo> sceneMapRepository,
            IRepository<GroupPortraitInfo> gpMapRepository,
            IRepository<SysAttachFile> attachRepository,
            IRepository<CampRelateGroupRoleInfo> crgrRepository,
            ISettingManager settingManager)
        {
            CampRepository = campRepository;
            GroupRepository = groupRepository;
            GsRepository = gsRepository;
            GlRepository = glRepository;
            GrrRepository = grrRepository;
            GroupRoleRepository = groupRoleRepository;
            SceneMapRepository = sceneMapRepository;
            GpMapRepository = gpMapRepository;
            AttachRepository = attachRepository;
            CrgrRepository = crgrRepository;
            SettingManager = settingManager;
        }

        protected IRepository<CampInfo, string> CampRepository { get; }
        protected IRepository<CampGroupInfo, string> GroupRepository { get; }
        protected IRepository<GroupScoreInfo> GsRepository { get; }
        protected IRepository<GroupLogInfo> GlRepository { get; }
        protected IRepository<TrainingGroupRelateRoleInfo> GrrRepository { get; }
        protected IRepository<GroupRoleInfo> GroupRoleRepository { get; }
        protected IRepository<CampSceneMapInfo> SceneMapRepository { get; }
        protected IRepository<GroupPortraitInfo> GpMapRepository { get; }
        protected IRepository<SysAttachFile> AttachRepository { get; }
        protected IRepository<CampRelateGroupRoleInfo> CrgrRepository { get; }

        /// <summary>
        /// Script text being assembled. ExportSql replaces it on every call, and every table method
        /// appends to it, so the methods must run after that reset and within the same call.
        /// </summary>
        private StringBuilder SB;


        /// <summary>
        /// Camp number that every table method filters on. It is read from this field rather than
        /// passed as a parameter, so ExportSql must set it before BuildSql runs.
        /// </summary>
        private string No;


        /// <summary>
        /// Returns the path relative to the application base directory, not the full disk path. For
        /// example, a setting value "Download" and camp "C01" write BaseDirectory +
        /// "/Download/Sql/C01.sql" and return "Download/Sql/C01.sql".
        /// </summary>
        public async Task<string> ExportSql(string campNo)
        {
            // Both fields are reset here, before any query, so output from an earlier export on
            // this instance does not leak into this script.
            SB = new StringBuilder("");
            No = campNo;
            var sql = await BuildSql();
            // The SYSTEMDOWNLOADPATH setting is read as a path relative to the application folder,
            // and "/Sql" is appended to keep exported scripts in their own subfolder.
            var basePath = SettingManager.GetSettingValue("SYSTEMDOWNLOADPATH") + "/Sql";
            var fullPath = System.AppDomain.CurrentDomain.BaseDirectory + "/" + basePath;
            // Creating the folder on demand lets the first export succeed on a fresh install;
            // CreateDirectory also creates any missing parent folders.
            if (!System.IO.Directory.Exists(fullPath)) System.IO.Directory.CreateDirectory(fullPath);
            // WriteAllText overwrites any earlier export of the same camp number, so each camp has
            // at most one script file in this folder.
            System.IO.File.WriteAllText(fullPath + "/" + No + ".sql", sql);
            return basePath + "/" + No + ".sql";
        }
        /// <summary>
        /// 根据传参查询数据并生成SQL脚本
        /// </summary>
        /// <returns></returns>
        private async Task<string> BuildSql()
        {
            // The script selects a fixed database name before any inserts. GO ends each batch, so
            // SQL Server tools run every statement that follows as its own batch.
            SB.AppendLine("USE [We_AppDb_V2.2_Dev]");
            SB.AppendLine("GO");
            // CampAndGroup must come first: it throws when the camp does not exist, which stops
            // the export before anything else is appended. Attach later reads the camp again and
            // relies on that earlier check.
            await CampAndGroup();
            await Role();
            await Score();
            await Log();
            await Scene();
            await Portrait();
            await Attach();
            return SB.ToString();
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside N'...'; for example it's becomes
        /// it''s. Null yields an empty string, so quoted columns receive N'' rather than NULL.
        /// Values that are not strings are converted with ToString first.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value?.ToString().Replace("'", "''") ?? "";
        }

        private async Task CampAndGroup()
        {
            // Looks up the camp by primary key. Every later query filters by the same number, so a
            // missing camp is rejected here.
            var camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == No);
            if (camp == null) throw new UserFriendlyException("培训营不存在！");
            // Booleans are written as 1 or 0, and numbers and enum values are inserted unquoted.
            // The three plan and start/end dates are non-null here and are formatted through the
            // {10:...} style placeholders, while nullable audit fields become NULL or a CAST
            // expression.
            SB.AppendLine(string.Format("INSERT [dbo].[Train_Camps] ([Id], [Name], [PackageNo], [PackageName], [EngineModelType], [CampState], [AssessAuto], [RoundScore], [Variable], [ScoreRule], [PlanDate], [StartDate], [EngDate], [TrainingMinute], [Description], [EvalBehaviorTags], [Remark], [IsDeleted], [DeleterUserId], [DeletionTime], [LastModificationTime], [LastModifierUserId], [CreationTime], [CreatorUserId], [AssessRoleNames], [Address], [MaxRoundMinute]) VALUES (N'{0}', N'{1}', N'{2}', N'{3}', {4},{5}, {6}, CAST({7} AS Decimal(18, 2)), N'{8}', N'{9}', CAST(N'{10:yyyy-MM-dd HH:mm:ss}' AS DateTime), CAST(N'{11:yyyy-MM-dd HH:mm:ss}' AS DateTime), CAST(N'{12:yyyy-MM-dd HH:mm:ss}' AS DateTime), CAST({13} AS Decimal(18, 2)),N'{14}',N'{15}',N'{16}', {17}, {18},{19}, {20},{21}, {22},{23},N'{24}',N'{25}', CAST({26} AS Decimal(18, 2)))",
                EscapeSql(camp.Id),
                EscapeSql(camp.Name),
                EscapeSql(camp.PackageNo),
                EscapeSql(camp.PackageName),
                camp.EngineModelType,
                camp.CampState,
                camp.AssessAuto ? "1" : "0",
                camp.RoundScore,
                EscapeSql(camp.Variable),
                EscapeSql(camp.ScoreRule),
                camp.PlanDate,
                camp.StartDate,
                camp.EngDate,
                camp.TrainingMinute,
                EscapeSql(camp.Description),
                EscapeSql(camp.EvalBehaviorTags),
                EscapeSql(camp.Remark),
                camp.IsDeleted ? "1" : "0",
                camp.DeleterUserId == null ? "NULL" : camp.DeleterUserId.ToString(),
                camp.DeletionTime == null ? "NULL" : $"CAST(N'{camp.DeletionTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                camp.LastModificationTime == null ? "NULL" : $"CAST(N'{camp.LastModificationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                camp.LastModifierUserId == null ? "NULL" : camp.LastModifierUserId.ToString(),
                $"CAST(N'{camp.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                camp.CreatorUserId == null ? "NULL" : camp.CreatorUserId.ToString(),
                EscapeSql(camp.AssessRoleNames),
                EscapeSql(camp.Address),
                camp.MaxRoundMinute
            ));
            // Each INSERT is followed by its own GO, so a failing row does not stop the rows after
            // it when the script is run.
            SB.AppendLine("GO");
            // Groups are matched on their CampNo column; a camp with no groups simply adds no
            // group statements.
            var groups = await GroupRepository.GetAllListAsync(a => a.CampNo == No);
            foreach (var group in groups)
            {
                // Unlike the camp row, StartDate and EngDate are nullable here, so each one
                // becomes either NULL or a CAST expression.
                SB.AppendLine(string.Format("INSERT [dbo].[Train_CampGroups] ([Id], [Name], [CampNo], [CampGroupState], [StartDate], [EngDate], [TrainingMinute], [IsDeleted], [DeleterUserId], [DeletionTime], [LastModificationTime], [LastModifierUserId], [CreationTime], [CreatorUserId], [RunningInfo], [RoundIndex]) VALUES (N'{0}', N'{1}', N'{2}', {3}, {4},  {5}, CAST({6} AS Decimal(18, 2)), {7}, {8},{9}, {10},{11}, {12},{13}, N'{14}', {15})",
                    EscapeSql(group.Id),
                    EscapeSql(group.Name),
                    EscapeSql(group.CampNo),
                    group.CampGroupState,
                    group.StartDate == null ? "NULL" : $"CAST(N'{group.StartDate:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                    group.EngDate == null ? "NULL" : $"CAST(N'{group.EngDate:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                    group.TrainingMinute,
                    group.IsDeleted ? "1" : "0",
                    group.DeleterUserId == null ? "NULL" : group.DeleterUserId.ToString(),
                    group.DeletionTime == null ? "NULL" : $"CAST(N'{group.DeletionTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                    group.LastModificationTime == null ? "NULL" : $"CAST(N'{group.LastModificationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                    group.LastModifierUserId == null ? "NULL" : group.LastModifierUserId.ToString(),
                    $"CAST(N'{group.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)",
                    group.CreatorUserId == null ? "NULL" : group.CreatorUserId.ToString(),
                    EscapeSql(group.RunningInfo),
                    group.RoundIndex
                ));
                SB.AppendLine("GO");
            }

        }

        private async Task Role()
        {
            // Role-group links for the camp come first, then the per-group role rows below.
            var crgrs = await CrgrRepository.GetAllListAsync(a => a.CampNo == No);
            foreach (var crgr in crgrs)
            {
                SB.AppendLine("INSERT [dbo].[Train_CampRoleGroups] ([RoleGroupNo], [CampNo], [CreationTime], [CreatorUserId]) VALUES (N'"
                                          + EscapeSql(crgr.RoleGroupNo) + "', N'"
                                          + EscapeSql(crgr.CampNo) + "', "
                                          + $"CAST(N'{crgr.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ", "
                                          + (crgr.CreatorUserId == null ? "NULL" : crgr.CreatorUserId.ToString())
                                          + ")");
                SB.AppendLine("GO");
            }
            // Group role rows have no camp column and are matched by a GroupNo prefix. For
            // example, camp "C1" matches "C1-01" and also any group number starting with "C10".
            var grrs = await GroupRoleRepository.GetAllListAsync(a => a.GroupNo.StartsWith(No));
            foreach (var grr in grrs)
            {
                SB.AppendLine("INSERT [dbo].[Train_CampGroupRoles] ([GroupNo], [RoleNames], [CreationTime], [CreatorUserId], [RoleGroupNos], [CustomRoles]) VALUES (N'"
                                         + EscapeSql(grr.GroupNo) + "', N'"
                                         + EscapeSql(grr.RoleNames) + "', "
                                         + $"CAST(N'{grr.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ", "
                                         + (grr.CreatorUserId == null ? "NULL" : grr.CreatorUserId.ToString())
                                         + ", N'"
                                         + EscapeSql(grr.RoleGroupNos) + "', N'"
                                         + EscapeSql(grr.CustomRoles) + "')");
                SB.AppendLine("GO");
            }
        }

        private async Task Score()
        {
            //成绩
            var gss = await GsRepository.GetAllListAsync(a => a.CampNo == No);
            // Writes one row per group score; every score column is cast to Decimal(18, 2) from
            // the value's default string form.
            foreach (var gs in gss)
            {
                SB.AppendLine(
                    "INSERT [dbo].[Train_CampGroupScores] ([CampNo], [GroupNo], [RoundIndex], [SystemScore], [CorrectionScore], [SpecialistScore], [ReferenceScore], [FinalTotalScore], [BehaviorTagScoreInfo], [CreationTime], [CreatorUserId], [AudienceScore], [PhoneScore]) VALUES (N'"
                    + EscapeSql(gs.CampNo) + "', N'" +
                    EscapeSql(gs.GroupNo) + "', " +
                    gs.RoundIndex + ", CAST("
                    + gs.SystemScore + " AS Decimal(18, 2)), CAST("
                    + gs.CorrectionScore + " AS Decimal(18, 2)), CAST("
                    + gs.SpecialistScore + " AS Decimal(18, 2)), CAST("
                    + gs.ReferenceScore + " AS Decimal(18, 2)), CAST("
                    + gs.FinalTotalScore + " AS Decimal(18, 2)), N'"
                    + EscapeSql(gs.BehaviorTagScoreInfo) + "', " +
                    $"CAST(N'{gs.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ", "
                    + (gs.CreatorUserId == null ? "NULL" : gs.CreatorUserId.ToString())
                    + ", CAST(" + gs.AudienceScore + " AS Decimal(18, 2)), CAST("
                    + gs.PhoneScore + " AS Decimal(18, 2)))");
                SB.AppendLine("GO");
            }
        }

        private async Task Log()
        {
            //日志
            var logs = await GlRepository.GetAllListAsync(a => a.CampNo == No);
            foreach (var log in logs)
            {
                // GroupNo is the only text column here written as NULL when missing; the other
                // text columns become N''. LogMessage is quoted with Replace directly, and a null
                // value concatenates as an empty string, which gives the same result as EscapeSql.
                SB.AppendLine(
                    "INSERT [dbo].[Train_CampGroupLogs] ([CampNo], [GroupNo], [RoundIndex], [LogType], [LogCommand], [LogMessage], [RoleNo], [RoleName], [LogState], [LogScore], [ParentNo], [CreationTime], [CreatorUserId], [ExtendInfo1], [ExtendInfo2], [ExtendInfo3], [ExtendInfo4], [Remark]) VALUES ( N'"
                    + EscapeSql(log.CampNo) + "', "+ (log.GroupNo == null ? "NULL": "N'" + EscapeSql(log.GroupNo) + "'") + ",  "
                    + log.RoundIndex + ",  "
                    + log.LogType + ", N'"
                    + EscapeSql(log.LogCommand) + "', N'"
                    + log.LogMessage?.Replace("'", "''")+ "',  N'"
                    + EscapeSql(log.RoleNo) + "', N'"
                    + EscapeSql(log.RoleName) + "',  "
                    + log.LogState + ", CAST( "
                    + log.LogScore + " AS Decimal(18, 2)), N'"
                    + EscapeSql(log.ParentNo) + "', "
                    + $"CAST(N'{log.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ",  "
                    + (log.CreatorUserId == null ? "NULL" : log.CreatorUserId.ToString())
                    + ", N'" 
                    + EscapeSql(log.ExtendInfo1) + "', N'" 
                    + EscapeSql(log.ExtendInfo2) + "', N'" 
                    + EscapeSql(log.ExtendInfo3) + "', N'" 
                    + EscapeSql(log.ExtendInfo4) + "', N'" 
                    + EscapeSql(log.Remark) + "')"
                    );
                SB.AppendLine("GO");
            }
        }

        private async Task Scene()
        {
            // Scene mappings are matched on CampNo, like scores and logs.
            var scenes = await SceneMapRepository.GetAllListAsync(a => a.CampNo == No);
            foreach (var scene in scenes)
            {
                SB.AppendLine("INSERT [dbo].[Train_CampSceneMaps] ([SceneNo], [SceneName], [AttachNos], [CampNo], [CreationTime], [CreatorUserId], [PhoneQuestionNo]) VALUES (N'"
                               + EscapeSql(scene.SceneNo) + "', N'"
                               + EscapeSql(scene.SceneName) + "', N'"
                               + EscapeSql(scene.AttachNos) + "', N'"
                               + EscapeSql(scene.CampNo) + "', "
                               + $"CAST(N'{scene.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ",  "
                               + (scene.CreatorUserId == null ? "NULL" : scene.CreatorUserId.ToString())
                               + ", N'"
                               + EscapeSql(scene.PhoneQuestionNo) + "')"
                    );
                SB.AppendLine("GO");
            }

        }

        private async Task Portrait()
        {

            var portraits = await GpMapRepository.GetAllListAsync(a => a.CampNo == No);
            foreach (var portrait in portraits)
            {
                // TrainingInfos and RoleCmdInfos use Replace directly; a null value concatenates
                // as empty, matching EscapeSql. The nullable modification fields become NULL, and
                // CreationTime is always written as a CAST.
                SB.AppendLine("INSERT [dbo].[Train_CampGroupPortraits] ([CampNo], [GroupNo], [SceneCount], [RoleCount], [CmdCount], [SceneRemark], [SiGongRemark], [WuLiRemark], [ShortRemark], [SceneInfos], [TrainingInfos], [RoleCmdInfos], [RoundScoreInfos], [SiGongInfos], [WuLiInfos], [LastModificationTime], [LastModifierUserId], [CreationTime], [CreatorUserId], [ZhuanJiaRemark]) VALUES (N'"
                    + EscapeSql(portrait.CampNo) + "', N'" +
                                               EscapeSql(portrait.GroupNo) + "', " +
                                               portrait.SceneCount + ", " +
                                               portrait.RoleCount + ", " +
                                               portrait.CmdCount + ", N'" +
                                               EscapeSql(portrait.SceneRemark) + "', N'" +
                                               EscapeSql(portrait.SiGongRemark) + "', N'" +
                                               EscapeSql(portrait.WuLiRemark) + "', N'" +
                                               EscapeSql(portrait.ShortRemark) + "', N'" +
                                               EscapeSql(portrait.SceneInfos) + "',N'" +
                                               portrait.TrainingInfos?.Replace("'", "''") + "',N'" +
                                               portrait.RoleCmdInfos?.Replace("'", "''") + "',N'" +
                                               EscapeSql(portrait.RoundScoreInfos) + "',N'" +
                                               EscapeSql(portrait.SiGongInfos) + "',N'" +
                                               EscapeSql(portrait.WuLiInfos) + "'," +
                                               (portrait.LastModificationTime == null ? "NULL" : $"CAST(N'{portrait.LastModificationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)") + "," +
                                               (portrait.LastModifierUserId == null ? "NULL" : portrait.LastModifierUserId.ToString()) + ", " +
                                               $"CAST(N'{portrait.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + "," +
                                               (portrait.CreatorUserId == null ? "NULL" : portrait.CreatorUserId.ToString()) + ",N'" +
                                               EscapeSql(portrait.ZhuanJiaRemark) + "')"
                    );
                SB.AppendLine("GO");
            }


        }

        private async Task Attach()
        {
            // Reads the camp again, because only the number is kept between steps; the earlier
            // CampAndGroup call has already thrown if it is missing.
            var camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == No);
            var packageNo = camp.PackageNo;
            // A camp without a package number has no package attachments, so no attachment
            // statements are written.
            if (string.IsNullOrEmpty(packageNo)) return;
            // Attachments are linked by the fixed table and column labels plus a SourceKey that
            // starts with the package number, so keys that only extend the package number also
            // match.
            var attachFiles = await AttachRepository.GetAllListAsync(a =>
                a.TableName == "Train" && a.ColumnName == "CampPackage" && a.SourceKey.StartsWith(packageNo));
            foreach (var attachFile in attachFiles)
            {
                // Unlike the tables above, attachment rows carry TenantId and soft-delete fields;
                // each nullable value becomes NULL, and IsDeleted becomes 1 or 0.
                SB.AppendLine("INSERT [dbo].[Sys_AttachFiles] ([AttachNo], [TableName], [ColumnName], [SourceKey], [FileTitle], [FileName], [FilePath], [FileType], [FileExt], [Description], [TenantId], [IsDeleted], [DeleterUserId], [DeletionTime], [LastModificationTime], [LastModifierUserId], [CreationTime], [CreatorUserId]) VALUES ( N'"
                              + EscapeSql(attachFile.AttachNo) + "', N'"
                              + EscapeSql(attachFile.TableName) + "', N'"
                              + EscapeSql(attachFile.ColumnName) + "', N'"
                              + EscapeSql(attachFile.SourceKey) + "', N'"
                              + EscapeSql(attachFile.FileTitle) + "', N'"
                              + EscapeSql(attachFile.FileName) + "', N'"
                              + EscapeSql(attachFile.FilePath) + "', N'"
                              + EscapeSql(attachFile.FileType) + "', N'"
                              + EscapeSql(attachFile.FileExt) + "', N'"
                              + EscapeSql(attachFile.Description) + "', "
                              + (attachFile.TenantId == null ? "NULL" : attachFile.TenantId.ToString()) + ", "
                              + (attachFile.IsDeleted ? "1" : "0") + ", "
                              + (attachFile.DeleterUserId == null ? "NULL" : attachFile.DeleterUserId.ToString()) + ", "
                              + (attachFile.DeletionTime == null ? "NULL" : $"CAST(N'{attachFile.DeletionTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)") + ", "
                              + (attachFile.LastModificationTime == null ? "NULL" : $"CAST(N'{attachFile.LastModificationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)") + ","
                              + (attachFile.LastModifierUserId == null ? "NULL" : attachFile.LastModifierUserId.ToString()) + ", "
                              + $"CAST(N'{attachFile.CreationTime:yyyy-MM-dd HH:mm:ss}' AS DateTime)" + ","
                              + (attachFile.CreatorUserId == null ? "NULL" : attachFile.CreatorUserId.ToString())
                              + ")"
                       );
                SB.AppendLine("GO");
            }
        }

    }
}
