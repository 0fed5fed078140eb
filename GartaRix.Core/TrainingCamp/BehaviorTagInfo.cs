using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     行为标签库
    /// </summary>
    [Table("Train_BehaviorTags")]
    public class BehaviorTagInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        ///     标签编码
        /// </summary>
        [MaxLength(20)]
        public string TagNo { get; set; }

        /// <summary>
        ///     标签名称
        /// </summary>
        [MaxLength(50)]
        public string TagName { get; set; }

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
