/*
 * Reads an uploaded image into an ImageMedia that carries the file name, media type and all bytes.
 * The image can come as a bare image body or inside multipart/form-data. For multipart content it
 * takes the first part whose Content-Type is one of the supported image types. ImageMedia is the
 * only target type it accepts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Act.Web.Http.Extensions;
using Act.Web.Http.Models;

namespace Act.Web.Http.Formatters
{
    public class ImageMediaTypeFormatter : MediaTypeFormatter
    {
        public ImageMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/jpeg"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/jpg"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/png"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/gif"));
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("image/bmp"));
            // multipart/form-data is listed so this formatter can be chosen for form uploads. It
            // also means IsSupportedMediaType accepts a part of that type.
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("multipart/form-data"));
        }

        public override bool CanReadType(Type type)
        {
            return type == typeof(ImageMedia);
        }

        public override bool CanWriteType(Type type)
        {
            return false;
        }

        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content,
            IFormatterLogger formatterLogger)
        {
            HttpContent httpContent = content;

            // For multipart content, readStream is ignored and the content is buffered and
            // searched instead. First throws InvalidOperationException if no part has a supported
            // Content-Type.
            if (content.IsMimeMultipartContent())
            {
                MultipartMemoryStreamProvider provider = await content.ReadAsMultipartAsync();
                httpContent = provider.Contents.First(this.IsSupportedMediaType);
            }

            ContentDispositionHeaderValue contentDisposition = httpContent.Headers.ContentDisposition;
            MediaTypeHeaderValue mediaType = httpContent.Headers.ContentType;

            // A part without a Content-Disposition or Content-Type header gives an empty string
            // rather than null.
            string fileName = contentDisposition == null ? string.Empty : contentDisposition.FileName;
            string mimeMediaType = mediaType == null ? string.Empty : mediaType.MediaType;

            using (Stream stream = await httpContent.ReadAsStreamAsync())
            {
                return new ImageMedia(fileName, mimeMediaType, stream.ReadFully());
            }
        }

        private bool IsSupportedMediaType(HttpContent part)
        {
            return SupportedMediaTypes.Contains(part.Headers.ContentType);
        }
    }
}
