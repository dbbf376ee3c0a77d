using System;
using System.Drawing;
using System.Linq;

namespace Selroro.Server.Utils
{
    public static class ToolKit
    {
        /// <summary>The number of line breaks in a wrapped text (one less than its lines).</summary>
        public static int LinesCount(this string s)
        {
            return string.IsNullOrEmpty(s) ? 0 : s.Count(c => c == '\n');
        }

        /// <summary>The ASCII part of a name ("Fried Rice 炒饭" gives "Fried Rice").</summary>
        public static string ASCIIString(string s)
        {
            return string.IsNullOrEmpty(s) ? s : new string(s.Where(c => c <= 127).ToArray()).Trim();
        }

        /// <summary>The non-ASCII part of a name ("Fried Rice 炒饭" gives "炒饭").</summary>
        public static string NonASCIIString(string s)
        {
            return string.IsNullOrEmpty(s) ? s : new string(s.Where(c => c > 127).ToArray());
        }

        public static bool Internet()
        {
            return MiscUtils.Internet();
        }

        /// <summary>A random code of the given number of digits (an OTP).</summary>
        public static string RandomNumberGenerator(int digits)
        {
            return string.Concat(Enumerable.Range(0, digits).Select(_ => System.Security.Cryptography.RandomNumberGenerator.GetInt32(10)));
        }

        /// <summary>The image scaled to fit maxWidth x maxHeight, keeping its proportions.</summary>
        public static Image ScaleImage(Image image, int maxWidth, int maxHeight)
        {
            var ratio = Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height);
            var width = (int)(image.Width * ratio);
            var height = (int)(image.Height * ratio);

            var scaled = new Bitmap(width, height);
            using (var g = Graphics.FromImage(scaled))
            {
                g.DrawImage(image, 0, 0, width, height);
            }

            return scaled;
        }
    }
}
