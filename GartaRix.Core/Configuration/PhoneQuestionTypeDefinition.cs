namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 下发电话提问问题类型标记
    /// </summary>
    public class PhoneQuestionTypeDefinition
    {
        /// <summary>
        /// 部分回答
        /// </summary>
        public const int Default = 1;
        /// <summary>
        /// 单选
        /// </summary>
        public const int Choice = 2;
        /// <summary>
        /// 多选
        /// </summary>
        public const int MultipleChoice = 3;
    }
}
