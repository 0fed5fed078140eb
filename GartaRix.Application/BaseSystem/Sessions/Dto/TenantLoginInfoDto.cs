/*
 * Tenant summary that AutoMapper fills from Tenant, with an int Id from EntityDto.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.MultiTenancy;

namespace GartaRix.BaseSystem.Sessions.Dto
{
    [AutoMapFrom(typeof(Tenant))]
    public class TenantLoginInfoDto : EntityDto
    {
        public string TenancyName { get; set; }

        public string Name { get; set; }
    }
}
