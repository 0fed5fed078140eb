/*
 * Phone test question with a string key, stored in Bs_PhoneQuestions with full audit fields tied
 * to User; answers refer back to its Id through QuestionNo.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    [Table("Bs_PhoneQuestions")]
    public class PhoneQuestionInfo : FullAuditedEntity<string,User>
    {
        public const int NameMaxLength = 50;

        public const int TagMaxLength = 200;

        public const int ContentMaxLength = 200;

        /// <summary>
        /// Name is capped at NameMaxLength (50) and Content at ContentMaxLength (200).
        /// </summary>
        [MaxLength(NameMaxLength)]
        public string Name { get; set; }

        [MaxLength(ContentMaxLength)]
        public string Content { get; set; }

        /// <summary>
        /// 类型:1.SyEng 2.CnChi 3.MyEng 
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 标签
        /// </summary>
        [MaxLength(TagMaxLength)]
        public string Tag { get; set; }
    }
}
