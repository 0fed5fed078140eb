using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.Configuration.Cache;
using GartaRix.TrainingCamp.Dto;
using GartaRix.TrainingCamp.Dto.Package;
using WeEngine.CommonDto.WeInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    /// 培训营服务
    /// </summary>
    public interface ICampAppService : IIwbZeroAsyncCrudAppService<CampDto, string,
      IwbPagedRequestDto, CampCreateDto, CampUpdateDto>
    {
        /// <summary>
        /// 获取打包文件下拉框代码
        /// </summary>
        /// <returns></returns>
        Task<string> GetPackageSelectStr();

        /// <summary>
        /// 检查培训营是否能分组
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<string> CheckCampGroup(string no);

        /// <summary>
        /// 分组
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<string> Group(GroupCreateDto input);

        /// <summary>
        /// 获取附件简述代码
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<string> GetAttachSelectStr(string no);

        /// <summary>
        /// 检查是否能附件
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<string> CheckAttach(string no);

        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task AttachFile(CampSceneAttachDto input);

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task DeleteAttach(string no);

        /// <summary>
        /// 获取场景附件列表
        /// </summary>
        /// <param name="input"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PagedResultDto<CampSceneAttachDto>> GetSceneAttaches(IwbPagedRequestDto input, string no);

        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="input"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<PagedResultDto<CampAttachDto>> GetAttachFiles(IwbPagedRequestDto input, string no);

        /// <summary>
        /// 获取培训营行为标签
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<CampTagDto> GetBehaviorTags(string no);

        /// <summary>
        /// 保存培训营行为标签
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task BehaviorTag(CampTagDto input);

        /// <summary>
        /// 获取培训角色组
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<CampRoleGroupDto> GetGroupRoles(string no);

        /// <summary>
        /// 保存培训角色组
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task RoleGroup(CampRoleGroupDto input);

        /// <summary>
        /// 获取培训营打包设定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="packageNo"></param>
        /// <returns></returns>
        Task<PackageSettingDto> GetPackageSetting(string id, string packageNo);

        /// <summary>
        /// 获取培训营打包数据
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        WePackageDetailDto GetPackageDetail(string no);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<CampInfo> GetEntity(EntityDto<string> input);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Task<CampInfo> GetEntityById(string id);

        /// <summary>
        /// 获取单实体给钉钉
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        Task<CampInfo> GetEntityByNo(string no);
    }
}
