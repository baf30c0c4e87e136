using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Xunit;

namespace Tests.CrossCutting
{
    /// <summary>ApiConfig's URL choice and ApiClient against an HTTP stand-in on 127.0.0.1 (one class: both use the API_BASE_URL setting).</summary>
    [Collection("ApiBaseUrl")]
    public class ApiTests
    {
        /// <summary>Answers each request with the next (status, body) pair and records what came in.</summary>
        private sealed class HttpStandIn : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Requests = new List<string>();
            public string Url { get; }

            public HttpStandIn(params (int status, string body)[] answers)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(async () =>
                {
                    foreach (var (status, body) in answers)
                    {
                        var ctx = await _listener.GetContextAsync();
                        string posted = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        lock (Requests) Requests.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + posted);
                        ctx.Response.StatusCode = status;
                        ctx.Response.AddHeader("ProdVer", "5.2");
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        private static void PointServicesAt(string baseUrl)
        {
            Environment.SetEnvironmentVariable("API_BASE_URL", baseUrl);
            ApiConfig.initialize();
        }

        [Fact]
        public void UrlsComeFromTheProductionConstantsAndTheSettingMovesOnlyTheHost()
        {
            try
            {
                PointServicesAt(null);
                Assert.Equal(UrlConstants.GWS_PROD, ApiConfig.getUrl(ApiServiceType.GWS));
                Assert.Equal(UrlConstants.HEIMDALL_READ, ApiConfig.getUrl(ApiServiceType.HeimdallRead));
                Assert.Equal(UrlConstants.DOWNLOAD, ApiConfig.getUrl(ApiServiceType.Files));

                PointServicesAt("http://127.0.0.1:5099/");
                Assert.Equal("http://127.0.0.1:5099/BDEPServices.ashx", ApiConfig.getUrl(ApiServiceType.BDEP));
                Assert.Equal("http://127.0.0.1:5099//CSLoginServices.ashx?", ApiConfig.getUrl(ApiServiceType.CSLogin));
                Assert.Equal("http://127.0.0.1:5099/subscription/magic", ApiConfig.getUrl(ApiServiceType.Heimdall));
            }
            finally { PointServicesAt(null); }
        }

        [Fact]
        public async Task GetSendsTheParametersAsQueryAndReturnsBodyAndHeaders()
        {
            using (var server = new HttpStandIn((200, "T")))
            {
                try
                {
                    PointServicesAt(server.Url);
                    var resp = await new ApiClient().GetAsync<string>(ApiConfig.getUrl(ApiServiceType.RWS), ApiServiceType.RWS, new { sc = "5", Platform = "26" });
                    Assert.Equal("GET /RWSServices.ashx?sc=5&Platform=26 ", server.Requests[0]);
                    Assert.Equal("T", resp.body);
                    Assert.Equal("5.2", resp.responseHeaders["prodver"]);
                }
                finally { PointServicesAt(null); }
            }
        }

        [Fact]
        public async Task ServerErrorIsRetriedAndJsonIsRead()
        {
            using (var server = new HttpStandIn((503, "busy"), (200, "{\"Count\":7}")))
            {
                var resp = await new ApiClient().PostAsync<Dictionary<string, int>>(server.Url + "svc.ashx", ApiServiceType.BWS, new { Name = "A&B" }, new { id = 3 });
                Assert.Equal(7, resp.body["Count"]);
                Assert.Equal(2, server.Requests.Count);
                Assert.Equal("POST /svc.ashx?id=3 {\"Name\":\"A&B\"}", server.Requests[1]);
            }
        }

        [Fact]
        public async Task ClientErrorThrowsWithoutRetry()
        {
            using (var server = new HttpStandIn((404, "no such service"), (200, "late")))
            {
                var ex = await Assert.ThrowsAsync<HttpRequestException>(() => new ApiClient().GetAsync<string>(server.Url + "x?", ApiServiceType.Util));
                Assert.Contains("404", ex.Message);
                Assert.Single(server.Requests);
            }
        }
    }
}
