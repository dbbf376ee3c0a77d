/*
 * Holds the FTP connection fields svr, port, usr and pwd.
 */
namespace Selroro.Server.Domain.Models
{
	public class FtpConnModel
	{
		public string svr { get; set; }
		public int port { get; set; }
		public string usr { get; set; }
		public string pwd { get; set; }
	}
}
