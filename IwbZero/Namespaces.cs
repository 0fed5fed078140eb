// 第一次提交的文件只用 using 引入、但不用其中任何类型的命名空间；各放一个内部标记类使命名空间存在。

namespace IwbZero.BaseInfo
{
    internal static class NamespaceMarker
    {
    }
}

namespace IwbZero.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace IwbZero.DynamicEntityProperties
{
    internal static class NamespaceMarker
    {
    }
}

namespace IwbZero.ToolCommon.EnumModel
{
    internal static class NamespaceMarker
    {
    }
}
