using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;
using GartaRix.BasicInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练小组角色
    /// </summary>
    [Table("Train_CampGroupRoles")]
    public class GroupRoleInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        ///     小组编号
        /// </summary>
        [MaxLength(128)]
        public string GroupNo { get; set; }

        /// <summary>
        ///     角色名称
        /// </summary>
        [MaxLength(1000)]
        public string RoleNames { get; set; }

        /// <summary>
        ///     角色组编号
        /// </summary>
        [MaxLength(200)]
        public string RoleGroupNos { get; set; }

        /// <summary>
        ///     自定义角色
        /// </summary>
        [MaxLength(500)]
        public string CustomRoles { get; set; }

    }
}
