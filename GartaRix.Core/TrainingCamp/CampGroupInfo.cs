/*
 * Stores one assessment group of a camp in the Train_CampGroups table, with a string key and ABP's
 * full audit fields, including soft deletion. CampNo links it to CampInfo. CampName reads that
 * navigation and yields an empty string when CampInfo is not loaded. State, round, dates, minutes
 * and the unbounded RunningInfo text are plain columns that other code fills.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;
using GartaRix.BasicInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练考核小组
    /// </summary>
    [Table("Train_CampGroups")]
    public class CampGroupInfo : FullAuditedEntity<string, User>
    {
        /// <summary>
        /// Drives the MaxLength on Name, so changing it changes the column limit.
        /// </summary>
        public const int NameLength = 50;

        /// <summary>
        ///     名称
        /// </summary>
        [MaxLength(NameLength)]
        public string Name { get; set; }

        /// <summary>
        /// Foreign key to CampInfo, named by the ForeignKey attribute below. Its length of 128
        /// matches CampNo in the other camp entities.
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }
        /// <summary>
        ///     演练信息
        /// </summary>
        [ForeignKey("CampNo")]
        public CampInfo CampInfo { get; set; }

        /// <summary>
        ///     演练名称
        /// </summary>
        [NotMapped]
        public string CampName { get { return CampInfo?.Name ?? ""; } }

        /// <summary>
        ///     小组状态
        /// </summary>
        public int CampGroupState { get; set; }

        /// <summary>
        ///     轮次
        /// </summary>
        public int RoundIndex { get; set; }

        /// <summary>
        ///     部署日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        ///     结束日期
        /// </summary>
        public DateTime? EngDate { get; set; }

        /// <summary>
        ///     训练时长（分钟）
        /// </summary>
        public decimal TrainingMinute { get; set; }

        /// <summary>
        ///     演练过程记录
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string RunningInfo { get; set; }
    }
}
