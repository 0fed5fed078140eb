// Stand-in for Abp.Zero (not served): the module that puts the EF6 setting and notification stores (and the tenant store) in place of ABP's defaults.
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.EntityFramework;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Notifications;
using Abp.Zero.Configuration;
using Abp.Zero.MultiTenancy;
using Abp.Zero.Notifications;

namespace Abp.Zero
{
    [DependsOn(typeof(AbpEntityFrameworkModule))]
    public class AbpZeroStubModule : AbpModule
    {
        public override void PreInitialize()
        {
            Configuration.ReplaceService<ISettingStore, SettingStore>(DependencyLifeStyle.Transient);
            Configuration.ReplaceService<INotificationStore, NotificationStore>(DependencyLifeStyle.Transient);
            // runs after every module's PreInitialize, so the host's MultiTenancy.IsEnabled is known
            Configuration.ReplaceService(typeof(ITenantStore), () =>
            {
                if (!Configuration.MultiTenancy.IsEnabled)
                {
                    IocManager.Register<ITenantStore, TenantStore>();
                }
            });
        }
    }
}
