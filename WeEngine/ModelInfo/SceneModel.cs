using System.Collections;

namespace WeEngine.ModelInfo
{
    /// <summary>
    /// 方案包中的一个场景定义（WePackageDetailDto.Scenes 的元素）
    /// </summary>
    public class SceneModel
    {
        /// <summary>
        /// 场景编号
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 脚本路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 引导信息编号，逗号分隔（对应 WePackageDetailDto.Guides[].Id）
        /// </summary>
        public string GuideNos { get; set; }

        /// <summary>
        /// 行为规则编号，逗号分隔（对应 WePackageDetailDto.Behaviors[].Id）
        /// </summary>
        public string BehaviorNos { get; set; }

        /// <summary>
        /// 场景变量（名称 -> 值）
        /// </summary>
        public Hashtable Variables { get; set; } = new Hashtable();
    }

    /// <summary>
    /// 方案包中的引导信息
    /// </summary>
    public class GuideModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 方案包中的行为规则
    /// </summary>
    public class BehaviorModel
    {
        public string Id { get; set; }

        public string Path { get; set; }

        public string Description { get; set; }
    }
}
