using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using IwbZero.BaseSysInfo;
using GartaRix.Authorization.Users;

namespace GartaRix.BaseInfo
{
    /// <summary>
    /// 系统附件信息
    /// </summary>
    public class SysAttachFile:IwbSysAttachFile<User>
    {
    }
}
