/*
 * A notification manager that drops every message. Each method returns an already completed task
 * without publishing anything, so callers can still await it as usual.
 */
using System.Threading.Tasks;
using Abp;
using Abp.Notifications;

namespace GartaRix.CommonManager.Notifications
{
    /// <summary>
    /// 空白的通知管理器
    /// </summary>
    public sealed class NullNotificationManager:INotificationManager
    {
        public static NullNotificationManager Instance { get; } = new NullNotificationManager();
        /// <summary>
        /// No welcome message is produced for the current user.
        /// </summary>
        public Task WelcomeToSystemAsync()
        {
            return Task.CompletedTask;
        }

        public Task SendMsgAsync(UserIdentifier user, string message)
        {
            return Task.CompletedTask;
        }

        public Task SendMsgAsync(UserIdentifier user, string message, NotificationSeverity severity)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Broadcasts by name are dropped too, whatever the severity.
        /// </summary>
        public Task SendMsgAsync(string msgName, string message)
        {
            return Task.CompletedTask;
        }

        public Task SendMsgAsync(string msgName, string message, NotificationSeverity severity)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Structured data passed here is discarded, not queued for later delivery.
        /// </summary>
        public Task SendMessageAsync(UserIdentifier user, string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            return Task.CompletedTask;
        }

        public Task SendMessageAsync(string msgName, SendMsgNotificationData data, NotificationSeverity severity)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// These two plain-text SendMessageAsync overloads default to Info severity, but like the
        /// rest they ignore all arguments.
        /// </summary>
        public Task SendMessageAsync(UserIdentifier user, string message, NotificationSeverity severity = NotificationSeverity.Info)
        {
            return Task.CompletedTask;
        }

        public Task SendMessageAsync(string msgName, string message, NotificationSeverity severity = NotificationSeverity.Info)
        {
            return Task.CompletedTask;
        }
    }
}
