/*
 * Maps tenants to AbpTenants with an int key, two names and an IsActive flag through IPassivable.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace GartaRix.MultiTenancy
{
    [Table("AbpTenants")]
    public class Tenant : Entity<int>, IPassivable
    {
        public string TenancyName { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }
    }
}
