/*
 * Carries edits to a student help entry, keyed by a string Id and mapped onto StudentHelpInfo,
 * with limits on name and content length.
 */
using Abp.Application.Services.Dto;
using System.ComponentModel.DataAnnotations;
using Abp.AutoMapper;
namespace GartaRix.BasicInfo.StudentHelp.Dto
{
    [AutoMapTo(typeof(StudentHelpInfo))]
    public class StudentHelpUpdateDto : EntityDto<string>
    {
        [StringLength(50)]
        public string HelpName { get; set; }

        [StringLength(200)]
        public string HelpContent { get; set; }
    }
}
