/*
 * Remark used by portraits, with an int key and full audit fields, stored in Bs_PortraitRemark.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 画像备注信息
    /// </summary>
    [Table("Bs_PortraitRemark")]
    public class PortraitRemarkInfo
        : FullAuditedEntity<int,User>
    {

        public const int NameMaxLength = 50;

        public const int ContentMaxLength = 500;

        public const int RemarkMaxLength = 500;

        /// <summary>
        /// 名称
        /// </summary>
        [MaxLength(NameMaxLength)]
        public string Name { get; set; }

        /// <summary>
        /// RemarkContent is capped by ContentMaxLength and Remark by RemarkMaxLength; both are 500
        /// now but are set apart, so either can change alone.
        /// </summary>
        [MaxLength(ContentMaxLength)]
        public string RemarkContent { get; set; }

        /// <summary>
        /// 备注类型
        /// </summary>
        public int RemarkType { get; set; }

        /// <summary>
        /// 备忘录
        /// </summary>
        [MaxLength(RemarkMaxLength)]
        public string Remark { get; set; }
    }
}
