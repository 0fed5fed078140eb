/*
 * Holds two shapes of a remark record tied to PortraitRemarkInfo. The plain DTO maps both to and
 * from the entity. The update DTO maps only toward the entity and adds length limits to Name and
 * RemarkContent.
 */
using Abp.AutoMapper;
using Abp.Application.Services.Dto;
using System.ComponentModel.DataAnnotations;

namespace GartaRix.BasicInfo.PortraitRemark.Dto
{
    /// <summary>
    /// This DTO has no validation attributes, so the length checks come only from the update DTO.
    /// </summary>
    [AutoMapTo(typeof(PortraitRemarkInfo))]
    [AutoMapFrom(typeof(PortraitRemarkInfo))]
    public class PortraitRemarkDto : EntityDto<int>
    {  
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 备注内容
        /// </summary>
        public string RemarkContent { get; set; }
        /// <summary>
        /// 备注类型（用户备注、群备注）
        /// </summary>
        public int RemarkType { get; set; }
    }


    /// <summary>
    /// 更新输入
    /// </summary>
    [AutoMapTo(typeof(PortraitRemarkInfo))]
    public class PortraitRemarkUpdateDto : EntityDto<int>
    {
        /// <summary>
        /// 名称
        /// </summary>
        [StringLength(50)]
        public string Name { get; set; }
        /// <summary>
        /// 备注内容
        /// </summary>
        [StringLength(500)]
        public string RemarkContent { get; set; }
        /// <summary>
        /// 备注类型（用户备注、群备注）
        /// </summary>
        public int RemarkType { get; set; }
    }

}
