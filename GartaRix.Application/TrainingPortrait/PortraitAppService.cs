/*
 * Serves the group portrait and the drill report of a training camp, keeping derived results in
 * CampPortraitInfoCache under key prefixes. The prefixes are GP- for the portrait, GR- for the
 * report, GT- for the scenario-flow tree and RN_ for a running node merged with its package node.
 * GenerateGroupPortrait counts commands from the group logs, builds the flow tree, round scenes
 * and round scores, and stores them serialized on a GroupPortraitInfo row. GetGroupReportData
 * needs that row to exist and combines its remarks with the running info and score rows.
 * UpdateRemark writes one remark, refreshes the GP- entry and drops GR- so the next report is
 * rebuilt, while CleanPortrait drops GP-, GR- and GT- for every group of a camp.
 */
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using IwbZero.Auditing;
using IwbZero.ToolCommon.StringModel;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
using GartaRix.BaseSystem.Query;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp;
using GartaRix.TrainingPortrait.Dto;
using WeEngine.CommonDto;
using WeEngine.CommonDto.PortraitDto;
using WeEngine.CommonDto.ReportDto;
using WeEngine.Packages;
using IwbZero.ToolCommon.LogHelpers;

namespace GartaRix.TrainingPortrait
{
    [AbpAuthorize]
    [AuditLog("演练培训营画像")]
    public partial class PortraitAppService : IwbAppServiceBase, IPortraitAppService
    {
        /// <summary>
        /// Stores the injected repositories, query service and cache manager used by both parts of
        /// this partial class.
        /// </summary>
        public PortraitAppService(IRepository<CampInfo, string> campRepository, ICacheManager cacheManager,
            IRepository<CampGroupInfo, string> groupRepository, IRepository<GroupPortraitInfo> portraitRepository, IRepository<GroupLogInfo> glRepository, IRepository<GroupScoreInfo> gsRepository,
            QueryAppService queryApp)
        {
            CampRepository = campRepository;
            GroupRepository = groupRepository;
            PortraitRepository = portraitRepository;
            GlRepository = glRepository;
            GsRepository = gsRepository;
            QueryApp = queryApp;

            CacheManager = cacheManager;
        }

        /// <summary>
        /// Read from the WEDATACENTERIP setting on every access and passed through Ew("/") before
        /// being used as the data center address for package lookups.
        /// </summary>
        private string DataCenterUrl => SettingManager.GetSettingValue("WEDATACENTERIP").Ew("/");
        /// <summary>
        /// 培训营仓储
        /// </summary>
        protected IRepository<CampInfo, string> CampRepository { get; }
        /// <summary>
        /// 小组仓储
        /// </summary>
        protected IRepository<CampGroupInfo, string> GroupRepository { get; }
        /// <summary>
        /// 组织画像仓储
        /// </summary>
        protected IRepository<GroupPortraitInfo> PortraitRepository { get; }
        /// <summary>
        /// 小组投送日志仓储
        /// </summary>
        protected IRepository<GroupLogInfo> GlRepository { get; }
        /// <summary>
        /// 小组成绩仓储
        /// </summary>
        protected IRepository<GroupScoreInfo> GsRepository { get; }
        /// <summary>
        /// Supplies group role names and per-path scene details to the report and portrait
        /// builders.
        /// </summary>
        protected QueryAppService QueryApp { get; }

        /// <inheritdoc />
        public async Task UpdateRemark(UpdateRemarkDto input)
        {
            // The portrait row must already exist, because no row is created here. A group
            // therefore needs a generated portrait before it can take remarks.
            var entity = await PortraitRepository.GetAllIncluding(a => a.GroupInfo, a => a.GroupInfo.CampInfo).FirstOrDefaultAsync(a => a.GroupNo == input.GroupNo);
            if (entity == null)
            {
                CheckErrors("演练画像还未生成！");
                return;
            }
            // A Type outside the five handled values changes nothing, but the row is still saved
            // and the cache still refreshed.
            switch (input.Type)
            {
                case PortraitRemarkTypeDefinition.Scene:
                    entity.SceneRemark = input.Remark;
                    break;
                case PortraitRemarkTypeDefinition.SiGong:
                    entity.SiGongRemark = input.Remark;
                    break;
                case PortraitRemarkTypeDefinition.WuLi:
                    entity.WuLiRemark = input.Remark;
                    break;
                case PortraitRemarkTypeDefinition.Short:
                    entity.ShortRemark = input.Remark;
                    break;
                case PortraitRemarkTypeDefinition.ZhuanJia:
                    entity.ZhuanJiaRemark = input.Remark;
                    break;
            }

            await PortraitRepository.UpdateAsync(entity);
            await CurrentUnitOfWork.SaveChangesAsync();

            // GenerateGroupPortrait returns the cached GP- value when one is present, and that
            // value can predate this remark. The same remark is therefore copied onto the returned
            // DTO before it is written back.
            var reportDto = await GenerateGroupPortrait(input.GroupNo);
            if (reportDto != null)
            {
                switch (input.Type)
                {
                    case PortraitRemarkTypeDefinition.Scene:
                        reportDto.SceneRemark = input.Remark;
                        break;
                    case PortraitRemarkTypeDefinition.SiGong:
                        reportDto.SiGongRemark = input.Remark;
                        break;
                    case PortraitRemarkTypeDefinition.WuLi:
                        reportDto.WuLiRemark = input.Remark;
                        break;
                    case PortraitRemarkTypeDefinition.Short:
                        reportDto.ShortRemark = input.Remark;
                        break;
                    case PortraitRemarkTypeDefinition.ZhuanJia:
                        reportDto.ZhuanJiaRemark = input.Remark;
                        break;
                }
            }
            // GR- is removed rather than rebuilt because the report embeds remarks. The next
            // GetGroupReportData call builds it again from the saved row.
            await CacheManager.GetCache("CampPortraitInfoCache").SetAsync("GP-" + input.GroupNo, reportDto);
            await CacheManager.GetCache("CampPortraitInfoCache").RemoveAsync("GR-" + input.GroupNo);
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        /// <param name="no"></param>
        [AbpAuthorize("Pages.TrainMg.PortraitMg.Generate")]
        [AuditLog("重新生成画像")]
        public async Task CleanPortrait(string no)
        {
            // no is a camp number. Only cache entries are cleared: stored portrait rows and RN_
            // entries stay. The next GenerateGroupPortrait call recomputes and overwrites the
            // row's derived fields while keeping its remarks.
            var groups = await GroupRepository.GetAllListAsync(a => a.CampNo == no);
            foreach (var item in groups)
            {
                await CacheManager.GetCache("CampPortraitInfoCache").RemoveAsync("GP-" + item.Id);
                await CacheManager.GetCache("CampPortraitInfoCache").RemoveAsync("GR-" + item.Id);
                await CacheManager.GetCache("CampPortraitInfoCache").RemoveAsync("GT-" + item.Id);
            }
        }

        /// <inheritdoc />
        [AbpAuthorize("Pages.TrainMg.PortraitMg.Generate")]
        [AuditLog("生成画像")]
        public async Task<GroupPortraitDto> GenerateGroupPortrait(string no)
        {
            // no is the group Id. CampInfo is included before the group is handed to the cached
            // overload.
            var group = await GroupRepository.GetAllIncluding(a => a.CampInfo).FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                CheckErrors("未查询编号为【" + no + "】到分组！");
            }
            return await GenerateGroupPortrait(group);
        }

        /// <inheritdoc />
        [DisableAuditing]
        public async Task<GroupReportDto> GetGroupReportBase(string no)
        {
            // The projection runs inside the query. A missing group yields null and skips the role
            // lookup.
            var dto = await GroupRepository.GetAllIncluding(a => a.CampInfo).Where(a => a.Id == no).Select(a => new GroupReportDto
            {
                Id = a.Id,
                Name = a.Name,
                CampNo = a.CampNo,
                CampName = a.CampInfo.Name,
                PackageName = a.CampInfo.PackageName,
                StartDate = a.StartDate,
                EndDate = a.EngDate,
                TrainingMinute = a.TrainingMinute
            }).FirstOrDefaultAsync();
            if (dto != null)
            {
                // Role names are joined with commas, so two roles A and B give "A,B".
                dto.RoleNames = string.Join(",", await QueryApp.GetGroupRoleInfos(no));
            }
            return dto;
        }
        /// <inheritdoc />
        [DisableAuditing, AllowAnonymous, AbpAllowAnonymous]
        public async Task<GroupReportDto> GetGroupReportData(string no)
        {
            // Open to anonymous callers. Without a portrait row and its group, the method returns
            // null before touching the cache, so nothing is cached for such a group.
            var entity = await PortraitRepository.GetAllIncluding(a => a.GroupInfo, a => a.GroupInfo.CampInfo).FirstOrDefaultAsync(a => a.GroupNo == no);
            var group = entity?.GroupInfo;
            if (entity == null || group == null)
            {
                return null;
            }
            // On a GR- hit the cached report is returned as is. The factory below runs only on a
            // miss.
            return await CacheManager.GetCache("CampPortraitInfoCache").GetAsync("GR-" + no, async () =>
            {
                var dto = new GroupReportDto();
                // The stored running info is used here as parsed, without the package merge done
                // in GetFullRunningInfo.
                var runningInfo = group.RunningInfo?.Str2Obj<PackageDataNode>();
                dto.EvalQualitativeResult = runningInfo?.EvalQualitativeResult;

                #region 情景流数据

                // TrainingInfoFrom caches under GT-. Whichever of this method or
                // GenerateGroupPortrait builds the tree first fixes its contents until
                // CleanPortrait removes it.
                dto.ChartData = TrainingInfoFrom(runningInfo, no);
                #endregion

                var groupScores = await GsRepository.GetAllListAsync(a => a.GroupNo == no);

                #region 演练分数
                dto.Scenes = await ReportRoundSceneDtoFrom(runningInfo, no, groupScores);
                // The same score rows feed both the per-round scene tags and the score series.
                dto.ScoreData = await RoundScoreDtoFrom(groupScores);
                #endregion

                // The scene remark is not part of this list. The other four remarks come from the
                // saved portrait row.
                dto.ReportEvalStrings = new List<ReportEvalString>
                    {
                        new ReportEvalString(PortraitRemarkTypeDefinition.SiGong, entity.SiGongRemark),
                        new ReportEvalString(PortraitRemarkTypeDefinition.WuLi, entity.WuLiRemark),
                        new ReportEvalString(PortraitRemarkTypeDefinition.Short, entity.ShortRemark),
                        new ReportEvalString(PortraitRemarkTypeDefinition.ZhuanJia, entity.ZhuanJiaRemark),
                    };
                return dto;
            });
        }

        private async Task<GroupPortraitDto> GenerateGroupPortrait(CampGroupInfo group)
        {
            // The factory runs only when no GP- entry exists. It reuses the group's portrait row
            // when there is one, so remarks already saved survive a regeneration.
            return await CacheManager.GetCache("CampPortraitInfoCache").GetAsync("GP-" + group.Id, async () =>
            {
                try
                {
                    var entity = await PortraitRepository.GetAllIncluding(a => a.GroupInfo, a => a.GroupInfo.CampInfo).FirstOrDefaultAsync(a => a.GroupNo == group.Id);
                    if (entity == null)
                    {
                        entity = new GroupPortraitInfo { GroupNo = group.Id, CampNo = group.CampNo };
                    }

                    #region 演练命令次数
                    // Only scene-operation logs in the NotSend, Send or HasSendMatch states count
                    // as commands. For example, three such logs from roles A, A and B give
                    // CmdCount 3 and RoleCount 2.
                    var logs = await GlRepository.GetAllListAsync(a => a.GroupNo == group.Id && a.LogType == LogTypeDefinition.SceneOperation && (a.LogState == LogStateDefinition.NotSend || a.LogState == LogStateDefinition.Send || a.LogState == LogStateDefinition.HasSendMatch));
                    entity.CmdCount = logs.Count;
                    //获取所有的角色名称
                    entity.RoleCount = logs.GroupBy(a => a.RoleName).Count();
                    entity.RoleCmdInfos = RoundRoleCmdDtoFrom(logs).Obj2StringCamelCase();
                    #endregion

                    var runningNode = group.RunningInfo?.Str2Obj<PackageDataNode>();
                    // The running node is merged with its package node before use. Without a
                    // stored running info, every derived list is built empty.
                    var runningInfo = runningNode == null ? null : GetFullRunningInfo(runningNode);

                    #region 情景流数据
                    entity.TrainingInfos = TrainingInfoFrom(runningInfo, group.Id).Obj2StringCamelCase();
                    #endregion

                    #region 演练分数

                    var roundScenes = await RoundSceneDtoFrom(runningInfo, group.Id);
                    // SceneCount sums scenes over all rounds, counting only the scenes the query
                    // service could resolve.
                    entity.SceneCount = roundScenes.Sum(a => a.SceneInfos.Count);
                    entity.SceneInfos = roundScenes.Obj2StringCamelCase();

                    var scores = await GsRepository.GetAllListAsync(a => a.GroupNo == group.Id);
                    // The rows of every round are passed together, and RoundScoreDtoFrom sorts
                    // them by round.
                    var roundScore = await RoundScoreDtoFrom(scores);
                    entity.RoundScoreInfos = roundScore.ScoreInfos.Obj2StringCamelCase();
                    entity.SiGongInfos = roundScore.SiGongInfos.Obj2StringCamelCase();
                    entity.WuLiInfos = roundScore.WuLiInfos.Obj2StringCamelCase();
                    #endregion

                    // The row is saved before mapping, so the returned DTO and the stored row hold
                    // the same data.
                    await PortraitRepository.InsertOrUpdateAsync(entity);
                    await CurrentUnitOfWork.SaveChangesAsync();
                    return ObjectMapper.Map<GroupPortraitDto>(entity);
                }
                catch (System.Exception e)
                {
                    // The exception is printed and rethrown, so the caller still sees the failure.
                    System.Console.WriteLine(e);
                    throw;
                }
            });
        }

        private PackageDataNode GetFullRunningInfo(PackageDataNode runningNode)
        {
            // Keyed by the running node's Id. On a hit, the cached merged node is returned and the
            // passed node is ignored. On a miss, the package node from the data center is merged
            // into the passed node itself, which is then cached. If the package cannot be fetched,
            // the unmerged node is cached.
            return CacheManager.GetCache("CampPortraitInfoCache").Get("RN_" + runningNode.Id, () =>
            {
                var packageNode = CacheMangerEx.GetPackageDataNode(CacheManager, runningNode.PackageNo, DataCenterUrl);
                if (packageNode != null)
                {
                    runningNode.MergeNode(packageNode);
                }
                return runningNode;
            });
        }

        private List<RoundRoleCmdDto> RoundRoleCmdDtoFrom(List<GroupLogInfo> logs)
        {
            var scenes = new List<RoundRoleCmdDto>();

            // Groups logs by round in first-appearance order. Each round's logs are then split by
            // role.
            foreach (var item in logs.GroupBy(a => a.RoundIndex))
            {
                var roundIndex = item.Key;
                var scene = new RoundRoleCmdDto()
                {
                    RoundIndex = roundIndex,
                    RoleCmdInfos = RoleCmdDtoFrom(logs.Where(a => a.RoundIndex == roundIndex).ToList())
                };
                scenes.Add(scene);
            }
            return scenes;
        }

        private List<RoleCmdDto> RoleCmdDtoFrom(List<GroupLogInfo> logs)
        {
            var scenes = new List<RoleCmdDto>();
            // Each role entry lists that role's commands in log order, each as the log state and
            // the log message joined by '|'.
            foreach (var item in logs.GroupBy(a => a.RoleName))
            {
                var roleName = item.Key;
                var roleScene = logs.Where(a => a.RoleName == roleName).ToList();
                var node = new RoleCmdDto { RoleName = roleName, CmdInfo = new List<string>() };
                foreach (var commandLog in roleScene)
                {
                    node.CmdInfo.Add($"{commandLog.LogState}|{commandLog.LogMessage}");
                }
                scenes.Add(node);
            }
            return scenes;
        }

        /// <summary>
        /// Unlike the report variant, rounds come from RunRoundInfos and scenes are fetched by Path
        /// through the query service. Unresolved scenes are omitted.
        /// </summary>
        private async Task<List<RoundSceneDto>> RoundSceneDtoFrom(PackageDataNode runningInfo, string groupNo)
        {
            var rounds = new List<RoundSceneDto>();
            var roundInfos = runningInfo?.RunRoundInfos;
            if (roundInfos != null)
                foreach (var item in roundInfos)
                {
                    var roundScene = new RoundSceneDto { RoundIndex = item.RoundIndex, SceneInfos = new List<SceneDto>() };
                    if (item.RunSceneInfos != null)
                        foreach (var runSceneInfo in item.RunSceneInfos)
                        {
                            var sceneInfo = await QueryApp.GetGroupSceneInfo(groupNo, runSceneInfo.Path);
                            if (sceneInfo != null)
                                roundScene.SceneInfos.Add(sceneInfo);
                        }

                    rounds.Add(roundScene);
                }
            return rounds;
        }

        private async Task<RoundScoreDto> RoundScoreDtoFrom(List<GroupScoreInfo> scoreInfos)
        {
            //排序
            scoreInfos = scoreInfos.OrderBy(a => a.RoundIndex).ToList();
            // ScoreInfos gets one value per score row in round order. Each tag list gets one value
            // per row that carries that tag, so tag lists can be shorter than ScoreInfos and lose
            // alignment with rounds when a tag is missing.
            var roundScore = new RoundScoreDto { ScoreInfos = new List<decimal>(), SiGongInfos = new List<TagScoreDto>(), WuLiInfos = new List<TagScoreDto>() };
            // Tag entries are created up front from the setting, in setting order, so configured
            // tags appear even when they have no scores.
            var tags = (await SettingManager.GetSettingValueAsync("SIGONGWULITAG")).Split('|');//标签设置
            if (tags.Length < 2)
            {
                return null;
            }

            var siGongTags = tags[0].Split(',');
            var wuLiTags = tags[1].Split(',');

            //先添加标签评分项
            foreach (var tag in siGongTags)
            {
                roundScore.SiGongInfos.Add(new TagScoreDto { Name = tag, TagScoreInfos = new List<decimal>() });
            }

            foreach (var tag in wuLiTags)
            {
                roundScore.WuLiInfos.Add(new TagScoreDto { Name = tag, TagScoreInfos = new List<decimal>() });
            }

            //计算分数
            foreach (var gs in scoreInfos)
            {
                // A round's score is FinalTotalScore unless that is zero, in which case
                // SystemScore is used.
                roundScore.ScoreInfos.Add(gs.FinalTotalScore == 0 ? gs.SystemScore : gs.FinalTotalScore);
                foreach (var scoreInfo in gs.BehaviorTagScoreInfo.Str2Obj<List<TagScoreInfo>>())
                {
                    var sgModel = roundScore.SiGongInfos.FirstOrDefault(a => a.Name == scoreInfo.TagNo);
                    if (sgModel != null)
                    {
                        // Percent of the total, using CorrectionScore unless it is zero and
                        // SystemScore otherwise, capped at 100 and rounded to two places. For
                        // example, correction 0, system 7 and total 8 give 87.5. Correction 12
                        // with total 10 gives 100, and a total of 0 gives 0.
                        var sgScore = scoreInfo.TotalScore == 0 ? 0 : (scoreInfo.CorrectionScore == 0 ? scoreInfo.SystemScore : scoreInfo.CorrectionScore) * 100 / scoreInfo.TotalScore;
                        sgScore = Math.Round(sgScore > 100 ? 100 : sgScore, 2);
                        sgModel.TagScoreInfos.Add(sgScore);
                    }

                    // A tag configured in both lists receives the same value in each.
                    var wlModel = roundScore.WuLiInfos.FirstOrDefault(a => a.Name == scoreInfo.TagNo);
                    if (wlModel != null)
                    {
                        var wlScore = scoreInfo.TotalScore == 0 ? 0 : (scoreInfo.CorrectionScore == 0 ? scoreInfo.SystemScore : scoreInfo.CorrectionScore) * 100 / scoreInfo.TotalScore;
                        wlScore = Math.Round(wlScore > 100 ? 100 : wlScore, 2);
                        wlModel.TagScoreInfos.Add(wlScore);
                    }
                }
            }
            return roundScore;
        }

        /// <summary>
        /// 情景流层级数据生成
        /// </summary>
        /// <param name="runningInfo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        private List<TrainingRoundInfoDto> TrainingInfoFrom(PackageDataNode runningInfo, string groupNo)
        {
            // Cached under GT- per group, so runningInfo is read only on a miss. Each round yields
            // one global flow whose children are the flows of the round's blocks, and its FC flows
            // are added to the round separately.
            return CacheManager.GetCache("CampPortraitInfoCache").Get("GT-" + groupNo, () =>
             {
                 var roundInfos = new List<TrainingRoundInfoDto>();
                 var runRoundInfos = runningInfo?.RunRoundInfos;
                 if (runRoundInfos != null)
                     foreach (var item in runRoundInfos)
                     {
                         var roundInfo = new TrainingRoundInfoDto(item.RoundIndex);
                         // The round label embeds RoundIndex, and each flow below is labelled with
                         // its Name.
                         var globalFlow = new TrainingInfoDto($"第{item.RoundIndex}轮", item.Id, item.IsStart);
                         foreach (var block in item.Children)
                         {
                             foreach (var flow in block.Children)
                             {
                                 var flowInfo = new TrainingInfoDto($"情景流[{flow.Name}]", flow.Id, flow.IsStart);
                                 flowInfo.Children.AddRange(TrainingInfoNodeFrom(flow.Children) ?? new List<TrainingInfoDto>());
                                 globalFlow.Children.Add(flowInfo);
                             }
                         }
                         // Each run flow is flattened to the started scenes along its started
                         // branches.
                         foreach (var fcFlow in item.RunFlowInfos)
                         {
                             var fcFlowInfo = FcFlowInfoFrom(fcFlow.Children, new FcFlowInfoDto(fcFlow.Name));
                             roundInfo.AddFcFlowInfo(fcFlowInfo);
                         }
                         roundInfo.Infos.Add(globalFlow);
                         roundInfos.Add(roundInfo);
                     }
                 return roundInfos;
             });
        }

        /// <summary>
        /// 情景流Dto
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private List<TrainingInfoDto> TrainingInfoNodeFrom(List<FlowNodeDataNode> nodes, int i = 0)
        {
            // i is the depth, so top-level nodes are numbered 1, their children 2, and so on.
            // Siblings share the same number.
            i++;
            var flowInfos = new List<TrainingInfoDto>();
            if (nodes != null && nodes.Any())
            {
                foreach (var item in nodes)
                {
                    // A node's label lists all of its scene names joined by commas.
                    var sceneNames = string.Join(",", item.SceneNodes.Select(a => a.Name).ToArray());
                    var flowInfo = new TrainingInfoDto($"情景{i}:{sceneNames}", item.Id, item.IsStart);
                    if (item.Children != null && item.Children.Any())
                    {
                        flowInfo.Children.AddRange(TrainingInfoNodeFrom(item.Children, i));
                    }
                    flowInfos.Add(flowInfo);
                }
            }
            return flowInfos;
        }

        private FcFlowInfoDto FcFlowInfoFrom(List<FlowNodeDataNode> infos, FcFlowInfoDto fcFlow)
        {
            // Unstarted nodes and their whole subtrees are skipped. Started scenes are appended
            // depth first into the single fcFlow passed down, so a node's scenes come before those
            // of its children.
            infos = infos.Where(a => a.IsStart).ToList();
            foreach (var item in infos)
            {
                foreach (var scene in item.SceneNodes.Where(a => a.IsStart).ToList())
                {
                    fcFlow.FlowInfos.Add(new PointDto(scene.Name));
                }
                if (item.Children != null && item.Children.Any())
                    fcFlow = FcFlowInfoFrom(item.Children, fcFlow);
            }
            return fcFlow;
        }
    }
}
