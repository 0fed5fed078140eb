/*
 * Training role with a string key and full audit fields, stored in Bs_TrainingRoles.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 训练角色
    /// </summary>
    [Table("Bs_TrainingRoles")]
    public class TrainingRoleInfo : FullAuditedEntity<string,User>
    {
        public const int NameMaxLength = 50;
        public const int DescriptionMaxLength = 200;

        [MaxLength(NameMaxLength)]
        public string RoleName { get; set; }

        [MaxLength(DescriptionMaxLength)]
        public string Description { get; set; }
        /// <summary>
        /// Flag that marks whether the role is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }
            
    }
}
