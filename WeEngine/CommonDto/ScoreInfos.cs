using System.Collections.Generic;

namespace WeEngine.CommonDto
{
    /// <summary>
    /// 一个行为标签的得分
    /// </summary>
    public class TagScoreInfo
    {
        public string TagNo { get; set; }

        /// <summary>
        /// 引擎计算的得分
        /// </summary>
        public decimal SystemScore { get; set; }

        /// <summary>
        /// 人工修正的得分（不为 0 时优先）
        /// </summary>
        public decimal CorrectionScore { get; set; }

        /// <summary>
        /// 满分（0 表示不评分）
        /// </summary>
        public decimal TotalScore { get; set; }
    }

    /// <summary>
    /// 轮次评分消息（MessageType.RoundScore）的内容
    /// </summary>
    public class RoundScoreInfo
    {
        public int RoundIndex { get; set; }

        public decimal RoundScore { get; set; }

        public List<TagScoreInfo> TagScores { get; set; }

        /// <summary>
        /// "日志Id|..."：| 前为产生该评分的小组日志 Id
        /// </summary>
        public string KeyWords { get; set; }
    }
}
