/*
 * Request DTO that adds a keyword search to ABP's paging and sorting input. ApplyTo turns KeyWords
 * and KeyField into a Where clause built with expression trees, so the same filter works on
 * database queries and on in-memory IQueryable sources.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Abp.Application.Services.Dto;

namespace IwbZero.AppServiceBase
{
    /// <summary>
    /// 分页排序查询条件；KeyWords 为查询关键字，KeyField 为要查询的属性名（为空时查询全部字符串属性）
    /// </summary>
    public class IwbPagedRequestDto : PagedAndSortedResultRequestDto
    {
        public string KeyWords { get; set; }

        public string KeyField { get; set; }

        /// <summary>
        /// 把关键字条件加到查询上：属性值包含关键字（多个属性之间为“或”）
        /// </summary>
        public IQueryable<T> ApplyTo<T>(IQueryable<T> query)
        {
            // Blank or whitespace-only keywords mean no filter. Otherwise the keyword is trimmed,
            // so " ab " searches for "ab".
            if (string.IsNullOrWhiteSpace(KeyWords))
            {
                return query;
            }
            var keyWords = Expression.Constant(KeyWords.Trim());
            var param = Expression.Parameter(typeof(T), "a");
            var contains = typeof(string).GetMethod(nameof(string.Contains), new[] { typeof(string) });
            Expression body = null;
            // Only readable, non-indexer string properties without NotMapped qualify. KeyField
            // narrows these to one name compared case-insensitively, so "name" matches Name.
            var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(string) && p.CanRead && p.GetIndexParameters().Length == 0
                            && p.GetCustomAttribute<NotMappedAttribute>() == null
                            && (string.IsNullOrEmpty(KeyField) || string.Equals(p.Name, KeyField, StringComparison.OrdinalIgnoreCase)));
            foreach (var prop in props)
            {
                var member = Expression.Property(param, prop);
                // The null test keeps Contains from throwing on null values when the query runs in
                // memory.
                var test = Expression.AndAlso(Expression.NotEqual(member, Expression.Constant(null, typeof(string))),
                    Expression.Call(member, contains, keyWords));
                body = body == null ? test : Expression.OrElse(body, test);
            }
            if (body == null)
            {
                // When no property qualifies, for example when KeyField names a non-string
                // property, the result is empty rather than unfiltered.
                return query.Where(a => false);
            }
            return query.Where(Expression.Lambda<Func<T, bool>>(body, param));
        }
    }
}
