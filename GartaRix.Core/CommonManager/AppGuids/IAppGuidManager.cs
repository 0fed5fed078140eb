using System.Threading.Tasks;
using GartaRix.BaseInfo;

namespace GartaRix.CommonManager.AppGuids
{
    /// <summary>
    /// Supplies string record ids by DataLibType, matching the string keys of the BasicInfo
    /// entities.
    /// </summary>
    public interface IAppGuidManager
    {
        /// <summary>
        /// 获取主键
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        string GetNextRecordId(DataLibType type);

        Task<string> GetNextRecordIdAsync(DataLibType type);

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="type"></param>
        int GetGuidFromFile(AppGuidType type);

        Task<int> GetGuidFromFileAsync(AppGuidType type);
    }
}
