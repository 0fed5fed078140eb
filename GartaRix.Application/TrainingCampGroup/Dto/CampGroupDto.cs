/*
 * Three transfer shapes around CampGroupInfo: one for create, one for reading and one for update.
 * The create shape carries a state, but the service overwrites it with New and fills the key from
 * GetGroupNo. The read shape maps both ways and adds the camp name, start and end dates and the
 * group's total minutes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.TrainingCamp;

namespace GartaRix.TrainingCampGroup.Dto
{
    [AutoMapTo(typeof(CampGroupInfo))]
    public class CampGroupCreateDto : IwbZero.AppServiceBase.IwbEntityDto
    {
        [StringLength(50)]
        public string Name { get; set; }
        /// <summary>
        /// CampNo becomes the prefix of every generated group key, so a group's key always begins
        /// with its camp number and an underscore.
        /// </summary>
        [StringLength(128)]
        public string CampNo { get; set; }

        /// <summary>
        ///分组状态：
        ///新建,
        ///已运行
        ///已停止 
        ///结束
        /// </summary>
        public int CampGroupState { get; set; }
    }


    [AutoMapTo(typeof(CampGroupInfo))]
    [AutoMapFrom(typeof(CampGroupInfo))]
    public class CampGroupDto : EntityDto<string>
    {
        public string Name { get; set; }
        public string CampNo { get; set; }
        public string CampName { get; set; }

        /// <summary>
        ///分组状态：
        ///新建,
        ///已运行
        ///已停止 
        ///结束
        /// </summary>
        public int CampGroupState { get; set; }

        /// <summary>
        ///开始培训日期 
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        ///结束培训日期 
        /// </summary>
        public DateTime? EngDate { get; set; }
        /// <summary>
        /// 分组总计时
        /// </summary>
        public decimal TrainingMinute { get; set; }
    }

    /// <summary>
    /// Holds only Name and CampNo. The service also uses CampNo to find the camp and check that it
    /// is still New or Audit before the edit.
    /// </summary>
    [AutoMapTo(typeof(CampGroupInfo))]
    public class CampGroupUpdateDto : EntityDto<string>
    {
        [StringLength(50)]
        public string  Name { get; set; }
        [StringLength(128)]
        public string CampNo { get; set; }
    }
}
