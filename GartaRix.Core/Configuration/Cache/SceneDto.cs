using System.Collections.Generic;
using WeEngine.ModelInfo;

namespace GartaRix.Configuration.Cache
{
    /// <summary>
    /// 场景（方案包场景 + 运行状态 + 引导 + 附件），缓存于 SceneInfoCache 的 "分组-路径"
    /// </summary>
    public class SceneDto : SceneModel
    {
        /// <summary>
        /// 引擎场景消息中的场景编号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 场景已结束
        /// </summary>
        public bool HasEnd { get; set; }

        public List<GuideModel> GuideInfos { get; set; }

        public List<CampAttachDto> Attaches { get; set; }
    }

    /// <summary>
    /// 分组已到达的场景路径，缓存于 SceneInfoCache 的 "SceneNos-分组"
    /// </summary>
    public class ScenePathDto
    {
        public bool hasChange { get; set; }

        public List<string> PathList { get; set; } = new List<string>();
    }
}
