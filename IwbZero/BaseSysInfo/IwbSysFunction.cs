/*
 * Abstract base entity for one node of the system function tree in Sys_Functions. It holds the
 * node's code, parent code, type, permission name, MVC route, URL, icon, script and display order,
 * with full auditing by TUser.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace IwbZero.BaseSysInfo
{
    /// <summary>
    /// 系统功能（菜单树按 ParentNo 组织；FunctionType 1目录 2菜单 3按钮 9隐藏）
    /// </summary>
    [Table("Sys_Functions")]
    public abstract class IwbSysFunction<TUser> : FullAuditedEntity<int, TUser>
        where TUser : IEntity<long>
    {
        [MaxLength(100)]
        public string FunctionNo { get; set; }

        /// <summary>
        /// A plain string, not a foreign key; nodes are linked only by matching ParentNo to another
        /// node's FunctionNo.
        /// </summary>
        [MaxLength(100)]
        public string ParentNo { get; set; }

        [MaxLength(100)]
        public string FunctionName { get; set; }

        [MaxLength(500)]
        public string PermissionName { get; set; }

        public int FunctionType { get; set; }

        [MaxLength(500)]
        public string FunctionPath { get; set; }

        [MaxLength(50)]
        public string Action { get; set; }

        [MaxLength(50)]
        public string Controller { get; set; }

        public string Url { get; set; }

        [MaxLength(50)]
        public string Icon { get; set; }

        [MaxLength(100)]
        public string Class { get; set; }

        public string Script { get; set; }

        /// <summary>
        /// Sort and Depth are stored as given; this class does not derive them from the tree.
        /// </summary>
        public int Sort { get; set; }

        public int Depth { get; set; }

        public bool NeedAuth { get; set; }
    }
}
