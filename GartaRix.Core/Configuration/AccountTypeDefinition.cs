namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:成员定义
    /// </summary>
    public class AccountTypeDefinition
    {
        /// <summary>
        /// The system
        /// </summary>
        public const int System = 1;
        /// <summary>
        /// The guest
        /// </summary>
        public const int Guest = 2;
    }
}
