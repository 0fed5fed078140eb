namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:国际化定义
    /// </summary>
    public class MultiLanguagesDefinition
    {
        /// <summary>
        /// The multi
        /// </summary>
        public const string Multi = "Y";
        /// <summary>
        /// The single
        /// </summary>
        public const string Single = "N";
    }
}
