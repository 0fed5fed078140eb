/*
 * Entity recording one login attempt: the user name or email entered, the client address, the
 * browser and the result. The tenant and user ids are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Timing;

namespace IwbZero.Authorization.Base.Users
{
    /// <summary>
    /// 一次登录尝试（成功或失败）
    /// </summary>
    [Table("AbpUserLoginAttempts")]
    public class UserLoginAttempt : Entity<long>, IHasCreationTime, IMayHaveTenant
    {
        public UserLoginAttempt()
        {
            // Stamps the creation time with ABP's Clock, so a new record has a time even before it
            // is saved.
            CreationTime = Clock.Now;
        }

        public int? TenantId { get; set; }

        public long? UserId { get; set; }

        [MaxLength(256)]
        public string UserNameOrEmailAddress { get; set; }

        [MaxLength(64)]
        public string ClientIpAddress { get; set; }

        [MaxLength(512)]
        public string BrowserInfo { get; set; }

        public AbpLoginResultType Result { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
