/*
 * Carries the name and content of a new student help entry, limited to 50 and 200 characters by
 * validation, and maps onto StudentHelpInfo.
 */
using Abp.AutoMapper;
using AutoMapper.Configuration.Annotations;
using System.ComponentModel.DataAnnotations;

using IwbZero.AppServiceBase;

namespace GartaRix.BasicInfo.StudentHelp.Dto
{
    [AutoMapTo(typeof(StudentHelpInfo))]
    public class StudentHelpCreateDto : IwbEntityDto
    {
        [StringLength(50)]
        public string HelpName { set; get; }

        [StringLength(200)]
        public string HelpContent { set; get; }

    }
}
