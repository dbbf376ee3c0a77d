/*
 * Serves HTTP on a free loopback port for tests. The constructor picks the port and starts a
 * background loop. The loop records each request's method, path, auth header, content type and
 * body, then answers with the current Body text. Tests read Requests after the call under test,
 * and Dispose ends the loop.
 */
using System.Net;
using System.Net.Sockets;

namespace Selroro.Tests.Infrastructure
{
    /// <summary>A loopback HTTP server for the tests: keeps each request and answers 200 with Body.</summary>
    public sealed class LocalHttp : IDisposable
    {
        public record Request(string Method, string PathAndQuery, string Authorization, string ContentType, byte[] Body);

        private readonly HttpListener _listener = new HttpListener();

        public string Url { get; }
        public string Body { get; set; } = "";
        public List<Request> Requests { get; } = new List<Request>();

        public LocalHttp()
        {
            // Binding port 0 lets the system choose a free port, which is read and then released
            // for HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, the pending wait throws and the loop returns.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                // The list is locked while adding so that readers taking the same lock never see
                // it mid-change.
                lock (Requests)
                    Requests.Add(new Request(context.Request.HttpMethod, context.Request.Url.PathAndQuery,
                        context.Request.Headers["Authorization"], context.Request.ContentType, body.ToArray()));
                // Body is read for each request, so a test may change it after the server has
                // started.
                var answer = System.Text.Encoding.UTF8.GetBytes(Body);
                await context.Response.OutputStream.WriteAsync(answer);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
