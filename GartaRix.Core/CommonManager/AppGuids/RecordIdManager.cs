/*
 * Keeps the process-wide id counters, one RecordId per AppGuidType, loaded from
 * Resources/Guids.iwbx under the application base directory. LoadDictionary must run before any
 * GetNextRecordId call, since the dictionary is null until then; it reads the file and starts a
 * save timer. Each id handed out sets a shared changed flag. On each tick the timer's Save writes
 * every counter back to the same file, but only when that flag is set, so the file can trail
 * memory by up to one interval.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Xml;
using Abp.UI;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.AppGuids
{
    /// <summary>
    /// GUID管理器
    /// </summary>
    public static class RecordIdManager
    {
        #region 属性
        /// <summary>
        /// 文件名
        /// </summary>
        static string FileName
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/", "Guids.iwbx");
            }
        }

        /// <summary>
        /// ID生成字典
        /// </summary>
        private static ConcurrentDictionary<AppGuidType, RecordId> RecordIdDictionary { get; set; }
        #endregion

        #region 静态初始化 及定时器
        static RecordIdManager()
        {
            // Interval is in minutes and defaults to 1 when the key is missing. HasChanged starts
            // true so the first timer tick writes the file even before any id is drawn.
            var strInterval = ConfigurationManager.AppSettings["GartaRix.RecordId.TimerInterval"];
            Interval = strInterval == null ? 1M : StringHelper.ValD(strInterval);
            HasChanged = true;
        }
        /// <summary>
        /// 时间间隔
        /// </summary>
        private static readonly decimal Interval;
        /// <summary>
        /// 是否已更改
        /// </summary>
        static bool HasChanged;
        private static System.Timers.Timer _timer;
        #endregion
        #region 方法
        /// <summary>
        /// 获取下一记录id
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int GetNextRecordId(AppGuidType type)
        {
            HasChanged = true;
            // A type that was not present in the loaded file is rejected with a user-facing error;
            // no counter is created for it.
            if (RecordIdDictionary.TryGetValue(type,out RecordId recordId))
            {
                return recordId.GetNextId();
            }
           throw new UserFriendlyException("获取下一记录ID失败！");
        }
        /// <summary>
        /// 加载字典
        /// </summary>
        public static void LoadDictionary()
        {
            // A missing file fails before the dictionary is replaced, so a reload that fails here
            // keeps the previous counters.
            if (!File.Exists(FileName))
            {
                throw new Exception("未查询到Guid文件，请检查配置！");
            }
            RecordIdDictionary = new ConcurrentDictionary<AppGuidType, RecordId>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FileName);
                // The last top-level node is taken as the root, which passes over an XML
                // declaration placed before it. Each child of that root becomes one counter, and
                // any absent attribute is handed to the parsers as an empty string.
                var rootNode = xmlDoc.LastChild;
                if (rootNode != null && rootNode.HasChildNodes)
                {
                    foreach (XmlNode guidNode in rootNode.ChildNodes)
                    {
                        RecordId recordId = new RecordId()
                        {
                            IdType = (guidNode.Attributes?["type"] != null ? guidNode.Attributes["type"].Value : "").GetEnumByName<AppGuidType>(),
                            Step = StringHelper.ValI(guidNode.Attributes?["step"] != null ? guidNode.Attributes["step"].Value : ""),
                            LastId = StringHelper.ValI(guidNode.Attributes?["last-id"] != null ? guidNode.Attributes["last-id"].Value : ""),
                            LastDate = StringHelper.StrToDt(guidNode.Attributes?["last-date"] != null ? guidNode.Attributes["last-date"].Value : "")
                        };
                        // When a type appears twice, the first entry is kept and later ones are
                        // ignored.
                        if (!RecordIdDictionary.ContainsKey(recordId.IdType))
                        {
                            RecordIdDictionary.TryAdd(recordId.IdType, recordId);
                        }
                    }
                }
                ExecuteTimer();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(typeof(RecordIdManager), ex);
                // By this point the dictionary has already been replaced, so after a parse failure
                // it holds only the entries read before the error, and the timer is not restarted.
                throw new Exception("Guid文件解析失败，请检查配置！（"+ex.Message+"）");
            }
        }
        /// <summary>
        /// 定时器
        /// </summary>
        private static void ExecuteTimer()
        {
            // Reloading disposes the previous timer first, so repeated loads do not leave several
            // timers running.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Close();
                _timer = null;
            }
            // The interval is converted from minutes to milliseconds: an Interval of 1 gives 1 *
            // 60 * 1000 = 60000 ms. AutoReset keeps the timer firing every interval.
            _timer=new System.Timers.Timer(Convert.ToDouble(Interval * 60 * 1000));
            _timer.Elapsed+=Save;
            _timer.Enabled = true;
            _timer.AutoReset = true;
            _timer.Start();
            LogHelper.LogDebug(typeof(RecordIdManager),"GUID保存定时器已执行");
        }
        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="source"></param>
        /// <param name="ev"></param>
        private static void Save(object source, System.Timers.ElapsedEventArgs ev)
        {
            if (!HasChanged)
            {
                //无变化时不保存
                return;
            }
            if (RecordIdDictionary == null)
            {
                return;
            }
            // Cleared before the snapshot, so an id handed out while it is built marks the file
            // changed again.
            HasChanged = false;
            var strGuids = "";
            foreach (var recordId in RecordIdDictionary)
            {
                var gid = recordId.Value;
                // LastId is written as the value GetNextId would return next, so a reload resumes
                // from where the counter stood when this snapshot was taken.
                strGuids += $"<Guid type=\"{gid.IdType}\" step=\"{gid.Step}\" last-id=\"{gid.LastId}\" last-date=\"{gid.LastDate}\"></Guid>";
            }
            strGuids = "<Guids>" + strGuids + "</Guids>";
            try
            {
                LogHelper.LogDebug(typeof(RecordIdManager), "保存GUID文件：" + FileName);
                var xmlDoc = new XmlDocument { InnerXml = strGuids };
                xmlDoc.Save(FileName);

            }
            catch (Exception e)
            {
                // A failed save is logged and the flag set again, so the next tick retries it.
                LogHelper.LogDebug(typeof(RecordIdManager),"保存失败！");
                LogHelper.LogError(typeof(RecordIdManager),e);
                HasChanged = true;
            }
        }

        #endregion
    }
}
