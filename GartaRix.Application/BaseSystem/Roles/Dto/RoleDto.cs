/*
 * Declares empty role DTOs; two carry only EntityDto's int Id.
 */
using Abp.Application.Services.Dto;

namespace GartaRix.BaseSystem.Roles.Dto
{
    public class RoleDto : EntityDto
    {
    }

    public class RoleCreateDto
    {
    }

    public class RoleUpdateDto : EntityDto
    {
    }
}
