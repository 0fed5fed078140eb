// Stand-in for Abp.EntityFramework (not served): the module that puts EF6 units of work and repositories in place.
using System;
using System.Data.Entity;
using System.Linq;
using Abp.Application.Services;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.EntityFramework.Repositories;
using Abp.EntityFramework.Uow;
using Abp.Modules;
using Abp.Reflection;
using Castle.MicroKernel.Registration;

namespace Abp.EntityFramework
{
    /// <summary>
    /// Puts the EF6 unit of work in place and registers a transient EfRepositoryBase for
    /// DbSet&lt;&gt; entities that implement IEntity&lt;&gt; on the concrete AbpDbContext
    /// subclasses found, adding IRepository&lt;T&gt; when the key is int; unlike
    /// Abp.EntityFramework it ignores AutoRepositoryTypes, so no custom repository base is ever
    /// used.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public class AbpEntityFrameworkModule : AbpModule
    {
        private readonly ITypeFinder _typeFinder;

        public AbpEntityFrameworkModule(ITypeFinder typeFinder)
        {
            _typeFinder = typeFinder;
        }

        public override void PreInitialize()
        {
            Configuration.ReplaceService<IUnitOfWork, EfUnitOfWork>(DependencyLifeStyle.Transient);
            // ABP 10 names no conventional unit-of-work types; old ABP made every repository and application service one,
            // so a manager called outside a request (AttachFileManager, ExportManger) still gets a unit of work per call.
            Configuration.UnitOfWork.ConventionalUowSelectors.Add(type => typeof(IRepository).IsAssignableFrom(type) || typeof(IApplicationService).IsAssignableFrom(type));
        }

        public override void Initialize()
        {
            IocManager.IocContainer.Register(
                Component.For(typeof(IDbContextProvider<>)).ImplementedBy(typeof(UnitOfWorkDbContextProvider<>)).LifestyleTransient());
            foreach (var dbContextType in _typeFinder.Find(t => t.IsClass && !t.IsAbstract && typeof(AbpDbContext).IsAssignableFrom(t)))
            {
                // The schema comes from SQL scripts: EF6 must not try to create or check the database.
                typeof(Database).GetMethod(nameof(Database.SetInitializer)).MakeGenericMethod(dbContextType).Invoke(null, new object[] { null });
                foreach (var property in dbContextType.GetProperties())
                {
                    if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                    {
                        RegisterRepository(dbContextType, property.PropertyType.GetGenericArguments()[0]);
                    }
                }
            }
        }

        private void RegisterRepository(Type dbContextType, Type entityType)
        {
            var entityInterface = entityType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntity<>));
            if (entityInterface == null)
            {
                return;
            }
            var primaryKeyType = entityInterface.GetGenericArguments()[0];
            var repositoryType = typeof(IRepository<,>).MakeGenericType(entityType, primaryKeyType);
            if (IocManager.IsRegistered(repositoryType))
            {
                return;
            }
            if (primaryKeyType == typeof(int))
            {
                IocManager.IocContainer.Register(
                    Component.For(typeof(IRepository<>).MakeGenericType(entityType), repositoryType)
                        .ImplementedBy(typeof(EfRepositoryBase<,>).MakeGenericType(dbContextType, entityType))
                        .LifestyleTransient());
            }
            else
            {
                IocManager.IocContainer.Register(
                    Component.For(repositoryType)
                        .ImplementedBy(typeof(EfRepositoryBase<,,>).MakeGenericType(dbContextType, entityType, primaryKeyType))
                        .LifestyleTransient());
            }
        }
    }
}
