namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 演练班次状态标记
    /// </summary>
    public class CampStateDefinition
    {
        /// <summary>
        /// The new
        /// </summary>
        public const int New = 1;
        /// <summary>
        /// The audit
        /// </summary>
        public const int Audit = 2;
        /// <summary>
        /// The run
        /// </summary>
        public const int Run = 3;
        /// <summary>
        /// The error
        /// </summary>
        public const int Error = 8;
        /// <summary>
        /// The end
        /// </summary>
        public const int End = 9;
    }
}
