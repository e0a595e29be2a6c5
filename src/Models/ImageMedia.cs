/*
 * Holds an image as file name, MIME type and raw bytes. It can also load an image from disk by
 * re-encoding the file into a chosen format.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace Act.Web.Http.Models
{
    public class ImageMedia
    {
        /// <summary>
        /// Used only by the object initializer in LoadFromFile.
        /// </summary>
        private ImageMedia()
        {
        }

        public ImageMedia(string fileName, string mediaType, byte[] buffer)
        {
            this.FileName = fileName;
            this.MediaType = mediaType;
            this.Buffer = buffer;
        }

        public string FileName { get; set; }
        public string MediaType { get; set; }
        public byte[] Buffer { get; set; }

        public static ImageMedia LoadFromFile(string path, ImageFormat format = null)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(Path.GetFileName(path) + " not found");

            if (format == null)
                format = ImageFormat.Png;

            // The image is re-encoded into format, PNG by default, so the bytes may differ from
            // the file on disk. MediaType comes from the format's name, giving "image/png" for
            // ImageFormat.Png.
            MemoryStream stream = new MemoryStream();

            using (Image image = Image.FromFile(path))
            {
                image.Save(stream, format);
            }

            return new ImageMedia
            {
                FileName = Path.GetFileName(path),
                MediaType = $"image/{format.ToString().ToLower()}",
                Buffer = stream.ToArray()
            };
        }
    }
}
