/*
 * Moves student help data between StudentHelpInfo and callers in both directions, keyed by a
 * string Id, with no length limits of its own.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;
using IwbZero.AppServiceBase;

namespace GartaRix.BasicInfo.StudentHelp.Dto
{
    [AutoMapTo(typeof(StudentHelpInfo))]
    [AutoMapFrom(typeof(StudentHelpInfo))]
    public class StudentHelpDto : EntityDto<string>
    {
        public string HelpName { set; get; }

        public string HelpContent { set; get; }

    }
}
