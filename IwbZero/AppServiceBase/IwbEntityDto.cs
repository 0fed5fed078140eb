using Abp.Application.Services.Dto;

namespace IwbZero.AppServiceBase
{
    /// <summary>
    /// 新增输入的基类，主键由服务在新增前赋值
    /// </summary>
    public class IwbEntityDto<TPrimaryKey> : EntityDto<TPrimaryKey>
    {
    }

    /// <summary>
    /// 字符串主键的新增输入
    /// </summary>
    public class IwbEntityDto : IwbEntityDto<string>
    {
    }
}
