/*
 * Describe what the platform returns about a package: the detail with scenes, tags, guides and
 * behaviors, the summary with roles and default assessment settings, and the raw XML. In the
 * detail, scenes refer to guides and behaviors through comma-separated Id lists, so the four lists
 * are read together.
 */
using System.Collections.Generic;
using WeEngine.ModelInfo;

namespace WeEngine.CommonDto.WeInfo
{
    /// <summary>
    /// 方案包详情，平台 WePackage/GetPackageDetail?no= 返回
    /// </summary>
    public class WePackageDetailDto
    {
        /// <summary>
        /// The four detail lists start empty, so an object built without setting them has empty
        /// lists; AllRoles on the summary stays null unless supplied.
        /// </summary>
        public List<SceneModel> Scenes { get; set; } = new List<SceneModel>();

        public List<WeBehaviorTagDto> BehaviorTags { get; set; } = new List<WeBehaviorTagDto>();

        public List<GuideModel> Guides { get; set; } = new List<GuideModel>();

        public List<BehaviorModel> Behaviors { get; set; } = new List<BehaviorModel>();
    }

    /// <summary>
    /// 方案包概要，平台 WePackage/GetPackageInfo?no= 与 GetPackageInfos 返回
    /// </summary>
    public class WePackageDto
    {
        /// <summary>
        /// 方案包编号
        /// </summary>
        public string Id { get; set; }

        public int EngineModelType { get; set; }

        public string EngineModelName { get; set; }

        public string PackageName { get; set; }

        public List<WeRoleDto> AllRoles { get; set; }

        public bool AssessAuto { get; set; }

        /// <summary>
        /// 默认考核角色，逗号分隔
        /// </summary>
        public string AssessRoleNames { get; set; }

        public string Variable { get; set; }
    }

    /// <summary>
    /// 方案包的 XML，平台 WePackage/GetPackageXml?no= 返回；格式见 WeEngine.Packages.PackageXmlExtensions
    /// </summary>
    public class WePackageXmlDto
    {
        /// <summary>
        /// 方案包编号
        /// </summary>
        public string Id { get; set; }

        public string Xml { get; set; }
    }

    /// <summary>
    /// 方案包中的角色（岗位）
    /// </summary>
    public class WeRoleDto
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class WeBehaviorTagDto
    {
        public string TagNo { get; set; }
    }
}
