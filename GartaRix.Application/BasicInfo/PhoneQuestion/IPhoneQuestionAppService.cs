using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.BasicInfo.PhoneQuestion.Dto;

namespace GartaRix.BasicInfo.PhoneQuestion
{
    /// <summary>
    /// 问题服务
    /// </summary>
    public interface IPhoneQuestionAppService : IIwbZeroAsyncCrudAppService<PhoneQuestionDto, string,
      IwbPagedRequestDto, PhoneQuestionCreateDto, PhoneQuestionUpdateDto>
    {
        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<PhoneQuestionInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<PhoneQuestionInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PhoneQuestionInfo> GetEntityByNo(string no);
    }
}
