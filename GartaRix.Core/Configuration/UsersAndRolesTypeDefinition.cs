namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:用户账户定义
    /// </summary>
    public class UsersAndRolesTypeDefinition
    {
        /// <summary>
        /// 超级
        /// </summary>
        public const int Super = 0;
        /// <summary>
        /// 系统
        /// </summary>
        public const int System = 1;
        /// <summary>
        /// 高级
        /// </summary>
        public const int Advanced = 2;
        /// <summary>
        /// 普通
        /// </summary>
        public const int Ordinary = 3;
    }
}
