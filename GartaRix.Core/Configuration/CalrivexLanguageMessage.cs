namespace GartaRix.Configuration
{
    /// <summary>
    /// 程序中使用的语言项和文字对照
    /// </summary>
    public class CalrivexLanguageMessage
    {
        /// <summary>
        /// 密码错误
        /// </summary>
        public const string PasswordError = "PasswordError";
        /// <summary>
        /// 账号类型不正确
        /// </summary>
        public const string InvalidUserType = "InvalidUserType";
        /// <summary>
        /// 更新用户权限不够
        /// </summary>
        public const string NoPermissionUpdateUser = "NoPermissionUpdateUser";
        /// <summary>
        /// 更新账号类型权限不够
        /// </summary>
        public const string NoPermissionUpdateUserType = "NoPermissionUpdateUserType";
        /// <summary>
        /// 删除用户权限不够
        /// </summary>
        public const string CanNotDeleteUser = "CanNotDeleteUser";
        /// <summary>
        /// 修改用户账号类型权限不够
        /// </summary>
        public const string CanNotUpdateAccountType = "CanNotUpdateAccountType";
        /// <summary>
        /// 修改管理员权限不够
        /// </summary>
        public const string CanNotUpdateAdminPermission = "CanNotUpdateAdminPermission";
        /// <summary>
        /// 角色地区权限不足
        /// </summary>
        public const string NoPermissionUpdateRoleType = "NoPermissionUpdateRoleType";
        /// <summary>
        /// 角色权限不足无法操作
        /// </summary>
        public const string CanNotDeleteRole = "CanNotDeleteRole";
        /// <summary>
        /// 操作权限不足
        /// </summary>
        public const string NoPermissionOperation = "NoPermissionOperation";
        /// <summary>
        /// 用户超时
        /// </summary>
        public const string UserSessionTimeout = "UserSessionTimeout";

        /// <summary>
        /// 已存在
        /// </summary>
        public const string KeyExistMessage = "KeyExistMessage";
        /// <summary>
        /// 已存在，占位
        /// </summary>
        public const string KeyExistMessageFormatter = "KeyExistMessageFormatter";
        /// <summary>
        /// 不存在
        /// </summary>
        public const string KeyNotExistMessage = "KeyNotExistMessage";
        /// <summary>
        /// 不存在，占位
        /// </summary>
        public const string KeyNotExistMessageFormatter = "KeyNotExistMessageFormatter";
        /// <summary>
        /// 文件未找到
        /// </summary>
        public const string NoImageInfo = "NoImageInfo";
        /// <summary>
        /// 该项已被使用无法删除
        /// </summary>
        public const string CanNotDelete = "CanNotDeleteRecord";

        /// <summary>
        /// 用户错误
        /// </summary>
        public const string NotificationNotBelong = "ThisNotificationDoesntBelongToYou";
    }
}
