// Stand-in for Abp.Zero (not served): ITenantStore for a single-tenant host. With multi-tenancy off, ABP 10 reads
// application settings as those of tenant 1 and only if the tenant store finds tenant 1 (NullTenantStore finds none).
using Abp.MultiTenancy;

namespace Abp.Zero.MultiTenancy
{
    public class TenantStore : ITenantStore
    {
        public const string DefaultTenancyName = "Default";

        public TenantInfo Find(int tenantId)
        {
            return tenantId == MultiTenancyConsts.DefaultTenantId ? new TenantInfo(tenantId, DefaultTenancyName) : null;
        }

        public TenantInfo Find(string tenancyName)
        {
            return tenancyName == DefaultTenancyName ? new TenantInfo(MultiTenancyConsts.DefaultTenantId, DefaultTenancyName) : null;
        }
    }
}
