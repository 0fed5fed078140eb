/*
 * Holds one counter read from the id file and advances it under a per-instance lock, so concurrent
 * callers get distinct values.
 */
using System;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.AppGuids
{
    public class RecordId
    {
        /// <summary>
        /// ID类型
        /// </summary>
        public AppGuidType IdType { get; set; }
        /// <summary>
        /// 跳跃值
        /// </summary>
        public int Step { get; set; }
        /// <summary>
        /// 最后编号
        /// </summary>
        public int LastId { get; set; }
        /// <summary>
        /// 最后生成时间
        /// </summary>
        public DateTime LastDate { get; set; }

        /// <summary>
        /// Returns the current LastId and then moves it on by Step, so the stored LastId is the
        /// next value to hand out. With LastId 100 and Step 1 it returns 100 and leaves 101.
        /// </summary>
        public int GetNextId()
        {
            lock (_lock)
            {
                int lnRetVal = LastId;
                LastId = LastId + Step;
                LastDate = DateTime.Now;
                return lnRetVal;
            }
        }
        private readonly object _lock = new object();
    }
}
