// Stand-in for Abp.Zero's user base (Abp.Authorization.Users.AbpUser<TUser>), on ABP's FullAuditedEntity.
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    /// <summary>
    /// Holds only some of Abp.Zero's user fields: no roles, logins or claims.
    /// </summary>
    [Table("AbpUsers")]
    public abstract class AbpUser<TUser> : FullAuditedEntity<long, TUser>, IMayHaveTenant, IPassivable
        where TUser : AbpUser<TUser>
    {
        public virtual int? TenantId { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Name { get; set; }

        public virtual string Surname { get; set; }

        public virtual string EmailAddress { get; set; }

        public virtual string Password { get; set; }

        public virtual bool IsActive { get; set; }
    }
}
