/*
 * Runs raw SQL on the database context reached through the Role repository, which serves only to
 * get that context. Parameters pass straight to Entity Framework's Database API.
 */
using System.Linq;
using Abp.Dependency;
using Abp.EntityFramework.Repositories;
using Abp.Domain.Repositories;
using System.Data.Entity;
using System.Threading.Tasks;
using GartaRix.Authorization.Roles;

namespace GartaRix.CommonManager.Sqls
{
    public class SqlManager : ISqlManager, ISingletonDependency
    {
        public SqlManager(IRepository<Role> repository)
        {
            Repository = repository;
        }
        #region 属性

        private IRepository<Role> Repository { get; }

        #endregion
        #region 方法
        public int Execute(string sql, params object[] parameters)
        {
            return Repository.GetDbContext().Database.ExecuteSqlCommand(sql, parameters);
        }

        public async Task<int> ExecuteAsync(string sql, params object[] parameters)
        {
            return await Repository.GetDbContext().Database.ExecuteSqlCommandAsync(sql, parameters);
        }

        public IQueryable<T> SqlQuery<T>(string sql, params object[] parameters)
        {
            // The query runs when the result is enumerated, and any LINQ added afterwards is
            // applied in memory to the returned rows, not translated to SQL.
            return Repository.GetDbContext().Database.SqlQuery<T>(sql, parameters).AsQueryable();
        }

        public async Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters)
        {
            // Builds the same deferred query synchronously and wraps it in a completed task.
            return await Task.FromResult(Repository.GetDbContext().Database.SqlQuery<T>(sql, parameters).AsQueryable());
        }
        #endregion

    }
}
