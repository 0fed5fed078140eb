// Stand-in for Abp.Zero (not served): EF6-backed ISettingStore, so application/tenant/user settings persist.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.Zero.Configuration
{
    [UnitOfWork]
    public class SettingStore : ISettingStore
    {
        private readonly IRepository<Setting, long> _settingRepository;

        public SettingStore(IRepository<Setting, long> settingRepository)
        {
            _settingRepository = settingRepository;
        }

        public virtual SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name)
        {
            var setting = _settingRepository.FirstOrDefault(Match(tenantId, userId, name));
            return setting == null ? null : ToInfo(setting);
        }

        /// <summary>
        /// The Async methods here run the synchronous repository call and return an already
        /// completed task, while Abp.Zero's SettingStore awaits the repository's async methods.
        /// </summary>
        public virtual Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name)
        {
            return Task.FromResult(GetSettingOrNull(tenantId, userId, name));
        }

        public virtual void Delete(SettingInfo setting)
        {
            _settingRepository.Delete(Match(setting.TenantId, setting.UserId, setting.Name));
        }

        public virtual Task DeleteAsync(SettingInfo setting)
        {
            Delete(setting);
            return Task.CompletedTask;
        }

        public virtual void Create(SettingInfo setting)
        {
            _settingRepository.Insert(new Setting
            {
                TenantId = setting.TenantId,
                UserId = setting.UserId,
                Name = setting.Name,
                Value = setting.Value
            });
        }

        public virtual Task CreateAsync(SettingInfo setting)
        {
            Create(setting);
            return Task.CompletedTask;
        }

        public virtual void Update(SettingInfo setting)
        {
            var entity = _settingRepository.FirstOrDefault(Match(setting.TenantId, setting.UserId, setting.Name));
            if (entity != null)
            {
                entity.Value = setting.Value;
                _settingRepository.Update(entity);
            }
        }

        public virtual Task UpdateAsync(SettingInfo setting)
        {
            Update(setting);
            return Task.CompletedTask;
        }

        public virtual List<SettingInfo> GetAllList(int? tenantId, long? userId)
        {
            return _settingRepository.GetAllList(s => s.TenantId == tenantId && s.UserId == userId).Select(ToInfo).ToList();
        }

        public virtual Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId)
        {
            return Task.FromResult(GetAllList(tenantId, userId));
        }

        private static Expression<Func<Setting, bool>> Match(int? tenantId, long? userId, string name)
        {
            return s => s.TenantId == tenantId && s.UserId == userId && s.Name == name;
        }

        private static SettingInfo ToInfo(Setting setting)
        {
            return new SettingInfo(setting.TenantId, setting.UserId, setting.Name, setting.Value);
        }
    }
}
