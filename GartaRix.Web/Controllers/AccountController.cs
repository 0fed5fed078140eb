/*
 * Signs users in and out with cookie authentication. Login looks up the user by name, decides one
 * ABP login result, records it as a login attempt and saves it before refusing or signing in. On
 * success it builds the identity claims, issues the cookie and sends a welcome notification under
 * that user's session. Logout only removes the cookie.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.AspNetCore.Mvc.Controllers;
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Abp.UI;
using GartaRix.Authorization.Users;
using GartaRix.CommonManager.Notifications;
using IwbZero.Authorization.Base.Users;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace GartaRix.Web.Controllers
{
    /// <summary>
    /// 功能:登录 / 注销
    /// </summary>
    [Route("api/Account/[action]")]
    public class AccountController : AbpController
    {
        private readonly IRepository<User, long> _userRepository;
        private readonly IRepository<UserLoginAttempt, long> _attemptRepository;
        private readonly INotificationManager _notificationManager;

        public AccountController(IRepository<User, long> userRepository, IRepository<UserLoginAttempt, long> attemptRepository, INotificationManager notificationManager)
        {
            _userRepository = userRepository;
            _attemptRepository = attemptRepository;
            _notificationManager = notificationManager;
        }

        [HttpPost]
        [UnitOfWork(isTransactional: false)] // a refused login throws: its attempt row must stay saved
        public async Task<object> Login([FromBody] LoginInput input)
        {
            // Only UserName is compared, so an email address entered here finds no user.
            var user = await _userRepository.FirstOrDefaultAsync(a => a.UserName == input.UserName);
            // The checks run in order. An unknown name reports InvalidUserNameOrEmailAddress, and
            // an inactive user reports UserIsNotActive even with a wrong password. Only after that
            // is the password verified, and a null password is checked as empty.
            var result = user == null ? AbpLoginResultType.InvalidUserNameOrEmailAddress
                : !user.IsActive ? AbpLoginResultType.UserIsNotActive
                : new PasswordHasher<User>().VerifyHashedPassword(user, user.Password, input.Password ?? "") == PasswordVerificationResult.Failed
                    ? AbpLoginResultType.InvalidPassword : AbpLoginResultType.Success;
            await _attemptRepository.InsertAsync(new UserLoginAttempt
            {
                UserId = user?.Id,
                UserNameOrEmailAddress = input.UserName,
                ClientIpAddress = HttpContext.Connection.RemoteIpAddress?.ToString(),
                Result = result,
                CreationTime = DateTime.Now
            });
            await CurrentUnitOfWork.SaveChangesAsync();
            if (result != AbpLoginResultType.Success)
            {
                // Every failed result gets the same message, so the client cannot tell which check
                // failed; the stored attempt keeps the real result.
                throw new UserFriendlyException("用户名或密码错误！");
            }
            var claims = new List<Claim>
            {
                new Claim(AbpClaimTypes.UserId, user.Id.ToString()),
                new Claim(AbpClaimTypes.UserName, user.UserName),
                new Claim(ClaimTypes.GivenName, user.Name ?? "")
            };
            // Host users have no tenant id and get no tenant claim.
            if (user.TenantId.HasValue)
            {
                claims.Add(new Claim(AbpClaimTypes.TenantId, user.TenantId.Value.ToString()));
            }
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme));
            // The claims go into the cookie, so they identify the user from the next request on.
            await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, principal);
            // the request has no claims yet: name the user for IwbSession (ClaimsAbpSession honours Use)
            using (AbpSession.Use(user.TenantId, user.Id))
            {
                await _notificationManager.WelcomeToSystemAsync();
            }
            // Returns only the id, user name and name, never the password hash.
            return new { user.Id, user.UserName, user.Name };
        }

        [HttpPost]
        public async Task Logout()
        {
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
        }
    }

    public class LoginInput
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
