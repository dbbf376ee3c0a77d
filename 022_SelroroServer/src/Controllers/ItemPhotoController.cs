/*
 * Stores the first uploaded file as content/items/{id}.png, taking id from the form, and writes it
 * only when the fully resolved path sits directly inside that folder.
 */
using System.Web;
using Selroro.Server.Controller.Abstract;

namespace Selroro.Server.Controller
{
    public class ItemPhotoController : AuthBaseController
    {
        public int Post()
        {
            HttpPostedFile file = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0] : null;
            if (file != null && file.ContentLength > 0)
            {
                string id = HttpContext.Current.Request.Form["id"];
                string baseFolder = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("~/content/items"));
                string fileSpec = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, id + ".png"));

                // Because fileSpec went through GetFullPath, an id like "../x" resolves outside
                // the folder and "a/b" into a subfolder; both fail the check and the upload is
                // dropped without an error.
                if (IsInsideFolder(baseFolder, fileSpec))
                {
                    file.SaveAs(fileSpec);
                }
            }
            // Returns 1 whether or not anything was saved, including when no file or an empty file
            // was sent.
            return 1;
        }

        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            // Appending exactly one separator makes a sibling such as items2 fail the StartsWith
            // test; the second test requires the file's parent folder to equal the base folder,
            // ignoring case.
            string root = baseFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, System.StringComparison.OrdinalIgnoreCase)
                && System.IO.Path.GetDirectoryName(fullPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                    .Equals(root.TrimEnd(System.IO.Path.DirectorySeparatorChar), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
