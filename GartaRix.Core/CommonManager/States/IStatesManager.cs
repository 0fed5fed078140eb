using Abp.Domain.Services;
using Abp.Runtime.Caching;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
using GartaRix.BaseInfo;
using GartaRix.Configuration;


namespace GartaRix.CommonManager.States
{
    /// <summary>
    /// 指示状态
    /// </summary>
    public interface IStatesManager
    {
        #region codeFilter--被过滤的状态码---镜像

        /// <summary>
        /// 返回SelectList（状态编码和状态值）---存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, params string[] codeFilter);

        /// <summary>
        /// 返回SelectList（状态编码和状态值）--存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// 返回List(状态编码和状态值的对象)---存在镜像关系表示需要所有状态值，否则过滤掉codeMapping存在的镜像关系的状态值
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="codeFilter"></param>
        /// <returns></returns>
        Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）---存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, params string[] codeFilter);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）---存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<string> GetSelectListStrAsync(string tableName, string columnName, params string[] codeFilter);

        #endregion

        #region codeFilter--被过滤的状态码---映射

        /// <summary>
        /// 返回SelectList（状态编码和状态值）---存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListReversalAsync(QueryStateDisplayValue input, params string[] codeFilter);

        /// <summary>
        /// 返回SelectList（状态编码和状态值）--存在镜像关系表示需要所有状态值
        /// </summary>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListReversalAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// 返回List(状态编码和状态值的对象)--映射方向相反
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="codeFilter"></param>
        /// <returns></returns>
        Task<List<StateDisplayDto>> GetStateListReversalAsync(string tableName, string columnName, params string[] codeFilter);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）  映射方向相反
        /// </summary>
        /// <returns></returns>
        Task<string> GetSelectListStrsReversalAsync(QueryStateDisplayValue input, params string[] codeFilter);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）  映射方向相反
        /// </summary>
        /// <returns></returns>
        Task<string> GetSelectListStrsReversalAsync(string tableName, string columnName, params string[] codeFilter);

        #endregion

        #region 缓存

        /// <summary>
        /// 返回SelectList（状态编码和状态值）(缓存)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);



        /// <summary>
        /// 返回SelectList（状态编码和状态值）(缓存)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<List<SelectListItem>> GetSelectListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）(缓存)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<string> GetSelectListStrAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);

        /// <summary>
        /// 返回SelectListStr（状态编码和状态值组成的字符串Json）(缓存)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<string> GetSelectListStrAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);

        /// <summary>
        /// 返回List(状态编码和状态值的对象)(缓存)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<List<StateDisplayDto>> GetStateListAsync(QueryStateDisplayValue input, Expression<Func<SysState, bool>> exp = null);

        /// <summary>
        /// 返回List(状态编码和状态值的对象)(缓存)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        Task<List<StateDisplayDto>> GetStateListAsync(string tableName, string columnName, Expression<Func<SysState, bool>> exp = null);


        /// <summary>
        /// 返回显示值(StateCache 中 input.TableName + "_" + input.ColumnName)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<string> GetDisplayValueAsync(QueryStateDisplayValue input);

        /// <summary>
        /// 返回显示值(StateCache 中 tableName + "_" + columnName)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="codeValue"></param>
        /// <returns></returns>
        Task<string> GetDisplayValueAsync(string tableName, string columnName, string codeValue);

        #endregion

    }
}
