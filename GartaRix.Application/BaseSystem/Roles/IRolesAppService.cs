using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using GartaRix.BaseSystem.Roles.Dto;
using GartaRix.BaseSystem.Users.Dto;

namespace GartaRix.BaseSystem.Roles
{
    /// <summary>
    /// Role service. It adds lookups, authorization and permission reads on top of the standard
    /// CRUD contract for roles, which are keyed by int.
    /// </summary>
    public interface IRolesAppService : IIwbZeroAsyncCrudAppService<RoleDto, int, IwbPagedRequestDto, RoleCreateDto, RoleUpdateDto>
    {
        /// <summary>
        /// Fetches one role by its int id. Callers should use this instead of the paged CRUD query
        /// when only a single role is needed.
        /// </summary>
        Task<RoleDto> GetRoleByIdAsync(int roleId);

        /// <summary>
        /// 获取角色类型
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetRoleTypeSelect();

        /// <summary>
        /// 获取使用指定角色的用户列表
        /// </summary>
        /// <param name="roleName"></param>
        /// <returns></returns>
        Task<List<long>> GetUsersInRoleAsync(string roleName);

        /// <summary>
        /// 角色授权
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task Auth(AuthDto input);

        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>
        Task<PermissionAuthDto> GetPermissions(int roleId);
    }
}
