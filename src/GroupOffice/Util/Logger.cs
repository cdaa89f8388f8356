/*
 * Wraps log4net behind static methods. The Log property configures logging on first use.
 * initLogger publishes the log folder as the GO_LOG_PATH global property and then loads
 * log4net.config from the program folder into the executing assembly's repository, the same
 * repository whose root level TurnOnLogging changes at run time.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace GroupOffice.Util
{
    /// <summary>
    /// log4net 로그 (groupoffice.log, FileUtil.GetApplicationLogPath())
    /// </summary>
    public static class Logger
    {
        private const string LOG_CONFIG_FILE = "log4net.config";
        /// <summary>
        /// Stays null until initLogger runs, either called directly or through the Log property.
        /// </summary>
        private static ILog log;

        private static ILog Log
        {
            get
            {
                if (log == null)
                {
                    initLogger();
                }
                return log;
            }
        }

        public static void initLogger()
        {
            // the configuration shipped beside the program writes to ${GO_LOG_PATH}\groupoffice.log
            log4net.GlobalContext.Properties["GO_LOG_PATH"] = FileUtil.GetApplicationLogPath();
            // Looked up in the AppDomain base directory. If the file is missing, nothing is
            // configured, no appenders exist, and messages are not written anywhere.
            FileInfo config = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LOG_CONFIG_FILE));
            if (config.Exists)
            {
                XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetExecutingAssembly()), config);
            }
            log = LogManager.GetLogger(typeof(Logger));
        }

        public static void TurnOnLogging(Level level)
        {
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
            // Loggers without their own level inherit the root level, so this changes the level
            // for all of them at once.
            hierarchy.Root.Level = level;
            hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
        }

        public static bool isDebug()
        {
            return Log.IsDebugEnabled;
        }

        public static bool isInfo()
        {
            return Log.IsInfoEnabled;
        }

        public static void writeDebug(params string[] messages)
        {
            // The parts are joined without separators, e.g. writeDebug("id=", "7") logs "id=7".
            // The join runs even when debug is off, so callers can check isDebug first.
            Log.Debug(string.Concat(messages));
        }

        public static void writeInfo(params string[] messages)
        {
            Log.Info(string.Concat(messages));
        }

        public static void writeWarn(params string[] messages)
        {
            Log.Warn(string.Concat(messages));
        }

        public static void writeError(params string[] messages)
        {
            Log.Error(string.Concat(messages));
        }
    }
}
