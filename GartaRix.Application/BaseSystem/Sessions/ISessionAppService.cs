/*
 * Declares a service contract with one asynchronous call that returns the current login
 * information.
 */
using Abp.Application.Services;
using System.Threading.Tasks;
using GartaRix.BaseSystem.Sessions.Dto;

namespace GartaRix.BaseSystem.Sessions
{
    public interface ISessionAppService : IApplicationService
    {
        Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations();
    }
}
