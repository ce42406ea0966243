using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace TachoGraphApp.Utilities
{
    public interface ILogService
    {
        void Initialize();

        void Info(string message);
    }

    public interface ICloudLogService
    {
    }

    /// <summary>
    /// Writes the app's log to one file a day under the app's data folder, through the NLog target
    /// named "file" that the logs page shares.
    /// </summary>
    public class LogService : ILogService
    {
        Logger logger;

        public void Initialize()
        {
            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "logs", "${shortdate}.log"),
                Layout = "${longdate} ${message}",
            };
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            LogManager.Configuration = config;
            logger = LogManager.GetLogger("TachoGraphApp");
        }

        public void Info(string message)
        {
            if (logger == null)
            {
                Initialize();
            }
            logger.Info(message);
        }
    }

    /// <summary>
    /// Registered beside LogService; the app sends nothing to a cloud log.
    /// </summary>
    public class CloudLogService : ICloudLogService
    {
    }
}
