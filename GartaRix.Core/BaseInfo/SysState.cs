/*
 * Concrete state entity that closes the generic IwbSysState base over this application's User
 * type.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using IwbZero.BaseSysInfo;
using GartaRix.Authorization.Users;

namespace GartaRix.BaseInfo
{

    public class SysState 
        : IwbSysState<User>
    {
        
    }
}
