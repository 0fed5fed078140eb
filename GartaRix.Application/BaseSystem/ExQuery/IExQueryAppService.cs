/*
 * Declares an application service whose one call returns a StatisticDto asynchronously.
 */
using System.Threading.Tasks;
using Abp.Application.Services;
using WeEngine.Statistic;

namespace GartaRix.BaseSystem.ExQuery
{
    public interface IExQueryAppService : IApplicationService
    {
        Task<StatisticDto> Statistic();
    }
}
