/*
 * Reads a stream to its end, as bytes or as text.
 */
using System.IO;

namespace Act.Web.Http.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadFully(this Stream input)
        {
            // The 10 MiB buffer only sets the chunk size. Copying goes on until Read returns 0, so
            // longer streams are still read whole.
            byte[] buffer = new byte[10*1024*1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;

                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }

        public static string ReadAsString(this Stream input)
        {
            // Disposing the reader also closes input, so the stream can't be read again
            // afterwards.
            using (StreamReader sr = new StreamReader(input))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
