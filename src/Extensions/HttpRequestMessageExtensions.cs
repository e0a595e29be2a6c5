/*
 * Turns an incoming request into either a typed object or a log record. FromMultipartStream
 * rejects a request by throwing HttpResponseException with a matching status when the body is not
 * multipart, is too large or is in an unsupported format. Otherwise it buffers the multipart body,
 * deserializes the first part with the negotiated formatter, and returns both the object and that
 * part. GetLoggingContext builds a LoggingContext whose headers pass through SafeHeaderString.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Services;
using Act.Web.Http.Services.Logging;

namespace Act.Web.Http.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>
        ///     Reads the first part of a MIME multipart request as the given model type
        /// </summary>
        /// <example>
        ///     var parts = await Request.FromMultipartStream<Item>(formatters);
        ///     var item = parts.ReadContent;
        ///     var content = parts.Content;
        /// </example>
        /// <typeparam name="T">Model Type for content Deserialization</typeparam>
        public static async Task<MultipartRequest<T>> FromMultipartStream<T>(this HttpRequestMessage request,
            IEnumerable<MediaTypeFormatter> formatters, long maxFileSize = 1024*1024*10)
        {
            if (!request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType)
                {
                    ReasonPhrase = "Not a MIME Multipart request"
                });
            }

            // maxFileSize is in bytes, and the default 1024*1024*10 is 10,485,760. A body without
            // a Content-Length header is not rejected here.
            if (request.Content.Headers.ContentLength > maxFileSize &&
                request.Content.Headers.ContentLength.HasValue)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.RequestEntityTooLarge)
                {
                    ReasonPhrase = "Size exceeeded 10 megabytes"
                });
            }

            IContentNegotiator negotiator = GlobalConfiguration.Configuration.Services.GetContentNegotiator();
            // Negotiation uses the global configuration's negotiator over the passed formatters. A
            // null result means none of them can handle T for this request.
            ContentNegotiationResult result = negotiator.Negotiate(typeof(T), request, formatters);

            if (result == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType)
                {
                    ReasonPhrase = "The format specified is not supported"
                });
            }

            // The whole multipart body is buffered in memory and only the first part is used. A
            // multipart body with no parts makes Contents[0] throw.
            MultipartMemoryStreamProvider provider = await request.Content.ReadAsMultipartAsync();
            HttpContent content = provider.Contents[0];
            Stream readStream = await content.ReadAsStreamAsync();

            object item = await result.Formatter.ReadFromStreamAsync(typeof(T), readStream, content, null);
            return new MultipartRequest<T>((T) item, content);
        }

        public static LoggingContext GetLoggingContext(this HttpRequestMessage message)
        {
            return new LoggingContext
            {
                Method = message.Method.Method,
                RequestUri = message.RequestUri.AbsoluteUri,
                Headers = message.Headers.SafeHeaderString(),
                Tags = new List<string> { message.Method.Method, message.RequestUri.LocalPath },
            };
        }
    }
}
