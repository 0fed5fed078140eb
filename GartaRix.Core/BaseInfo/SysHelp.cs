using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using IwbZero.BaseSysInfo;
using GartaRix.Authorization.Users;

namespace GartaRix.BaseInfo
{
    /// <summary>
    /// 系统帮助信息
    /// </summary>
    public class SysHelp:IwbSysHelp<User>
    {
    }
}
