namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能: 推演底线留痕日志命令标记
    /// </summary>
    public class LogCommandDefinition
    {
        /// <summary>
        /// 开始演练
        /// </summary>
        public const string Start = "开始演练";
        /// <summary>
        /// 结束演练
        /// </summary>
        public const string End = "结束演练";
        /// <summary>
        /// 下一轮次
        /// </summary>
        public const string NextRound = "下一轮次";
        /// <summary>
        /// 下一节点
        /// </summary>
        public const string NextNode = "下一节点";
        /// <summary>
        /// 确认评分
        /// </summary>
        public const string ConfirmScore = "确认评分";
        /// <summary>
        /// 发送评分
        /// </summary>
        public const string SendScore = "发送评分";
        /// <summary>
        /// 角色处置情景
        /// </summary>
        public const string SceneOperation = "角色处置情景";
        /// <summary>
        /// 下达处置情景命令
        /// </summary>
        public const string SceneOperationCmd = "下达处置情景命令";
        /// <summary>
        /// 处置情景评论
        /// </summary>
        public const string OperationComment = "处置情景评论";
        /// <summary>
        /// 告警信息
        /// </summary>
        public const string Warning = "告警信息";
        /// <summary>
        /// 手动记录
        /// </summary>
        public const string Manual = "手动记录";
        /// <summary>
        /// 专家评语
        /// </summary>
        public const string ZhuanJia = "专家评语";
        /// <summary>
        /// 电话提问
        /// </summary>
        public const string PhoneQuestion = "电话提问";
        /// <summary>
        /// The step
        /// </summary>
        public const string Step = "演练阶段更新";
    }
}
