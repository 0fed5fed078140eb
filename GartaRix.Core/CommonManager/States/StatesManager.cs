/*
 * Serves status codes and their display text as plain lists, MVC select items or HTML option
 * markup. Every entry point reads through GetStatesAsync, which loads one table-and-column group
 * of SysState rows per cache key and keeps it in ascending Id order. FilterAsync then applies a
 * per-call filter and projects the rows to StateDisplayDto, and ToSelectList or ToSelectStr
 * formats the result. Callers narrow the list either with excluded codes, matched on CodeValue or
 * CodeMapping, or with their own expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using System.Web.Mvc;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.States
{
    /// <summary>
    /// Sys_States 中按 (表名, 列名) 分组的状态编码和显示值，每组缓存于 StateCache 的 "表名_列名"。
    /// codeFilter 为要去掉的状态编码：正向比较 CodeValue，Reversal 比较 CodeMapping。
    /// </summary>
    public class StatesManager : IStatesManager, ITransientDependency
    {
        /// <summary>
        /// One cache name is shared by every group. Clearing this cache makes the next call reload
        /// that group from the repository.
        /// </summary>
        public const string CacheName = "StateCache";

        public StatesManager(IRepository<SysState> repository, ICacheManager cacheManager)
        {
            Repository = repository;
            CacheManager = cacheManager;
        }

        private IRepository<SysState> Repository { get; }
        private ICacheManager CacheManager { get; }

        #region codeFilter--镜像

        public async Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return ToSelectList(await GetStateListAsync(input.TableName, input.ColumnName, codeFilter));
        }

        public async Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return ToSelectList(await GetStateListAsync(tableName, columnName, codeFilter));
        }

        public Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, params string[] codeFilter)
        {
            // An explicit null argument becomes an empty array, so Contains below never sees null
            // and nothing is excluded.
            codeFilter = codeFilter ?? new string[0];
            // Example: codes 1, 2 and 9 with codeFilter {"9"} yield 1 and 2, in cache order.
            return FilterAsync(tableName, columnName, a => !codeFilter.Contains(a.CodeValue));
        }

        public async Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return ToSelectStr(await GetStateListAsync(input.TableName, input.ColumnName, codeFilter));
        }

        public async Task<string> GetSelectListStrAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return ToSelectStr(await GetStateListAsync(tableName, columnName, codeFilter));
        }

        #endregion

        #region codeFilter--映射

        public async Task<List<SelectListItem>> GetSelectListReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return ToSelectList(await GetStateListReversalAsync(input.TableName, input.ColumnName, codeFilter));
        }

        public async Task<List<SelectListItem>> GetSelectListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return ToSelectList(await GetStateListReversalAsync(tableName, columnName, codeFilter));
        }

        public Task<List<StateDisplayDto>> GetStateListReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            codeFilter = codeFilter ?? new string[0];
            // Works like the forward filter, but excluded values are matched against CodeMapping.
            // Rows are dropped by their mapped code, while CodeValue is still what goes out.
            return FilterAsync(tableName, columnName, a => !codeFilter.Contains(a.CodeMapping));
        }

        public async Task<string> GetSelectListStrsReversalAsync(QueryStateDisplayValue input, params string[] codeFilter)
        {
            return ToSelectStr(await GetStateListReversalAsync(input.TableName, input.ColumnName, codeFilter));
        }

        public async Task<string> GetSelectListStrsReversalAsync(string tableName, string columnName, params string[] codeFilter)
        {
            return ToSelectStr(await GetStateListReversalAsync(tableName, columnName, codeFilter));
        }

        #endregion

        #region 缓存

        public Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return GetSelectListAsync(input.TableName, input.ColumnName, exp);
        }

        public async Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return ToSelectList(await GetStateListAsync(tableName, columnName, exp));
        }

        public Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return GetSelectListStrAsync(input.TableName, input.ColumnName, exp);
        }

        public async Task<string> GetSelectListStrAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            return ToSelectStr(await GetStateListAsync(tableName, columnName, exp));
        }

        public Task<List<StateDisplayDto>> GetStateListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null)
        {
            return GetStateListAsync(input.TableName, input.ColumnName, exp);
        }

        public Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null)
        {
            // Compiling turns the expression into a delegate that runs in memory over the cached
            // rows, not a database query. A null expression keeps every row.
            return FilterAsync(tableName, columnName, exp == null ? (Func<SysState, bool>)null : exp.Compile());
        }

        public Task<string> GetDisplayValueAsync(QueryStateDisplayValue input)
        {
            return GetDisplayValueAsync(input.TableName, input.ColumnName, input.CodeValue);
        }

        /// <summary>
        /// 未找到时返回 null
        /// </summary>
        public async Task<string> GetDisplayValueAsync(string tableName, string columnName, string codeValue)
        {
            var states = await GetStatesAsync(tableName, columnName);
            // Matches by exact, case-sensitive string equality on the cached list. With duplicate
            // codes the lowest-Id row wins, because the cache is ordered by Id.
            return states.FirstOrDefault(a => a.CodeValue == codeValue)?.DisplayValue;
        }

        #endregion

        private Task<List<SysState>> GetStatesAsync(string tableName, string columnName)
        {
            // The factory runs only on a cache miss. Example key: table Camp and column State give
            // Camp_State.
            return CacheManager.GetCache(CacheName).GetAsync(tableName + "_" + columnName, async () =>
                (await Repository.GetAllListAsync(a => a.TableName == tableName && a.ColumnName == columnName))
                .OrderBy(a => a.Id).ToList());
        }

        private async Task<List<StateDisplayDto>> FilterAsync(string tableName, string columnName, Func<SysState, bool> filter)
        {
            var states = await GetStatesAsync(tableName, columnName);
            // A null filter keeps all rows. Projecting to new StateDisplayDto objects means
            // callers never receive the cached SysState entities themselves.
            return states.Where(filter ?? (a => true))
                .Select(a => new StateDisplayDto { CodeValue = a.CodeValue, DisplayValue = a.DisplayValue }).ToList();
        }

        private static List<SelectListItem> ToSelectList(List<StateDisplayDto> list)
        {
            // CodeValue becomes the option value and DisplayValue the visible text; Selected stays
            // false.
            return list.Select(a => new SelectListItem { Value = a.CodeValue, Text = a.DisplayValue }).ToList();
        }

        private static string ToSelectStr(List<StateDisplayDto> list)
        {
            // Both parts are HTML-encoded, so a display value such as A<B becomes A&lt;B inside
            // the option. An empty list gives an empty string.
            return string.Concat(list.Select(a =>
                "<option value=\"" + WebUtility.HtmlEncode(a.CodeValue) + "\">" + WebUtility.HtmlEncode(a.DisplayValue) + "</option>"));
        }
    }
}
