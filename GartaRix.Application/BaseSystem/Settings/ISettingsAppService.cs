/*
 * Declares the settings service: inherited CRUD over settings keyed by long, plus image, cache and
 * language operations.
 */
using Abp.Application.Services.Dto;
using IwbZero.AppServiceBase;
using System.Threading.Tasks;
using GartaRix.BaseSystem.Settings.Dto;

namespace GartaRix.BaseSystem.Settings
{
    public interface ISettingsAppService : IIwbZeroAsyncCrudAppService<
      SettingDto,
      long,
      IwbPagedRequestDto,
      SettingCreateDto,
      SettingUpdateDto>
    {
        Task LoginImage(ImageDto input);

        Task HomeImage(ImageDto input);

        Task CacheRefresh(string id);

        /// <summary>
        /// Unlike the other members, this one is synchronous and returns no task to await.
        /// </summary>
        void LangRefresh();
    }
}
