// 第一次提交的文件（CampAppService）只用 using 引入、但不用其中任何类型的命名空间；各放一个内部标记类使命名空间存在。

namespace GartaRix.ViewModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace GartaRix.Configuration.Setting
{
    internal static class NamespaceMarker
    {
    }
}

namespace GartaRix.ConstantStrings
{
    internal static class NamespaceMarker
    {
    }
}

namespace GartaRix.TrainingCamp.Dto.Cache
{
    internal static class NamespaceMarker
    {
    }
}

namespace GartaRix.WeConstant
{
    internal static class NamespaceMarker
    {
    }
}

namespace GartaRix.DataPackage
{
    internal static class NamespaceMarker
    {
    }
}
