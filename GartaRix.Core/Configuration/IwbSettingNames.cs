namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:自定义参数存储名称定义
    /// </summary>
    public class IwbSettingNames
    {
        #region Public Constants
        /// <summary>
        /// The record identifier prefix
        /// </summary>
        public const string RecordIdPrefix = "SystemRecordIdPrefix";//序列号(tbSystemRecord) 
        /// <summary>
        /// IwbSettingProvider registers every public constant in this class as a setting through
        /// reflection. Adding one here creates a setting with a null default unless the provider
        /// lists it explicitly. The constant value, not the field name, is the setting key, so
        /// values must stay unique. Changing a value leaves settings stored under the old key
        /// unused. UiTheme is one of the few settings with an explicit default.
        /// </summary>
        public const string UiTheme = "App.UiTheme";//系统样式(tbSystemSetting) 

        /// <summary>
        /// 首页登录图片位置
        /// </summary>
        public const string LoginPagePath = "LOGINPAGEPATH";
        /// <summary>
        /// 首页进入图片位置
        /// </summary>
        public const string HomePagePath = "HOMEPAGEPATH";
        /// <summary>
        /// 研训云平台部署IP端口(前缀)
        /// </summary>
        public const string WeDataCenterIp = "WEDATACENTERIP";
        /// <summary>
        /// 推演引擎部署IP端口(前缀)
        /// </summary>
        public const string WeEngineIp = "WEENGINEIP";
        /// <summary>
        /// 聚类岗位
        /// </summary>
        public const string SiGongWuLiTag = "SIGONGWULITAG";
        /// <summary>
        /// 画像色值
        /// </summary>
        public const string PortraitColor = "PORTRAITCOLOR";
        /// <summary>
        /// 报告评分层次
        /// </summary>
        public const string ReportTagLevel = "REPORTTAGLEVEL";
        /// <summary>
        /// 报告头部
        /// </summary>
        public const string ReportName = "REPORTNAME";
        /// <summary>
        /// 报告公司
        /// </summary>
        public const string ReportCompany = "REPORTCOMPANY";
        /// <summary>
        /// 审核角色选择
        /// </summary>
        public const string EvalCheckRole = "EVALCHECKROLE";
        //系统管理员
        /// <summary>
        /// 系统名称
        /// </summary>
        public const string AdminSystemName = "SYSTEMNAME";
        /// <summary>
        /// 下载文件路径
        /// </summary>
        public const string DownloadPath = "SYSTEMDOWNLOADPATH";
        /// <summary>
        /// 上传文件扩展名
        /// </summary>
        public const string UploadFileExt = "SYSTEMUPLOADFILEEXT";
        /// <summary>
        /// 上传文件大小
        /// </summary>
        public const string UploadFileMaxSize = "SYSTEMUPLOADFILEMAXSIZE";
        /// <summary>
        /// 密码重置
        /// </summary>
        public const string UserDefaultPassword = "SYSTEMUSERPASSWORD";
        /// <summary>
        /// The HTML pages footer
        /// </summary>
        public const string HtmlPagesFooter = "HTMLPAGEFOOTER";
        /// <summary>
        /// Y:多语言,否则单语言
        /// </summary>
        public const string MultiLanguages = "MULTILANGUAGES";
        /// <summary>
        /// The receive notifications
        /// </summary>
        public const string ReceiveNotifications = "RECEIVENOTIFICATIONS";
        #endregion
    }
}
