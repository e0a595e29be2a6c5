/*
 * Holds the object deserialized from a multipart part together with that part's HttpContent, so
 * callers can still reach the part's headers.
 */
using System.Net.Http;

namespace Act.Web.Http.Extensions
{
    public class MultipartRequest<T>
    {
        public MultipartRequest(T readContent, HttpContent content)
        {
            ReadContent = readContent;
            Content = content;
        }

        public HttpContent Content { get; private set; }
        public T ReadContent { get; private set; }
    }
}
