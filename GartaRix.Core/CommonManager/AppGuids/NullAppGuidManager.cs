/*
 * An id manager that hands out nothing. String ids come back as null and integer ids as 0, and the
 * async methods wrap the same values in completed tasks.
 */
using System.Threading.Tasks;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.AppGuids
{
    /// <summary>
    /// 空白的Guid管理器
    /// </summary>
    public sealed class NullAppGuidManager:IAppGuidManager
    {
        public static NullAppGuidManager Instance { get; } = new NullAppGuidManager();
        public string GetNextRecordId(DataLibType type)
        {
            return null;
        }

        public Task<string> GetNextRecordIdAsync(DataLibType type)
        {
            return Task.FromResult<string>(null);
        }

        public int GetGuidFromFile(AppGuidType type)
        {
            // 0 is the value AppGuidManager.FormatterRecordId rejects as a failed fetch.
            return 0;
        }

        public Task<int> GetGuidFromFileAsync(AppGuidType type)
        {
            return Task.FromResult(0);
        }
    }
}
