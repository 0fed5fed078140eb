using Abp.Domain.Services;
using System.Linq;
using System.Threading.Tasks;

namespace GartaRix.CommonManager.Sqls
{
    /// <summary>
    /// 执行sql
    /// </summary>
    public interface ISqlManager
    {
        /// <summary>
        /// 执行sql命令
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        int Execute(string sql, params object[] parameters);

        /// <summary>
        /// 异步执行sql命令
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        Task<int> ExecuteAsync(string sql, params object[] parameters);

        /// <summary>
        /// 查询语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        IQueryable<T> SqlQuery<T>(string sql, params object[] parameters);

        /// <summary>
        /// 异步查询语句
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        Task<IQueryable<T>> SqlQueryAsync<T>(string sql, params object[] parameters);

    }
}
