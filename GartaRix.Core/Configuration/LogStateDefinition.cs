namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 推演底线留痕日志状态标记
    /// </summary>
    public class LogStateDefinition
    {
        /// <summary>
        /// 其它
        /// </summary>
        public const int Other = 0;
        /// <summary>
        /// 新的
        /// </summary>
        public const int New = 1;
        /// <summary>
        /// 提交
        /// </summary>
        public const int Submit = 2;
        /// <summary>
        /// 发送
        /// </summary>
        public const int Send = 3;
        /// <summary>
        /// 未发送
        /// </summary>
        public const int NotSend = 4;
        /// <summary>
        /// 已归档
        /// </summary>
        public const int HasMatch = 5;
        /// <summary>
        /// 发送后已归档
        /// </summary>
        public const int HasSendMatch = 6;
    }
}
