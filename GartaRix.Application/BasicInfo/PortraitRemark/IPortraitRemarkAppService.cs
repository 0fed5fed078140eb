using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaRix.BasicInfo.PortraitRemark.Dto;

namespace GartaRix.BasicInfo.PortraitRemark
{
    /// <summary>
    /// 肖像笔记备注服务
    /// </summary>
    public interface IPortraitRemarkAppService : IIwbZeroAsyncCrudAppService<PortraitRemarkDto, int, IwbPagedRequestDto,
      PortraitRemarkCreateDto, PortraitRemarkUpdateDto>
    {
        /// <summary>
        /// 获取笔记备注
        /// </summary>
        /// <param name="type">
        /// 1:表述肖像笔记中的模仿
        /// 2:表述肖像笔记中的期望
        /// 3:表述肖像笔记中的价值感
        /// 4:思考肖像笔记中的模仿
        /// 5:思考肖像笔记中的期望
        /// 6:思考肖像笔记中的价值感
        /// </param>
        /// <returns></returns>
        Task<List<PortraitRemarkDto>> GetRemarkByType(int type, string no);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<PortraitRemarkInfo> GetEntity(EntityDto<int> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<PortraitRemarkInfo> GetEntityById(int id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PortraitRemarkInfo> GetEntityByNo(string no);
    }
}
