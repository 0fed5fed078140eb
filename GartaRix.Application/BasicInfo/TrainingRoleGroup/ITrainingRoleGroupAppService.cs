/*
 * Declares the service contract for training role groups. It inherits asynchronous CRUD keyed by
 * string with paged requests, and adds a role list query and three lookups that each return one
 * TrainingRoleGroupInfo: by EntityDto input, by id, or by no.
 */
using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaRix.BasicInfo.TrainingRole.Dto;
using GartaRix.BasicInfo.TrainingRoleGroup.Dto;

namespace GartaRix.BasicInfo.TrainingRoleGroup
{
    /// <summary>
    /// 角色要点服务
    /// </summary>
    public interface ITrainingRoleGroupAppService : IIwbZeroAsyncCrudAppService<TrainingRoleGroupDto, string,
      IwbPagedRequestDto, TrainingRoleGroupCreateDto, TrainingRoleGroupUpdateDto>
    {
        /// <summary>
        /// Returns TrainingRoleDto items from the TrainingRole namespace, not role group DTOs,
        /// which is why that Dto namespace is imported here.
        /// </summary>
        Task<List<TrainingRoleDto>> GetAllRoles();

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<TrainingRoleGroupInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<TrainingRoleGroupInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<TrainingRoleGroupInfo> GetEntityByNo(string no);
    }
}
