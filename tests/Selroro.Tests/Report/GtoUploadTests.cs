using System.Diagnostics;
using System.Net.Sockets;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Helper;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.Gto;
using Selroro.Tests.Start;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Selroro.Tests.Report
{
    /// <summary>
    /// A mall sales (GTO) file goes up through FtpHelper (the Limilabs Ftp stand-in on FluentFTP) to an FTP
    /// peer on this machine: Debian's pyftpdlib on 127.0.0.1:21, which config.json's gto_ftp_* values name.
    /// </summary>
    [Collection("AppDb")]
    public class GtoUploadTests : IDisposable, IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;
        /// <summary>
        /// A unique root per instance, so files and folders from one test never show up in another.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gto-" + Guid.NewGuid().ToString("N"));
        private readonly string _share;
        private readonly Process _peer;

        public GtoUploadTests(ServerFixture server)
        {
            _server = server;
            _share = Path.Combine(_root, "ftp");
            Directory.CreateDirectory(_share);
            // AppDb.path_root is process-wide, and Location resolves its paths under it, so it
            // must be set before the LogGto folder is created and before Location.GTO is called.
            AppDb.path_root = _root;
            Directory.CreateDirectory(Path.Combine(_root, Location.LogGto()));
            // Replaces the whole config; the gto_ftp_* user and password match the -u and -P given
            // to the peer below.
            AppDb.config = new ConfigModel { gto_ftp_svr = "127.0.0.1", gto_ftp_usr = "mall", gto_ftp_pwd = "secret", gto_ftp_type = "ftp",
                gto_mall_id = "M01", gto_machine_id = "0007" };

            // -w allows writes and -d serves the share folder. Both output streams are redirected
            // and read asynchronously so that a full pipe cannot block the peer.
            _peer = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p 21 -w -d {_share} -u mall -P secret") { RedirectStandardError = true, RedirectStandardOutput = true });
            _peer.BeginErrorReadLine();
            _peer.BeginOutputReadLine();
            // Polls the port up to 50 times, 200 ms apart (about 10 s). If the port never opens,
            // the loop simply ends and the tests fail at their FTP calls.
            for (int i = 0; i < 50; i++)
            {
                try { using var probe = new TcpClient("127.0.0.1", 21); break; }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        /// <summary>
        /// Takes server and user from config but the password from the caller, so a test can
        /// connect with a wrong one.
        /// </summary>
        private static FtpConnModel Conn(string pwd) => new FtpConnModel
        {
            svr = AppDb.config.gto_ftp_svr, usr = AppDb.config.gto_ftp_usr, pwd = pwd
        };

        [Fact]
        public void A_day_file_is_uploaded_to_the_mall_server_and_a_wrong_password_fails()
        {
            // The filename is built from config's mall id and machine id followed by a digit
            // string, and the local copy lands in the GTO log folder.
            string filename = AppDb.config.gto_mall_id + AppDb.config.gto_machine_id + "261210000000.csv";
            string file = Location.GTO(filename);
            File.WriteAllText(file, "M01,0007,1,2026-12-10T00:00:00,123.45");

            // A successful Upload returns true and writes the file, with the same content, into
            // the root of the served folder.
            Assert.True(FtpHelper.Upload(Conn(AppDb.config.gto_ftp_pwd), filename, file));
            Assert.Equal("M01,0007,1,2026-12-10T00:00:00,123.45", File.ReadAllText(Path.Combine(_share, filename)));

            // A rejected login makes Upload return false instead of throwing, and no file is
            // written.
            Assert.False(FtpHelper.Upload(Conn("wrong"), "other.csv", file));
            Assert.False(File.Exists(Path.Combine(_share, "other.csv")));
        }

        [Fact]
        public void A_folder_is_created_once_and_then_exists()
        {
            var conn = Conn(AppDb.config.gto_ftp_pwd);
            // The share is new for each test, so the folder starts out missing.
            Assert.False(FtpHelper.FolderExist(conn, "/2026"));
            Assert.True(FtpHelper.CreateFolder(conn, "/2026"));
            Assert.True(FtpHelper.FolderExist(conn, "/2026"));
            Assert.True(Directory.Exists(Path.Combine(_share, "2026")));
        }

        [Fact]
        public void Each_closed_day_goes_up_once_through_the_mall_service_that_config_names()
        {
            // Hard-deletes yesterday's rows first, so Audit finds the day not yet uploaded and the
            // single-row check below counts only this run.
            var day = DateTime.Today.AddDays(-1);
            var repo = new GTORepo();
            foreach (var row in repo.Select(x => x.datetime == day))
                repo.Delete(row.id, hard_delete: true);
            // Together these settings make Audit handle yesterday in this run; the assertions show
            // it stores one GTO row and writes one TD_ file for it.
            AppDb.config.gto_interface = "jalnebex";
            AppDb.config.gto_genesis_date = day.ToString("yyyy-MM-dd");
            AppDb.config.gto_upload_time = "00:00";
            // The service writes to the share root as TD_ followed by the day as yyyyMMdd.
            var file = Path.Combine(_share, "TD_" + day.ToString("yyyyMMdd") + ".txt");

            // GtoService is resolved from a new scope of the running app, and the scope is
            // disposed after the call.
            using (var scope = _server.App.Services.CreateScope())
                scope.ServiceProvider.GetRequiredService<GtoService>().Audit();
            var gto = Assert.Single(repo.Select(x => x.datetime == day));
            Assert.True(gto.upload);
            // The file starts with the machine id, the day and the new row's id, separated by
            // pipes.
            Assert.StartsWith($"0007|{day:yyyyMMdd}|{gto.id}|", File.ReadAllText(file));

            // With the day already marked uploaded, a second Audit writes no new file even though
            // the old one was removed.
            File.Delete(file);
            using (var scope = _server.App.Services.CreateScope())
                scope.ServiceProvider.GetRequiredService<GtoService>().Audit();
            Assert.False(File.Exists(file));
        }

        /// <summary>
        /// The peer is killed and awaited before the root is deleted, since it serves from inside
        /// that root.
        /// </summary>
        public void Dispose()
        {
            _peer.Kill();
            _peer.WaitForExit();
            Directory.Delete(_root, true);
        }
    }
}
