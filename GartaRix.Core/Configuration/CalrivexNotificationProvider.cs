/*
 * Registers notification definitions with ABP: SetNotifications adds each definition built by
 * GetCommonDefinitions. There is one definition per name in
 * CalrivexNotificationName.CanbeSubscriptionName, each depending on the "Pages" permission and
 * shown under that name's "Notification_" key.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Authorization;
using Abp.Localization;
using Abp.Notifications;

namespace GartaRix.Configuration
{

    /// <summary>
    /// 通知消息提供程序
    /// </summary>
    public class CalrivexNotificationProvider : NotificationProvider
    {
        /// <summary>
        /// 注册通知消息
        /// </summary>
        /// <param name="context"></param>
        public override void SetNotifications(INotificationDefinitionContext context)
        {
            //公共消息
            foreach (var item in GetCommonDefinitions())
            {
                context.Manager.Add(item);
            }
        }

        /// <summary>
        /// 公共消息，统一公司账号查看
        /// </summary>
        /// <returns></returns>
        public List<NotificationDefinition> GetCommonDefinitions()
        {
            var list = new List<NotificationDefinition>();
            foreach (var item in CalrivexNotificationName.CanbeSubscriptionName)
            {
                // Display names use the same "Notification_" keys as the dropdown built by
                // CalrivexNotificationName.GetNameList.
                var msg = new NotificationDefinition(item,
                    displayName: L("Notification_" + item), permissionDependency: new SimplePermissionDependency("Pages"));
                if (list.Contains(msg) == false)
                    list.Add(msg);
            }
            return list;
        }

        /// <summary>
        /// Returns a LocalizableString, so the text is looked up in the "IwbZero" source only when
        /// the name is displayed, in the culture current at that time.
        /// </summary>
        private static ILocalizableString L(string name)
        {
            return new LocalizableString(name, "IwbZero");
        }
    }
}
