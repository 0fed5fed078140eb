/*
 * Implements ISqlManager as a no-op singleton. Commands report zero affected rows and queries
 * return an empty sequence, without touching any database.
 */
using System.Linq;
using System.Threading.Tasks;

namespace GartaRix.CommonManager.Sqls
{
    /// <summary>
    /// 空白的Sql管理器
    /// </summary>
    public sealed class NullSqlManager : ISqlManager
    {
        public static NullSqlManager Instance { get; } = new NullSqlManager();

        public int Execute(string sql, params object[] parameters)
        {
            return 0;
        }

        public Task<int> ExecuteAsync(string sql, params object[] parameters)
        {
            return Task.FromResult(0);
        }

        public IQueryable<T> SqlQuery<T>(string sql, params object[] parameters)
        {
            return Enumerable.Empty<T>().AsQueryable();
        }

        public Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters)
        {
            // Reuses the synchronous empty query, so async callers get the same empty result as an
            // already completed task.
            return Task.FromResult(SqlQuery<T>(sql, parameters));
        }
    }
}
