using System.Collections.Generic;

namespace WeEngine.Packages
{
    /// <summary>
    /// 方案包的界面结构：XML 的每个元素（package/round/block/flow/node/scene）一个节点
    /// </summary>
    public class PackageNode
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 元素名：package、round、block、flow、node 或 scene
        /// </summary>
        public string NodeType { get; set; }

        /// <summary>
        /// 场景的脚本路径（其他节点为空）
        /// </summary>
        public string Path { get; set; }

        public List<PackageNode> Children { get; set; } = new List<PackageNode>();
    }
}
