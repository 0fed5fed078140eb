// Stand-in for uPLibrary.Networking.M2Mqtt.Messages.MqttMsgPublishEventArgs (M2Mqtt), filled by WeMessageService from MQTTnet.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message)
        {
            Topic = topic;
            Message = message;
        }

        public string Topic { get; }

        public byte[] Message { get; }
    }
}
