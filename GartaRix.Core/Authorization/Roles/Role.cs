/*
 * Maps roles to the AbpRoles table with an int key, a name and a display name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace GartaRix.Authorization.Roles
{
    [Table("AbpRoles")]
    public class Role : Entity<int>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }
    }
}
