// Stand-in for Abp.EntityFramework (not served): EF6 unit of work on ABP's UnitOfWorkBase (one DbContext per type, lazily).
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using Abp.Domain.Uow;

namespace Abp.EntityFramework.Uow
{
    /// <summary>
    /// Creates one DbContext per type on first request, each with its own DbContextTransaction when
    /// the unit is transactional, and on completion saves every context before committing the
    /// transactions one by one; Abp.EntityFramework instead wraps a unit of work in one
    /// TransactionScope by default.
    /// </summary>
    public class EfUnitOfWork : UnitOfWorkBase
    {
        private readonly Dictionary<Type, DbContext> _dbContexts = new Dictionary<Type, DbContext>();
        private readonly List<DbContextTransaction> _transactions = new List<DbContextTransaction>();

        public EfUnitOfWork(
            IConnectionStringResolver connectionStringResolver,
            IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
        }

        /// <summary>
        /// The DbContext type needs a public ctor(string nameOrConnectionString).
        /// </summary>
        public virtual TDbContext GetOrCreateDbContext<TDbContext>()
            where TDbContext : DbContext
        {
            if (!_dbContexts.TryGetValue(typeof(TDbContext), out var dbContext))
            {
                var args = new ConnectionStringResolveArgs();
                args["DbContextType"] = typeof(TDbContext);
                dbContext = (DbContext)Activator.CreateInstance(typeof(TDbContext), ResolveConnectionString(args));
                if (dbContext is AbpDbContext abpDbContext)
                {
                    abpDbContext.AbpSession = AbpSession;
                }
                _dbContexts[typeof(TDbContext)] = dbContext;
                if (Options.IsTransactional == true)
                {
                    _transactions.Add(Options.IsolationLevel.HasValue
                        ? dbContext.Database.BeginTransaction((System.Data.IsolationLevel)Enum.Parse(typeof(System.Data.IsolationLevel), Options.IsolationLevel.Value.ToString()))
                        : dbContext.Database.BeginTransaction());
                }
            }
            return (TDbContext)dbContext;
        }

        public override void SaveChanges()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                dbContext.SaveChanges();
            }
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var dbContext in _dbContexts.Values)
            {
                await dbContext.SaveChangesAsync();
            }
        }

        protected override void CompleteUow()
        {
            SaveChanges();
            _transactions.ForEach(t => t.Commit());
        }

        protected override async Task CompleteUowAsync()
        {
            await SaveChangesAsync();
            _transactions.ForEach(t => t.Commit());
        }

        protected override void DisposeUow()
        {
            _transactions.ForEach(t => t.Dispose());
            _transactions.Clear();
            foreach (var dbContext in _dbContexts.Values)
            {
                dbContext.Dispose();
            }
            _dbContexts.Clear();
        }
    }
}
