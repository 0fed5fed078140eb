/*
 * Define the envelope sent over MQTT and its type code. Members are numbered from 1, so a message
 * whose Type was never set holds 0, which matches no named member.
 */
namespace WeEngine.Message
{
    /// <summary>
    /// MQTT 上传递的消息（JSON）
    /// </summary>
    public class WeMessage
    {
        public MessageType Type { get; set; }

        /// <summary>
        /// 运行编号（小组编号）
        /// </summary>
        public string RunningId { get; set; }

        /// <summary>
        /// 内容（JSON 或文本）
        /// </summary>
        public string Content { get; set; }

        public string TargetClientId { get; set; }
    }

    /// <summary>
    /// 消息类型；名称同时是主题的一段："&lt;客户端Id&gt;/&lt;类型名&gt;/&lt;发送方Id&gt;"
    /// </summary>
    public enum MessageType
    {
        Start = 1,
        End = 2,
        RunningInfo = 3,
        RoundScore = 4,
        Scene = 5,
        Guide = 6,
        Environment = 7,
        MatchSuccess = 8,
        CommonMessage = 9
    }
}
