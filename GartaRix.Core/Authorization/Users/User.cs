/*
 * Extends the ABP user on the AbpUsers table with an avatar path, an optional account type and
 * number, and an optional user type.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Authorization.Users;

namespace GartaRix.Authorization.Users
{
    [Table("AbpUsers")]
    public class User : AbpUser<User>
    {
        public string AvatarImagePath { get; set; }

        public int? AccountType { get; set; }

        public string AccountNo { get; set; }

        public int? UserType { get; set; }
    }
}
