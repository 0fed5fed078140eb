namespace WeEngine.Enum
{
    /// <summary>
    /// 占位：本命名空间只被 using 引用（消息类型见 WeEngine.Message.MessageType）
    /// </summary>
    internal static class WeEnumNamespace
    {
    }
}
