/*
 * Entity for one named setting in table Sys_Settings. Name is required and limited to 256
 * characters, Value has no MaxLength, and Type gives the setting's scope.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace IwbZero.Authorization.Base.SystemInfo
{
    /// <summary>
    /// 系统设置；Type 0系统 1租户 2用户
    /// </summary>
    [Table("Sys_Settings")]
    public class SysSetting : Entity<long>
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; }

        public string Value { get; set; }

        [MaxLength(50)]
        public string DisplayName { get; set; }

        public int? Type { get; set; }

        [MaxLength(500)]
        public string Description { get; set; }

        [MaxLength(500)]
        public string Remark { get; set; }
    }
}
