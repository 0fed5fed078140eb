/*
 * Login snapshot whose User or Tenant part stays null when absent.
 */
namespace GartaRix.BaseSystem.Sessions.Dto
{
    public class GetCurrentLoginInformationsOutput
    {
        public UserLoginInfoDto User { get; set; }
        
        public TenantLoginInfoDto Tenant { get; set; }
    }
}
