// Stand-in for the FTP client part of Limilabs Ftp.dll (not served): the types the project names.
namespace Limilabs.FTP.Client
{
    /// <summary>One file or folder that a search of the FTP server found.</summary>
    public class RemoteSearchItem
    {
    }
}
