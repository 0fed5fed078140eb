using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.BasicInfo.StudentHelp.Dto;

namespace GartaRix.BasicInfo.StudentHelp
{
    /// <summary>
    /// 学员帮助服务
    /// </summary>
    public interface IStudentHelpAppService : IIwbZeroAsyncCrudAppService<StudentHelpDto, string,
      IwbPagedRequestDto, StudentHelpCreateDto, StudentHelpUpdateDto>
    {
        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<StudentHelpInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<StudentHelpInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<StudentHelpInfo> GetEntityByNo(string no);
    }
}
