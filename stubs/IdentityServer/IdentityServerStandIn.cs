// Stand-in for the Selroro identity/cloud server (the IdentityServerTestUrl / IdentityServerProductionUrl hosts):
// listens on a loopback port for the transaction upload, POST api/v1/transactions/transaction, and the dynamic
// QR code of a table, GET api/v1/merchants/merchant/tables/{id}/generate-dynamic-qrcode, with the licence id
// and API key as Basic credentials. It keeps the uploads of the licences it was given and answers them with the
// transaction; it keeps one short URL a licence's table and answers it with its QR image address; any other
// licence gets 401, as the unlicensed server (licence 0) always does.
// Point the server at it with the settings AppSpace__IdentityServerTestUrl / AppSpace__IdentityServerProductionUrl.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace IdentityServer
{
    public sealed class IdentityServerStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _licences = new Dictionary<string, string>();

        public string Url { get; }

        public List<string> Requests { get; } = new List<string>();

        public List<string> Transactions { get; } = new List<string>();

        public Dictionary<string, string> QrCodes { get; } = new Dictionary<string, string>();

        public IdentityServerStandIn(int port = 0)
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

        public void Register(int licenceId, string apiKey) => _licences[licenceId.ToString()] = apiKey;

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                var request = context.Request;
                var response = context.Response;
                lock (Requests) Requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);

                var path = request.Url.AbsolutePath.TrimEnd('/');
                var upload = request.HttpMethod == "POST" && path == "/api/v1/transactions/transaction";
                var table = Regex.Match(path, @"^/api/v1/merchants/merchant/tables/(\d+)/generate-dynamic-qrcode$");
                if (!upload && !(request.HttpMethod == "GET" && table.Success))
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                else if (!Known(request.Headers["Authorization"], out var licence))
                    response.StatusCode = (int)HttpStatusCode.Unauthorized;
                else
                {
                    string body;
                    if (upload)
                    {
                        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = await reader.ReadToEndAsync();
                        lock (Transactions) Transactions.Add(body);
                    }
                    else
                    {
                        var key = licence + "/" + table.Groups[1].Value;
                        lock (QrCodes)
                            if (!QrCodes.TryGetValue(key, out body))
                                QrCodes[key] = body = JsonSerializer.Serialize(new { ShortUrl = $"{Url}q/{key}", QrCodeImageUrl = $"{Url}q/{key}.png" });
                    }
                    var bytes = Encoding.UTF8.GetBytes(body);
                    response.ContentType = "application/json";
                    await response.OutputStream.WriteAsync(bytes);
                }
                response.Close();
            }
        }

        private bool Known(string authorization, out string licence)
        {
            licence = null;
            if (authorization == null || !authorization.StartsWith("Basic ")) return false;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':', 2);
            licence = pair[0];
            return pair.Length == 2 && _licences.TryGetValue(pair[0], out var key) && key == pair[1];
        }

        public void Dispose() => _listener.Close();

        public static void Main(string[] args)
        {
            using var server = new IdentityServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 5098);
            Console.WriteLine($"identity server stand-in on {server.Url}: takes transaction uploads and answers dynamic QR codes of registered licences only; Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
