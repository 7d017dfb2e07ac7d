/*
 * Defines the log levels and static shortcuts over Logger. The static constructor runs
 * Logger.Configure before the first wrapper call. Only the error and fatal overloads that take an
 * exception also log each nested inner exception.
 */
using System;

namespace Logger
{
    /// <summary>
    /// Logger builds log4net member names from these names, so renaming one breaks lookup.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public static class LoggerWrapper
    {
        static LoggerWrapper()
        {
            Logger.Configure();
        }

        public static void LogFatal(Type type, string message, Exception ex)
        {
            LogIncludingInnerExceptions(type, LogLevel.Fatal, message, ex);
        }

        public static void LogError(Type type, string message, Exception ex)
        {
            LogIncludingInnerExceptions(type, LogLevel.Error, message, ex);
        }

        public static void LogError(Type type, string errors)
        {
            Logger.Log(type, LogLevel.Error, errors);
        }

        public static void LogInfo(Type type, string message)
        {
            Logger.Log(type, LogLevel.Info, message);
        }

        private static void LogIncludingInnerExceptions(Type type, LogLevel level, string message, Exception ex)
        {
            Logger.Log(type, level, message, ex);

            if (ex != null && ex.InnerException != null)
            {
                // Recursion follows the chain: A wrapping B wrapping C gives three entries, with B
                // labelled by A's type name and C by B's.
                LogIncludingInnerExceptions(type, level, string.Format("Inner exception to: {0}", ex.GetType().Name ?? "no exception type."), ex.InnerException);
            }
        }
    }
}
