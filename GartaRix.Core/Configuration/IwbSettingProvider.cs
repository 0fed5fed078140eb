/*
 * Supplies the ABP setting definitions. Four settings with built-in defaults are declared first.
 * Then every public field of IwbSettingNames is read by reflection and turned into a definition
 * with a null default, all scopes and client visibility. Any name that is already declared is
 * skipped.
 */
using Abp;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:环境变量定义
    /// </summary>
    public class IwbSettingProvider : SettingProvider
    {
        protected readonly IIocManager IocManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IwbSettingProvider"/> class.
        /// </summary>
        /// <param name="iocManager">The ioc manager.</param>
        public IwbSettingProvider(IIocManager iocManager)
        {
            IocManager = iocManager;
        }

        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            var settings = new List<SettingDefinition>
                        {
                            new SettingDefinition(LocalizationSettingNames.DefaultLanguage, "zh-Hans", scopes: SettingScopes.All, isVisibleToClients: true)
                            ,new SettingDefinition(IwbSettingNames.UiTheme, "red", scopes: SettingScopes.All, isVisibleToClients: true)
                            ,new SettingDefinition(IwbSettingNames.LoginPagePath, "/Content/Image/Upload/", scopes: SettingScopes.All, isVisibleToClients: true)
                            ,new SettingDefinition(IwbSettingNames.HomePagePath, "/Content/Image/Upload/", scopes: SettingScopes.All, isVisibleToClients: true)
                        };
            System.Type settingNamesType = typeof(IwbSettingNames);
            FieldInfo[] settingNameFields = settingNamesType.GetFields();
            foreach (var item in settingNameFields)
            {
                // The constant's string value becomes the setting name. Only the
                // UserDefaultPassword field is hidden from clients.
                SettingDefinition SettingDef = new SettingDefinition(item.GetRawConstantValue().ToString(), null, scopes: SettingScopes.All, isVisibleToClients: item.Name != nameof(IwbSettingNames.UserDefaultPassword));
                // This name check keeps the explicit defaults above. UiTheme, LoginPagePath and
                // HomePagePath also appear in IwbSettingNames, and without it they would be added
                // again with a null default.
                if (!settings.Any(s => s.Name == SettingDef.Name))
                {
                    settings.Add(SettingDef);
                }
            }
            return settings;
        }
    }
}
