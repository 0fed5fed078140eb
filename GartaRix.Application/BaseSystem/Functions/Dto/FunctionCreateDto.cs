using System.ComponentModel.DataAnnotations;
using Abp.AutoMapper;
using GartaRix.BaseInfo;

namespace GartaRix.BaseSystem.Functions.Dto
{
    /// <summary>
    /// AutoMapper copies these properties onto SysFunction by matching names, so renaming one here
    /// stops it from being mapped.
    /// </summary>
    [AutoMapTo(typeof(SysFunction))]
    public class FunctionCreateDto
    {
        /// <summary>
        /// Length limits are checked when the input is validated, before mapping. Url and Script
        /// have no limit here.
        /// </summary>
        [MaxLength(100)]
        public string FunctionNo { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        [MaxLength(100)]
        public string ParentNo { get; set; }

        [MaxLength(100)]
        public string FunctionName { get; set; }

        /// <summary>
        /// 应用权限
        /// </summary>
        [MaxLength(500)]
        public string PermissionName { get; set; }

        /// <summary>
        /// 菜单类型
        /// </summary>
        public int FunctionType { get; set; }

        /// <summary>
        /// 层级路径[LevelPath]
        /// </summary>
        [MaxLength(500)]
        public string FunctionPath { get; set; }

        /// <summary>
        /// 功能[ActionName]
        /// </summary>
        [StringLength(50)]
        public string Action { get; set; }

        /// <summary>
        /// 控制器[ControllerName]
        /// </summary>
        [StringLength(50)]
        public string Controller { get; set; }

        /// <summary>
        /// URL[JumpUrl]
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        [StringLength(50)]
        public string Icon { get; set; }

        /// <summary>
        /// 样式[JumpMode]
        /// </summary>
        [StringLength(100)]
        public string Class { get; set; }

        /// <summary>
        /// 打开方式[JumpScript]
        /// </summary>
        public string Script { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 菜单级次
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// This flag is mapped straight across. Nothing in this DTO derives it from PermissionName.
        /// </summary>
        public bool NeedAuth { get; set; }
    }
}
