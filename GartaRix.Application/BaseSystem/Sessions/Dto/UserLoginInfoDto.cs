/*
 * Describes the logged-in user in two ways. AutoMapper can fill it from a User entity. The
 * extension method builds it directly from the properties of the IwbZero session instead.
 */
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.Authorization.Users;
using IwbZero.Runtime.Session;

namespace GartaRix.BaseSystem.Sessions.Dto
{
    [AutoMapFrom(typeof(User))]
    public class UserLoginInfoDto : EntityDto<long>
    {
        public string Name { get; set; }
        
        public string Surname { get; set; }
        
        public string UserName { get; set; }
        
        public string EmailAddress { get; set; }

        public string AvatarImagePath { get; set; }

        public int? AccountType { get; set; }

        public string AccountNo { get; set; }

        public int? UserType { get; set; }

        public List<string> UserRoles { get; set; }

        public List<string> UserRoleIds { get; set; }
    }

    public static class UserLoginInfoDtoExtensions
    {
        /// <summary>
        /// Returns null when the session has no UserId. Otherwise it copies the session's fields,
        /// and Name takes RealName. Id and Surname are never set here, so Id stays 0 and Surname
        /// stays null.
        /// </summary>
        public static UserLoginInfoDto GetCurrentUser(this IIwbSession abpSession)
        {
            if (!abpSession.UserId.HasValue)
            {
                return null;
            }

            return new UserLoginInfoDto
            {
                Name = abpSession.RealName,
                UserName = abpSession.UserName,
                EmailAddress = abpSession.EmailAddress,
                AvatarImagePath = abpSession.AvatarImagePath,
                UserType = abpSession.UserType,
                AccountType = abpSession.AccountType,
                AccountNo = abpSession.AccountNo,
                UserRoles = abpSession.UserRoles,
                UserRoleIds = abpSession.UserRoleIds
            };
        }
    }
}
