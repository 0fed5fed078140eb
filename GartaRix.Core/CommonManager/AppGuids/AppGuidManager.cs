/*
 * Builds string record ids. It draws the next integer from the shared DataLib counter in
 * RecordIdManager, then puts a configured prefix and the zero-padded integer value of the
 * data-library type in front of it. The async variant does the same work synchronously and wraps
 * the result in a completed task.
 */
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Dependency;
using Abp.UI;
using IwbZero.ToolCommon.StringModel;
using GartaRix.BaseInfo;
using GartaRix.CommonManager.Sqls;

namespace GartaRix.CommonManager.AppGuids
{
    public class AppGuidManager : IAppGuidManager, ISingletonDependency
    {
        public AppGuidManager(ISettingManager settingManager)
        {
            SettingManager = settingManager;
            SqlManager = NullSqlManager.Instance;
        }
        #region 属性

        public ISqlManager SqlManager { get; set; }
        private ISettingManager SettingManager { get; }
        #endregion
        #region 方法

        public string GetNextRecordId(DataLibType type)
        {
            int id = GetGuidFromFile(AppGuidType.DataLib);
            return FormatterRecordId(id, type);
        }

        public async Task<string> GetNextRecordIdAsync(DataLibType type)
        {
            int id = await GetGuidFromFileAsync(AppGuidType.DataLib);
            return FormatterRecordId(id, type);
        }

        /// <summary>
        /// An id of 0 counts as a failed fetch, which is also what NullAppGuidManager returns.
        /// Example: prefix "JY", a type whose integer value is 5 and id 42, padded to 3 and 9
        /// characters with "0", give "JY" + "005" + "000000042".
        /// </summary>
        private  string FormatterRecordId(int id,DataLibType type)
        {
            if (id == 0)
            {
                throw new UserFriendlyException("获取RecordId失败");
            }
            return GetIdPrefix() + StringHelper.LeftPad(EnumHelper.ToInt(type), 3, "0") + StringHelper.LeftPad(id, 9, "0");
        }
        /// <summary>
        /// 获取Id前缀
        /// </summary>
        /// <returns></returns>
        private string GetIdPrefix()
        {
            // A non-empty setting wins; otherwise the app.config key is used, and "JY" when that
            // key is absent.
            string strPrefix = this.SettingManager.GetSettingValue("SystemRecordIdPrefix");

            if (StringHelper.IsEmpty(strPrefix))
            {
                strPrefix = System.Configuration.ConfigurationManager.AppSettings["GartaRix.RecordId.Prefix"] ?? "JY";
            }
            return strPrefix;
        }
        public int GetGuidFromFile(AppGuidType type)
        {
            return RecordIdManager.GetNextRecordId(type);
        }
        public Task<int> GetGuidFromFileAsync(AppGuidType type)
        {
            return Task.FromResult(RecordIdManager.GetNextRecordId(type));
        }
        #endregion



    }
}
