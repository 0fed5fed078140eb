namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 推演底线留痕日志类型标记
    /// </summary>
    public class LogTypeDefinition
    {
        /// <summary>
        /// 系统
        /// </summary>
        public const int System = 1;
        /// <summary>
        /// 处置情景
        /// </summary>
        public const int SceneOperation = 2;
        /// <summary>
        /// 告警
        /// </summary>
        public const int Warning = 3;
        /// <summary>
        /// 评审
        /// </summary>
        public const int Comment = 4;
        /// <summary>
        /// 专家
        /// </summary>
        public const int ZhuanJia = 5;
        /// <summary>
        /// 手动
        /// </summary>
        public const int Manual = 6;
        /// <summary>
        /// 电话
        /// </summary>
        public const int Phone = 7;

    }
}
