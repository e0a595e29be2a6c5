/*
 * Forwards System.Diagnostics trace output to the shared log4net logger, choosing the log4net
 * method from a level-to-method map built lazily on first write.
 */
namespace Act.Web.Http.Services.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using log4net;
    using log4net.Core;
    using log4net.Repository.Hierarchy;

    public class LogEntriesTraceListener : TraceListener
    {
        private static readonly ILog logger = new LoggerFactory().GetLogger();

        private static readonly Lazy<Dictionary<Level, Action<string>>> loggingMap = new Lazy<Dictionary<Level, Action<string>>>(() => new Dictionary<Level, Action<string>>()
        {
            { Level.Info, logger.Info },
            { Level.Error, logger.Error },
            { Level.Fatal, logger.Fatal },
            { Level.Warn, logger.Warn },
            { Level.Debug, logger.Debug },
        });

        /// <summary>
        /// Any failure, including a level missing from the map such as All or Off, is swallowed and
        /// the message is dropped.
        /// </summary>
        private static void Write(string message, Level logLevel)
        {
            try
            {
                loggingMap.Value[logLevel](message);
            }
            catch
            {
            }
        }

        public override void Write(string message)
        {
            Write(message, this.GetLoggingLevel());
        }

        public override void WriteLine(string message)
        {
             this.Write(message + Environment.NewLine);
        }

        public override void Fail(string message)
        {
            Write(message, Level.Fatal);
        }

        /// <summary>
        /// Plain writes use the root logger's configured level; if the repository is not a
        /// Hierarchy the null cast throws and Debug is used.
        /// </summary>
        private Level GetLoggingLevel()
        {
            try
            {
                return (LogManager.GetLoggerRepository() as Hierarchy).Root.Level;
            }
            catch
            {
                return Level.Debug;
            }
        }
    }
}
