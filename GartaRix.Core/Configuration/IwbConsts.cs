namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:系统常量
    /// </summary>
    public class IwbConsts
    {
        #region Constants
        /// <summary>
        /// The connection string name
        /// </summary>
        public const string ConnectionStringName = "Default";

        /// <summary>
        /// Language management constants.
        /// </summary>
        public const string LocalizationCookieName = "GartaRix.Localization.CultureName";

        /// <summary>
        /// Default language for the application
        /// </summary>
        public const string DefaultLanguage = "zh-Hans";

        /// <summary>
        /// Gets the value indicating the application is in debug mode or not.
        /// </summary>
        public static bool IsDebug
        {
            get
            {
                // This always returns false, whatever the build configuration, so code that
                // branches on IsDebug never takes the debug path.
                return false;
            }
        }

        /// <summary>
        /// 当前版本
        /// </summary>
        public const string Version = "2.1.0";

        /// <summary>
        /// These are compile-time constants, so their values are copied into referencing
        /// assemblies. Changing them requires rebuilding those assemblies too.
        /// </summary>
        public const bool MultiTenancyEnabled = false; //多租户
        public const bool MultiLanguageEnabled = false;//多语言

        public const int PrimaryKey = 128;
        public const string OAuthTokenUrl = "/auth/token";
        /// <summary>
        /// This is the property name that carries the function code when permissions are checked.
        /// </summary>
        public const string AuthPropertiesFunName = "FUN"; //在校验权限时,FUN名称
        /// <summary>
        /// A tree's top-level parent number is null, not an empty string, so comparisons against it
        /// must handle null. Child nodes of the root are marked with "0".
        /// </summary>
        public const string TreeRootParentNo = null; //树目录 顶层父节点编号标记
        public const string TreeRootNo = "0"; //树目录 子节点标记

        /// <summary>
        /// 服务前缀
        /// </summary>
        public const string ServicePrefix = "app";
        /// <summary>
        /// 应用前缀
        /// </summary>
        public const string ApiAppUrl = "/api/services/app/";

        /// <summary>
        /// 资源文件路径
        /// </summary>
        public const string ResourceBasePath = "Resources/";
        /// <summary>
        /// The login home image path
        /// </summary>
        public const string LoginHomeImagePath = "/Content/Image/Upload/";
        /// <summary>
        /// The login image name
        /// </summary>
        public const string LoginImageName = "login";
        /// <summary>
        /// The home image name
        /// </summary>
        public const string HomeImageName = "home";
        /// <summary>
        /// The login home image ext
        /// </summary>
        public const string LoginHomeImageExt = "png";
        /// <summary>
        /// The client name
        /// </summary>
        public const string ClientName = "GartaRix";
        #endregion

    }
}
