using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.TrainingCamp;
using GartaRix.TrainingCampGroup.Dto;

namespace GartaRix.TrainingCampGroup
{
    /// <summary>
    /// 培训营小组服务
    /// </summary>
    public interface ICampGroupAppService : IIwbZeroAsyncCrudAppService<CampGroupDto, string,
      IwbPagedRequestDto, CampGroupCreateDto, CampGroupUpdateDto>
    {
        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<CampGroupInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<CampGroupInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<CampGroupInfo> GetEntityByNo(string no);
    }
}
