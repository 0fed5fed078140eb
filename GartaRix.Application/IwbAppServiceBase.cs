/*
 * Gives non-CRUD application services a shared base. It sets the localization source, exposes
 * property-injected repositories and managers, and resolves the session's current user and tenant
 * through those repositories.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using Abp.Runtime.Session;
using Abp.UI;
using IwbZero.AppServiceBase;
using GartaRix.Authorization.Users;
using GartaRix.CommonManager.States;
using GartaRix.MultiTenancy;

namespace GartaRix
{
    /// <summary>
    /// 项目应用服务基类（非增删改查服务）
    /// </summary>
    public abstract class IwbAppServiceBase : ApplicationService
    {
        protected IwbAppServiceBase()
        {
            // Every constructor runs this, so L() lookups in derived services read the IwbZero
            // source that the web module registers.
            LocalizationSourceName = "IwbZero";
        }

        protected IwbAppServiceBase(ICacheManager cacheManager) : this()
        {
            CacheManager = cacheManager;
        }

        public ICacheManager CacheManager { get; set; }

        public IStatesManager StatesManager { get; set; }

        public IRepository<User, long> AppUserRepository { get; set; }

        public IRepository<Tenant> TenantRepository { get; set; }

        protected virtual async Task<User> GetCurrentUserAsync()
        {
            // AbpSession.GetUserId throws when nobody is logged in; a logged-in id with no user
            // row throws below instead.
            var user = await AppUserRepository.FirstOrDefaultAsync(AbpSession.GetUserId());
            if (user == null)
            {
                throw new Exception("There is no current user!");
            }
            return user;
        }

        /// <summary>
        /// 当前租户，租户表中没有时为 null
        /// </summary>
        protected virtual Task<Tenant> GetCurrentTenantAsync()
        {
            // GetTenantId throws on a session that has no tenant id.
            return TenantRepository.FirstOrDefaultAsync(AbpSession.GetTenantId());
        }

        protected IQueryable<T> ApplyFilter<T>(IQueryable<T> query, IwbPagedRequestDto input)
        {
            // A null request leaves the query unfiltered.
            return input == null ? query : input.ApplyTo(query);
        }

        protected void CheckErrors(string message)
        {
            // Always throws, so a call ends the request with this message shown to the user.
            throw new UserFriendlyException(message);
        }
    }
}
