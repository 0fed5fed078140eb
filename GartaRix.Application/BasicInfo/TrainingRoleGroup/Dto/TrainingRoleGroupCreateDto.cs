/*
 * Input for creating a training role group with a required name. AutoMapper skips the RoleNos list
 * of selected role codes, and the service turns that list into Roles and relation rows itself.
 */
using System.Collections.Generic;

using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;

using IwbZero.AppServiceBase;

namespace GartaRix.BasicInfo.TrainingRoleGroup.Dto
{
    [AutoMapTo(typeof(TrainingRoleGroupInfo))]
    public class TrainingRoleGroupCreateDto : IwbEntityDto
    {
        [Required]
        public string RoleGroupName { set; get; }

        public string Roles { set; get; }

        public string Description { set; get; }

        /// <summary>
        /// 角色Code数组
        /// </summary>
        [Ignore]
        public List<string> RoleNos { get; set; }
    }
}
