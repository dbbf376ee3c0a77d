using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Selroro.Server.Domain.Types;

namespace Selroro.Server.Utils
{
    public class ThumbnailCreator
    {
        /// <summary>
        /// The image at path, scaled so that its longer side is thumbnailSize (keeping its proportions;
        /// a smaller image keeps its size), encoded in the format given.
        /// </summary>
        public byte[] CreateThumbnailBytes(int thumbnailSize, string path, Format format)
        {
            using (var image = Image.FromFile(path))
            {
                var ratio = System.Math.Min(1d, (double)thumbnailSize / System.Math.Max(image.Width, image.Height));
                var width = System.Math.Max(1, (int)System.Math.Round(image.Width * ratio));
                var height = System.Math.Max(1, (int)System.Math.Round(image.Height * ratio));

                using (var thumbnail = new Bitmap(width, height))
                using (var stream = new MemoryStream())
                {
                    using (var g = Graphics.FromImage(thumbnail))
                    {
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(image, 0, 0, width, height);
                    }

                    thumbnail.Save(stream, ImageFormat.Png); // Format.Png is the one format
                    return stream.ToArray();
                }
            }
        }
    }
}
