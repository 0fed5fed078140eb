// Stand-in for Abp.Zero (not served): the setting row behind the EF6 setting store (table AbpSettings).
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Abp.Configuration
{
    [Table("AbpSettings")]
    public class Setting : Entity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        [Required]
        [StringLength(256)]
        public virtual string Name { get; set; }

        public virtual string Value { get; set; }
    }
}
