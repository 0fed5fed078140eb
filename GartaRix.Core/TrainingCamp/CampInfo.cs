using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using GartaRix.Authorization.Users;
using GartaRix.BasicInfo;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练信息表
    /// </summary>
    [Table("Train_Camps")]
    public class CampInfo : FullAuditedEntity<string, User>
    {
        /// <summary>
        /// These constants feed the MaxLength attributes below. Changing one alters the column
        /// width and needs a schema migration.
        /// </summary>
        public const int NameLength = 50;
        /// <summary>
        /// Variable holds up to 1000 characters.
        /// </summary>
        public const int VariableLength = 1000;
        public const int AddressLength = 200;
        /// <summary>
        /// ScoreRule is limited to 100 characters, far shorter than the other text fields.
        /// </summary>
        public const int ScoreRuleLength = 100;
        /// <summary>
        /// PackageNo is limited to 20 characters. PackageName uses a literal 50 rather than a
        /// constant.
        /// </summary>
        public const int PackageNoLength = 20;
        public const int RoleNamesLength = 500;
        public const int DescLength = 500;
        public const int TagLength = 500;
        public const int RemarkLength = 500;

        /// <summary>
        ///     演练名称
        /// </summary>
        [MaxLength(NameLength)]
        public string Name { get; set; }

        /// <summary>
        ///     程式编号
        /// </summary>
        [MaxLength(PackageNoLength)]
        public string PackageNo { get; set; }

        /// <summary>
        ///     程式名称
        /// </summary>
        [MaxLength(50)]
        public string PackageName { get; set; }

        /// <summary>
        ///     引擎类型
        /// </summary>
        public int EngineModelType { get; set; }

        /// <summary>
        ///     演练状态
        /// </summary>
        public int CampState { get; set; }
        /// <summary>
        ///     演练地址
        /// </summary>
        [MaxLength(AddressLength)]
        public string Address { get; set; }

        /// <summary>
        ///     评估角色名称
        /// </summary>
        [MaxLength(RoleNamesLength)]
        public string AssessRoleNames { get; set; }
        /// <summary>
        ///     自动评估
        /// </summary>
        public bool AssessAuto { get; set; }

        /// <summary>
        ///     每轮分数
        /// </summary>
        public decimal RoundScore { get; set; }

        /// <summary>
        ///     变量
        /// </summary>
        [MaxLength(VariableLength)]
        public string Variable { get; set; }

        /// <summary>
        ///     计分规则
        /// </summary>
        [MaxLength(ScoreRuleLength)]
        public string ScoreRule { get; set; }

        /// <summary>
        ///     计划日期
        /// </summary>
        public DateTime PlanDate { get; set; }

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
        ///     每轮最长时长（分钟）
        /// </summary>
        public decimal MaxRoundMinute { get; set; }

        /// <summary>
        ///     描述
        /// </summary>
        [MaxLength(DescLength)]
        public string Description { get; set; }

        /// <summary>
        ///     评估行为标签
        /// </summary>
        [MaxLength(TagLength)]
        public string EvalBehaviorTags { get; set; }
        /// <summary>
        ///     备注
        /// </summary>
        [MaxLength(RemarkLength)]
        public string Remark { get; set; }
    }
}
