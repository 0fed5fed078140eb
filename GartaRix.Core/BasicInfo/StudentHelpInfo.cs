/*
 * Help text for students, with a string key and full audit fields, stored in Bs_StudentHelps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    /// <summary>
    /// 学生辅助话术
    /// </summary>
    [Table("Bs_StudentHelps")]
    public class StudentHelpInfo : FullAuditedEntity<string,User>
    {
        public const int NameMaxLength = 50;

        public const int ContentMaxLength = 200;

        /// <summary>
        /// 名称
        /// </summary>
        [MaxLength(NameMaxLength)]
        public string HelpName { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [MaxLength(ContentMaxLength)]
        public string HelpContent { get; set; }
    }
}
