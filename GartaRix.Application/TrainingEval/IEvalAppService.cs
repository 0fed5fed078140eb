using Abp.Application.Services;
using Abp.Authorization;
using IwbZero.Auditing;
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingEval.Dto;
using WeEngine.CommonDto;
using WeEngine.Packages;

namespace GartaRix.TrainingEval
{
    /// <summary>
    /// 评估服务
    /// </summary>
    public interface IEvalAppService : IApplicationService
    {
        /// <summary>
        /// 移动端开始反馈
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        bool StartFeedback(string no);

        /// <summary>
        /// 开始培训营
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        Task StartCamp(string campNo, string groupNo);

        /// <summary>
        /// 停止培训营
        /// </summary>
        /// <param name="campNo"></param>
        /// <returns></returns>
        [AuditLog("停止培训营", "")]
        Task StopCamp(string campNo, string groupNo);

        /// <summary>
        /// 启动最终结束流程
        /// </summary>
        /// <param name="campNo"></param>
        /// <returns></returns>
        Task EndCamp(string campNo);

        /// <summary>
        /// 等待报告生成
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        [AuditLog("等待报告生成","")]
        Task WaitReport(string campNo, string groupNo);

        /// <summary>
        /// 继续培训营
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        Task ReStartCamp(string campNo, string groupNo);

        /// <summary>
        /// 下一阶段
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <returns></returns>
        Task NextRound(string campNo, string groupNo);
        /// <summary>
        /// Advances the group to the next flow node. Like NextRound, it takes both the camp number
        /// and the group number. It is a separate step from NextRound, so a caller that moves to a
        /// new stage and one that moves to the next node within the flow must pick the matching
        /// method.
        /// </summary>
        Task NextFlowNode(string campNo, string groupNo);

        /// <summary>
        /// 修改培训步骤
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task UpdateStep(StepDto input);

        /// <summary>
        /// Saves a run operation for a scene from a RunOperationDto. OperationScene below takes
        /// only an int id to send a run instruction to phone clients. The data behind that id
        /// therefore has to exist before OperationScene is called with it.
        /// </summary>
        Task SaveOperationScene(RunOperationDto input);

        /// <summary>
        /// 向手机客户端发运行指令
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task OperationScene(int id);

        /// <summary>
        /// 向手机客户端问题
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task OperationPhone(OpPhoneQuestionDto input);

        /// <summary>
        /// 改变组状态
        /// </summary>
        /// <param name="campNo"></param>
        /// <param name="groupNo"></param>
        /// <param name="groupState"></param>
        /// <returns></returns>
        Task ChangeState(string campNo, string groupNo, int groupState);

        /// <summary>
        /// 添加手动日志
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task ManualLog(LogDto input);

        /// <summary>
        /// Adds a log entry from the same LogDto shape that ManualLog accepts, as a separate entry
        /// point. Expert-side reads go through GetAllRoleLog, which filters by role name, and
        /// SendLogReviews returns the number of reviews sent.
        /// </summary>
        Task ZhuanJiaLog(LogDto input);

        /// <summary>
        /// 发送专家评语
        /// </summary>
        /// <param name="input"></param>
        /// <returns>发送条数</returns>
        Task<int> SendLogReviews(ReviewsDto input);

        /// <summary>
        /// 修改日志
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task UpdateLog(UpdateLogDto input);

        /// <summary>
        /// 获取场景日志
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetCurrentSceneLog(string no);

        /// <summary>
        /// 获取回合日志
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetRoundLog(string no);

        /// <summary>
        /// 获取当前小组所有日志
        /// </summary>
        /// <param name="no">小组编码</param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetAllLog(string no);

        /// <summary>
        /// 获取当前专家所有日志
        /// </summary>
        /// <param name="no">小组编码</param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetAllRoleLog(string no,string roleName);

        /// <summary>
        /// 获取培训营完整详情
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<CampDetailDto> GetCampDetail(string no);

        /// <summary>
        /// 获取小组详情(钉真用的)
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        [AbpAllowAnonymous]
        Task<GroupDto> GetGroupDetail(string no);

        /// <summary>
        /// 保存小组分数
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task SaveGroupScore(List<GroupScoreDto> input);

        /// <summary>
        /// 分组分配角色
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task CreateGroupRole(RoleGroupDto input);

        /// <summary>
        /// 获取指定流程节点信息
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PackageDataNode> GetGroupRunningInfo(string no);
    }
}
