/*
 * Saves the caller's chosen UI theme as their own "App.UiTheme" user setting; the class-level
 * AbpAuthorize lets only logged-in callers reach it.
 */
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Session;
using GartaRix.BaseSystem.Configuration.Dto;

namespace GartaRix.BaseSystem.Configuration
{
    [AbpAuthorize]
    public class ConfigurationAppService : IwbAppServiceBase, IConfigurationAppService
    {
        public async Task ChangeUiTheme(ChangeUiThemeInput input)
        {
            await SettingManager.ChangeSettingForUserAsync(AbpSession.ToUserIdentifier(), "App.UiTheme", input.Theme);
        }
         
    }
}
