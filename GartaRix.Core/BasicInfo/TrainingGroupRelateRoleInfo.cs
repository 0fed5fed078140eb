/*
 * Link row that joins one training role group to one training role through their string numbers.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 训练角色组件关联
    /// </summary>
    [Table("Bs_TrainingGroupRelateRoles")]
    public class TrainingGroupRelateRoleInfo
        : CreationAuditedEntity<int,User>
    {

        [MaxLength(128)]
        public string RoleGroupNo { get; set; }
        [MaxLength(128)]
        public string TrainRoleNo { get; set; }
        /// <summary>
        /// Each ForeignKey ties its navigation to the matching string number above.
        /// </summary>
        [ForeignKey("RoleGroupNo")]
        public TrainingRoleGroupInfo RoleGroupInfo { get; set; }
        [ForeignKey("TrainRoleNo")]
        public TrainingRoleInfo TrainingRoleInfo { get; set; }
    }
}
