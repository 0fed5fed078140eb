/*
 * Static logging entry points. Each call looks up ABP's ILoggerFactory in the global IocManager
 * and creates a logger named after the source's type. When no factory is registered, the call
 * falls back to a single console line.
 */
using System;
using Abp.Dependency;
using Castle.Core.Logging;

namespace IwbZero.ToolCommon.LogHelpers
{
    /// <summary>
    /// 静态日志：source 为对象或 Type，按其类型取 Castle 日志（ABP 所用）；没有注册日志工厂时写到控制台
    /// </summary>
    public static class LogHelper
    {
        public static void LogError(object source, Exception ex)
        {
            // The logger gets the message with the exception attached; the console fallback prints
            // ex.ToString(), which includes the stack trace.
            Write(source, "ERROR", ex.ToString(), l => l.Error(ex.Message, ex));
        }

        public static void LogError(object source, string message)
        {
            Write(source, "ERROR", message, l => l.Error(message));
        }

        public static void LogDebug(object source, string message)
        {
            Write(source, "DEBUG", message, l => l.Debug(message));
        }

        public static void LogInfo(object source, string message)
        {
            Write(source, "INFO", message, l => l.Info(message));
        }

        private static void Write(object source, string level, string message, Action<ILogger> log)
        {
            var logger = GetLogger(source);
            if (logger != null)
            {
                log(logger);
            }
            else
            {
                // For example, LogInfo(typeof(My.Foo), "x") with no factory prints "INFO My.Foo:
                // x".
                Console.WriteLine(level + " " + SourceType(source).FullName + ": " + message);
            }
        }

        private static Type SourceType(object source)
        {
            // A Type is used as is, any other object by its runtime type, and null as LogHelper.
            return source as Type ?? source?.GetType() ?? typeof(LogHelper);
        }

        private static ILogger GetLogger(object source)
        {
            var ioc = IocManager.Instance;
            return ioc.IsRegistered<ILoggerFactory>() ? ioc.Resolve<ILoggerFactory>().Create(SourceType(source)) : null;
        }
    }
}
