/*
 * Key-based de-duplication that forwards to LINQ's DistinctBy, so it runs lazily and compares keys
 * with the default equality comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IwbZero.MathModel
{
    public static class DistinctExtensions
    {
        /// <summary>
        /// 按键去重，保留每个键第一次出现的元素
        /// </summary>
        public static IEnumerable<T> IwbDistinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return source.DistinctBy(keySelector);
        }
    }
}
