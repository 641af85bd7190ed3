using System;
using System.Collections.Generic;

namespace Ralrator
{
    /// <summary>
    /// Sends each message to every registered logger. Debug messages go to the debug loggers only
    /// while debugEnabled is set and the category is switched on through the configuration key
    /// "debugLogging.category".
    /// </summary>
    public class LoggingServer
    {
        public static bool debugEnabled = false;

        private static List<LoggingServer> loggers = new List<LoggingServer>();
        private static List<LoggingServer> debugLoggers = new List<LoggingServer>();

        public static void AddLogger(LoggingServer l)
        {
            lock (loggers)
            {
                loggers.Add(l);
            }
        }

        public static void AddDebugLogger(FileLogger l)
        {
            lock (debugLoggers)
            {
                debugLoggers.Add(l);
            }
        }

        public static void log(string msg)
        {
            lock (loggers)
            {
                foreach (LoggingServer l in loggers)
                    l.logMessage(msg);
            }
            lock (debugLoggers)
            {
                foreach (LoggingServer l in debugLoggers)
                    l.logMessage(msg);
            }
        }

        public static void logDebug(string msg, string category)
        {
            if (!debugEnabled)
                return;
            // Before the configuration exists every category is logged.
            if (Form1.CONFIG != null && Form1.CONFIG.getStringProperty("debugLogging." + category) != "on")
                return;
            lock (debugLoggers)
            {
                foreach (LoggingServer l in debugLoggers)
                    l.logMessage("[" + category + "] " + msg);
            }
        }

        public virtual void logMessage(string msg)
        {
        }

        public virtual void forceLogFlush()
        {
        }
    }
}
