/*
 * Named group of training roles with a string key and full audit fields, stored in
 * Bs_TrainingRoleGroups.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 训练角色组
    /// </summary>
    [Table("Bs_TrainingRoleGroups")]
    public class TrainingRoleGroupInfo : FullAuditedEntity<string, User>
    {
        /// <summary>
        /// Length limits that match RoleGroupName, Roles and Description by name; the properties
        /// below carry no MaxLength attribute themselves.
        /// </summary>
        public const int RoleGroupNameMaxLength = 50;
        public const int RolesMaxLength = 500;
        public const int DescriptionMaxLength = 500;
        
        /// <summary>
        /// 组名称
        /// </summary>
        public string RoleGroupName { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public string Roles { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
    }
}
