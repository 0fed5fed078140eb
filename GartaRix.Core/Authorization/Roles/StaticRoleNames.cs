/*
 * Fixed role names kept apart for host and tenant; both levels use the same "Admin" and "System"
 * strings, so the level must be known from context.
 */
namespace GartaRix.Authorization.Roles
{
    public static class StaticRoleNames
    {
        public static class Host
        {
            public const string Admin = "Admin";

            public const string System = "System";
        }

        public static class Tenants
        {
            public const string System = "System";

            public const string Admin = "Admin";
        }
    }
}
