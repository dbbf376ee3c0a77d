/*
 * Runs single FTP operations: uploading a file, checking whether a folder exists and creating a
 * folder. Each call opens its own connection with the server, user and password from an
 * FtpConnModel, logs in, runs one command and closes the connection. Every exception is reported
 * to Sentry and turned into false, so a caller cannot tell a connection or login failure from a
 * negative answer.
 */
using System;
using Limilabs.FTP.Client;
using Limilabs.FTP.Client.Commands;
using Selroro.Server.Domain.Models;
using Sentry;

namespace Selroro.Server.Helper;

public static class FtpHelper
{
    public static bool Upload(FtpConnModel conn, string remote, string local)
    {
        try
        {
            using (Ftp client = new Ftp())
            {
                client.Connect(conn.svr);
                client.Login(conn.usr, conn.pwd);
                var result = client.Upload(remote, local);
                client.Close();
                // The upload counts as successful only when the server's reply is a positive
                // completion reply, which in FTP is a 2xx code.
                return result.IsPositiveCompletion;
            }
        }
        catch (Exception x)
        {
            SentrySdk.CaptureException(x);
            return false;
        }
    }

    public static bool FolderExist(FtpConnModel conn, string folder)
    {
        try
        {
            using (Ftp client = new Ftp())
            {
                client.Connect(conn.svr);
                client.Login(conn.usr, conn.pwd);
                var result = client.FolderExists(folder);
                client.Close();
                return result;
            }
        }
        catch (Exception x)
        {
            SentrySdk.CaptureException(x);
            return false;
        }
    }

    public static bool CreateFolder(FtpConnModel conn, string folder)
    {
        try
        {
            using (Ftp client = new Ftp())
            {
                client.Connect(conn.svr);
                client.Login(conn.usr, conn.pwd);
                var result = client.CreateFolder(folder);
                client.Close();
                // The library returns a string for folder creation, and a null or empty string
                // counts as failure.
                return !string.IsNullOrEmpty(result);
            }
        }
        catch (Exception x)
        {
            SentrySdk.CaptureException(x);
            return false;
        }
    }
}
