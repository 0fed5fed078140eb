/*
 * Sends notifications through the ABP notification publisher. Overloads that take a UserIdentifier
 * address just that user. Those taking only a notification name pass no user list, leaving
 * delivery to the publisher's subscriptions for that name. Plain text is wrapped in
 * MessageNotificationData, while SendMsgNotificationData carries a sender name alongside the text.
 */
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Notifications;
using IwbZero.Runtime.Session;
using Abp.Runtime.Session;

namespace GartaRix.CommonManager.Notifications
{
    public class NotificationManager : INotificationManager, ISingletonDependency
    {
        private readonly INotificationPublisher _notificationPublisher;
        private readonly IwbSession _abpSession;
        public NotificationManager(
            INotificationPublisher notificationPublisher,
            IwbSession abpSession
            )
        {
            _notificationPublisher = notificationPublisher;
            _abpSession = abpSession;
        }

        /// <summary>
        /// Addresses the user of the current session under the fixed name "UserWelcomeMsg" with
        /// Success severity.
        /// </summary>
        public async Task WelcomeToSystemAsync()
        {
            await _notificationPublisher.PublishAsync(
                    "UserWelcomeMsg",
                    new MessageNotificationData("欢迎登陆"),
                    severity: NotificationSeverity.Success,
                    userIds: new[] { _abpSession.ToUserIdentifier() }
                );
        }

        /// <summary>
        /// Overloads without a severity delegate to their counterparts with Info.
        /// </summary>
        public async Task SendMsgAsync(UserIdentifier user, string message)
        {
            await this.SendMsgAsync(user, message, NotificationSeverity.Info);
        }

        public async Task SendMsgAsync(UserIdentifier user, string message, NotificationSeverity severity)
        {
            // Every direct text message is published under the single name "UserSendMsg".
            await _notificationPublisher.PublishAsync("UserSendMsg",
                new MessageNotificationData(message), severity: severity, userIds: new[] { user });
        }

        public async Task SendMsgAsync(string msgName, string message)
        {
            await SendMsgAsync(msgName, message, NotificationSeverity.Info);
        }

        public async Task SendMsgAsync(string msgName, string message, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(msgName,
                new MessageNotificationData(message), severity: severity);
        }

        /// <summary>
        /// Unlike SendMsgAsync, the caller chooses the notification name and supplies the
        /// structured data directly.
        /// </summary>
        public async Task SendMessageAsync(UserIdentifier user, string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(msgName, data, severity: severity, userIds: new[] { user });
        }

        public async Task SendMessageAsync(string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            await _notificationPublisher.PublishAsync(msgName, data, severity: severity);
        }
    }

    /// <summary>
    /// 自定义通知类
    /// </summary>
    [System.Serializable]
    public class SendMsgNotificationData : NotificationData
    {
        /// <summary>
        /// 发送者姓名
        /// </summary>
        public string SenderUserName { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Stores the sender name and text as given, with no checks for null or empty values.
        /// </summary>
        public SendMsgNotificationData(string senderUserName, string message)
        {
            SenderUserName = senderUserName;
            Message = message;
        }
    }
}
