using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace IwbZero.BaseSysInfo
{
    /// <summary>
    /// 系统帮助（项目未使用其字段，只保留主键和审计字段）
    /// </summary>
    [Table("Sys_Helps")]
    public abstract class IwbSysHelp<TUser> : FullAuditedEntity<int, TUser>
        where TUser : IEntity<long>
    {
    }
}
