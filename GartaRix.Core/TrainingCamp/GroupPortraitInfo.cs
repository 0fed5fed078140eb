using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练小组数据时长表
    /// </summary>
    [Table("Train_CampGroupPortraits")]
    public class GroupPortraitInfo : AuditedEntity<int, User>
    {
        /// <summary>
        /// Caps the four remark columns and ZhuanJiaRemark at 1000 characters. The detail columns
        /// use int.MaxValue instead and are unbounded.
        /// </summary>
        public const int RemarkLength = 1000;

        /// <summary>
        ///     演练编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///     演练小组编号
        /// </summary>
        [MaxLength(128)]
        public string GroupNo { get; set; }

        /// <summary>
        ///     演练小组信息
        /// </summary>
        [ForeignKey("GroupNo")]
        public CampGroupInfo GroupInfo { get; set; }

        /// <summary>
        ///     分组名
        /// </summary>
        [NotMapped]
        public string GroupName => GroupInfo?.Name ?? "";

        /// <summary>
        ///     部署日期
        /// </summary>
        [NotMapped]
        public DateTime? StartDate => GroupInfo?.StartDate;

        /// <summary>
        ///     结束日期
        /// </summary>
        [NotMapped]
        public DateTime? EngDate => GroupInfo?.EngDate;

        /// <summary>
        ///     训练时长（分钟）
        /// </summary>
        [NotMapped]
        public decimal TrainingMinute => GroupInfo?.TrainingMinute ?? 0m;

        /// <summary>
        ///     演练名称
        /// </summary>
        [NotMapped]
        public string CampName => GroupInfo?.CampInfo?.Name ?? "";
        /// <summary>
        ///     场景数量
        /// </summary>
        public int SceneCount { get; set; }

        /// <summary>
        ///     角色数量
        /// </summary>
        public int RoleCount { get; set; }

        /// <summary>
        ///     命令数量
        /// </summary>
        public int CmdCount { get; set; }

        /// <summary>
        ///     画像场景备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string SceneRemark { get; set; }

        /// <summary>
        ///     画像司共备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string SiGongRemark { get; set; }

        /// <summary>
        ///     画像物理备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string WuLiRemark { get; set; }

        /// <summary>
        ///     画像短板命令
        /// </summary>
        [MaxLength(RemarkLength)]
        public string ShortRemark { get; set; }

        /// <summary>
        ///     场景详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string SceneInfos { get; set; }

        /// <summary>
        ///     训练详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string TrainingInfos { get; set; }

        /// <summary>
        ///     角色命令详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string RoleCmdInfos { get; set; }

        /// <summary>
        ///     演练分数详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string RoundScoreInfos { get; set; }

        /// <summary>
        ///     画像司共详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string SiGongInfos { get; set; }

        /// <summary>
        ///     画像物理详情
        /// </summary>
        [MaxLength(int.MaxValue)]
        public string WuLiInfos { get; set; }

        /// <summary>
        ///     专家点评
        /// </summary>
        [MaxLength(RemarkLength)]
        public string ZhuanJiaRemark { get; set; }
    }
}
