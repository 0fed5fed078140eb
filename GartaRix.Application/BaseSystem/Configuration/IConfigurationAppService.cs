/*
 * Declares the application-service call that changes the user-interface theme from a
 * ChangeUiThemeInput.
 */
using System.Threading.Tasks;
using Abp.Application.Services;
using GartaRix.BaseSystem.Configuration.Dto;

namespace GartaRix.BaseSystem.Configuration
{
    public interface IConfigurationAppService : IApplicationService
    {
        Task ChangeUiTheme(ChangeUiThemeInput input);
    }
}
