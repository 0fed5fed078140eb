/*
 * Configures the ABP module that starts the web app. Before initialization it sets the connection,
 * multi-tenancy, the setting and notification providers, the embedded XML localization source and
 * the dynamic API controllers. It then registers this assembly's classes by convention. Once
 * everything is up, it loads the record-id dictionary.
 */
using System.Reflection;
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.EntityFramework;
using Abp.Localization.Dictionaries;
using Abp.Localization.Dictionaries.Xml;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Zero;
using GartaRix.CommonManager.AppGuids;
using GartaRix.Configuration;

namespace GartaRix.Web
{
    /// <summary>
    /// 功能:启动模块
    /// </summary>
    [DependsOn(typeof(AbpAspNetCoreModule), typeof(AbpAutoMapperModule), typeof(AbpEntityFrameworkModule), typeof(AbpZeroStubModule))]
    public class GartaRixWebModule : AbpModule
    {
        /// <summary>
        /// 数据库连接，由启动程序给出
        /// </summary>
        public static string ConnectionString { get; set; }

        public override void PreInitialize()
        {
            // Program sets ConnectionString before ABP starts; when it is null, the configured
            // connection-string name is used instead.
            Configuration.DefaultNameOrConnectionString = ConnectionString ?? IwbConsts.ConnectionStringName;
            Configuration.MultiTenancy.IsEnabled = IwbConsts.MultiTenancyEnabled;
            Configuration.Settings.Providers.Add<IwbSettingProvider>();
            Configuration.Notifications.Providers.Add<CalrivexNotificationProvider>();
            // This source name must match the LocalizationSourceName set in IwbAppServiceBase.
            Configuration.Localization.Sources.Add(new DictionaryBasedLocalizationSource("IwbZero",
                new XmlEmbeddedFileLocalizationDictionaryProvider(typeof(GartaRixWebModule).GetAssembly(), "GartaRix.Web.Localization.IwbZero")));
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(typeof(GartaRixWebModule).GetAssembly(), IwbConsts.ServicePrefix);
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(GartaRixWebModule).GetAssembly());
        }

        public override void PostInitialize()
        {
            RecordIdManager.LoadDictionary();
        }
    }
}
