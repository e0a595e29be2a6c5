/*
 * What LoggingTraceWriter and LogEntriesTraceListener hand to log4net, read from a MemoryAppender.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Tracing;
using Act.Web.Http.Services.Logging;
using Act.Web.Http.Tests.WebApi;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

namespace Act.Web.Http.Tests.Services.Logging
{
    /// <summary>
    /// The Trace collection makes xUnit run this class and RetryServiceTests one after the other,
    /// since both change process-wide tracing state.
    /// </summary>
    [Collection("Trace")]
    public class LoggingTests
    {
        /// <summary>
        /// xUnit builds the class anew for each test, so each test gets its own empty appender.
        /// </summary>
        private readonly MemoryAppender appender = new MemoryAppender();

        public LoggingTests()
        {
            // The reset comes first, so that appenders from earlier configuration do not receive
            // these events or add to them.
            LogManager.ResetConfiguration();
            BasicConfigurator.Configure(this.appender);
        }

        [Fact]
        public async Task TraceWriterLogsCamelCaseJsonAndUnhandledExceptions()
        {
            // As in Global, one writer acts as both the trace writer and the exception logger.
            var writer = new LoggingTraceWriter(new LoggerFactory());
            var client = new TestApplication().Start(configuration =>
                {
                    configuration.Services.Replace(typeof(ITraceWriter), writer);
                    configuration.Services.Add(typeof(IExceptionLogger), writer);
                });

            // The fail route throws, so this one request produces request traces, an error trace
            // and an unhandled exception entry.
            await client.GetAsync("fail");
            var events = this.appender.GetEvents();

            // Request traces are logged at Info as camelCase JSON, and their tags are built from
            // the method, the path and the trace category.
            Assert.Contains(events, e => e.Level == Level.Info && e.RenderedMessage.EndsWith("\"requestUri\":\"http://localhost/api/fail\",\"method\":\"GET\",\"tags\":[\"GET\",\"/api/fail\",\"System.Web.Http.Request\"]}"));
            // No event carries a status code or a PascalCase Method key.
            Assert.DoesNotContain(events, e => e.RenderedMessage.Contains("statusCode") || e.RenderedMessage.Contains("\"Method\""));
            Assert.Contains(events, e => e.Level == Level.Error && e.RenderedMessage.StartsWith("{"));
            // At Fatal, the exception itself is the message object of one event, and another Fatal
            // event is JSON whose tags end with Exception.
            Assert.Contains(events, e => e.Level == Level.Fatal && (e.MessageObject as InvalidOperationException)?.Message == "broken");
            Assert.Contains(events, e => e.Level == Level.Fatal && e.RenderedMessage.EndsWith(",\"Exception\"]}"));
        }

        [Fact]
        public void TraceListenerWritesAtRootLevelAndFailsAtFatal()
        {
            ((Hierarchy)LogManager.GetRepository()).Root.Level = Level.Warn;
            // The root level was set to Warn just above, and the listener's plain writes take that
            // level.
            var listener = new LogEntriesTraceListener();
            Trace.Listeners.Add(listener);
            try
            {
                // WriteLine keeps its newline in the message, and Fail is logged at Fatal.
                Trace.WriteLine("plain");
                listener.Fail("broken");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Exactly these two events are expected, in this order.
            Assert.Equal(
                new[] { "WARN plain" + Environment.NewLine, "FATAL broken" },
                this.appender.GetEvents().Select(e => e.Level + " " + e.RenderedMessage));
        }
    }
}
