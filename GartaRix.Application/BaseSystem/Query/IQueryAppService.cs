using Abp.Application.Services;
using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using GartaRix.BaseSystem.Roles.Dto;
using GartaRix.BaseSystem.Users.Dto;
using GartaRix.BasicInfo.PhoneQuestion.Dto;
using GartaRix.BasicInfo.TrainingRoleGroup.Dto;
using GartaRix.Configuration.Cache;
using static GartaRix.TrainingCamp.StepList;
using GartaRix.TrainingCampGroup.Dto;
using GartaRix.TrainingEval.Dto;
using WeEngine.Packages;

namespace GartaRix.BaseSystem.Query
{
    /// <summary>
    /// 手机端方法
    /// </summary>
    public interface IQueryAppService : IApplicationService
    {
        /// <summary>
        /// 获取培训营状态下拉列表
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetCampStateSelectList();

        /// <summary>
        /// 获取培训营状态下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetCampStateSelectStr();

        /// <summary>
        /// 获取培训营状态下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetCampStateSelectStr(params string[] states);

        /// <summary>
        /// 获取分组状态下拉列表
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetCampGroupStateSelectList();

        /// <summary>
        /// 获取分组状态下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetCampGroupStateSelectStr();

        /// <summary>
        /// 获取培训营下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetCampSelectStr(params int[] states);

        /// <summary>
        /// 获取小组下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetStuHelpContentSelectStrByCamp(string no);

        /// <summary>
        /// 按培训营获取小组下拉框代码
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<string> GetCampGroupSelectStr(string no);

        /// <summary>
        /// 按小组获取角色下拉框代码
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<string> GetGroupRoleSelectStr(string no);

        /// <summary>
        ///  获取肖像笔记类型下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetPortraitRemarkTypeSelectStr();

        /// <summary>
        /// 获取用户类型下拉列表
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetUserSelectList();

        /// <summary>
        /// 获取用户类型下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetUserSelectStr();

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<PagedResultDto<UserDto>> QueryUsers(IwbPagedRequestDto input);

        /// <summary>
        /// 按培训营获取小组列表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<CampGroupDto>> GetCampGroups(string no);

        #region 设计模块
        #region 角色要点
        /// <summary>
        /// 获取要点列表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<TrainingRoleGroupDto>> GetCampRoleGroupInfos(string no);

        #endregion

        #region 学员问题

        /// <summary>
        /// 获取问题列表
        /// </summary>
        /// <returns></returns>
        Task<List<PhoneQuestionDto>> GetQuestions();

        /// <summary>
        /// 获取问题
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PhoneQuestionDto> GetQuestion(string no);

        /// <summary>
        /// 按问题记录获取问题
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PhoneQuestionDto> GetQuestionByLog(int no);

        /// <summary>
        /// 获取当前问题历史记录
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<int>> GetQuestionLogs(string no);

        /// <summary>
        /// 获取问题回复列表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<PhoneAnswerDto>> GetQuestionAnswers(string no);
        #endregion

        #region 学员帮助
        /// <summary>
        /// 按培训营获取学员帮助列表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<string>> GetStuHelpStrByCamp(string no);
        #endregion

        /// <summary>
        /// 通过打包文件载入培训营
        /// </summary>
        /// <param name="no">打包编码</param>
        /// <param name="type">1:虚拟 2:纸面</param>
        /// <returns></returns>
        Task LoadCampPre(string no, int type);

        /// <summary>
        /// 获取分组角色
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<string>> GetGroupRoleInfos(string no);

        /// <summary>
        /// 获取当前培训分组基础脚本
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<GroupRolePlanDto> GetGroupRolePlans(string no);
        #endregion

        #region KANG模块

        /// <summary>
        /// 获取注入任务信息
        /// </summary>
        /// <param name="no"></param>
        /// <returns>[["测试打包数据(2020/10/10 18:01:17)",""],["任务派发",""],["学员培训步骤一","任务派发"],["学员培训步骤一.1","任务派发"],["注入仓位指令","任务派发"],["注入草料、饲料指令","任务派发"],["结束","任务派发"]]</returns>
        Task<List<PackageDataNode>> GetCampRunningInfos(string no);

        /// <summary>
        /// 获取指定流程节点信息
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PackageDataNode> GetGroupRunningInfo(string no);

        /// <summary>
        /// 获取场景日志
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetCurrentSceneLog(string no);

        /// <summary>
        /// 获取小组日志
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GroupRoleLogDto>> GetGroupLogs(string no);

        /// <summary>
        /// 按编码获取小组场景列表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<SceneDto>> GetGroupScenes(string no);

        /// <summary>
        /// 按编码及场景脚本路径获取场景信息
        /// </summary>
        /// <param name="no"></param>
        /// <param name="scenePath"></param>
        /// <returns></returns>
        Task<SceneDto> GetGroupSceneInfo(string no, string scenePath);
        #endregion

        #region MEM模块
        /// <summary>
        /// 获取小组量表评分
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<GroupScoreDto> GetGroupScoreInfo(string no);
        /// <summary>
        /// 获取分数仪表盘
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<QueryGroupScoreDto>> GetScoreChart(string no);

        #endregion

        #region EYE模块

        /// <summary>
        /// 获取培训营操作日志
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GartaRix.BaseSystem.Query.Dto.QueryLogDto>> GetCampLogs(string no);

        #endregion

        #region 大屏管理
        /// <summary>
        /// 按培训营获取流程节点
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<StepInfo> GetCampStep(string no);

        /// <summary>
        /// 获取训营日志图表
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<List<GartaRix.BaseSystem.Query.Dto.ChartLogDto>> GetCampLogChart(string no);

        /// <summary>
        /// 录播取语音
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="rate"></param>
        /// <param name="vol"></param>
        /// <returns></returns>
        Task<string> Voice(string txt, int? rate = null, int? vol = null);
        #endregion
    }
}
