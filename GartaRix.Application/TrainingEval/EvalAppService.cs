/*
 * Drives training camps and their groups through their run lifecycle and records evaluation data
 * for them. Control commands such as start, restart, next round, next flow node, word matching and
 * score correction are sent as JSON POSTs to an engine whose base address comes from the
 * WEENGINEIP setting. A response body containing "success":false counts as failure. Each step
 * writes GroupLogInfo rows through WriteLog and pushes updates to browser clients through a
 * SignalR hub context, addressed by camp or group number. Lifecycle commands accept the group
 * number "none" to act on every group of the camp.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Linq.Extensions;
using AutoMapper;
using IwbZero.Auditing;
using IwbZero.ToolCommon.StringModel;
using Microsoft.AspNet.SignalR;
using GartaRix.BasicInfo;
using GartaRix.CommonManager.MqttClient;
using GartaRix.Configuration;
using GartaRix.Configuration.Cache;
using GartaRix.Hubs;
using GartaRix.TrainingCamp;
using GartaRix.TrainingEval.Dto;
using WeEngine.CommonDto;
using WeEngine.Packages;

namespace GartaRix.TrainingEval
{
    /// <summary>
    /// 培训营评估服务
    /// </summary>
    [AbpAuthorize]
    [AuditLog("演练培训营评估")]
    public class EvalAppService : IwbAppServiceBase, IEvalAppService
    {
        /// <summary>
        /// Provides ClientId, which is sent as TargetClientId in the start and restart packages so
        /// the engine knows which client to target.
        /// </summary>
        protected GartaRixMsgClientManager MsgClientManager { get; }

        protected IRepository<CampInfo, string> CampRepository { get; }
        protected IRepository<CampGroupInfo, string> GroupRepository { get; }
        /// <summary>
        /// Holds GroupScoreInfo rows; every single-row lookup in this class matches on GroupNo plus
        /// RoundIndex, so there is one row per group and round.
        /// </summary>
        protected IRepository<GroupScoreInfo> GsRepository { get; }
        /// <summary>
        /// GroupLogInfo rows serve both as the system/manual log and as the record of scene
        /// handling; LogType and LogState decide which of the query methods below return them.
        /// </summary>
        protected IRepository<GroupLogInfo> GlRepository { get; }
        protected IRepository<TrainingGroupRelateRoleInfo> GrrRepository { get; }
        protected IRepository<GroupRoleInfo> GroupRoleRepository { get; }
        protected IRepository<CampSceneMapInfo> SceneMapRepository { get; }
        protected IRepository<BaseInfo.SysAttachFile> AttachRepository { get; }
        protected IRepository<PhoneQuestionInfo, string> QuestionRepository { get; }
        protected IRepository<PhoneAnswerInfo> AnswerRepository { get; }
        public EvalAppService(IRepository<CampInfo, string> campRepository,
            IRepository<CampGroupInfo, string> groupRepository,
            IRepository<GroupScoreInfo> gsRepository,
            IRepository<GroupLogInfo> glRepository,
            Abp.Runtime.Caching.ICacheManager cacheManager,
            IRepository<TrainingGroupRelateRoleInfo> grrRepository,
            IRepository<GroupRoleInfo> groupRoleRepository,
            IRepository<CampSceneMapInfo> sceneMapRepository,
            IRepository<BaseInfo.SysAttachFile> attachRepository,
            GartaRixMsgClientManager msgClientManager,
            IRepository<PhoneQuestionInfo, string> questionRepository,
            IRepository<PhoneAnswerInfo> answerRepository) : base(null)
        {
            this.CampRepository = campRepository;
            this.GroupRepository = groupRepository;
            this.GsRepository = gsRepository;
            this.GlRepository = glRepository;
            this.GrrRepository = grrRepository;
            this.GroupRoleRepository = groupRoleRepository;
            this.SceneMapRepository = sceneMapRepository;
            this.AttachRepository = attachRepository;
            this.MsgClientManager = msgClientManager;
            this.QuestionRepository = questionRepository;
            this.AnswerRepository = answerRepository;

            // CacheManager is read by the CacheMangerEx helpers and by SaveGroupScore and
            // CreateGroupRole, so it must be set here before any of them run.
            this.CacheManager = cacheManager;
            // The hub context comes from the global SignalR connection manager, which lets this
            // service push to browser groups without being a hub itself.
            IwbHubContext = GlobalHost.ConnectionManager.GetHubContext<IwbHub>();
        }

        /// <summary>
        /// Read from the WEENGINEIP setting on each access; endpoint paths such as
        /// "api/services/Engine/Run/Start" are appended directly to it.
        /// </summary>
        private string EngineApiUrl => SettingManager.GetSettingValue("WEENGINEIP").Ew("/");

        #region 运行指令

        /// <summary>
        /// Used for every push in this class; the SignalR group name is either a camp number or a
        /// group number, depending on the caller.
        /// </summary>
        protected Microsoft.AspNet.SignalR.IHubContext IwbHubContext { get; }

        /// <summary>
        /// Instance flag that limits Post to one restart-and-retry; it is set only around the
        /// nested retry call and cleared on both exits.
        /// </summary>
        private bool HasReStart { get; set; } = false;

        /// <summary>
        /// 通知筑基启动演练包
        /// </summary>
        /// <param name="no"></param>
        [AbpAllowAnonymous]
        public bool StartFeedback(string no)
        {
            // Anonymous entry point that hands the number to the static StartPushScene and returns
            // its boolean result unchanged.
            return GartaRixMsgClientManager.StartPushScene(no);
        }

        /// <summary>
        /// 启动演练
        /// </summary>
        /// <param name="campNo">培训营编号</param>
        /// <param name="groupNo">分组编号</param>
        /// <returns></returns>
        [AuditLog("启动培训营")]
        public async Task StartCamp(string campNo, string groupNo)
        {
            // groupNos collects every group placed in the single start package sent to the engine.
            // group ends up holding the last selected group and is only used to decide whether the
            // step update at the end is sent.
            var groupNos = new List<string>();
            CampGroupInfo group = null;
            CampInfo camp;
            // With "none", the camp is loaded directly and must not already be running; its groups
            // are then taken in Id order.
            if (groupNo == "none")
            {
                camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
                if (camp != null && camp.CampState == CampStateDefinition.Run)
                {
                    CheckErrors("培训营已运行，不能操作！");
                }
                var groups = await GroupRepository.GetAll().Where(a => a.CampNo == campNo).OrderBy(a => a.Id)
                     .ToListAsync();
                foreach (var item in groups)
                {
                    // Groups whose state lies in the numeric range from Run up to (but excluding)
                    // Ready are skipped, so they are neither logged nor put in the package.
                    if (item.CampGroupState >= CampGroupStateDefinition.Run && item.CampGroupState < CampGroupStateDefinition.Ready)
                    {
                        continue;
                    }

                    group = item;
                    groupNos.Add(item.Id);
                    // Push for each selected group is stopped before the engine is told to start
                    // it.
                    GartaRixMsgClientManager.StopPushScene(item.Id);
                    await WriteLog(item.CampNo, item.Id, item.RoundIndex, "开始演练");
                }
            }
            else
            {
                // isStart lets a group that is not yet running pass CheckGroup, which would
                // otherwise require Run; an already running group is rejected just below.
                group = await CheckGroup(groupNo, null, true);
                if (group.CampGroupState == CampGroupStateDefinition.Run)
                {
                    CheckErrors($"培训营[{group.Name}]已运行，不能操作！");
                }
                await WriteLog(group.CampNo, groupNo, group.RoundIndex, "开始演练");
                groupNos.Add(groupNo);
                camp = group.CampInfo;
            }

            // Reached when the camp lookup found nothing; the return keeps the null camp from
            // being dereferenced if CheckErrors returns.
            if (camp == null)
            {
                CheckErrors($"未查询编号为【{campNo}】到培训营！");
                return;
            }

            if (camp.CampState == CampStateDefinition.New)
            {
                CheckErrors("培训营未审核，请先通过审核后再试！");
            }
            else if (camp.CampState == CampStateDefinition.End)
            {
                CheckErrors("培训营已结束，不能操作！");
            }

            GartaRixMsgClientManager.StopPushScene(groupNo);

            #region 指令封装

            // AssessRoleNames is split on commas, and null becomes an empty list. AutoNextRound is
            // false, so rounds are advanced here through NextRound. Variable and RoundScore are
            // copied from the camp as they are.
            var dto = new RunStartPackageDto
            {
                PackageId = camp.PackageNo,
                AssessAuto = camp.AssessAuto,
                AssessRoles = camp.AssessRoleNames?.Split(',').ToList() ?? new List<string>(),
                AutoNextRound = false,
                RoundScore = camp.RoundScore,
                Variable = camp.Variable,
                GroupNos = groupNos,
                TargetClientId = this.MsgClientManager.ClientId
            };

            #endregion

            // Success is judged only by searching the raw response text for "success":false; any
            // other body, including an empty one, counts as success.
            if (IwbZero.ToolCommon.HttpHelper.RequestPost(this.EngineApiUrl + "api/services/Engine/Run/Start",
                IwbZero.ToolCommon.StringModel.JsonObjectHelper.Obj2String(dto), null, "").Contains("\"success\":false"))
            {
                this.CheckErrors("培训营启动失败！");
            }

            // Step "1_1" is broadcast only when at least one group went into the package.
            if (group != null)
            {
                await this.UpdateStep(new StepDto
                {
                    CampNo = campNo,
                    StepId = "1_1"
                });
            }
        }

        /// <summary>
        /// 停止演练
        /// </summary>
        /// <param name="campNo">培训营编号</param>
        /// <param name="groupNo">分组编号</param>
        /// <returns></returns>
        [AuditLog("停止培训营")]
        public async Task StopCamp(string campNo, string groupNo)
        {
            // With "none", only groups that have not ended are touched. Each one is saved and its
            // camp page reloaded in turn, so clients refresh after every group rather than once at
            // the end.
            if (groupNo == "none")
            {
                var groups = await GroupRepository.GetAll().Where(a => a.CampNo == campNo && a.CampGroupState != CampGroupStateDefinition.End)
                      .OrderBy(a => a.Id).ToListAsync();
                foreach (var group in groups)
                {
                    await WriteLog(group.CampNo, group.Id, group.RoundIndex, "结束演练");
                    // An existing end date is kept; DateTime.Now is used only when none was
                    // recorded.
                    group.EngDate = group.EngDate ?? DateTime.Now;
                    group.CampGroupState = CampGroupStateDefinition.End;
                    await GroupRepository.UpdateAsync(group);
                    await UnitOfWorkManager.Current.SaveChangesAsync();
                    this.ReloadPage(group.CampNo);
                }
            }
            else
            {
                // Without isStart, CheckGroup requires the group to be running, so a single group
                // can only be stopped from the Run state.
                var group = await CheckGroup(groupNo);
                if (group.CampGroupState != CampGroupStateDefinition.End)
                {
                    group.EngDate = group.EngDate ?? DateTime.Now;
                    group.CampGroupState = CampGroupStateDefinition.End;
                    await GroupRepository.UpdateAsync(group);
                    await WriteLog(group.CampNo, groupNo, group.RoundIndex, "结束演练");
                    await UnitOfWorkManager.Current.SaveChangesAsync();
                    this.ReloadPage(group.CampNo);
                }
            }
        }

        /// <summary>
        /// 结束演练
        /// </summary>
        /// <param name="campNo"></param>
        /// <returns></returns>
        [AuditLog("结束培训营")]
        public async Task EndCamp(string campNo)
        {
            // Changes only the camp record; group states are left as they are. A missing or
            // already ended camp is ignored without error.
            var camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
            if (camp != null && camp.CampState != CampStateDefinition.End)
            {
                camp.EngDate = camp.EngDate ?? DateTime.Now;
                camp.CampState = CampStateDefinition.End;
                await CampRepository.UpdateAsync(camp);
            }
        }

        /// <summary>
        /// 等待报告
        /// </summary>
        /// <param name="campNo">培训营编号</param>
        /// <param name="groupNo">分组编号</param>
        /// <returns></returns>
        [AuditLog("等待报告生成")]
        public async Task WaitReport(string campNo, string groupNo)
        {
            // One timestamp is captured up front so every group and the camp get the same end
            // date.
            var date = DateTime.Now;
            CampInfo camp;
            if (groupNo == "none")
            {
                camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
                if (camp.CampState == CampStateDefinition.End)
                {
                    CheckErrors("演练已结束，不能操作");
                }
                var groups = await GroupRepository.GetAll().Where(a => a.CampNo == campNo).OrderBy(a => a.Id).ToListAsync();
                foreach (var group in groups)
                {
                    await WriteLog(group.CampNo, group.Id, group.RoundIndex, "结束演练");
                    // Each group moves to Report, and TrainingMinute becomes the minutes between
                    // its StartDate and the shared end date, as computed by GetTimeSpanMinute.
                    group.CampGroupState = CampGroupStateDefinition.Report;
                    group.EngDate = date;
                    group.TrainingMinute = (decimal)Convert.ToDateTime(group.StartDate).GetTimeSpanMinute(date);
                    await this.GroupRepository.UpdateAsync(group);
                    this.ReloadPage(group.CampNo);
                }
            }
            else
            {
                var group = await this.CheckGroup(groupNo);
                camp = group.CampInfo;
                if (camp.CampState == CampStateDefinition.End)
                {
                    CheckErrors("演练已结束，不能操作");
                }
                group.CampGroupState = CampGroupStateDefinition.Report;
                group.EngDate = date;
                group.TrainingMinute = (decimal)Convert.ToDateTime(group.StartDate).GetTimeSpanMinute(date);
                await this.GroupRepository.UpdateAsync(group);
                await WriteLog(group.CampNo, groupNo, group.RoundIndex, "结束演练");
                this.ReloadPage(group.CampNo);
            }
            // The camp's end date is updated, but its CampState is left unchanged, so the camp is
            // not ended here.
            camp.EngDate = date;
            await CampRepository.UpdateAsync(camp);
        }

        /// <summary>
        /// 重启演练
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        [AuditLog("重启培训营")]
        public async Task ReStartCamp(string campNo, string groupNo)
        {
            // With "none", every group of the camp is restarted regardless of its state. A single
            // group goes through CheckGroup with isStart, so only an ended group is rejected.
            var groups = new List<CampGroupInfo>();
            CampInfo camp;
            if (groupNo == "none")
            {
                camp = await CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
                groups = await GroupRepository.GetAll().Where(a => a.CampNo == campNo).OrderBy(a => a.Id)
                      .ToListAsync();
                foreach (var group in groups)
                {
                    await WriteLog(group.CampNo, group.Id, group.RoundIndex, "开始演练");
                }
            }
            else
            {
                var group = await CheckGroup(groupNo, isStart: true);
                await WriteLog(group.CampNo, groupNo, group.RoundIndex, "开始演练");
                groups.Add(group);
                camp = group.CampInfo;
            }

            if (camp == null)
            {
                this.CheckErrors($"未查询编号为【{campNo}】到培训营！");
                return;
            }

            if (camp.CampState == CampStateDefinition.New)
            {
                this.CheckErrors("培训营未审核，请先通过审核后再试！");
            }
            else if (camp.CampState == CampStateDefinition.End)
            {
                this.CheckErrors("培训营已结束，不能操作！");
            }

            // Groups are restarted one at a time, and the request thread blocks for three seconds
            // after each engine call.
            foreach (var group in groups)
            {
                if (!ReStartGroup(group))
                {
                    this.CheckErrors("培训营重启失败！");
                }
                System.Threading.Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Sends the group's stored RunningInfo snapshot together with the camp's package number.
        /// It returns false only when the response contains "success":false and never reports an
        /// error itself.
        /// </summary>
        private bool ReStartGroup(CampGroupInfo group)
        {
            #region 指令封装

            var dto = new ReStartPackageDto()
            {
                PackageId = group.CampInfo?.PackageNo,
                AutoNextRound = false,
                RunningInfo = group.RunningInfo,
                TargetClientId = this.MsgClientManager.ClientId
            };

            #endregion

            if (IwbZero.ToolCommon.HttpHelper.RequestPost(this.EngineApiUrl + "api/services/Engine/Run/ReStart",
                IwbZero.ToolCommon.StringModel.JsonObjectHelper.Obj2String(dto), null,
                "").Contains("\"success\":false"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 下一轮次
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        [AuditLog("下一轮次")]
        public async Task NextRound(string campNo, string groupNo)
        {
            // The body is empty; the target group travels in the query string, for example
            // ".../NextRound?groupNo=G1".
            var dataStr = "";
            var url = this.EngineApiUrl + "api/services/Engine/Run/NextRound";
            CampGroupInfo group = null;
            if (groupNo == "none")
            {
                var campInfo = await CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
                if (campInfo == null)
                {
                    CheckErrors($"未查询编号为【{campNo}】到培训营！");
                    return;
                }
                if (campInfo.CampState == CampStateDefinition.New)
                {
                    CheckErrors("培训营未审核，请先通过审核后再试！");
                }
                if (campInfo.CampState == CampStateDefinition.End)
                {
                    CheckErrors("培训营已结束！");
                }
                var groups = await GroupRepository.GetAll().Where(a => a.CampNo == campNo).OrderBy(a => a.Id)
                          .ToListAsync();
                foreach (var item in groups)
                {
                    var url2 = url + "?groupNo=" + item.Id;
                    // Passing the group lets Post restart it once and retry if the engine reports
                    // failure. A one-second pause separates the groups.
                    this.Post(url2, dataStr, item);
                    group = item;
                    await WriteLog(item.CampNo, item.Id, item.RoundIndex, "下一轮次");
                    System.Threading.Thread.Sleep(1000);
                }
            }
            else
            {
                group = await CheckGroup(groupNo);
                await WriteLog(campNo, groupNo, group.RoundIndex, "下一轮次");
                url = url + "?groupNo=" + groupNo;
                this.Post(url, dataStr, group);
            }

            // The step id is built from the RoundIndex held on the loaded entity, for example
            // RoundIndex 2 gives "3_1". In the "none" case the last group in Id order is used.
            if (group != null)
            {
                await this.UpdateStep(new StepDto
                {
                    CampNo = campNo,
                    StepId = $"{(group.RoundIndex + 1)}_1"
                });
            }
        }

        /// <summary>
        /// Posts dataStr to url and checks the response for "success":false. On success, with send
        /// set and a group given, clients in the camp's SignalR group receive getDisabledScene with
        /// the group id.
        /// </summary>
        private void Post(string url, string dataStr, CampGroupInfo group = null, bool send = true)
        {
            if (IwbZero.ToolCommon.HttpHelper.RequestPost(url, dataStr, null, "")
                .Contains("\"success\":false"))
            {
                // On failure, a group that restarts successfully causes one retry with HasReStart
                // set, which stops a second nested restart. If the retry also fails, or no restart
                // is possible, the error is reported.
                if (!HasReStart && group != null && ReStartGroup(group))
                {
                    HasReStart = true;
                    this.Post(url, dataStr, group, send);
                    HasReStart = false;
                    return;
                }
                HasReStart = false;
                this.CheckErrors("培训营操作失败！");
                return;
            }
            if (send && group != null)
            {
                IwbHubContext.Clients.Group(group.CampNo).getDisabledScene(group.Id);
            }
        }

        /// <summary>
        /// 下一情景流节点
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        [AuditLog("下一情景流节点")]
        public async Task NextFlowNode(string campNo, string groupNo)
        {
            // Advances the engine to the next flow node for one group or all groups. Pending
            // scene-handling logs of the current round are closed through ChangeLogState, and a
            // delayed system-score sync is started.
            var dataStr = "";
            var url = this.EngineApiUrl + "api/services/Engine/Run/NextGroupFlowNodes";
            CampGroupInfo group;
            if (groupNo == "none")
            {
                var campInfo = await this.CampRepository.FirstOrDefaultAsync(a => a.Id == campNo);
                if (campInfo == null)
                {
                    this.CheckErrors("未查询编号为【" + campNo + "】到培训营！");
                    return;
                }
                if (campInfo.CampState == CampStateDefinition.New)
                {
                    this.CheckErrors("培训营未审核，请先通过审核后再试！");
                }
                if (campInfo.CampState == CampStateDefinition.End)
                {
                    this.CheckErrors("培训营已结束！");
                }
                // This query has no ordering, unlike the other "none" loops, so the groups are
                // processed in whatever order the database returns them.
                var groups = await this.GroupRepository.GetAll().Where(a => a.CampNo == campNo).ToListAsync();
                foreach (var item in groups)
                {
                    group = item;
                    var url2 = url + "?groupNo=" + group.Id;
                    this.Post(url2, dataStr, group);
                    await this.WriteLog(group.CampNo, group.Id, group.RoundIndex, "下一节点");
                    // In this branch the logs are closed after the engine call, and one second
                    // passes before the score sync is started.
                    await ChangeLogState(group.Id);
                    System.Threading.Thread.Sleep(1000);
                    await SyncSysScore(group);
                }
            }
            else
            {
                group = await CheckGroup(groupNo);
                // In the single-group branch the logs are closed before the engine call is made.
                await ChangeLogState(group);
                await this.WriteLog(group.CampNo, groupNo, group.RoundIndex, "下一节点");
                url = url + "?groupNo=" + groupNo;
                this.Post(url, dataStr, group);
                await SyncSysScore(group);
            }
        }

        /// <summary>
        /// 系统评分同步
        /// </summary>
        private Task SyncSysScore(CampGroupInfo group)
        {
            // StartNew with an async lambda yields a Task<Task>. Awaiting the returned task waits
            // only until the lambda reaches its first await, so the delay and the score update run
            // in the background after the caller continues.
            return Task.Factory.StartNew(async () =>
            {
                // The cached round score is read synchronously with .Result; when there is no
                // score for this group and round, nothing is updated.
                var gs = CacheMangerEx.GetGroupRoundScore(CacheManager, group.Id, group.RoundIndex, GsRepository).Result;

                if (gs != null)
                {
                    // The ten-second wait happens before the running info is read, so the engine
                    // has that much time to update it after the flow-node call.
                    await Task.Delay(10000);
                    // A separate unit of work is begun because this code runs detached from the
                    // request; CompleteAsync commits the score change.
                    using (var uow = UnitOfWorkManager.Begin())
                    {
                        var runningInfo = await CacheMangerEx.GetGroupRunningInfo(CacheManager, group.Id, GroupRepository);

                        // The system score is scaled to the round score, for example RoundScore
                        // 100, SystemScore 30 and FullScore 50 give 60. A FullScore of zero yields
                        // 0 instead of dividing.
                        gs.SystemScore = runningInfo.FullScore != 0
                            ? runningInfo.RoundScore * runningInfo.SystemScore / runningInfo.FullScore
                            : 0;

                        await GsRepository.UpdateAsync(gs);
                        await uow.CompleteAsync();
                    }
                }
            });
        }

        /// <summary>
        /// 更新想导演台演练阶段
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [AuditLog("更新当前演练阶段")]
        public async Task UpdateStep(StepDto input)
        {
            // Step ids not known to StepList produce null, and the method then does nothing: no
            // log and no push.
            var step = StepList.GetStepInfo(input.StepId);
            if (step == null)
            {
                return;
            }

            // Logged with no group number and round 0, so the system-log push names the sender
            // with the fallback "系统".
            await WriteLog(input.CampNo, null, 0, "演练阶段更新", JsonObjectHelper.Obj2String(step));

            IwbHubContext.Clients.Group(input.CampNo).getUpdateStep(step);
        }

        private async Task<CampGroupInfo> CheckGroup(string groupNo, CampGroupInfo group = null, bool isStart = false)
        {
            // A group passed in is used as is, without a query; otherwise the group is loaded
            // together with its CampInfo, which callers use afterwards.
            group = group ?? await this.GroupRepository.GetAllIncluding(a => a.CampInfo)
                .FirstOrDefaultAsync(a => a.Id == groupNo);
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + groupNo + "】到培训营！");
                return null;
            }
            // Ended groups are always rejected. Groups that are not running are rejected unless
            // isStart is set.
            if (group.CampGroupState == CampGroupStateDefinition.End)
                this.CheckErrors("培训营已结束，不能操作！");
            else if (group.CampGroupState != CampGroupStateDefinition.Run && !isStart)
            {
                this.CheckErrors("培训营未运行，不能操作！");
            }
            return group;
        }

        /// <summary>
        /// Looks the group up by number and does nothing if it does not exist.
        /// </summary>
        private async Task ChangeLogState(string no)
        {
            var campGroup = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (campGroup != null)
            {
                await ChangeLogState(campGroup);
            }
        }

        private async Task ChangeLogState(CampGroupInfo group)
        {
            // Selects this round's scene-operation logs that are still pending, meaning New,
            // Submit or HasMatch. These are the same states GetCurrentSceneLog lists.
            var logs = await GlRepository.GetAllListAsync(a =>
                a.GroupNo == group.Id &&
                a.RoundIndex == group.RoundIndex &&
                a.LogType == LogTypeDefinition.SceneOperation &&
                (a.LogState == LogStateDefinition.New || a.LogState == LogStateDefinition.Submit || a.LogState == LogStateDefinition.HasMatch)
            );

            if (logs.Any())
            {
                foreach (var log in logs)
                {
                    // Maps New to NotSend, Submit to Send and HasMatch to HasSendMatch, which
                    // removes the logs from the current-scene list.
                    log.LogState = log.LogState == LogStateDefinition.New ? LogStateDefinition.NotSend : (log.LogState == LogStateDefinition.Submit ? LogStateDefinition.Send : (log.LogState == LogStateDefinition.HasMatch ? LogStateDefinition.HasSendMatch : log.LogState));
                    await GlRepository.UpdateAsync(log);
                }
            }
        }

        #endregion

        #region 教练员可视化

        /// <summary>
        /// 提交情景处理
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        [AuditLog("提交情景处理")]
        public async Task SaveOperationScene(RunOperationDto input)
        {
            // Records one role's handling of a scene as a New scene-operation log in the group's
            // current round and shows it to the camp's clients.
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == input.GroupNo);
            if (group == null)
            {
                this.CheckErrors($"未查询编号为【{input.GroupNo}】到培训营！");
                return;
            }
            var groupLog = new GroupLogInfo
            {
                CampNo = group.CampNo,
                GroupNo = input.GroupNo,
                LogType = LogTypeDefinition.SceneOperation,
                LogCommand = "角色处置情景",
                LogState = LogStateDefinition.New,
                LogScore = 0,
                RoleName = input.BehaviorRole,
                LogMessage = input.BehaviorWord,
                RoundIndex = group.RoundIndex
            };
            await this.GlRepository.InsertAsync(groupLog);
            // Saving here fills groupLog.Id, which the pushed message carries so clients can later
            // refer to this log in OperationScene.
            await this.CurrentUnitOfWork.SaveChangesAsync();

            IwbHubContext.Clients.Group(group.CampNo).getOperationLog(JsonObjectHelper.Obj2String(new
            {
                Id = groupLog.Id,
                GroupNo = group.Id,
                RoleName = input.BehaviorRole,
                Word = input.BehaviorWord,
                LogState = LogStateDefinition.New
            }));
        }

        /// <summary>
        /// 处理情景
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        [AuditLog("处理情景")]
        public async Task OperationScene(int id)
        {
            // Marks a scene-handling log as Submit and asks the engine to match its text. Word
            // matching is only done while the group is running.
            var log = await GlRepository.FirstOrDefaultAsync(a => a.Id == id);
            if (log == null)
            {
                this.CheckErrors("未查询到处理记录！");
                return;
            }
            var group = await this.GroupRepository.GetAllIncluding(a => a.CampInfo)
                .FirstOrDefaultAsync(a => a.Id == log.GroupNo);
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + log.GroupNo + "】到培训营！");
                return;
            }
            if (group.CampGroupState != CampGroupStateDefinition.Run)
            {
                this.CheckErrors("培训营未运行！");
            }

            var assessRole = await this.SettingManager.GetSettingValueAsync("EVALCHECKROLE");

            // Role checking is requested only when the EVALCHECKROLE setting yields "Y" after
            // UAndT and the camp has assessor role names.
            bool checkRole = assessRole.UAndT() == "Y" && group.CampInfo.AssessRoleNames.IsNotEmpty();

            log.LogState = LogStateDefinition.Submit;
            await this.GlRepository.UpdateAsync(log);
            // Acceptor packs the log id and its message as "id|message", for example "15|evacuate
            // floor 3".
            var dto = new
            {
                GroupNo = log.GroupNo,
                RoleName = log.RoleName,
                Acceptor = $"{log.Id}|{log.LogMessage}",
                CheckRole = checkRole
            };

            var dataStr = JsonObjectHelper.Obj2String(dto);
            var url = this.EngineApiUrl + "api/services/Engine/Run/MatchWord";
            // send is false, so a successful match does not push getDisabledScene; the group is
            // still passed to allow one restart-and-retry.
            this.Post(url, dataStr, group, false);
            IwbHubContext.Clients.Group(group.CampNo).getOperationLogSubmit(JsonObjectHelper.Obj2String(new
            {
                GroupNo = group.Id,
                Id = log.Id
            }));
        }

        /// <summary>
        /// 处理电话提问
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        [AuditLog("处理电话提问")]
        public async Task OperationPhone(OpPhoneQuestionDto input)
        {
            // Scores free-text handling of a phone question. ExtendInfo1 of the log holds the
            // question number, and the handling text is stored into ExtendInfo4.
            var log = await GlRepository.FirstOrDefaultAsync(a => a.Id == input.Id);

            var answers = await AnswerRepository.GetAllIncluding(a => a.QuestionInfo).Where(a => a.QuestionNo == log.ExtendInfo1).ToListAsync();

            var score = 0;

            foreach (var answer in answers)
            {
                // Keywords are comma-separated, with empty entries dropped. Each answer counts at
                // most once because of the break: two matched right answers and one matched wrong
                // answer give 10 + 10 - 10 = 10.
                var keywords = answer.Keywords.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var keyword in keywords)
                {
                    if (input.HandleContent.Contains(keyword))
                    {
                        score += answer.Type == PhoneAnswerTypeDefinition.Right ? 10 : -10;
                        break;
                    }
                }
            }

            // The round score row is created when missing; otherwise the new phone score is added
            // to the existing PhoneScore, so repeated handling accumulates.
            var gs = await GsRepository.FirstOrDefaultAsync(a => a.GroupNo == log.GroupNo && a.RoundIndex == log.RoundIndex);

            if (gs == null)
            {
                gs = new GroupScoreInfo
                {
                    GroupNo = log.GroupNo,
                    CampNo = log.CampNo,
                    RoundIndex = log.RoundIndex,
                    PhoneScore = score
                };
                await GsRepository.InsertAsync(gs);
            }
            else
            {
                gs.PhoneScore += score;

                await GsRepository.UpdateAsync(gs);
            }

            // Unlike most pushes here, these go to the SignalR group named by the group number,
            // not the camp number.
            IwbHubContext.Clients.Group(log.GroupNo).getRoundScore2(JsonObjectHelper.Obj2String(new
            {
                GroupNo = log.GroupNo,
                RoundIndex = gs.RoundIndex,
                Score2 = gs.PhoneScore
            }));

            log.ExtendInfo4 = input.HandleContent;
            await GlRepository.UpdateAsync(log);

            IwbHubContext.Clients.Group(log.GroupNo).getPhoneQuestionSubmit(JsonObjectHelper.Obj2String(new
            {
                GroupNo = log.GroupNo
            }));
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <param name="groupState"></param>
        /// <returns></returns>
        [AuditLog("变更状态")]
        public async Task ChangeState(string campNo, string groupNo, int groupState)
        {
            // 101演练就绪 102正在组建指挥部 103组建完成
            if (groupState != CampGroupStateDefinition.Ready && groupState != CampGroupStateDefinition.HeadQuarterBuilding && groupState != CampGroupStateDefinition.HeadQuarterBuilded)
            {
                // Only Ready, HeadQuarterBuilding and HeadQuarterBuilded are accepted here.
                this.CheckErrors("非法状态！");
            }
            var text = groupState == CampGroupStateDefinition.Ready ? "演练已就绪" :
                (groupState == CampGroupStateDefinition.HeadQuarterBuilding ? "正在组建指挥部" :
                    (groupState == CampGroupStateDefinition.HeadQuarterBuilded ? "指挥部已组建" : ""));

            CampGroupInfo group;
            if (groupNo == "none")
            {
                // Every group of the camp is moved to the new state and saved one by one, each
                // followed by a headquarters message; the camp page is reloaded once after the
                // loop.
                var groups = await GroupRepository.GetAllIncluding(a => a.CampInfo)
                            .Where(a => a.CampNo == campNo)
                            .ToListAsync();
                foreach (var cgroup in groups)
                {
                    group = cgroup;
                    await ChangeGroupState(group, groupState);
                    await this.CurrentUnitOfWork.SaveChangesAsync();

                    IwbHubContext.Clients.Group(campNo).getHeadquarter(JsonObjectHelper.Obj2String(new
                    {
                        No = group.Id,
                        Msg = text
                    }));
                }
                this.ReloadPage(campNo);
            }
            else
            {
                group = await GroupRepository.GetAllIncluding(a => a.CampInfo).FirstOrDefaultAsync(a => a.Id == groupNo);
                if (group == null)
                {
                    this.CheckErrors($"未查询编号为【{groupNo}】到培训营！");
                    return;
                }
                // campNo is replaced by the group's camp so the step update below reaches the
                // right camp group even if the caller passed something else.
                campNo = group.CampNo;
                await ChangeGroupState(group, groupState);
                await this.CurrentUnitOfWork.SaveChangesAsync();
                // Here the reload is sent to the SignalR group named by the group number, while
                // the headquarters message goes to the camp's group.
                this.ReloadPage(groupNo);

                IwbHubContext.Clients.Group(group.CampNo).getHeadquarter(JsonObjectHelper.Obj2String(new
                {
                    No = groupNo,
                    Msg = text
                }));
            }

            // Ready broadcasts step "0_1" and HeadQuarterBuilding broadcasts "0_2";
            // HeadQuarterBuilded sends no step update.
            if (groupState == CampGroupStateDefinition.Ready)
            {
                await this.UpdateStep(new StepDto
                {
                    CampNo = campNo,
                    StepId = "0_1"
                });
            }
            else if (groupState == CampGroupStateDefinition.HeadQuarterBuilding)
            {
                await this.UpdateStep(new StepDto
                {
                    CampNo = campNo,
                    StepId = "0_2"
                });
            }
        }

        /// <summary>
        /// 保存评分
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [AuditLog("保存分组评分")]
        public async Task SaveGroupScore(List<GroupScoreDto> input)
        {
            // Each score is upserted by group and round, saved, written to the cache, and, when
            // IsSend is set, sent to the engine as a correction.
            foreach (var gs in input)
            {
                var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == gs.GroupNo);
                // A missing group or one still in the New state is rejected; every other state,
                // including End, is accepted.
                if (group == null || group.CampGroupState == CampGroupStateDefinition.New)
                {
                    this.CheckErrors($"分组【{gs.GroupNo}】不在运行状态，不能操作");
                }
                var entity = await GsRepository.FirstOrDefaultAsync(a => a.GroupNo == gs.GroupNo && a.RoundIndex == gs.RoundIndex);
                if (entity == null)
                {
                    // A new row is mapped from the dto; an existing row has the dto's values
                    // mapped onto it, so its Id is kept.
                    entity = this.ObjectMapper.Map<GroupScoreInfo>(gs);
                    await this.GsRepository.InsertAsync(entity);
                }
                else
                {
                    entity = this.ObjectMapper.Map<GroupScoreDto, GroupScoreInfo>(gs, entity);
                    await this.GsRepository.UpdateAsync(entity);
                }
                await UnitOfWorkManager.Current.SaveChangesAsync();

                // The saved entity is cached under a key such as "SCORE-G1-2" for group G1, round
                // 2, in the "GroupRunningInfoCache" cache.
                await this.CacheManager.GetCache("GroupRunningInfoCache")
                    .SetAsync($"SCORE-{gs.GroupNo}-{gs.RoundIndex}", entity);
                if (gs.IsSend)
                {
                    // The correction sends FinalTotalScore from the saved entity, not from the
                    // dto.
                    var url = $"{this.EngineApiUrl}api/services/Engine/Run/CorrectScore?groupNo={entity.GroupNo}&score={entity.FinalTotalScore}";
                    var result = IwbZero.ToolCommon.HttpHelper.RequestPost(url, "", null, "");

                    if (result.Contains("\"success\":false"))
                    {
                        this.CheckErrors("培训营评分发送失败！");
                    }
                }
            }
            // Score pushes happen only after the first loop has handled every item, and they use
            // the dto's CampNo and FinalTotalScore.
            foreach (var gs in input)
            {
                if (gs.IsSend)
                {
                    IwbHubContext.Clients.Group(gs.CampNo).getSendScore(JsonObjectHelper.Obj2String(new
                    {
                        GroupNo = gs.GroupNo,
                        Score = gs.FinalTotalScore
                    }));
                }
            }
        }

        /// <summary>
        /// 创建分组角色
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        [AuditLog("保存分组角色")]
        public async Task CreateGroupRole(RoleGroupDto input)
        {
            // Builds the group's role list and marks the group's headquarters as built.
            var group = await GroupRepository.GetAllIncluding(a => a.CampInfo)
                .FirstOrDefaultAsync(a => a.Id == input.GroupNo);
            if (group == null)
            {
                this.CheckErrors("未查询到编号未【" + input.GroupNo + "】的培训营分组");
                return;
            }
            var roleList = new List<string>();
            var roleGroupNos = "";
            var customRoles = "";
            // Custom role names come first in the given order; customRoles keeps them as a
            // comma-joined string.
            if (input.SelfRoleNames != null && input.SelfRoleNames.Any())
            {
                roleList.AddRange(input.SelfRoleNames);
                customRoles = string.Join(",", input.SelfRoleNames.ToArray());
            }

            if (input.RoleGroupNos != null)
            {
                roleGroupNos = string.Join(",", input.RoleGroupNos.ToArray());
                foreach (var no in input.RoleGroupNos)
                {
                    // The role names are read from the training-role records linked to each role
                    // group number.
                    var roles = await GrrRepository.GetAllIncluding(a => a.TrainingRoleInfo).Where(a => a.RoleGroupNo == no).Select(a => a.TrainingRoleInfo.RoleName).ToListAsync();

                    if (roles.Any())
                    {
                        foreach (var r in roles)
                        {
                            // Only role-group names are deduplicated against the list: custom
                            // names A,B plus group roles B,C give "A,B,C". Repeats inside
                            // SelfRoleNames stay.
                            if (!roleList.Contains(r))
                            {
                                roleList.Add(r);
                            }
                        }
                    }
                }
            }

            var names = string.Join(",", roleList.ToArray());
            // One GroupRoleInfo per group: it is created the first time, and later calls overwrite
            // its names, group numbers and custom roles.
            var cgw = await GroupRoleRepository.FirstOrDefaultAsync(a => a.GroupNo == input.GroupNo);
            if (cgw == null)
            {
                cgw = new GroupRoleInfo
                {
                    GroupNo = input.GroupNo,
                    RoleNames = names,
                    RoleGroupNos = roleGroupNos,
                    CustomRoles = customRoles
                };
                await GroupRoleRepository.InsertAsync(cgw);
            }
            else
            {
                cgw.RoleNames = names;
                cgw.RoleGroupNos = roleGroupNos;
                cgw.CustomRoles = customRoles;

                await GroupRoleRepository.UpdateAsync(cgw);
            }
            await this.CurrentUnitOfWork.SaveChangesAsync();
            // The group moves straight to HeadQuarterBuilded here without going through
            // ChangeGroupState, so that method's run and approval checks are not applied.
            group.CampGroupState = CampGroupStateDefinition.HeadQuarterBuilded;
            await GroupRepository.UpdateAsync(group);
            await this.CurrentUnitOfWork.SaveChangesAsync();
            // The cached plan for this group is removed so the next read rebuilds it with the new
            // roles.
            await this.CacheManager.GetCache("GroupInfoCache").RemoveAsync("Plan-" + input.GroupNo);

            this.ReloadPage(group.Id);
            IwbHubContext.Clients.Group(group.Id).getGroupRole(JsonObjectHelper.Obj2String(new
            {
                No = group.Id
            }));
            IwbHubContext.Clients.Group(group.Id).getHeadquarter(JsonObjectHelper.Obj2String(new
            {
                No = group.Id,
                Msg = "指挥部已组建"
            }));
        }

        /// <summary>
        /// Sends the same payload through three reload callbacks to one SignalR group; callers pass
        /// either a camp number or a group number.
        /// </summary>
        private void ReloadPage(string no)
        {
            IwbHubContext.Clients.Group(no).getReloadStu(JsonObjectHelper.Obj2String(new
            {
                No = no
            }));
            IwbHubContext.Clients.Group(no).getReloadLeader(JsonObjectHelper.Obj2String(new
            {
                No = no
            }));
            IwbHubContext.Clients.Group(no).getReloadPublic(JsonObjectHelper.Obj2String(new
            {
                No = no
            }));
        }

        /// <summary>
        /// Stores a Manual-type log; because the type is not System, WriteLog pushes no system-log
        /// message.
        /// </summary>
        [AbpAllowAnonymous]
        [AuditLog("手动记录")]
        public async Task ManualLog(LogDto input)
        {
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == input.No);
            if (group == null)
            {
                this.CheckErrors($"未查询编号为【{input.No}】到培训营！");
                return;
            }
            await WriteLog(group.CampNo, input.No, group.RoundIndex, "手动记录", input.Msg,logType: LogTypeDefinition.Manual);
        }

        [AbpAllowAnonymous]
        [AuditLog("专家评语")]
        public async Task ZhuanJiaLog(LogDto input)
        {
            // Stores the message as a ZhuanJia-type log in the group's current round with an empty
            // role and a score of 0.
            var group = await GroupRepository.FirstOrDefaultAsync((a) => (a.Id == input.No));
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + input.No + "】到培训营！");
            }
            else
            {
                await this.WriteLog(group.CampNo, input.No, group.RoundIndex, "专家评语", input.Msg, "", 0m, LogTypeDefinition.ZhuanJia);
            }
        }

        /// <summary>
        /// Counts review commands per type on a log. The counts live in ExtendInfo1 as a JSON list
        /// of NameValue pairs, and the new count for this type is returned.
        /// </summary>
        [AbpAllowAnonymous]
        [AuditLog("专家点评")]
        public async Task<int> SendLogReviews(ReviewsDto input)
        {
            var log = await GlRepository.FirstOrDefaultAsync(a => a.Id == input.Id);
            if (log == null)
            {
                this.CheckErrors("未查询到处理记录！");
                return 0;
            }
            var group = await this.GroupRepository.GetAllIncluding(a => a.CampInfo)
                .FirstOrDefaultAsync((a) => (a.Id == log.GroupNo));
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + log.GroupNo + "】到培训营！");
                return 0;
            }
            if (group.CampGroupState != CampGroupStateDefinition.Run)
            {
                this.CheckErrors("培训营未运行！");
            }
            var list = new List<NameValue>();
            int info;

            // With no counts yet, the list starts with this type at 1.
            if (string.IsNullOrEmpty(log.ExtendInfo1))
            {
                list.Add(new NameValue(input.ReviewsType, "1"));
                info = 1;
            }
            else
            {
                list = JsonObjectHelper.Str2Obj<List<NameValue>>(log.ExtendInfo1);

                var nv = list.FirstOrDefault(a => a.Name == input.ReviewsType);
                if (nv != null)
                {
                    // A stored value that does not parse leaves info at 0, so it restarts at 1. A
                    // stored "2" becomes 3.
                    int.TryParse(nv.Value, out info);
                    info++;
                    nv.Value = info + "";
                }
                else
                {
                    info = 1;
                    list.Add(new NameValue(input.ReviewsType, "1"));
                }
            }
            log.ExtendInfo1 = JsonObjectHelper.Obj2String(list);
            await GlRepository.UpdateAsync(log);
            // The anonymous object is passed directly rather than as a JSON string, and its
            // property names are sent exactly as written.
            IwbHubContext.Clients.Group(group.Id).getEffectCmd(new
            {
                GropuNo = group.Id,
                Cmd = input.ReviewsType
            });
            return info;
        }

        /// <summary>
        /// Overwrites the log text; an unknown id is ignored silently.
        /// </summary>
        [AbpAllowAnonymous, DisableAuditing]
        public async Task UpdateLog(UpdateLogDto input)
        {
            var log = await GlRepository.FirstOrDefaultAsync(a => a.Id == input.Id);
            if (log != null)
            {
                log.LogMessage = input.Text;
                await GlRepository.UpdateAsync(log);
            }
        }

        /// <summary>
        /// Pending scene-handling logs of the group's current round, newest first. The state filter
        /// matches the states ChangeLogState closes.
        /// </summary>
        [DisableAuditing]
        public async Task<List<GroupRoleLogDto>> GetCurrentSceneLog(string no)
        {
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + no + "】到培训营！");
                return null;
            }
            return await this.GlRepository.GetAll()
                .Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.SceneOperation && a.RoundIndex == group.RoundIndex && (a.LogState == LogStateDefinition.New || a.LogState == LogStateDefinition.Submit || a.LogState == LogStateDefinition.HasMatch)).OrderByDescending(a => a.Id)
                .Select(a => new GroupRoleLogDto
                {
                    Id = a.Id,
                    GroupNo = no,
                    Role = a.RoleName,
                    Word = a.LogMessage,
                    LogState = a.LogState,
                }).ToListAsync();
        }

        /// <summary>
        /// All scene-handling logs of the current round in every state, newest first.
        /// </summary>
        [DisableAuditing]
        public async Task<List<GroupRoleLogDto>> GetRoundLog(string no)
        {
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                this.CheckErrors("未查询编号为【" + no + "】到培训营！");
                return null;
            }
            return await this.GlRepository.GetAll()
                .Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.SceneOperation && a.RoundIndex == group.RoundIndex).OrderByDescending(a => a.Id)
                .Select(a => new GroupRoleLogDto
                {
                    Id = a.Id,
                    GroupNo = no,
                    Role = a.RoleName,
                    Word = a.LogMessage,
                    LogState = a.LogState,
                }).ToListAsync();
        }

        /// <summary>
        /// Scene-handling logs of every round for the group, newest first.
        /// </summary>
        [DisableAuditing]
        public async Task<List<GroupRoleLogDto>> GetAllLog(string no)
        {
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                this.CheckErrors($"未查询编号为【{no}】到培训营！");
                return null;
            }
            return await GlRepository.GetAll()
                .Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.SceneOperation).OrderByDescending(a => a.Id)
                .Select(a => new GroupRoleLogDto
                {
                    Id = a.Id,
                    GroupNo = no,
                    Role = a.RoleName,
                    Word = a.LogMessage,
                    LogState = a.LogState,
                }).ToListAsync();
        }

        /// <summary>
        /// Scene-handling logs of one role across all rounds, newest first; the role name must
        /// match exactly.
        /// </summary>
        [DisableAuditing]
        public async Task<List<GroupRoleLogDto>> GetAllRoleLog(string no, string roleName)
        {
            var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (group == null)
            {
                this.CheckErrors($"未查询编号为【{no}】到培训营！");
                return null;
            }

            return await GlRepository.GetAll()
                .Where(a => a.GroupNo == no && a.LogType == LogTypeDefinition.SceneOperation && a.RoleName == roleName)
                .OrderByDescending(a => a.Id)
                .Select(a => new GroupRoleLogDto
                {
                    Id = a.Id,
                    GroupNo = no,
                    Role = a.RoleName,
                    Word = a.LogMessage,
                    LogState = a.LogState,
                }).ToListAsync();
        }

        /// <summary>
        /// Inserts a log row and saves at once. A null logType is stored as System, but the push
        /// check below compares the argument, so such a row is not pushed.
        /// </summary>
        private async Task WriteLog(string campNo, string groupNo, int round, string cmd, string logMsg = "", string role = "",
            decimal score = 0, int? logType = LogTypeDefinition.System)
        {
            var groupLog = new GroupLogInfo
            {
                CampNo = campNo,
                GroupNo = groupNo,
                RoundIndex = round,
                LogCommand = cmd,
                LogMessage = logMsg,
                RoleName = role,
                LogType = logType ?? LogTypeDefinition.System,
                LogScore = score
            };
            await this.GlRepository.InsertAsync(groupLog);
            await this.CurrentUnitOfWork.SaveChangesAsync();


            // Only System logs are pushed, to the camp's group. A group number that matches no
            // group, such as null, shows the name "系统".
            if (logType == LogTypeDefinition.System)
            {
                var group = await GroupRepository.FirstOrDefaultAsync(a => a.Id == groupNo);
                IwbHubContext.Clients.Group(campNo).getSysLog(JsonObjectHelper.Obj2String(new
                {
                    Id = groupLog.Id,
                    Name = group?.Name ?? "系统",
                    Cmd = cmd,
                    Date = DateTime.Now
                }));
            }
        }

        /// <summary>
        /// Validates the group and its camp and sets the new state. The save is left to the caller,
        /// which is why ChangeState saves after each call.
        /// </summary>
        private async Task ChangeGroupState(CampGroupInfo group, int groupState)
        {
            var camp = group.CampInfo;
            if (group.CampGroupState == CampGroupStateDefinition.Run)
            {
                CheckErrors("培训营已运行！");
            }
            if (camp == null)
            {
                CheckErrors("未查询编号为【" + group.CampNo + "】到培训营！");
                return;
            }
            if (camp.CampState == CampStateDefinition.New)
            {
                CheckErrors("培训营未审核，请先通过审核后再试！");
            }
            group.CampGroupState = groupState;
            await GroupRepository.UpdateAsync(group);
        }

        #endregion

        #region 数据

        /// <summary>
        /// Rejects unapproved and ended camps and returns the camp's fields with a mapped dto for
        /// each of its groups.
        /// </summary>
        [DisableAuditing]
        public async Task<CampDetailDto> GetCampDetail(string no)
        {
            var camp = await this.CampRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (camp == null)
            {
                this.CheckErrors("未查询编号为【" + no + "】到培训营！");
                return null;
            }
            if (camp.CampState == CampStateDefinition.New)
            {
                this.CheckErrors("培训营未审核，请先通过审核后再试！");
            }
            if (camp.CampState == CampStateDefinition.End)
            {
                this.CheckErrors("培训营已结束！");
            }
            var groupInfos = await this.GroupRepository.GetAllListAsync(a => a.CampNo == no);
            var groups = new List<GroupDto>();
            foreach (var groupInfo in groupInfos)
            {
                var group = await MapGroupDto(groupInfo);
                groups.Add(group);
            }

            return new CampDetailDto
            {
                Id = no,
                Name = camp.Name,
                PackageNo = camp.PackageNo,
                PackageName = camp.PackageName,
                CampState = camp.CampState,
                ScoreRule = camp.ScoreRule,
                RoundScore = camp.RoundScore,
                EvalBehaviorTags = camp.EvalBehaviorTags,
                Groups = groups
            };
        }

        [AbpAllowAnonymous, DisableAuditing]
        public async Task<GroupDto> GetGroupDetail(string no)
        {
            var groupInfo = await this.GroupRepository.FirstOrDefaultAsync(a => a.Id == no);
            if (groupInfo == null)
            {
                this.CheckErrors("未查询编号为【" + no + "】到培训营！");
                return null;
            }

            return await MapGroupDto(groupInfo);
        }

        /// <summary>
        /// Fills a group dto with its cached running info and one score dto per stored round.
        /// </summary>
        private async Task<GroupDto> MapGroupDto(CampGroupInfo group)
        {
            var dto = new GroupDto
            {
                Id = group.Id,
                Name = group.Name,
                CampNo = group.CampNo,
                CampGroupState = group.CampGroupState,
                StartDate = group.StartDate,
                EngDate = group.EngDate,
                TrainingMinute = group.TrainingMinute,
                RunningInfo = await this.GetGroupRunningInfo(group.Id)
            };
            // The repository rows supply the round indexes; each score is then read through the
            // cache helper, and rounds for which it returns null are left out.
            var gss = await this.GsRepository.GetAllListAsync(a => a.GroupNo == group.Id);

            dto.GroupScore = new List<GroupScoreDto>();
            foreach (var gs in gss)
            {
                var gs1 = await CacheMangerEx.GetGroupRoundScore(this.CacheManager, group.Id, gs.RoundIndex, this.GsRepository);
                if (gs1 != null)
                {
                    dto.GroupScore.Add(this.ObjectMapper.Map<GroupScoreDto>(gs1));
                }
            }

            return dto;
        }

        /// <summary>
        /// Delegates to the cache helper, passing the group repository along with the cache
        /// manager.
        /// </summary>
        [DisableAuditing]
        public async Task<PackageDataNode> GetGroupRunningInfo(String no)
        {
            return await CacheMangerEx.GetGroupRunningInfo(this.CacheManager, no, this.GroupRepository);
        }
        #endregion
    }
}
