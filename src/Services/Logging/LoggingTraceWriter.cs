/*
 * Receives Web API traces and unhandled-exception notices and writes each as a JSON log entry. The
 * trace action fills a TraceRecord, whose message and category are copied onto the request's
 * logging context. That context is serialized with camel-case names and no nulls and logged at the
 * matching level.
 */
namespace Act.Web.Http.Services.Logging
{
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http.ExceptionHandling;
    using System.Web.Http.Tracing;
    using Act.Web.Http.Extensions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class LoggingTraceWriter : ExceptionLogger, System.Web.Http.Tracing.ITraceWriter
    {
        private readonly JsonSerializerSettings serializerSettings;
        private readonly ILoggerFactory loggerFactory;

        public LoggingTraceWriter(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            this.serializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                };
        }

        public void Trace(
            HttpRequestMessage request,
            string category,
            TraceLevel level,
            System.Action<TraceRecord> traceAction)
        {
            // Traces without a request are dropped, so nothing is logged for them.
            if (request == null)
            {
                return;
            }

            var record = new TraceRecord(request, category, level);
            
            traceAction(record);

            var context = request.GetLoggingContext();
           
            context.Tags = context.Tags.Concat(new[] { category });
            context.Message = record.Message;

            var data = JsonConvert.SerializeObject(context, this.serializerSettings);

            var logger = this.loggerFactory.GetLogger();

            // Info and any other level fall through to Info; Off traces are not logged.
            switch (level)
            {
                case TraceLevel.Debug:
                    logger.Debug(data);
                    break;
                case TraceLevel.Warn:
                    logger.Warn(data);
                    break;
                case TraceLevel.Error:
                    logger.Error(data);
                    break;
                case TraceLevel.Fatal:
                    logger.Fatal(data);
                    break;
                case TraceLevel.Off:
                    break;
                default:
                    logger.Info(data);
                    break;
            }
        }

        public override void Log(ExceptionLoggerContext context)
        {
            if (context.Exception != null)
            {
                this.loggerFactory.GetLogger().Fatal(context.Exception);
            }

            // The empty action leaves the record message null, so the entry carries the context
            // without a message; with no request only the exception above is logged.
            this.Trace(context.Request, "Exception", TraceLevel.Fatal, x => { });
        }
    }
}
