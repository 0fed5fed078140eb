using System;

namespace GartaRix.Configuration
{
    /// <summary>
    /// 功能:隐藏 Api的标签
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HiddenApiAttribute : Attribute
    {
    }
}
