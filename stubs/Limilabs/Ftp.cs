// Stand-in for the FTP client part of Limilabs Ftp.dll (not served): the types and members the project
// calls. The FTP work is handed to FluentFTP.
using FluentFTP;
using Limilabs.FTP.Client.Commands;

namespace Limilabs.FTP.Client
{
    /// <summary>One file or folder that a search of the FTP server found.</summary>
    public class RemoteSearchItem
    {
    }

    /// <summary>An FTP session: Connect to a host (port 21), Login, then the file and folder commands.</summary>
    public class Ftp : IDisposable
    {
        private string _host;
        private FtpClient _client;

        public void Connect(string host)
        {
            _host = host;
        }

        public void Login(string user, string password)
        {
            _client = new FtpClient(_host, user, password, 21);
            _client.Connect();
        }

        public FtpResponse Upload(string remotePath, string localPath)
        {
            FtpStatus status = _client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite);
            return new FtpResponse { IsPositiveCompletion = status == FtpStatus.Success };
        }

        public bool FolderExists(string remotePath)
        {
            return _client.DirectoryExists(remotePath);
        }

        public string CreateFolder(string remotePath)
        {
            return _client.CreateDirectory(remotePath) ? _client.LastReply.Message : null;
        }

        public void Close()
        {
            _client?.Disconnect();
        }

        public void Dispose()
        {
            _client?.Dispose();
            _client = null;
        }
    }
}

namespace Limilabs.FTP.Client.Commands
{
    /// <summary>The server's answer to a command.</summary>
    public class FtpResponse
    {
        public bool IsPositiveCompletion { get; set; }
    }
}
