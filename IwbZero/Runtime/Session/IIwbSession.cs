/*
 * Session contract that adds the current user's name, email, avatar, account number, user and
 * account types, and role names and ids to ABP's session.
 */
using System.Collections.Generic;
using Abp.Runtime.Session;

namespace IwbZero.Runtime.Session
{
    /// <summary>
    /// 带当前用户附加信息的会话，值全部取自登录用户的声明
    /// </summary>
    public interface IIwbSession : IAbpSession
    {
        string UserName { get; }

        string RealName { get; }

        string EmailAddress { get; }

        string AvatarImagePath { get; }

        string AccountNo { get; }

        int? UserType { get; }

        int? AccountType { get; }

        List<string> UserRoles { get; }

        List<string> UserRoleIds { get; }
    }
}
