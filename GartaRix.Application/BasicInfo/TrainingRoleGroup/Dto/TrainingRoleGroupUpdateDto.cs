/*
 * Input for editing an existing training role group by its string Id, with a required name. The
 * unmapped RoleNos list drives the service's adding and removing of group-to-role relation rows.
 */
using System.Collections.Generic;

using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;

using Abp.Application.Services.Dto;

namespace GartaRix.BasicInfo.TrainingRoleGroup.Dto
{
    [AutoMapTo(typeof(TrainingRoleGroupInfo))]
    public class TrainingRoleGroupUpdateDto : EntityDto<string>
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
