/*
 * Shape the chart data for one training round: a tree of flow nodes for the hierarchy, plus the
 * flows that actually ran, each as an ordered list of point names. The collection properties on
 * the round, the tree node and the flow start as empty lists, so callers can add to them right
 * after construction. The lists on RoundScoreDto and TagScoreDto start null until assigned.
 * RoundScoreDto holds a group's per-round score series next to two per-tag series.
 */
using System.Collections.Generic;

namespace WeEngine.CommonDto.PortraitDto
{
    /// <summary>
    /// 一轮的情景流图表数据
    /// </summary>
    public class TrainingRoundInfoDto
    {
        public TrainingRoundInfoDto(int roundIndex)
        {
            RoundIndex = roundIndex;
        }

        public int RoundIndex { get; set; }

        /// <summary>
        /// 情景流层级树
        /// </summary>
        public List<TrainingInfoDto> Infos { get; set; } = new List<TrainingInfoDto>();

        /// <summary>
        /// 实际运行的情景流（各自的场景点链）
        /// </summary>
        public List<FcFlowInfoDto> FcFlowInfos { get; set; } = new List<FcFlowInfoDto>();

        /// <summary>
        /// Appends as given, with no check for a flow of the same name, so adding the same flow
        /// twice gives two entries.
        /// </summary>
        public void AddFcFlowInfo(FcFlowInfoDto flowInfo)
        {
            FcFlowInfos.Add(flowInfo);
        }
    }

    /// <summary>
    /// 情景流树的一个节点
    /// </summary>
    public class TrainingInfoDto
    {
        public TrainingInfoDto(string name, string id, bool isStart)
        {
            Name = name;
            Id = id;
            IsStart = isStart;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsStart { get; set; }

        /// <summary>
        /// Depth comes from nesting Children; a leaf has an empty list, not null.
        /// </summary>
        public List<TrainingInfoDto> Children { get; set; } = new List<TrainingInfoDto>();
    }

    /// <summary>
    /// 一条情景流：已开始的场景依次排列
    /// </summary>
    public class FcFlowInfoDto
    {
        public FcFlowInfoDto(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<PointDto> FlowInfos { get; set; } = new List<PointDto>();
    }

    public class PointDto
    {
        public PointDto(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// 小组各轮的分数序列
    /// </summary>
    public class RoundScoreDto
    {
        public List<decimal> ScoreInfos { get; set; }

        public List<TagScoreDto> SiGongInfos { get; set; }

        public List<TagScoreDto> WuLiInfos { get; set; }
    }

    /// <summary>
    /// 一个标签各轮的得分百分比
    /// </summary>
    public class TagScoreDto
    {
        public string Name { get; set; }

        public List<decimal> TagScoreInfos { get; set; }
    }
}
