using Abp.Reflection.Extensions;
using System;
using System.IO;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:当前应用版本
    /// </summary>
    public class AppVersionHelper
    {
        /// <summary>
        /// The version
        /// </summary>
        public const string Version = IwbConsts.Version;
        /// <summary>
        /// 发布时间
        /// </summary>
        /// <value>
        /// The release date.
        /// </value>
        public static DateTime ReleaseDate
        {
            get
            {
                // The release date is the assembly file's last write time on disk, so copying or
                // rebuilding the file changes it.
                return new FileInfo(typeof(AppVersionHelper).GetAssembly().Location).LastWriteTime;
            }
        }
    }
}
