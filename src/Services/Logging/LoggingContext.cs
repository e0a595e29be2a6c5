/*
 * Data bag for one structured log line; LoggingTraceWriter adds the category to Tags, sets Message
 * and serializes it as camel-case JSON without nulls.
 */
namespace Act.Web.Http.Services.Logging
{
    using System;
    using System.Collections.Generic;

    public class LoggingContext
    {
        public string StatusCode { get; set; }

        public string Headers { get; set; }

        public string Message { get; set; }

        public string TimeStamp { get; set; }

        public string RequestUri { get; set; }

        public string ResponseUri { get; set; }

        public string Method { get; set; }

        public string Build { get; set; }

        public string MachineName { get; set; }

        public string Environment { get; set; }

        public Exception Exception { get; set; }

        /// <summary>
        /// Must be non-null when traced, because Concat is called on it.
        /// </summary>
        public IEnumerable<string> Tags { get; set; }
    }
}
