// Runs the BusyMagicRealProcessor service as its users run it, here under Mono: a prosody XMPP server on a free
// port of 127.0.0.1 (Debian's prosody), the config API that APIBaseUrl names (an HttpListener in this process),
// and the service's own build under mono-service (Debian's mono-4.0-service) in a folder of its own with
// Datapath.txt naming one company folder. The company has three users, each of its own test.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Sharp.Xmpp.Client;
using Xunit;

namespace Tests.Service
{
    public sealed class ServiceFixture : IDisposable
    {
        public const string Host = "127.0.0.1";
        public const string MappUser = "mapp-user", MappPassword = "mapp-pass";

        public readonly string Root = Path.Combine(Path.GetTempPath(), "busymagic-test-" + Guid.NewGuid().ToString("N"));
        public string Company => Path.Combine(Root, "company");
        public string SameSeries => Path.Combine(Company, "BusyMagicReal");
        public string EngineFile => Path.Combine(Root, "engine", "XMPPMessages.txt");
        /// <summary>Data folder of the user co-fail; it does not exist until a test makes it.</summary>
        public string MissingData => Path.Combine(Root, "co-fail-data");
        public int XmppPort { get; private set; }

        Process prosody, service;
        readonly HttpListener api = new HttpListener();

        public ServiceFixture()
        {
            try { Start(); }
            catch { Dispose(); throw; }
        }

        void Start()
        {
            string dataDir = Path.Combine(Root, "co-data");
            Directory.CreateDirectory(dataDir);
            Directory.CreateDirectory(SameSeries);
            Directory.CreateDirectory(Path.Combine(Root, "prosody", "data"));
            Directory.CreateDirectory(Path.Combine(Root, "prosody", "certs"));
            string engine = Path.Combine(Root, "engine");
            var users = new[]
            {
                new[] { "0001", "co-send", "send-pass", dataDir },
                new[] { "0002", "co-recv", "recv-pass", dataDir },
                new[] { "0003", "co-fail", "fail-pass", MissingData },
            };
            File.WriteAllLines(Path.Combine(SameSeries, "UserMapping.txt"), users.Select(u =>
                string.Join("~|~", u[0], "Company " + u[0], "2026", "0", u[1], u[2], "1", engine, u[3])));

            // prosody: c2s on 127.0.0.1 only, STARTTLS with a certificate for 127.0.0.1 that the service trusts (its own
            // Mono store, XDG_CONFIG_HOME below), PLAIN sign-in, the users above and mapp-user.
            XmppPort = FreePort();
            string cfg = Path.Combine(Root, "prosody", "prosody.cfg.lua");
            string p = Path.Combine(Root, "prosody");
            string trust = Path.Combine(Root, "mono-config");
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN={Host} -addext subjectAltName=IP:{Host} " +
                $"-keyout \"{p}/certs/{Host}.key\" -out \"{p}/certs/{Host}.crt\"");
            Run("env", $"XDG_CONFIG_HOME=\"{trust}\" cert-sync --user \"{p}/certs/{Host}.crt\"");
            File.WriteAllText(cfg,
                "run_as_root = true\n" +
                $"pidfile = \"{p}/prosody.pid\"\ndata_path = \"{p}/data\"\ncertificates = \"{p}/certs\"\n" +
                $"log = {{ info = \"{p}/prosody.log\"; error = \"{p}/prosody.err\" }}\n" +
                $"interfaces = {{ \"{Host}\" }}\nc2s_ports = {{ {XmppPort} }}\nc2s_direct_tls_ports = {{ }}\ns2s_ports = {{ }}\n" +
                "modules_enabled = { \"roster\"; \"saslauth\"; \"tls\"; \"disco\"; \"ping\"; \"offline\"; \"posix\" }\n" +
                "modules_disabled = { \"s2s\" }\nauthentication = \"internal_plain\"\n" +
                "c2s_require_encryption = false\nallow_unencrypted_plain_auth = true\n" +
                $"VirtualHost \"{Host}\"\n");
            Run("prosodyctl", $"--config \"{cfg}\" register {MappUser} {Host} {MappPassword}");
            foreach (var u in users)
                Run("prosodyctl", $"--config \"{cfg}\" register {u[1]} {Host} {u[2]}");
            prosody = Launch(new ProcessStartInfo("prosody", $"--config \"{cfg}\" -F"));
            WaitFor(() => CanConnect(XmppPort), 20, "prosody to listen");

            // The config API: answers every GET with the XMPP server.
            int apiPort = FreePort();
            api.Prefixes.Add($"http://{Host}:{apiPort}/");
            api.Start();
            new Thread(ServeApi) { IsBackground = true }.Start();

            // The service's own build, its shipped config pointed at the API above.
            // CodeBase: the test runner may load assemblies from a shadow copy without their neighbours.
            string bin = Path.GetDirectoryName(new Uri(typeof(BusyMagicRealProcessor.Worker).Assembly.CodeBase).LocalPath);
            string dir = Path.Combine(Root, "service");
            Directory.CreateDirectory(dir);
            foreach (string f in new[] { "BusyMagicRealProcessor.exe", "Sharp.Xmpp.dll", "BusyEngine.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(bin, f), Path.Combine(dir, f));
            XDocument config = XDocument.Load(Path.Combine(bin, "BusyMagicRealProcessor.exe.config"));
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "APIBaseUrl")
                  .SetAttributeValue("value", $"http://{Host}:{apiPort}/api/xmppconfig");
            config.Save(Path.Combine(dir, "BusyMagicRealProcessor.exe.config"));
            File.WriteAllText(Path.Combine(dir, "Datapath.txt"), Company + Environment.NewLine);
            File.WriteAllText(Path.Combine(dir, "SharedFolderPath.txt"), "");

            var psi = new ProcessStartInfo("mono-service",
                $"--no-daemon -l:\"{Path.Combine(Root, "service.lock")}\" -d:\"{dir}\" \"{Path.Combine(dir, "BusyMagicRealProcessor.exe")}\"");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = trust;
            service = Launch(psi);
            WaitFor(() => users.All(u => Log().Contains("Connected XMPP user: " + u[1])), 60, "the service to sign in its users");
        }

        /// <summary>The service's log of today (ErrorLogFolderName under its folder).</summary>
        public string Log()
        {
            string logs = Path.Combine(Root, "service", "ErrorLogs");
            if (!Directory.Exists(logs)) return "";
            return string.Concat(Directory.GetFiles(logs, "ProducerErrorLog_*.txt").Select(ReadShared));
        }

        public static string ReadShared(string path)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var r = new StreamReader(fs))
                    return r.ReadToEnd();
            }
            catch (IOException) { return ""; }
        }

        public XmppClient ConnectMappUser()
        {
            var client = new XmppClient(Host, MappUser, MappPassword, XmppPort, false);
            client.Connect();
            return client;
        }

        public void WaitFor(Func<bool> condition, int seconds, string what)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("Timed out waiting for " + what + ". Service log:\n" + Log());
                Thread.Sleep(100);
            }
        }

        void ServeApi()
        {
            byte[] body = Encoding.UTF8.GetBytes($"{{\"Status\":\"Success\",\"XMPPHost\":\"{Host}\",\"XMPPPort\":{XmppPort}}}");
            try
            {
                while (api.IsListening)
                {
                    HttpListenerContext ctx = api.GetContext();
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { } // stopped
        }

        // Starts a server process and drains its output.
        static Process Launch(ProcessStartInfo psi)
        {
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            var p = Process.Start(psi);
            p.OutputDataReceived += (s, e) => { };
            p.ErrorDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(file + " " + args + " failed: " + p.ExitCode);
            }
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static bool CanConnect(int port)
        {
            try { using (var c = new TcpClient()) { c.Connect(Host, port); return true; } }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            foreach (var p in new[] { service, prosody })
            {
                try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch { }
            }
            try { api.Stop(); } catch { }
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
