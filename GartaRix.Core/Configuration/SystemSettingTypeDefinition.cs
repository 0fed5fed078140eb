namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:参数定义
    /// </summary>
    public class SystemSettingTypeDefinition
    {
        /// <summary>
        /// The system
        /// </summary>
        public const int System = 0;
        /// <summary>
        /// The tenant
        /// </summary>
        public const int Tenant = 1;
        /// <summary>
        /// The user
        /// </summary>
        public const int User = 2;
    }
}
