/*
 * Model a run's state as a tree, round to block to flow to flow node to scene, and fill it from
 * the package's static tree. Each Merge method merges its own fields and then passes each child
 * list to MergeList with the child's Merge, so one call on a round walks its whole subtree. Run
 * values win: names, paths and round indexes come from the package only when empty or zero, and
 * scene variables only for keys the run lacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WeEngine.CommonDto;

namespace WeEngine.Packages
{
    /// <summary>
    /// 运行树节点的公共部分：编号、名称、是否已开始
    /// </summary>
    public abstract class DataNode
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsStart { get; set; }

        /// <summary>
        /// 按 Id 把方案包的静态节点并入运行节点：运行中没有的节点原样加入（未开始），
        /// 已有的补全名称并逐层合并；只在运行中出现的节点保留在最后。
        /// 加入的静态节点不会被改写，所以缓存中的方案包树保持不变。
        /// </summary>
        internal static List<T> MergeList<T>(List<T> run, List<T> package, System.Action<T, T> merge) where T : DataNode
        {
            // A null package list returns the run list itself, which may be null;
            // PackageDataNode.MergeNode replaces a null result.
            if (package == null)
            {
                return run;
            }
            var list = new List<T>();
            foreach (var p in package)
            {
                // Matching is by Id and the first run node wins, so a later run node with the same
                // Id is not merged but is still kept by the tail step below.
                var r = run?.FirstOrDefault(a => a.Id == p.Id);
                if (r == null)
                {
                    // The package node itself is added, not a copy, so the result shares that node
                    // with the package tree.
                    list.Add(p);
                    continue;
                }
                if (string.IsNullOrEmpty(r.Name))
                {
                    r.Name = p.Name;
                }
                merge(r, p);
                list.Add(r);
            }
            if (run != null)
            {
                // Contains compares references, since DataNode does not override Equals; e.g. run
                // [B, X] and package [A, B] give [A from the package, B merged, X].
                list.AddRange(run.Where(a => !list.Contains(a)));
            }
            return list;
        }
    }

    public class RoundDataNode : DataNode
    {
        /// <summary>
        /// 轮次，从 1 开始
        /// </summary>
        public int RoundIndex { get; set; }

        public List<BlockDataNode> Children { get; set; } = new List<BlockDataNode>();

        /// <summary>
        /// 本轮实际运行过的情景流
        /// </summary>
        public List<FlowDataNode> RunFlowInfos { get; set; } = new List<FlowDataNode>();

        /// <summary>
        /// 本轮实际运行过的场景
        /// </summary>
        public List<SceneDataNode> RunSceneInfos { get; set; } = new List<SceneDataNode>();

        internal void Merge(RoundDataNode package)
        {
            // Zero counts as unset, so a run round without an index takes the package's.
            RoundIndex = RoundIndex == 0 ? package.RoundIndex : RoundIndex;
            Children = MergeList(Children, package.Children, (r, p) => r.Merge(p));
        }
    }

    public class BlockDataNode : DataNode
    {
        public List<FlowDataNode> Children { get; set; } = new List<FlowDataNode>();

        internal void Merge(BlockDataNode package)
        {
            Children = MergeList(Children, package.Children, (r, p) => r.Merge(p));
        }
    }

    public class FlowDataNode : DataNode
    {
        /// <summary>
        /// 情景流的首层流程节点
        /// </summary>
        public List<FlowNodeDataNode> Children { get; set; } = new List<FlowNodeDataNode>();

        internal void Merge(FlowDataNode package)
        {
            Children = MergeList(Children, package.Children, (r, p) => r.Merge(p));
        }
    }

    /// <summary>
    /// 流程节点：挂着若干场景，Children 是下一步的节点
    /// </summary>
    public class FlowNodeDataNode : DataNode
    {
        public List<FlowNodeDataNode> Children { get; set; } = new List<FlowNodeDataNode>();

        public List<SceneDataNode> SceneNodes { get; set; } = new List<SceneDataNode>();

        internal void Merge(FlowNodeDataNode package)
        {
            // Scenes and next-step nodes are merged separately, each by Id within its own list.
            SceneNodes = MergeList(SceneNodes, package.SceneNodes, (r, p) => r.Merge(p));
            Children = MergeList(Children, package.Children, (r, p) => r.Merge(p));
        }
    }

    /// <summary>
    /// 场景的运行状态（Id 为场景编号，Path 为脚本路径）
    /// </summary>
    public class SceneDataNode : DataNode
    {
        public string Path { get; set; }

        public bool IsEnd { get; set; }

        /// <summary>
        /// 运行时变量（名称 -> 值）
        /// </summary>
        public Hashtable Variables { get; set; } = new Hashtable();

        /// <summary>
        /// 本场景各行为标签的得分
        /// </summary>
        public List<TagScoreInfo> BehaviorTagPer { get; set; } = new List<TagScoreInfo>();

        /// <summary>
        /// 取运行变量的副本；skipEmpty 为 true 时去掉值为空的变量，合并时不会把场景的默认值清空
        /// </summary>
        public Hashtable GetVariables(bool skipEmpty)
        {
            // Only the table is new; the values are the same objects, so the copy is shallow.
            var table = new Hashtable();
            if (Variables != null)
            {
                foreach (DictionaryEntry entry in Variables)
                {
                    // A null value counts as empty, as does a value whose ToString returns an
                    // empty string.
                    if (!skipEmpty || !string.IsNullOrEmpty(entry.Value?.ToString()))
                    {
                        table[entry.Key] = entry.Value;
                    }
                }
            }
            return table;
        }

        internal void Merge(SceneDataNode package)
        {
            Path = string.IsNullOrEmpty(Path) ? package.Path : Path;
            // 补上运行中没有的变量默认值
            Variables = Variables ?? new Hashtable();
            if (package.Variables != null)
            {
                foreach (DictionaryEntry entry in package.Variables)
                {
                    // An existing key keeps its run value even if it is null or empty; only absent
                    // keys get the package default, e.g. run {A: ""} stays empty while a missing A
                    // takes the package value.
                    if (!Variables.ContainsKey(entry.Key))
                    {
                        Variables[entry.Key] = entry.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 运行中评估过的行为规则
    /// </summary>
    public class BehaviorDataNode
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// 行为已达成（匹配成功）
        /// </summary>
        public bool IsMatch { get; set; }
    }
}
