/*
 * Build the report view of a run: each round holds its scenes and tag results, each scene carries
 * the package scene's identity and variables plus the behaviors evaluated in it, and each tag
 * result turns raw scores into a capped percentage and a level name. The constructors copy from
 * package and run models. The Behaviors and BehaviorTags lists and BehaviorDto.Description are
 * left null for the caller to fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using WeEngine.ModelInfo;
using WeEngine.Packages;

namespace WeEngine.CommonDto.ReportDto
{
    /// <summary>
    /// 演练报告中的一轮
    /// </summary>
    public class ReportRoundSceneDto
    {
        public int RoundIndex { get; set; }

        public List<ReportSceneDto> SceneInfos { get; set; }

        public List<ReportBehaviorTagDto> BehaviorTags { get; set; }
    }

    /// <summary>
    /// 演练报告中的一个场景
    /// </summary>
    public class ReportSceneDto
    {
        public ReportSceneDto(SceneModel packageScene)
        {
            Id = packageScene.Id;
            Name = packageScene.Name;
            Path = packageScene.Path;
            // Assigns the same Hashtable instance, so changes made through either object show in
            // the other.
            Variables = packageScene.Variables;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public Hashtable Variables { get; set; }

        public List<BehaviorDto> Behaviors { get; set; }

        public List<ReportBehaviorTagDto> BehaviorTags { get; set; }
    }

    /// <summary>
    /// 标签的得分百分比与等级
    /// </summary>
    public class ReportBehaviorTagDto
    {
        /// <summary>
        /// 未评分的标签
        /// </summary>
        public ReportBehaviorTagDto(string tagNo)
        {
            TagNo = tagNo;
            Level = "";
        }

        /// <summary>
        /// reportLevel（设置 REPORTTAGLEVEL）为 "下限:等级" 的逗号列表，如 "90:优秀,75:良好,60:合格,0:待提高"；
        /// 得分百分比 =（修正分不为 0 时取修正分，否则系统分）* 100 / 满分，取不超过它的最大下限对应的等级
        /// </summary>
        public ReportBehaviorTagDto(TagScoreInfo score, string reportLevel)
        {
            TagNo = score.TagNo;
            var value = score.CorrectionScore == 0 ? score.SystemScore : score.CorrectionScore;
            // A zero TotalScore gives 0 instead of dividing by zero; otherwise the percentage is
            // capped at 100 and rounded to two places, e.g. system 6, correction 0, total 8 gives
            // 75.00, and correction 10 over total 8 gives 100.
            Score = score.TotalScore == 0 ? 0 : Math.Round(Math.Min(value * 100 / score.TotalScore, 100), 2);
            Level = "";
            decimal best = -1;
            foreach (var item in (reportLevel ?? "").Split(','))
            {
                var pair = item.Split(':');
                decimal min;
                // Entries without exactly one colon or with an unparsable limit are skipped; only
                // a strictly larger limit replaces the current one, so list order does not matter
                // and the first of two equal limits wins. With Score 75 and limits 90, 75, 60, 0
                // the 75 entry is chosen; if no limit is at or below the score, Level stays empty.
                if (pair.Length == 2 && decimal.TryParse(pair[0].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out min) && min <= Score && min > best)
                {
                    best = min;
                    Level = pair[1].Trim();
                }
            }
        }

        public string TagNo { get; set; }

        /// <summary>
        /// 得分百分比 0-100
        /// </summary>
        public decimal Score { get; set; }

        public string Level { get; set; }
    }

    /// <summary>
    /// 运行中评估的行为规则
    /// </summary>
    public class BehaviorDto
    {
        public BehaviorDto(BehaviorDataNode behavior)
        {
            Id = behavior.Id;
            Name = behavior.Name;
            Path = behavior.Path;
            IsMatch = behavior.IsMatch;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsMatch { get; set; }

        public string Description { get; set; }
    }
}
