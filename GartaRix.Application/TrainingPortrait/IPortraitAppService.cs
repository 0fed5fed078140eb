using Abp.Application.Services;
using System.Threading.Tasks;
using GartaRix.TrainingPortrait.Dto;

namespace GartaRix.TrainingPortrait
{
    /// <summary>
    /// 数字肖像服务
    /// </summary>
    public interface IPortraitAppService : IApplicationService
    {
        /// <summary>
        /// 清空数字肖像信息(用于测试)
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task CleanPortrait(string no);

        /// <summary>
        /// 生成数字肖像信息
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<GroupPortraitDto> GenerateGroupPortrait(string no);

        /// <summary>
        /// 修改备注
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task UpdateRemark(UpdateRemarkDto input);

        /// <summary>
        /// 获取团队成员能力评估报告
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<GroupReportDto> GetGroupReportData(string no);
    }
}
