using System.Collections.Generic;
using System.Web.Mvc;
using Abp.Localization;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 消息名称
    /// </summary>
    public class CalrivexNotificationName
    {
        /// <summary>
        /// 可订阅消息名称
        /// </summary>
        public static List<string> CanbeSubscriptionName = new List<string>
            {WelcomeMsg, SendMsg};
        /// <summary>
        /// 消息名称列表
        /// </summary>
        public static List<string> NameList = new List<string>()
        {
            WelcomeMsg, SendMsg
        };

        /// <summary>
        /// 欢迎消息
        /// </summary>
        public const string WelcomeMsg = "UserWelcomeMsg";
        /// <summary>
        /// 发送消息
        /// </summary>
        public const string SendMsg = "UserSendMsg";

        /// <summary>
        /// 消息通知列表
        /// </summary>
        /// <returns></returns>
        public static List<SelectListItem> GetNameList()
        {
            // Builds one dropdown entry per name in NameList, in list order. The text is looked up
            // under "Notification_" plus the name, so each name needs a matching key in the
            // "IwbZero" source.
            var list = new List<SelectListItem>();
            foreach (var item in NameList)
            {
                list.Add(new SelectListItem()
                {
                    Value = item,
                    Text = L("Notification_" + item)
                });
            }
            return list;
        }


        /// <summary>
        /// Resolves text from the "IwbZero" localization source when called, so the culture
        /// current at that moment applies.
        /// </summary>
        private static string L(string name)
        {
            return LocalizationHelper.GetSource("IwbZero").GetString(name);
        }
    }
}
