// Stand-in for the config web API that BusyMagicRealProcessor's APIBaseUrl setting names (the real one is an
// outside service). It listens on the given prefix (127.0.0.1 only) and answers every GET with the XMPP server it
// was started with, as {"Status":"Success","XMPPHost":...,"XMPPPort":...}, until it is stopped.
// Usage: mono XmppConfigApi.exe http://127.0.0.1:8787/ <xmpp host> <xmpp port>
using System;
using System.Net;
using System.Text;
using System.Web;

namespace XmppConfigApi
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3 || !int.TryParse(args[2], out int port))
            {
                Console.Error.WriteLine("usage: XmppConfigApi.exe <http prefix, e.g. http://127.0.0.1:8787/> <xmpp host> <xmpp port>");
                return 2;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("XMPP config API on " + args[0] + " answering " + args[1] + ":" + port);
            string body = "{\"Status\":\"Success\",\"XMPPHost\":" + HttpUtility.JavaScriptStringEncode(args[1], true) +
                          ",\"XMPPPort\":" + port + "}";
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = ctx.Request.HttpMethod == "GET" ? 200 : 405;
                ctx.Response.ContentType = "application/json";
                if (ctx.Response.StatusCode == 200)
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }
    }
}
