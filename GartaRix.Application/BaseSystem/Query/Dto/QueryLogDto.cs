/*
 * Carries query results: QueryLogDto holds one named, timed log message, and ChartLogDto holds one
 * group's counts of matched and not-matched logs.
 */
using System;

namespace GartaRix.BaseSystem.Query.Dto
{
    /// <summary>
    /// 培训营系统日志
    /// </summary>
    public class QueryLogDto
    {
        public string Name { get; set; }

        public string Msg { get; set; }

        public DateTime Date { get; set; }
    }

    /// <summary>
    /// 小组匹配/未匹配日志数
    /// </summary>
    public class ChartLogDto
    {
        public string GroupNo { get; set; }

        public string GroupName { get; set; }

        public int Matched { get; set; }

        public int NotMatched { get; set; }
    }
}
