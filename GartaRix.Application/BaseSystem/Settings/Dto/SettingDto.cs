using System;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using IwbZero.Authorization.Base.SystemInfo;


namespace GartaRix.BaseSystem.Settings.Dto
{
    /// <summary>
    /// Maps both to and from SysSetting, carrying the entity's long Id through EntityDto. It has no
    /// validation attributes, so input that must be checked should use SettingUpdateDto.
    /// </summary>
    [AutoMapTo(typeof(SysSetting))]
    [AutoMapFrom(typeof(SysSetting))]
    public class SettingDto : EntityDto<long>
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public Int32? Type { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }


        /// <summary>
        /// 开发者备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// Maps only to SysSetting. Name is required and at most 256 characters, DisplayName at most
    /// 50, Description and Remark at most 500. Value's limit equals Int32.MaxValue, so any string
    /// length passes. Type stays nullable, so an unset kind reaches the entity as null.
    /// </summary>
    [AutoMapTo(typeof(SysSetting))]
    public class SettingUpdateDto : EntityDto<long>
    {
        /// <summary>
        /// 名称
        /// </summary>
        [Required]
        [StringLength(256)]
        public virtual string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [StringLength(int.MaxValue)]
        public virtual string Value { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        [StringLength(50)]
        public virtual string DisplayName { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public virtual Int32? Type { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        [StringLength(500)]
        public string Description { get; set; }

        /// <summary>
        /// 开发者备注
        /// </summary>
        [StringLength(500)]
        public string Remark { get; set; }
    }

    /// <summary>
    /// Has no AutoMapper attribute, so its fields are filled and read by hand. The content is held
    /// as a string, not as bytes.
    /// </summary>
    public class ImageDto
    {
        //：文件内容
        public string ImageInfo { get; set; }
        //:文件名称
        public string ImageName { get; set; }
        //：文件后缀
        public string ImageExt { get; set; }
    }

}
