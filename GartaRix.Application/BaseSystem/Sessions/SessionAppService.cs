/*
 * Reports who is calling. The user part and the tenant part are each loaded and mapped only when
 * the session holds the matching id, so calls without a user or tenant leave that part null.
 */
using System.Threading.Tasks;
using Abp.Auditing;
 
using GartaRix.BaseSystem.Sessions.Dto;

namespace GartaRix.BaseSystem.Sessions
{
    public class SessionAppService : IwbAppServiceBase, ISessionAppService
    {
        /// <summary>
        /// Excludes this lookup from audit logs.
        /// </summary>
        [DisableAuditing]
        public async Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations()
        {
            var output = new GetCurrentLoginInformationsOutput();

            if (AbpSession.UserId.HasValue)
            {
                output.User = ObjectMapper.Map<UserLoginInfoDto>(await GetCurrentUserAsync());
            }

            if (AbpSession.TenantId.HasValue)
            {
                output.Tenant = ObjectMapper.Map<TenantLoginInfoDto>(await GetCurrentTenantAsync());
            }

            return output;
        }
    }
}
