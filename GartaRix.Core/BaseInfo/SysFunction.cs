using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using IwbZero.BaseSysInfo;
using GartaRix.Authorization.Users;

namespace GartaRix.BaseInfo
{
    /// <summary>
    /// 系统功能信息
    /// </summary>
    public class SysFunction : IwbSysFunction<User>
    {
    }
}
