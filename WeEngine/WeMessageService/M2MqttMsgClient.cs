/*
 * Wrap one MQTTnet client behind blocking calls: SetOptions must run first, and sends and
 * subscriptions then connect on demand through CheckClient. Subscribed filters are kept in a
 * shared list so the reconnect loop can replay them on the new clean session. The closed flag, set
 * only by DisConnect, stops both on-demand connects and reconnecting, so an instance cannot be
 * used again after it.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Logging;
using MQTTnet;
using MQTTnet.Protocol;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace WeMessageService
{
    /// <summary>
    /// 消息服务器客户端（MQTTnet）。主题：
    /// SubscribeTopic(t, true) 订阅 "&lt;ClientId&gt;/t"，false 订阅 t 本身；
    /// SendMsg(type, json, target) 发往 "&lt;target&gt;/&lt;type&gt;/&lt;ClientId&gt;"（target 为空时发往引擎 "WeEngine"）；
    /// SendMessage(topic, msg) 原样发往 topic。连接意外断开后每 5 秒重连，并重新订阅已订阅的主题。
    /// </summary>
    public class M2MqttMsgClient
    {
        /// <summary>
        /// Also serves as the lock object in CheckClient, so connect attempts from senders and from
        /// the reconnect loop never overlap.
        /// </summary>
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly List<string> _topics = new List<string>();
        private MqttClientOptions _options;
        private EventHandler<MqttMsgPublishEventArgs> _handler;
        private bool _closed;

        public M2MqttMsgClient()
        {
            _client.ApplicationMessageReceivedAsync += e =>
            {
                var m = e.ApplicationMessage;
                try
                {
                    // The handler runs on the MQTTnet receive callback; its exceptions are logged
                    // here instead of escaping, and the payload is copied into a byte array for
                    // the M2Mqtt event args.
                    _handler?.Invoke(this, new MqttMsgPublishEventArgs(m.Topic, m.Payload.ToArray()));
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error("MQTT 消息处理失败：" + m.Topic, ex);
                }
                return Task.CompletedTask;
            };
            _client.DisconnectedAsync += e =>
            {
                // ClientWasConnected is false after a failed connect attempt, so only the loss of
                // a live connection starts the loop, and never once DisConnect has run.
                if (e.ClientWasConnected && !_closed)
                {
                    Task.Run(Reconnect);
                }
                return Task.CompletedTask;
            };
        }

        public string ClientId { get; private set; }

        public bool IsConnected => _client.IsConnected;

        /// <summary>
        /// 未设置连接信息或未连接
        /// </summary>
        public bool NotValidate => _options == null || !_client.IsConnected;

        public void SetOptions(string serverIp, int serverPort, string clientId, string userName, string secretKey)
        {
            ClientId = clientId;
            // A clean session means the broker drops subscriptions on reconnect, which is why
            // Reconnect subscribes again from _topics.
            var builder = new MqttClientOptionsBuilder()
                .WithTcpServer(serverIp, serverPort)
                .WithClientId(clientId)
                .WithCleanSession()
                .WithTimeout(TimeSpan.FromSeconds(10));
            if (!string.IsNullOrEmpty(userName))
            {
                // Credentials are sent only with a non-empty user name; a null secret becomes an
                // empty password.
                builder.WithCredentials(userName, secretKey ?? "");
            }
            _options = builder.Build();
        }

        public void SetReceivedHandler(EventHandler<MqttMsgPublishEventArgs> handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// 未连接时连接一次，返回是否已连接
        /// </summary>
        public bool CheckClient()
        {
            if (_options == null || _closed)
            {
                return false;
            }
            lock (_client)
            {
                if (!_client.IsConnected)
                {
                    try
                    {
                        // Blocks the caller for up to the 10-second timeout; a failure is logged,
                        // not thrown, and the method then returns false.
                        _client.ConnectAsync(_options).GetAwaiter().GetResult();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Warn("MQTT 连接失败：" + ex.Message);
                    }
                }
            }
            return _client.IsConnected;
        }

        public void SubscribeTopic(string topic, bool withClientId)
        {
            // E.g. ClientId "C1" and topic "Scene" with true give "C1/Scene".
            var filter = withClientId ? ClientId + "/" + topic : topic;
            lock (_topics)
            {
                // The filter is recorded even when no connection can be made now, so the reconnect
                // loop replays it once it succeeds; duplicates are stored once.
                if (!_topics.Contains(filter))
                {
                    _topics.Add(filter);
                }
            }
            if (CheckClient())
            {
                _client.SubscribeAsync(filter, MqttQualityOfServiceLevel.AtLeastOnce).GetAwaiter().GetResult();
            }
        }

        public void SendMsg(string type, string json, string clientId)
        {
            // E.g. type "Start", an empty target and ClientId "C1" give the topic
            // "WeEngine/Start/C1".
            SendMessage((string.IsNullOrEmpty(clientId) ? "WeEngine" : clientId) + "/" + type + "/" + ClientId, json);
        }

        public void SendMessage(string topic, string msg)
        {
            if (!CheckClient())
            {
                // When no connection can be made, the message is dropped, not queued.
                LogHelper.Logger.Warn("MQTT 未连接，消息未发送：" + topic);
                return;
            }
            _client.PublishStringAsync(topic, msg, MqttQualityOfServiceLevel.AtLeastOnce).GetAwaiter().GetResult();
        }

        public void DisConnect()
        {
            // Set before disconnecting so the DisconnectedAsync handler sees it and does not start
            // Reconnect.
            _closed = true;
            if (_client.IsConnected)
            {
                _client.TryDisconnectAsync().GetAwaiter().GetResult();
            }
        }

        private async Task Reconnect()
        {
            while (!_closed && !_client.IsConnected)
            {
                // The wait comes first, so the earliest attempt is 5 seconds after the drop; the
                // loop ends once connected or closed.
                await Task.Delay(5000);
                if (CheckClient())
                {
                    string[] topics;
                    lock (_topics)
                    {
                        topics = _topics.ToArray();
                    }
                    foreach (var topic in topics)
                    {
                        await _client.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtLeastOnce);
                    }
                }
            }
        }
    }
}
