/*
 * Carries the input for creating a portrait remark preset, which is mapped onto PortraitRemarkInfo
 * with length limits on the name and remark text.
 */
using Abp.AutoMapper;
using IwbZero.AppServiceBase;
using System.ComponentModel.DataAnnotations;

namespace GartaRix.BasicInfo.PortraitRemark.Dto
{
    [AutoMapTo(typeof(PortraitRemarkInfo))]
    public class PortraitRemarkCreateDto : IwbEntityDto<int>
    {
        [StringLength(50)]
        public string Name { get; set; }

        [StringLength(500)]
        public string RemarkContent { get; set; }

        public int RemarkType { get; set; }
    }
}
