using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Controller.OCR;
using CrossCutting.Configuration;
using Xunit;

namespace Tests.OCR
{
    /// <summary>The AI scan client (OCRService) against an HTTP stand-in of the scan service on 127.0.0.1, and the voucher built from its reply.</summary>
    [Collection("ApiBaseUrl")]
    public class OcrScanTests
    {
        /// <summary>Answers each request by its path through the handler and records "path body".</summary>
        private sealed class ScanServiceStandIn : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Requests = new List<string>();
            public string Url { get; }

            public ScanServiceStandIn(Func<string, string, (int status, string body)> answer)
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
                    while (_listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        try { ctx = await _listener.GetContextAsync(); } catch { return; }
                        string posted = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        string path = ctx.Request.Url.AbsolutePath;
                        lock (Requests) Requests.Add(path + " " + posted);
                        var (status, body) = answer(path, posted);
                        ctx.Response.StatusCode = status;
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        private static string scannedFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "ocr-test-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            return file;
        }

        private static void pointServicesAt(string url)
        {
            Environment.SetEnvironmentVariable("API_BASE_URL", url);
            ApiConfig.initialize();
        }

        private const string Payload = "{\"seller\":{\"Name\":\"Ravi Traders\",\"Gstin\":\"27AAPFU0939F1ZV\"},\"invoiceNo\":\"RT/118\",\"invoiceDate\":\"05-12-2026\",\"totalAmount\":1180,"
            + "\"voucher_details\":{\"notes\":\"Rent for December\",\"cash_bank_account\":\"HDFC Bank\",\"amount\":\"1180\",\"instrument_no\":\"004512\"}}";

        /// <summary>
        /// A payment read after a refused token (asked again once) and a busy reply (tried again) becomes a
        /// payment voucher: the bank named on the document credited, the seller debited, for the amount.
        /// </summary>
        [Fact]
        public void ScannedPaymentBecomesBankAndPartyRows_AfterTokenRefreshAndBusyRetry()
        {
            int tokens = 0, uploads = 0, reads = 0;
            using (var service = new ScanServiceStandIn((path, body) =>
            {
                if (path.EndsWith("/ocr/auth")) return (200, "{\"success\":true,\"data\":{\"token\":\"tok-" + (++tokens) + "\"}}");
                if (path.EndsWith("/ocr/upload"))
                    return ++uploads == 1 ? (401, "expired") : (200, "{\"status\":true,\"data\":{\"_id\":\"doc-7\"}}");
                if (path.EndsWith("/ocr/process"))
                    return ++reads == 1
                        ? (200, "{\"status\":true,\"data\":{\"_id\":\"doc-7\",\"processingstatus\":\"busy\"}}")
                        : (200, "{\"status\":true,\"message\":\"done\",\"data\":{\"_id\":\"doc-7\",\"processingstatus\":\"completed\",\"json\":" + Payload + "}}");
                return (404, "");
            }))
            {
                string file = scannedFile();
                try
                {
                    pointServicesAt(service.Url);
                    var ocr = new OCRService();
                    var dto = ocr.Scan(file, "payment", out string resp, out string standardJson);

                    Assert.NotNull(dto);
                    Assert.Equal(2, reads);
                    Assert.Contains(service.Requests, r => r.StartsWith("/ocr/upload") && r.Contains("\"tok-" + tokens + "\""));
                    Assert.Contains(service.Requests, r => r.StartsWith("/ocr/process") && r.Contains("doc-7"));
                    Assert.Equal(new DateTime(2026, 12, 5), dto.Date);
                    Assert.Equal("Rent for December", ocr.LastUnmappedData.Get("voucher_details", "notes"));

                    OCRService.applyGstinDerivedFields(dto);
                    Assert.Equal("AAPFU0939F", dto.tmpPartyPan);

                    Assert.True(OCRService.isOcrOppositeMoneyVch(ocr.LastUnmappedData, false));
                    OCRService.applyOcrOppositeParty(dto, ocr.LastUnmappedData, false);
                    Assert.Equal(2, dto.AccEntries.Count);
                    Assert.Equal(("HDFC Bank", 2, 1180.0), (dto.AccEntries[0].AccountName, dto.AccEntries[0].AmountType, dto.AccEntries[0].AmtMainCur));
                    Assert.Equal(("Ravi Traders", 1, 1180.0), (dto.AccEntries[1].AccountName, dto.AccEntries[1].AmountType, dto.AccEntries[1].AmtMainCur));
                    Assert.Equal("004512", dto.AccEntries[1].InstrumentNo);

                    // the payload kept for the AI Scan page gives the same voucher again
                    var again = ocr.JsonToInvoiceDTO(standardJson, out OcrUnmappedDataDTO unmapped);
                    Assert.Equal("Ravi Traders", again.MasterName1);
                    Assert.Equal("HDFC Bank", unmapped.Get("voucher_details", "cash_bank_account"));
                }
                finally
                {
                    File.Delete(file);
                    pointServicesAt(null);
                }
            }
        }

        /// <summary>
        /// A service that stays busy ends in the busy message, and a connection that drops mid-scan (the
        /// internet check failing too) in the connection-lost message; the voucher is left without data.
        /// </summary>
        [Fact]
        public void StaysBusyGivesBusyMessage_LostConnectionGivesConnectionMessage()
        {
            int reads = 0;
            ScanServiceStandIn service = null;
            service = new ScanServiceStandIn((path, body) =>
            {
                if (path.EndsWith("/ocr/auth")) return (200, "{\"success\":true,\"data\":{\"token\":\"tok\"}}");
                if (path.EndsWith("/ocr/upload")) return (200, "{\"status\":true,\"data\":{\"_id\":\"doc-9\"}}");
                if (path.EndsWith("/ocr/process")) { reads++; return (200, "{\"status\":true,\"data\":{\"_id\":\"doc-9\",\"processingstatus\":\"busy\"}}"); }
                return (404, "");
            });
            string file = scannedFile();
            try
            {
                pointServicesAt(service.Url);
                var ocr = new OCRService();
                Assert.Null(ocr.Scan(file, "receipt", out string resp, out _));
                Assert.Contains("busy", resp);
                Assert.InRange(reads, 2, 11);

                service.Dispose();
                Assert.Null(ocr.Scan(file, "receipt", out resp, out _));
                Assert.Contains("internet connection was lost", resp);
                Assert.Null(ocr.LastUnmappedData);
            }
            finally
            {
                File.Delete(file);
                service.Dispose();
                pointServicesAt(null);
            }
        }
    }
}
