using Abp.Localization;
using System.Collections.Generic;
using System.Web.Mvc;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:自定义缓存名称
    /// </summary>
    public class IwbCacheNames
    {
        #region Public Constants
        /// <summary>
        /// The function cache
        /// </summary>
        public const string FunctionCache = "FunctionCache";
        /// <summary>
        /// The nav function cache
        /// </summary>
        public const string NavFunctionCache = "NavFunctionCache";
        /// <summary>
        /// The package information cache
        /// </summary>
        public const string PackageInfoCache = "PackageInfoCache";
        /// <summary>
        /// The group information cache
        /// </summary>
        public const string GroupInfoCache = "GroupInfoCache";
        /// <summary>
        /// The group running information cache
        /// </summary>
        public const string GroupRunningInfoCache = "GroupRunningInfoCache";
        /// <summary>
        /// The camp information cache
        /// </summary>
        public const string CampInfoCache = "CampInfoCache";
        /// <summary>
        /// The camp portrait information cache
        /// </summary>
        public const string CampPortraitInfoCache = "CampPortraitInfoCache";
        /// <summary>
        /// The scene information cache
        /// </summary>
        public const string SceneInfoCache = "SceneInfoCache";
        #endregion

        #region 列表处理  
        /// <summary>
        /// The refresh list
        /// </summary>
        public static readonly List<string> RefreshList = new List<string> {
            PackageInfoCache,
            CampInfoCache,
            GroupInfoCache,
            GroupRunningInfoCache,
            SceneInfoCache,
            CampPortraitInfoCache,
            NavFunctionCache,
            FunctionCache,
            "IwbZeroUserPermissions",
            "IwbZeroRolePermissions"
        };
        /// <summary>
        /// Gets the cache list.
        /// </summary>
        /// <returns></returns>
        public static List<SelectListItem> GetCacheList()
        {
            // The first entry has an empty value and stands for all caches, so it always comes
            // before the named ones.
            var cacheList = new List<SelectListItem>() {
                                new SelectListItem(){Value="",Text=L("CacheAll") }
                        };
            // Items follow the order of RefreshList, so reordering that list reorders the
            // selection list.
            foreach (var cache in RefreshList)
            {
                cacheList.Add(new SelectListItem() { Value = cache, Text = L(cache) });
            }
            return cacheList;
        }
        /// <summary>
        /// The l
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string L(string name)
        {
            // Display text comes from the IwbZero localization source. Each cache name in
            // RefreshList is used as a key there, including the two permission cache names that
            // have no constant here.
            return LocalizationHelper.GetSource("IwbZero").GetString(name);
        }
        #endregion
    }

}
