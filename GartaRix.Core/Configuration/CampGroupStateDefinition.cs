namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 演练班次小组状态标记
    /// </summary>
    public class CampGroupStateDefinition
    {
        /// <summary>
        /// The new
        /// </summary>
        public const int New = 1;
        /// <summary>
        /// The run
        /// </summary>
        public const int Run = 2;
        /// <summary>
        /// The report
        /// </summary>
        public const int Report = 3;
        /// <summary>
        /// The error
        /// </summary>
        public const int Error = 4;
        /// <summary>
        /// The end
        /// </summary>
        public const int End = 9;
        /// <summary>
        /// The ready
        /// </summary>
        public const int Ready = 101;
        /// <summary>
        /// The head quarter building
        /// </summary>
        public const int HeadQuarterBuilding = 102;
        /// <summary>
        /// The head quarter builded
        /// </summary>
        public const int HeadQuarterBuilded = 103;

    }
}
