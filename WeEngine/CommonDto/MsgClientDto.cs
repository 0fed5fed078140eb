namespace WeEngine.CommonDto
{
    /// <summary>
    /// 消息服务器（MQTT）连接信息，平台 MessageServer/GetClient?appid= 返回
    /// </summary>
    public class MsgClientDto
    {
        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string SecretKey { get; set; }
    }
}
