// Test stand-in for the licence server: an HttpListener on 127.0.0.1 that refuses every
// request with the server's JSON envelope. It serves only these tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Tests.Heimdall
{
    internal sealed class RefusingLicenseServer : IDisposable
    {
        public const string RefusalMessage = "Licence refused by the stand-in server.";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public int Port { get; }
        public List<string> Paths { get; } = new List<string>();

        public RefusingLicenseServer()
        {
            Port = FreePort();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// An HttpClient that sends the client's requests (built from ApiConfig's URLs) to the
        /// given port on 127.0.0.1, keeping path and query.
        /// </summary>
        public static HttpClient ClientTo(int port)
        {
            return new HttpClient(new RedirectToLoopback(port)) { Timeout = TimeSpan.FromSeconds(10) };
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                    reader.ReadToEnd();
                lock (Paths) Paths.Add(context.Request.Url.AbsolutePath);
                byte[] body = Encoding.UTF8.GetBytes("{\"success\":false,\"message\":\"" + RefusalMessage + "\",\"data\":null}");
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }

        private sealed class RedirectToLoopback : DelegatingHandler
        {
            private readonly int _port;

            public RedirectToLoopback(int port) : base(new HttpClientHandler()) { _port = port; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
