// Stand-in for Abp.EntityFramework (not served): EF6 repository on ABP's AbpRepositoryBase (soft-delete filter, Include, EF6 async).
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.EntityFramework.Repositories
{
    public interface IRepositoryWithDbContext
    {
        DbContext GetDbContext();
    }

    /// <summary>
    /// Works on the current unit of work's context and leaves soft-deleted rows out by adding a
    /// !IsDeleted predicate in GetAll while no unit of work is active or its SoftDelete filter is
    /// on; it never filters by tenant, unlike Abp.EntityFramework, whose context-level filters do
    /// both.
    /// </summary>
    public class EfRepositoryBase<TDbContext, TEntity, TPrimaryKey> : AbpRepositoryBase<TEntity, TPrimaryKey>, IRepositoryWithDbContext
        where TDbContext : DbContext
        where TEntity : class, IEntity<TPrimaryKey>
    {
        // e => !e.IsDeleted on the entity's own property (LINQ to Entities can't cast to ISoftDelete)
        private static readonly Expression<Func<TEntity, bool>> NotDeleted = CreateNotDeletedExpression();

        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public virtual TDbContext Context => _dbContextProvider.GetDbContext();

        public virtual DbSet<TEntity> Table => Context.Set<TEntity>();

        public DbContext GetDbContext()
        {
            return Context;
        }

        public override IQueryable<TEntity> GetAll()
        {
            IQueryable<TEntity> query = Table;
            var unitOfWork = UnitOfWorkManager?.Current;
            if (NotDeleted != null && (unitOfWork == null || unitOfWork.IsFilterEnabled(AbpDataFilters.SoftDelete)))
            {
                query = query.Where(NotDeleted);
            }
            return query;
        }

        public override Task<IQueryable<TEntity>> GetAllAsync()
        {
            return Task.FromResult(GetAll());
        }

        public override IQueryable<TEntity> GetAllIncluding(params Expression<Func<TEntity, object>>[] propertySelectors)
        {
            var query = GetAll();
            foreach (var propertySelector in propertySelectors ?? new Expression<Func<TEntity, object>>[0])
            {
                query = query.Include(propertySelector);
            }
            return query;
        }

        public override Task<List<TEntity>> GetAllListAsync()
        {
            return GetAll().ToListAsync();
        }

        public override Task<List<TEntity>> GetAllListAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().Where(predicate).ToListAsync();
        }

        public override Task<TEntity> FirstOrDefaultAsync(TPrimaryKey id)
        {
            return GetAll().FirstOrDefaultAsync(CreateEqualityExpressionForId(id));
        }

        public override Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().FirstOrDefaultAsync(predicate);
        }

        public override Task<int> CountAsync()
        {
            return GetAll().CountAsync();
        }

        public override Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return GetAll().Where(predicate).CountAsync();
        }

        public override TEntity Insert(TEntity entity)
        {
            return Table.Add(entity);
        }

        public override TPrimaryKey InsertAndGetId(TEntity entity)
        {
            entity = Insert(entity);
            if (entity.IsTransient())
            {
                Context.SaveChanges();
            }
            return entity.Id;
        }

        public override TEntity Update(TEntity entity)
        {
            AttachIfNot(entity);
            Context.Entry(entity).State = EntityState.Modified;
            return entity;
        }

        public override void Delete(TEntity entity)
        {
            AttachIfNot(entity);
            Table.Remove(entity);
        }

        public override void Delete(TPrimaryKey id)
        {
            var entity = Table.Local.FirstOrDefault(e => EqualityComparer<TPrimaryKey>.Default.Equals(e.Id, id)) ?? FirstOrDefault(id);
            if (entity != null)
            {
                Delete(entity);
            }
        }

        protected virtual void AttachIfNot(TEntity entity)
        {
            if (!Table.Local.Contains(entity))
            {
                Table.Attach(entity);
            }
        }

        private static Expression<Func<TEntity, bool>> CreateNotDeletedExpression()
        {
            if (!typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)))
            {
                return null;
            }
            var parameter = Expression.Parameter(typeof(TEntity), "e");
            var isDeleted = Expression.Property(parameter, nameof(ISoftDelete.IsDeleted));
            return Expression.Lambda<Func<TEntity, bool>>(Expression.Not(isDeleted), parameter);
        }
    }

    public class EfRepositoryBase<TDbContext, TEntity> : EfRepositoryBase<TDbContext, TEntity, int>, IRepository<TEntity>
        where TDbContext : DbContext
        where TEntity : class, IEntity<int>
    {
        public EfRepositoryBase(IDbContextProvider<TDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
