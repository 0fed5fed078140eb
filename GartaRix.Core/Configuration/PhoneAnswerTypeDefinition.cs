namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 回复电话提问答案类型标记
    /// </summary>
    public class PhoneAnswerTypeDefinition
    {
        /// <summary>
        /// 正确
        /// </summary>
        public const int Right = 1;
        /// <summary>
        /// 错误
        /// </summary>
        public const int Error = 2;
    }
}
