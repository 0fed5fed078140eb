using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.BasicInfo.TrainingRole.Dto;

namespace GartaRix.BasicInfo.TrainingRole
{
    /// <summary>
    /// 角色服务
    /// </summary>
    public interface ITrainingRoleAppService : IIwbZeroAsyncCrudAppService<TrainingRoleDto, string,
      IwbPagedRequestDto, TrainingRoleCreateDto, TrainingRoleUpdateDto>
    {
        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<TrainingRoleInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<TrainingRoleInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<TrainingRoleInfo> GetEntityByNo(string no);
    }
}
