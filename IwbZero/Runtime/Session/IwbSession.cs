/*
 * Reads user details for the current request from the claims of the principal that ABP's principal
 * accessor provides. Every property reads the claims again on each access; nothing is cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Security;
using Abp.Runtime.Session;

namespace IwbZero.Runtime.Session
{
    /// <summary>
    /// 用户编号、租户取 ABP 的声明（AbpClaimTypes），用户名取 ClaimTypes.Name，姓名取 ClaimTypes.GivenName，
    /// 邮箱取 ClaimTypes.Email，角色名取 AbpClaimTypes.Role（可多个），其余取下面常量命名的声明。登录时写入这些声明。
    /// </summary>
    public class IwbSession : ClaimsAbpSession, IIwbSession
    {
        /// <summary>
        /// Claim types under which these values are looked up; the login side must write claims
        /// with the same names.
        /// </summary>
        public const string AvatarImagePathClaimType = "IwbZero.AvatarImagePath";
        public const string AccountNoClaimType = "IwbZero.AccountNo";
        public const string UserTypeClaimType = "IwbZero.UserType";
        public const string AccountTypeClaimType = "IwbZero.AccountType";
        public const string RoleIdClaimType = "IwbZero.RoleId";

        public IwbSession(IPrincipalAccessor principalAccessor, IMultiTenancyConfig multiTenancy,
            ITenantResolver tenantResolver, IAmbientScopeProvider<SessionOverride> sessionOverrideScopeProvider)
            : base(principalAccessor, multiTenancy, tenantResolver, sessionOverrideScopeProvider)
        {
        }

        public string UserName => Claim(ClaimTypes.Name);

        public string RealName => Claim(ClaimTypes.GivenName);

        public string EmailAddress => Claim(ClaimTypes.Email);

        public string AvatarImagePath => Claim(AvatarImagePathClaimType);

        public string AccountNo => Claim(AccountNoClaimType);

        public int? UserType => IntClaim(UserTypeClaimType);

        public int? AccountType => IntClaim(AccountTypeClaimType);

        public List<string> UserRoles => Claims(AbpClaimTypes.Role);

        public List<string> UserRoleIds => Claims(RoleIdClaimType);

        private string Claim(string type)
        {
            // Returns null when there is no principal or no such claim. If there are several
            // claims of the type, the first is used.
            return PrincipalAccessor.Principal?.FindFirst(type)?.Value;
        }

        private int? IntClaim(string type)
        {
            // A missing or non-numeric claim gives null: "2" gives 2, and "abc" gives null.
            return int.TryParse(Claim(type), out var value) ? value : (int?)null;
        }

        private List<string> Claims(string type)
        {
            // Returns every value of the type, so two role claims give two entries. With no
            // principal it returns an empty list rather than null.
            return PrincipalAccessor.Principal?.FindAll(type).Select(c => c.Value).ToList() ?? new List<string>();
        }
    }
}
