/*
 * Links a StudentHelpInfo, through HelpNo, to a CampInfo, through CampNo. Each link is stored as
 * its own row in Train_CampHelps, with an int key and creation audit fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;
using GartaRix.BasicInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     考核援助
    /// </summary>
    [Table("Train_CampHelps")]
    public class CampHelpInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        ///     援助编号
        /// </summary>
        public string HelpNo { get; set; }

        /// <summary>
        ///     援助信息
        /// </summary>
        [ForeignKey("HelpNo")]
        public StudentHelpInfo HelpInfo { get; set; }

        /// <summary>
        /// Capped at 128 like CampNo elsewhere, while HelpNo carries no MaxLength.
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
