// Stand-in for uPLibrary.Networking.M2Mqtt.Messages.MqttMsgPublishEventArgs (M2Mqtt), filled by WeMessageService from MQTTnet.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message, bool dupFlag, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            DupFlag = dupFlag;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; }

        public byte[] Message { get; }

        public bool DupFlag { get; }

        public byte QosLevel { get; }

        public bool Retain { get; }
    }
}
