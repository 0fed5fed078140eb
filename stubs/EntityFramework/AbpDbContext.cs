// Stand-in for Abp.EntityFramework (not served): EF6 DbContext base that fills ABP's audit fields and soft-deletes.
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Runtime.Session;
using Abp.Timing;

namespace Abp.EntityFramework
{
    /// <summary>
    /// Sets audit fields and turns deletes of soft-deletable rows into updates when changes are
    /// saved; unlike Abp.EntityFramework's context it defines no query filters, raises no entity
    /// change events, generates no Guid keys and leaves IMustHaveTenant tenant ids unset.
    /// </summary>
    public abstract class AbpDbContext : DbContext
    {
        public IAbpSession AbpSession { get; set; }

        protected AbpDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            AbpSession = NullAbpSession.Instance;
        }

        public override int SaveChanges()
        {
            ApplyAbpConcepts();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            ApplyAbpConcepts();
            return base.SaveChangesAsync(cancellationToken);
        }

        protected virtual void ApplyAbpConcepts()
        {
            ChangeTracker.DetectChanges();
            var userId = AbpSession.UserId;
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                var entity = entry.Entity;
                switch (entry.State)
                {
                    case EntityState.Added:
                        if (entity is IHasCreationTime created && created.CreationTime == default)
                        {
                            created.CreationTime = Clock.Now;
                        }
                        if (entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null)
                        {
                            creationAudited.CreatorUserId = userId;
                        }
                        // Without multi-tenancy ABP's session reports tenant 1: then null (host) stays null.
                        if (entity is IMayHaveTenant mayHaveTenant && mayHaveTenant.TenantId == null
                            && (AbpSession as AbpSessionBase)?.MultiTenancy?.IsEnabled == true)
                        {
                            mayHaveTenant.TenantId = AbpSession.TenantId;
                        }
                        break;
                    case EntityState.Modified:
                        SetModificationAudit(entity, userId);
                        if (entity is ISoftDelete softDeleted && softDeleted.IsDeleted)
                        {
                            SetDeletionAudit(entity, userId);
                        }
                        break;
                    case EntityState.Deleted:
                        if (entity is ISoftDelete softDelete)
                        {
                            // EF6 nulls a deleted row's foreign keys (e.g. a group's CampNo): take the stored values back first
                            entry.Reload();
                            softDelete.IsDeleted = true;
                            entry.State = EntityState.Modified;
                            SetDeletionAudit(entity, userId);
                        }
                        break;
                }
            }
        }

        private static void SetModificationAudit(object entity, long? userId)
        {
            if (entity is IHasModificationTime modified)
            {
                modified.LastModificationTime = Clock.Now;
            }
            if (entity is IModificationAudited modificationAudited)
            {
                modificationAudited.LastModifierUserId = userId;
            }
        }

        private static void SetDeletionAudit(object entity, long? userId)
        {
            if (entity is IHasDeletionTime deleted && deleted.DeletionTime == null)
            {
                deleted.DeletionTime = Clock.Now;
            }
            if (entity is IDeletionAudited deletionAudited && deletionAudited.DeleterUserId == null)
            {
                deletionAudited.DeleterUserId = userId;
            }
        }
    }
}
