using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;
using GartaRix.BasicInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练及考官组关系
    /// </summary>
    [Table("Train_CampRoleGroups")]
    public class CampRelateGroupRoleInfo : CreationAuditedEntity<int, User>
    {

        /// <summary>
        ///     角色组No
        /// </summary>
        [MaxLength(128)]
        public string RoleGroupNo { get; set; }

        /// <summary>
        ///     角色组信息
        /// </summary>
        [ForeignKey("RoleGroupNo")]
        public TrainingRoleGroupInfo TrainingRoleGroupInfo { get; set; }

        /// <summary>
        ///     演练编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///     演练信息
        /// </summary>
        [ForeignKey("CampNo")]
        public CampInfo CampInfo { get; set; }

    }
}
