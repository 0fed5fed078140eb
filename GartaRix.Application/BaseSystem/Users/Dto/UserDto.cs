/*
 * Declares user DTOs. ABP AutoMapper fills UserDto from a User entity by copying same-named
 * properties, with the long key going into Id. The other DTOs declare no members of their own.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using GartaRix.Authorization.Users;

namespace GartaRix.BaseSystem.Users.Dto
{
    [AutoMapFrom(typeof(User))]
    public class UserDto : EntityDto<long>
    {
        public string UserName { get; set; }

        public string Name { get; set; }

        public string EmailAddress { get; set; }

        public bool IsActive { get; set; }
    }

    public class UserCreateDto
    {
    }

    public class UserUpdateDto : EntityDto<long>
    {
    }

    public class ChangeUserLanguageDto
    {
    }

    public class ChangePasswordDto
    {
    }

    public class AuthDto
    {
    }

    public class PermissionAuthDto
    {
    }
}
