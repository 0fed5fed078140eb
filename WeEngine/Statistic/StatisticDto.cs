/*
 * Hold the home page statistics: login and playing user counts, training camp and play counts in
 * total and for today, and the list of groups now playing with a display name and link. The nested
 * objects and the list are null until assigned.
 */
using System.Collections.Generic;

namespace WeEngine.Statistic
{
    /// <summary>
    /// 首页统计
    /// </summary>
    public class StatisticDto
    {
        public StatisticUserDto UserInfo { get; set; }

        public StatisticCampDto CampInfo { get; set; }

        public List<PlayingCampDto> PlayingInfo { get; set; }
    }

    public class StatisticUserDto
    {
        public int TotalLogin { get; set; }

        public int TodayLogin { get; set; }

        public int Online { get; set; }

        public int Playing { get; set; }
    }

    public class StatisticCampDto
    {
        public int CampCount { get; set; }

        public int PlayCount { get; set; }

        public int TodayPlayCount { get; set; }

        public int PlayerTotalCount { get; set; }

        public int TodayPlayerTotalCount { get; set; }
    }

    /// <summary>
    /// 正在演练的小组
    /// </summary>
    public class PlayingCampDto
    {
        /// <summary>
        /// 小组编号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// "培训营名称 - 小组名称"
        /// </summary>
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
