/*
 * Sends notifications to a single user by UserIdentifier or under a message name.
 */
using System.Threading.Tasks;
using Abp;
using Abp.Notifications;

namespace GartaRix.CommonManager.Notifications
{
    /// <summary>
    /// 添加：包括本地，邮件，消息，警告
    /// </summary>
    public interface INotificationManager
    {
        Task WelcomeToSystemAsync();

        Task SendMsgAsync(UserIdentifier user, string message);

        /// <summary>
        /// The overloads without severity differ only in leaving severity unset.
        /// </summary>
        Task SendMsgAsync(UserIdentifier user, string message, NotificationSeverity severity);

        Task SendMsgAsync(string msgName, string message);

        Task SendMsgAsync(string msgName, string message, NotificationSeverity severity);

        /// <summary>
        /// Takes SendMsgNotificationData in place of a plain message string.
        /// </summary>
        Task SendMessageAsync(UserIdentifier user, string msgName, SendMsgNotificationData data,
            NotificationSeverity severity);

        Task SendMessageAsync(string msgName, SendMsgNotificationData data, NotificationSeverity severity);
    }
}
