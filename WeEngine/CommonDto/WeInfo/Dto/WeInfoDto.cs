namespace WeEngine.CommonDto.WeInfo.Dto
{
    /// <summary>
    /// 占位：本命名空间只被 using 引用
    /// </summary>
    internal static class WeInfoDtoNamespace
    {
    }
}
