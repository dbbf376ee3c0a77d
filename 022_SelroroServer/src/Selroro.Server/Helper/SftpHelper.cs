/*
 * Uploads a local file to an SFTP server and reports success as a boolean, sending any failure to
 * Sentry instead of throwing.
 */
using System;
using System.IO;
using Renci.SshNet;
using Selroro.Server.Domain.Models;
using Sentry;

namespace Selroro.Server.Helper;

public static class SftpHelper
{
    public static bool Upload(FtpConnModel conn, string remote, string local, bool overwrite)
    {
        try
        {
            // A port of 0 means the connection model has none set, so the standard SFTP port 22 is
            // used.
            using (var client = new SftpClient(conn.svr, conn.port == 0 ? 22 : conn.port, conn.usr, conn.pwd))
            using (var stream = File.OpenRead(local))
            {
                client.Connect();
                client.UploadFile(stream, remote, overwrite);
                client.Disconnect();
                return true;
            }
        }
        catch (Exception x)
        {
            SentrySdk.CaptureException(x);
            return false;
        }
    }
}
