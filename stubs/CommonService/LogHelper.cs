// Replaces the maker's shared logging helper (CommonService.LogHelper), written on log4net.
// The host's config file decides where the lines go (a log4net section); without one nothing is written.
using System;
using log4net;
using log4net.Config;

namespace CommonService
{
    public static class LogHelper
    {
        private static readonly ILog log;

        static LogHelper()
        {
            if (System.Configuration.ConfigurationManager.GetSection("log4net") != null)
            {
                XmlConfigurator.Configure();
            }
            log = LogManager.GetLogger(typeof(LogHelper));
        }

        public static void Info(string title, string message = "", string extra = "", string more = "")
        {
            log.Info(string.Join(" ", title, message, extra, more).Trim());
        }

        public static void Error(string message, Exception ex)
        {
            log.Error(message, ex);
        }

        public static void Error(string source, string message, Exception ex)
        {
            log.Error(source + " " + message, ex);
        }
    }
}
