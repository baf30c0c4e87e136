// An HTTP stand-in on 127.0.0.1 for the tests of the web-service clients: a listener on a free port, answering one request at a time.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests.Services
{
    internal static class LoopbackHttp
    {
        internal static HttpListener listen(out string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            return listener;
        }

        // Takes the next request, answers it with what reply gives for the request and its body, and returns the body.
        internal static async Task<string> answer(HttpListener listener, Func<HttpListenerRequest, string, string> reply)
        {
            var ctx = await listener.GetContextAsync();
            string sent;
            using (var r = new StreamReader(ctx.Request.InputStream)) sent = r.ReadToEnd();
            byte[] body = Encoding.UTF8.GetBytes(reply(ctx.Request, sent));
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            return sent;
        }
    }
}
