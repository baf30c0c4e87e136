// Stand-in for the program's web services (outside services, not rebuilt here): one small HTTP server on 127.0.0.1
// that answers the paths the program's own clients call, in the formats their code reads. The program reaches it
// through ApiConfig's ApiBaseUrl app setting or the API_BASE_URL environment variable set to the prefix (every
// service keeps its own path), and the branch's head-office URL (CentralSvrIP "127.0.0.1:<port>", or WebIIS).
//   GET  /GetMyIP.aspx                  internet check (BWSService.isInternetAvailable): the caller's address.
//   POST /ocr/auth, /ocr/upload, /ocr/process   AI scan (OCRService.Scan): a token, an id for the uploaded document,
//                                       and the read, which reads nothing from any document (status false, reason).
//   *    /subscription/magic/<action>   licence server (LicenseApiClient): every request is refused.
//   POST /CSLoginServices.ashx          cloud-sync login (CSLoginService and the download status calls), CloudSync.cs.
//   *    /CloudSync/                    cloud-sync data service, the ServiceURL the login hands out, CloudSync.cs.
//   POST /DataSync, /DataSync/HO        head-office data sync (DataSyncBOEngine), HeadOfficeSync.cs.
//   POST /bankreco/...                  AI bank reconciliation (BankRecoService): CSV statements read, paired with the vouchers sent, BankReco.cs.
//   POST /BDEPServices.ashx             BDEP service (BDEPService): vouchers kept per recipient BDEP ID, BDEP.cs.
// Any other path answers 404. Requests are served one at a time; what is stored is kept in state.json in the data
// folder (so it outlives a restart), the cloud-sync accounts are read from accounts.txt there (see CloudSync.cs).
// Usage: mono WebServices.exe http://127.0.0.1:8790/ [data folder, default webservices-data beside the program]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    /// <summary>Everything the services keep between requests.</summary>
    class State
    {
        public long NextUid = 1001;
        public long NextId = 1;
        /// <summary>Cloud-sync users by BDEP ID (upper case).</summary>
        public Dictionary<string, CloudUser> Users = new Dictionary<string, CloudUser>();
        /// <summary>Cloud-sync data by cloud-sync user id.</summary>
        public Dictionary<string, CloudData> Cloud = new Dictionary<string, CloudData>();
        /// <summary>Head-office sync queues by "company|toHO|branch" / "company|toBO|branch".</summary>
        public Dictionary<string, List<JObject>> SyncQueues = new Dictionary<string, List<JObject>>();
        /// <summary>AI bank-reconciliation statements by statement id.</summary>
        public Dictionary<string, BankRecoStatement> BankReco = new Dictionary<string, BankRecoStatement>();
        /// <summary>Vouchers uploaded through BDEP, each kept for its recipient's BDEP ID.</summary>
        public List<JObject> BDEP = new List<JObject>();
    }

    static class Program
    {
        public static string Prefix;
        public static string DataFolder;
        public static State State = new State();
        private static readonly HashSet<string> ocrTokens = new HashSet<string>();
        private static readonly HashSet<string> ocrDocuments = new HashSet<string>();

        static int Main(string[] args)
        {
            if (args.Length < 1 || !args[0].StartsWith("http://127.0.0.1:") || !args[0].EndsWith("/"))
            {
                Console.Error.WriteLine("usage: WebServices.exe http://127.0.0.1:<port>/ [data folder]");
                return 2;
            }
            Prefix = args[0];
            DataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "webservices-data"));
            Directory.CreateDirectory(DataFolder);
            string stateFile = Path.Combine(DataFolder, "state.json");
            if (File.Exists(stateFile)) State = JsonConvert.DeserializeObject<State>(File.ReadAllText(stateFile));
            var listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            Console.WriteLine("Web services stand-in on " + Prefix + ", data in " + DataFolder);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    serve(ctx);
                    if (ctx.Request.HttpMethod == "POST")
                        File.WriteAllText(stateFile, JsonConvert.SerializeObject(State, Formatting.Indented));
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ctx.Request.Url + ": " + ex);
                    try { answer(ctx, 500, "text/plain", ex.Message); } catch (Exception) { }
                }
            }
        }

        private static void serve(HttpListenerContext ctx)
        {
            string path = "/" + ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " SC=" + ctx.Request.Headers["SC"]);
            if (path == "/getmyip.aspx")
                answer(ctx, 200, "text/plain", ctx.Request.RemoteEndPoint.Address.ToString());
            else if (path.StartsWith("/subscription/magic"))
                json(ctx, new JObject { ["success"] = false, ["message"] = "Licence refused by the stand-in server.", ["data"] = null });
            else if (path.StartsWith("/ocr/"))
                ocr(ctx, path.Substring(5), parse(body));
            else if (path.EndsWith("csloginservices.ashx"))
                json(ctx, CloudSync.Login(parse(body)));
            else if (path == "/cloudsync")
                CloudSync.Data(ctx, body);
            else if (path == "/datasync" || path == "/datasync/ho")
                json(ctx, HeadOfficeSync.Serve(parse(body), path.EndsWith("/ho")));
            else if (path.EndsWith("bdepservices.ashx"))
                json(ctx, BDEP.Serve(parse(body)));
            else if (path.StartsWith("/bankreco/"))
                json(ctx, BankReco.Serve(path.Substring("/bankreco/".Length), parse(body)));
            else
                answer(ctx, 404, "text/plain", "Not served by the stand-in: " + path);
        }

        /// <summary>The AI scan service: it signs in and takes documents, but reads nothing from them.</summary>
        private static void ocr(HttpListenerContext ctx, string action, JObject req)
        {
            if (action == "auth")
            {
                string token = Guid.NewGuid().ToString("N");
                ocrTokens.Add(token);
                json(ctx, new JObject { ["success"] = true, ["data"] = new JObject { ["token"] = token } });
                return;
            }
            if (!ocrTokens.Contains((string)req["token"] ?? "")) { answer(ctx, 401, "text/plain", "Unknown token."); return; }
            if (action == "upload")
            {
                string id = Guid.NewGuid().ToString("N");
                ocrDocuments.Add(id);
                json(ctx, new JObject { ["status"] = true, ["data"] = new JObject { ["_id"] = id } });
            }
            else if (action == "process")
            {
                string id = (string)req["id"] ?? "";
                json(ctx, ocrDocuments.Contains(id)
                    ? new JObject { ["status"] = false, ["message"] = "No text could be read from the document.", ["data"] = new JObject { ["_id"] = id, ["processingstatus"] = "completed" } }
                    : new JObject { ["status"] = false, ["message"] = "Document not found." });
            }
            else answer(ctx, 404, "text/plain", "Not served by the stand-in: /ocr/" + action);
        }

        public static JObject parse(string body)
        {
            try { return string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body); }
            catch (JsonException) { return new JObject(); }
        }

        public static long NextId() => State.NextId++;

        public static void json(HttpListenerContext ctx, JToken reply) => answer(ctx, 200, "application/json", reply.ToString(Formatting.None));

        public static void answer(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
