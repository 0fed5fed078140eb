/*
 * Declares training-role DTOs keyed by a string Id. Only TrainingRoleDto adds fields, and the
 * create DTO derives from IwbEntityDto.
 */
using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;

namespace GartaRix.BasicInfo.TrainingRole.Dto
{
    public class TrainingRoleDto : EntityDto<string>
    {
        public string RoleName { get; set; }

        public string Description { get; set; }
    }

    public class TrainingRoleCreateDto : IwbEntityDto
    {
    }

    public class TrainingRoleUpdateDto : EntityDto<string>
    {
    }
}
