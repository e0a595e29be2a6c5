/*
 * An image drawn to a temporary file loads re-encoded, PNG by default; a missing file throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Act.Web.Http.Models;
using Xunit;

namespace Act.Web.Http.Tests.Models
{
    public class ImageMediaTests
    {
        [Fact]
        public void LoadFromFileReencodesOrThrowsWhenMissing()
        {
            // A GUID name in the temp folder keeps runs apart; the file is a 4 by 3 bitmap with
            // one red pixel at (1, 1).
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp");
            using (var bitmap = new Bitmap(4, 3))
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(path, ImageFormat.Bmp);
            }

            try
            {
                // With no format given, the file is re-encoded as PNG; the second call asks for
                // JPEG.
                var png = ImageMedia.LoadFromFile(path);
                var jpeg = ImageMedia.LoadFromFile(path, ImageFormat.Jpeg);

                Assert.Equal(Path.GetFileName(path), png.FileName);
                Assert.Equal(new[] { "image/png", "image/jpeg" }, new[] { png.MediaType, jpeg.MediaType });
                // The leading bytes are the PNG and JPEG signatures, which shows that the buffer
                // holds re-encoded data and not the BMP file's bytes.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, png.Buffer.Take(4));
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Buffer.Take(2));
                using (var image = Image.FromStream(new MemoryStream(png.Buffer)))
                {
                    // PNG is lossless, so the red pixel must come back exactly; the JPEG is not
                    // checked this way because JPEG is lossy.
                    Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(1, 1).ToArgb());
                }
            }
            finally
            {
                // The file is deleted even when an assertion fails, and the missing-file check
                // below relies on that deletion.
                File.Delete(path);
            }

            Assert.Throws<FileNotFoundException>(() => ImageMedia.LoadFromFile(path));
        }
    }
}
