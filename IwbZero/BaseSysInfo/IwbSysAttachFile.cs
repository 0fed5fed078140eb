/*
 * Abstract base entity for attachment metadata mapped to Sys_AttachFiles. It has ABP full
 * auditing, with creator, modifier and deleter users of type TUser and soft delete, plus an
 * optional tenant.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace IwbZero.BaseSysInfo
{
    /// <summary>
    /// 系统附件（文件本身保存在 FilePath，表中不存内容）
    /// </summary>
    [Table("Sys_AttachFiles")]
    public abstract class IwbSysAttachFile<TUser> : FullAuditedEntity<int, TUser>, IMayHaveTenant
        where TUser : IEntity<long>
    {
        [MaxLength(32)]
        public string AttachNo { get; set; }

        /// <summary>
        /// TableName, ColumnName and SourceKey are plain strings, not foreign keys, so nothing in
        /// the database checks that the referenced row exists.
        /// </summary>
        [MaxLength(50)]
        public string TableName { get; set; }

        [MaxLength(50)]
        public string ColumnName { get; set; }

        [MaxLength(50)]
        public string SourceKey { get; set; }

        [MaxLength(50)]
        public string FileTitle { get; set; }

        [MaxLength(50)]
        public string FileName { get; set; }

        [MaxLength(500)]
        public string FilePath { get; set; }

        [MaxLength(20)]
        public string FileType { get; set; }

        [MaxLength(10)]
        public string FileExt { get; set; }

        [MaxLength(500)]
        public string Description { get; set; }

        public int? TenantId { get; set; }
    }
}
