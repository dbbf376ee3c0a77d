/*
 * Downloads an image over HTTP and decodes it. Any failure is reported to Sentry and gives null
 * instead of an exception.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using Sentry;

namespace Selroro.Server.Utils
{
    public static class ImageUtils
    {
        /// <summary>
        /// One client serves every call; a download that takes longer than 30 seconds fails and
        /// gives null.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>The image at the url, or null when it can't be had.</summary>
        public static Image GetImageFromUrl(string url)
        {
            try
            {
                var bytes = Client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                // The stream stays open because an Image made from a stream needs that stream for
                // the image's whole lifetime.
                return Image.FromStream(new MemoryStream(bytes));
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return null;
            }
        }
    }
}
