/*
 * Hands out one static log4net logger, named after LoggingTraceWriter's full type name, to every
 * caller.
 */
using log4net;

namespace Act.Web.Http.Services.Logging
{
    public interface ILoggerFactory
    {
        ILog GetLogger();
    }

    public class LoggerFactory : ILoggerFactory
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(LoggingTraceWriter).FullName);

        public ILog GetLogger()
        {
            return logger;
        }
    }
}
