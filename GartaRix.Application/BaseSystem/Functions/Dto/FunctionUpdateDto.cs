using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.BaseInfo;

namespace GartaRix.BaseSystem.Functions.Dto
{
    /// <summary>
    /// Same mapping as the create input. The Id inherited from EntityDto&lt;int&gt; selects the
    /// menu entry that these values overwrite.
    /// </summary>
    [AutoMapTo(typeof(SysFunction))]
    public class FunctionUpdateDto : EntityDto<int>
    {
        /// <summary>
        /// Limits match FunctionCreateDto. Change both together so that an entry that can be
        /// created can also be edited.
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
        /// Every field is overwritten on update, so a client that omits NeedAuth sends false.
        /// </summary>
        public bool NeedAuth { get; set; }
    }
}
