using System;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:显示 Api的标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class ShowApiAttribute: Attribute
    {
    }
}
