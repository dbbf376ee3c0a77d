using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Selroro.Server.Utils
{
    public static class MiscUtils
    {
        // ESC p 0 25 250: kick drawer pin 2, the common ESC/POS default.
        private static readonly byte[] DefaultCashDrawerKickCode = { 27, 112, 0, 25, 250 };

        /// <summary>
        /// Whether the internet is reachable: a TCP connection to the host:port that the setting
        /// Internet__CheckHost names. Without that setting the server counts itself offline.
        /// </summary>
        public static bool Internet()
        {
            var host = Environment.GetEnvironmentVariable("Internet__CheckHost");
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            try
            {
                var parts = host.Split(':');
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 80).Wait(TimeSpan.FromSeconds(3)) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void CheckAndCreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static bool Is64Os()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// The bytes a receipt printer is sent to open the cash drawer, from the setting's decimal
        /// byte values ("27,112,0,25,250"); ESC p 0 25 250 when the setting is empty.
        /// </summary>
        public static byte[] ProcessCashDrawerKickCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return DefaultCashDrawerKickCode;
            }

            return code.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
        }
    }
}
