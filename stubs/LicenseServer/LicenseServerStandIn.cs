// Stand-in for the Selroro licence server (license.example / service.example): listens on a loopback
// port and answers every request 401 Unauthorized, so no licence, OTP, SMS or tunnel call ever succeeds.
// Point the client at it with LicenseConfiguration.SetServer(Url).
using System.Net;
using System.Net.Sockets;

namespace LicenseServer
{
    public sealed class LicenseServerStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }

        public List<string> Requests { get; } = new List<string>();

        public LicenseServerStandIn(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        public static void Main(string[] args)
        {
            using var server = new LicenseServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 5099);
            Console.WriteLine($"licence server stand-in on {server.Url}: refuses every request; Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
