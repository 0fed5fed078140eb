using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Newtonsoft.Json;
using GartaRix.Authorization.Users;

namespace GartaRix.TrainingCamp
{
    /// <summary>
    ///     演练小组成绩
    /// </summary>
    [Table("Train_CampGroupScores")]
    public class GroupScoreInfo : CreationAuditedEntity<int, User>
    {
        /// <summary>
        ///     演练编号
        /// </summary>
        [MaxLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///     小组编号
        /// </summary>
        [MaxLength(128)]
        public string GroupNo { get; set; }
        /// <summary>
        ///     小组信息
        /// </summary>
        [ForeignKey("GroupNo")]
        public CampGroupInfo CampGroupInfo { get; set; }

        /// <summary>
        ///     轮次
        /// </summary>
        public int RoundIndex { get; set; }

        /// <summary>
        ///     系统计算成绩
        /// </summary>
        public decimal SystemScore { get; set; }

        /// <summary>
        ///     矫正分数
        /// </summary>
        public decimal CorrectionScore { get; set; }

        /// <summary>
        ///     人工专家评分
        /// </summary>
        public decimal SpecialistScore { get; set; }

        /// <summary>
        ///     在线参考评分
        /// </summary>
        public decimal ReferenceScore { get; set; }

        /// <summary>
        ///     最终评分
        /// </summary>
        public decimal FinalTotalScore { get; set; }

        /// <summary>
        ///     观众评分
        /// </summary>
        public decimal AudienceScore { get; set; }

        /// <summary>
        ///     手机发布评分
        /// </summary>
        public decimal PhoneScore { get; set; }


        /// <summary>
        ///     行为标签分数
        /// </summary>
        public string BehaviorTagScoreInfo { get; set; }
    }

    /// <summary>
    ///     考核个分数
    /// </summary>
    public class ScoreInfo
    {
        /// <summary>
        /// A parameterless constructor is kept so that Newtonsoft.Json can create instances while
        /// deserializing.
        /// </summary>
        public ScoreInfo()
        {
            
        }

        /// <summary>
        /// Builds one named score entry. It serializes as {"n": name, "v": value}, for example
        /// ("Final", 80.5m) becomes {"n":"Final","v":80.5}. The short keys are part of the stored
        /// JSON format, so renaming them breaks existing data.
        /// </summary>
        public ScoreInfo(string name, decimal value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        ///     分数名称
        /// </summary>
        [JsonProperty("n")] public string Name { get; set; }

        /// <summary>
        ///     分数
        /// </summary>
        [JsonProperty("v")] public decimal Value { get; set; }

    }
}
