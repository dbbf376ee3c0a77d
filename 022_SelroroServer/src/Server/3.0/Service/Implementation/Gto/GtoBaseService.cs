/*
 * Helpers for derived upload services that turn the configured port and remote folder settings
 * into values an upload can use.
 */
using Selroro.Server.Infrastructure;
using System;

namespace Selroro.Server.Service.Implementation.Gto
{
    public class GtoBaseService
    {
        protected int GetFtpPort()
        {
            string port = AppDb.config.gto_ftp_port;
            if (string.IsNullOrEmpty(port)) {
                return 0;
            }
            if (int.TryParse(port, out int p)) {
                return p;
            }
            return 0;
        }
        /// <summary>
        /// Backslashes become forward slashes, and a slash is added only if one is missing: in\gto
        /// with a.txt gives in/gto/a.txt, and in/ gives in/a.txt.
        /// </summary>
        protected string GetFtpRemotePath(string filename)
        {
            string path = AppDb.config.gto_ftp_path;
            if (string.IsNullOrEmpty(path)) {
                return filename;
            }

            path = path.Replace("\\", "/");
            string remotePath = path.EndsWith("/") ? path + filename : path + "/" + filename;
            return remotePath;
        }
    }
}
