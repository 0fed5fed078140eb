/*
 * Answer to a phone test question, kept in Bs_PhoneQuestionAnswers with an int key and full audit
 * fields tied to User. Each answer points to its question through the string QuestionNo.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GartaRix.Authorization.Users;

namespace GartaRix.BasicInfo
{
    [Table("Bs_PhoneQuestionAnswers")]
    public class PhoneAnswerInfo : FullAuditedEntity<int,User>
    {
        public const int NameMaxLength = 50;

        public const int TagMaxLength = 200;

        public const int ContentMaxLength = 200;

        public const int KeywordMaxLength = 100;

        [MaxLength(ContentMaxLength)]
        public string Content { get; set; }

        [MaxLength(KeywordMaxLength)]
        public string Keywords { get; set; }

        /// <summary>
        /// 类型:1.SyEng 2.CnChi 3.MyEng 
        /// </summary>
        public int Type { get; set; }

        [MaxLength(128)]
        public string QuestionNo { get; set; }
        /// <summary>
        /// Ties the navigation to QuestionNo, so setting the scalar alone links the answer to its
        /// question.
        /// </summary>
        [ForeignKey("QuestionNo")]
        public PhoneQuestionInfo QuestionInfo { get; set; }
    }
}
