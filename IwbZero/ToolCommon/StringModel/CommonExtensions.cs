using System;
using System.Collections;

namespace IwbZero.ToolCommon.StringModel
{
    /// <summary>
    /// 与 StringModel 一同引用的扩展方法（调用处只引用了本命名空间）
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// 从 start 到 end 的分钟数
        /// </summary>
        public static double GetTimeSpanMinute(this DateTime start, DateTime end)
        {
            return (end - start).TotalMinutes;
        }

        /// <summary>
        /// 合并为新的 Hashtable：先取 source，再加入 other；overwrite 为 true 时 other 的值覆盖同名键
        /// </summary>
        public static Hashtable MergeHashtable(this Hashtable source, Hashtable other, bool overwrite)
        {
            var result = source == null ? new Hashtable() : new Hashtable(source);
            if (other != null)
            {
                foreach (DictionaryEntry entry in other)
                {
                    if (overwrite || !result.ContainsKey(entry.Key))
                    {
                        result[entry.Key] = entry.Value;
                    }
                }
            }
            return result;
        }
    }
}
