/*
 * Writes messages through log4net, prefixing each with the current thread principal's short name.
 * The log4net method is chosen by reflection from the LogLevel name. Log first checks the matching
 * "Is<Level>Enabled" property and only then invokes the method of that name taking a string and an
 * Exception. Configure loads log4net's XML configuration.
 */
using log4net;
using log4net.Config;
using System;
using System.Reflection;
using System.Threading;

namespace Logger
{
    public static class Logger
    {
        private static string CurrentUser
        {
            get
            {
                var identityName = Thread.CurrentPrincipal.Identity.Name;
                // Strips any domain prefix, so "DOMAIN\name" becomes "name". A name without a
                // backslash gives LastIndexOf -1, plus 1 is 0, so it is kept whole.
                return string.IsNullOrEmpty(identityName) ? "UNKNOWN" : identityName.Substring(identityName.LastIndexOf('\\') + 1);
            }
        }
        private static object syncLock = new object();

        public static void Log(Type type, LogLevel level, string message, Exception ex)
        {
            message = string.Format("User: {0}. {1}", CurrentUser, message);

            // The logger lookup and the reflective calls run one thread at a time.
            lock (syncLock)
            {
                var log = LogManager.GetLogger(type);

                // This works only while each LogLevel name matches a log4net member name.
                if ((bool)log.GetType().GetProperty("Is" + level.ToString() + "Enabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(log, null))
                {
                    var methodInfo = log.GetType().GetMethod(level.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod, null, new[] { typeof(string), typeof(Exception) }, null);
                    var parameters = new object[] { message, ex };
                    methodInfo.Invoke(log, parameters);
                }
            }
        }

        public static void Log(Type type, LogLevel level, string message)
        {
            Log(type, level, message, null);
        }

        public static void Configure()
        {
            XmlConfigurator.Configure();
        }
    }
}
