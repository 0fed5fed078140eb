namespace IwbZero.Authorization.Base.Users
{
    /// <summary>
    /// 登录结果（取值同 Abp.Zero 的同名枚举；Abp.Zero 在本平台上没有提供）
    /// </summary>
    public enum AbpLoginResultType : byte
    {
        Success = 1,

        InvalidUserNameOrEmailAddress = 2,

        InvalidPassword = 3,

        UserIsNotActive = 4
    }
}
