/*
 * Accepts a base64 image by POST, decodes it into a System.Drawing image and saves it to a file
 * named after the model's id under the application root path. The action answers 1 whenever no
 * exception is thrown.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using System.Drawing;
using System.IO;
using Image = System.Drawing.Image;

namespace Selroro.Server.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ImageController : AuthBaseController
    {
        [Route("api/image")]
        [HttpPost]
        public int Post(ItemImageModel img)
        {
            string filename = Path.Join(AppDb.path_root, $"~/Assets/images/items/{img.id}.png");

            // The base64 text is expected after a comma, as in a data URL prefix. Without a comma,
            // indexing [1] throws, and with more than one comma only the second segment is
            // decoded.
            var base64 = img.base64.Split(',')[1];
            var bytes = System.Convert.FromBase64String(base64);
            // The using declaration keeps the stream open until the method ends, after Save. A
            // System.Drawing image read from a stream needs that stream to stay open while the
            // image is in use.
            using var ms = new MemoryStream(bytes);
            var result = Image.FromStream(ms);
            result.Save(filename);

            return 1;
        }

        private Image LoadImage(string base64)
        {
            var bytes = System.Convert.FromBase64String(base64);

            Image image;
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                image = Image.FromStream(ms);
            }

            return image;
        }
    }
}
