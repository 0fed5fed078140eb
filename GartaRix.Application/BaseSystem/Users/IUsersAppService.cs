using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.BaseSystem.Users.Dto;

namespace GartaRix.BaseSystem.Users
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public interface IUsersAppService : IIwbZeroAsyncCrudAppService<UserDto, long, IwbPagedRequestDto, UserCreateDto, UserUpdateDto>
    {
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task ChangeLanguage(ChangeUserLanguageDto input);

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<bool> ChangePassword(ChangePasswordDto input);

        /// <summary>
        /// 锁定指定用户
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task ResetLock(EntityDto<long> input);

        /// <summary>
        /// 重设密码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task ResetPassword(EntityDto<long> input);

        /// <summary>
        /// 用户授权
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task Auth(AuthDto input);

        /// <summary>
        /// 获取用与角色列
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<string[]> GetUserRoles(long userId);

        /// <summary>
        /// 获取用户权限
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        Task<PermissionAuthDto> GetPermissions(long userId);
    }
}
