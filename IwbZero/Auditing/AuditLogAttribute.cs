/*
 * Attribute holding the name and optional description that audit logs show for a module or
 * operation; the one-argument constructor sets Description to an empty string.
 */
using System;

namespace IwbZero.Auditing
{
    /// <summary>
    /// 审计日志中显示的模块名（类上）或操作名（方法上）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, Inherited = true)]
    public class AuditLogAttribute : Attribute
    {
        public AuditLogAttribute(string name)
            : this(name, "")
        {
        }

        public AuditLogAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
