/*
 * Abstract base entity in Sys_States that maps a code stored in a given table and column to the
 * text shown for it, with full auditing by TUser.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace IwbZero.BaseSysInfo
{
    /// <summary>
    /// 状态字典：某表某列的一个状态编码及其显示值；CodeMapping 为与之互为镜像的状态编码
    /// </summary>
    [Table("Sys_States")]
    public abstract class IwbSysState<TUser> : FullAuditedEntity<int, TUser>
        where TUser : IEntity<long>
    {
        [MaxLength(50)]
        public string TableName { get; set; }

        [MaxLength(50)]
        public string ColumnName { get; set; }

        [MaxLength(50)]
        public string CodeValue { get; set; }

        [MaxLength(100)]
        public string DisplayValue { get; set; }

        /// <summary>
        /// Stored as text only; nothing here checks that the mapped code exists.
        /// </summary>
        [MaxLength(50)]
        public string CodeMapping { get; set; }
    }
}
