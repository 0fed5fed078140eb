/*
 * Defines the messages pushed to pages and a per-group queue that holds them until a handler is
 * attached and the pusher is running. Push enqueues a message, Start opens the gate, and both
 * drain the queue in arrival order through the SendMsg event. Stop closes the gate again. All
 * queue and flag access takes one lock.
 */
using System;
using System.Collections.Generic;
using IwbZero.ToolCommon.StringModel;

namespace GartaRix.CommonManager.MqttClient
{
    /// <summary>
    /// 推送给页面的消息类型（GartaRixMsgClientManager.PushMessage）
    /// </summary>
    public enum RunningMessageType
    {
        Scene = 1,
        Guide = 2,
        Environment = 3,
        Common = 4,
        PhoneQuestion = 5
    }

    /// <summary>
    /// 推送给页面的消息；类型 1 整体发给 getNewScene，其余只发 content
    /// </summary>
    public class ScenePushMessage
    {
        public ScenePushMessage(int type)
        {
            this.type = type;
        }

        /// <summary>
        /// 场景切换：页面凭 no 和 path 取场景（QueryAppService.GetGroupSceneInfo）
        /// </summary>
        public ScenePushMessage(string groupNo, string scenePath) : this((int)RunningMessageType.Scene)
        {
            no = groupNo;
            path = scenePath;
            content = new { no = groupNo, path = scenePath }.Obj2String();
        }

        public int type { get; set; }

        public string no { get; set; }

        public string path { get; set; }

        public string content { get; set; }
    }

    /// <summary>
    /// 一个分组的推送队列：Start（移动端开始反馈）之前到达的消息按序保留，Start 后依次交给 SendMsg，
    /// 之后的消息立即交出；Stop 后重新排队，直到再次 Start。
    /// </summary>
    public class ScenePusher
    {
        private readonly Queue<ScenePushMessage> _queue = new Queue<ScenePushMessage>();
        private readonly object _lock = new object();
        private bool _running;

        public event Action<ScenePushMessage> SendMsg;

        /// <summary>
        /// 尚无处理者：消息只能排队
        /// </summary>
        public bool NeedHandle => SendMsg == null;

        public bool Start()
        {
            lock (_lock)
            {
                _running = true;
                // Draining here releases messages queued before Start or after a Stop. Nothing is
                // delivered until SendMsg has a subscriber.
                Flush();
                return _running;
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                // Only clears the flag; messages pushed after this wait in the queue.
                _running = false;
            }
        }

        public void Push(ScenePushMessage msg)
        {
            lock (_lock)
            {
                _queue.Enqueue(msg);
                Flush();
            }
        }

        private void Flush()
        {
            while (_running && SendMsg != null && _queue.Count > 0)
            {
                // Each message is dequeued before the handler runs, so a throwing handler loses
                // that one message and leaves the rest queued.
                SendMsg(_queue.Dequeue());
            }
        }
    }
}
