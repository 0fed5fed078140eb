/*
 * Carries a training role group to and from the entity by matching property names, while the role
 * code list and role names are left out of that mapping.
 */
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;
using IwbZero.AppServiceBase;

namespace GartaRix.BasicInfo.TrainingRoleGroup.Dto
{
    [AutoMapTo(typeof(TrainingRoleGroupInfo))]
    [AutoMapFrom(typeof(TrainingRoleGroupInfo))]
    public class TrainingRoleGroupDto : EntityDto<string>
    {
        public string RoleGroupName { set; get; }

        /// <summary>
        /// Comma-joined role codes copied from the entity, such as "R1,R2"; RoleNos carries the
        /// codes as a list read from the link rows instead.
        /// </summary>
        public string Roles { set; get; }

        public string Description { set; get; }

        /// <summary>
        /// Filled by the service from the link rows, not by AutoMapper.
        /// </summary>
        [Ignore]
        public string RoleNames { set; get; }

        /// <summary>
        /// 角色Code数组
        /// </summary>
        [Ignore]
        public List<string> RoleNos { get; set; }

    }
}
