/*
 * Builds a LoggingContext for an outgoing response from its status and filtered headers. The tags
 * come from the originating request when one is attached, and are null otherwise.
 */
using System.Collections.Generic;
using System.Net.Http;
using Act.Web.Http.Services.Logging;

namespace Act.Web.Http.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        public static LoggingContext GetLoggingContext(this HttpResponseMessage message)
        {
            return new LoggingContext
            {
                StatusCode = message.StatusCode.ToString(),
                Headers = message.Headers.SafeHeaderString(),
                Tags = message.RequestMessage == null
                    ? null
                    : new List<string>
                    {
                        message.RequestMessage.Method.Method,
                        message.RequestMessage.RequestUri.LocalPath,
                    },
            };
        }
    }
}
