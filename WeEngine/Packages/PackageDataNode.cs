/*
 * Merge a group's run state with the package's static tree so that every round, block, flow and
 * scene appears even if it never started. MergeNode first merges the round tree through
 * DataNode.MergeList, then brings each separately held run round up to date from the merged round
 * with the same Id. It changes this object in place and returns it for chaining.
 */
using System.Collections.Generic;
using System.Linq;

namespace WeEngine.Packages
{
    /// <summary>
    /// 一个小组一次方案包运行的状态树（引擎返回的 JSON，也可由方案包 XML 生成静态树）
    /// </summary>
    public class PackageDataNode
    {
        /// <summary>
        /// 运行编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 小组名称（引擎不填，由 GartaRix 写入）
        /// </summary>
        public string Name { get; set; }

        public string PackageNo { get; set; }

        public int CurrentRoundIndex { get; set; }

        public List<RoundDataNode> Children { get; set; } = new List<RoundDataNode>();

        public List<RoundDataNode> RunRoundInfos { get; set; } = new List<RoundDataNode>();

        public List<SceneDataNode> RunSceneInfos { get; set; } = new List<SceneDataNode>();

        public List<BehaviorDataNode> RunBehaviorInfos { get; set; } = new List<BehaviorDataNode>();

        public decimal FullScore { get; set; }

        public decimal RoundScore { get; set; }

        public decimal SystemScore { get; set; }

        /// <summary>
        /// 定性评估结果
        /// </summary>
        public string EvalQualitativeResult { get; set; }

        /// <summary>
        /// 把方案包的完整结构按 Id 并入 Children，再用合并后的轮次补全 RunRoundInfos，返回自身
        /// </summary>
        public PackageDataNode MergeNode(PackageDataNode packageNode)
        {
            if (packageNode == null)
            {
                return this;
            }
            PackageNo = string.IsNullOrEmpty(PackageNo) ? packageNode.PackageNo : PackageNo;
            // MergeList can return a null run list when the package has no rounds, so the fallback
            // keeps Children non-null.
            Children = DataNode.MergeList(Children, packageNode.Children, (r, pkg) => r.Merge(pkg)) ?? new List<RoundDataNode>();
            if (RunRoundInfos != null)
            {
                foreach (var round in RunRoundInfos)
                {
                    // 用合并后的同 Id 轮次补全，运行轮次因此也带上开始状态
                    var p = Children.FirstOrDefault(a => a.Id == round.Id);
                    // A run round that is the very object already in Children was merged by the
                    // line above, so merging it with itself is skipped; rounds with no matching Id
                    // are left as they are.
                    if (p != null && !Children.Contains(round))
                    {
                        round.Name = string.IsNullOrEmpty(round.Name) ? p.Name : round.Name;
                        round.Merge(p);
                    }
                }
            }
            return this;
        }
    }
}
