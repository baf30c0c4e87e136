using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;
using static Tests.Presentation.Bare;
using static Tests.Services.LoopbackHttp;

namespace Tests.Services
{
    /// <summary>The send-SMS screen's sending rules, against an SMS gateway stand-in on 127.0.0.1.</summary>
    public class SmsSendingTests
    {
        [Fact]
        public void MobileNumbersAreCheckedBeforeSending()
        {
            var sms = new SmsService();
            string err = "";
            Assert.True(sms.validMobileNosForSMS("9876543210; +919876543210,", ref err));
            Assert.False(sms.validMobileNosForSMS("9876543210;98765", ref err));
            Assert.Contains("98765", err);
            Assert.False(sms.validMobileNosForSMS(" ; ", ref err));
            Assert.Equal("Line 1\nLine 2", sms.removeLineFeedFromStringLast("Line 1\nLine 2\r\n\n"));
        }

        [Fact]
        public void GatewayCalls_SendTheFilledRequestAndReportRefusals()
        {
            var listener = listen(out string url);
            var seen = new List<string>();
            var server = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    string body;
                    using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                    lock (seen) seen.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + body + " " + ctx.Request.Headers["Authorization"]);
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath.Contains("down") ? 500
                        : ctx.Request.Url.AbsolutePath.Contains("json") && ctx.Request.Headers["Authorization"] == null ? 401 : 200;
                    byte[] reply = Encoding.UTF8.GetBytes("reply");
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                string outPath = "", err = "";
                bool terminate = false;
                // The send screen fills the message in encoded, so "&" and "#" reach the gateway.
                Assert.True(CommonFnc.sendSMSThroughInternet(new SmsApiDTO { smsApi = CommonFnc.fillSmsMessage(url + "send?to=919876543210&msg=#MSG#", "#MSG#", "Dear Ravi & Sons #1") }, ref outPath, ref err));
                Assert.Contains("GET /send?to=919876543210&msg=Dear%20Ravi%20%26%20Sons%20%231", seen[0]);
                Assert.Equal("reply", File.ReadAllText(outPath));

                Assert.False(CommonFnc.sendSMSThroughInternet(new SmsApiDTO { smsApi = url + "down" }, ref outPath, ref err));
                Assert.Contains("500", err);

                var sms = new SmsService();
                Assert.True(sms.sendSMSThroughInternetAsJson(url + "json", "{\"to\":\"91\"}", "u", "p", ref outPath, ref err, ref terminate));
                Assert.Contains("POST /json {\"to\":\"91\"} Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("u:p")), seen[2]);
                Assert.False(terminate);
                // a refused sign-in stops the remaining sends
                Assert.False(sms.sendSMSThroughInternetAsJson(url + "json", "{}", "", "", ref outPath, ref err, ref terminate));
                Assert.True(terminate);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void SendScreen_KeepsThePdfOnAFailedUpload_PrefixesEvery10DigitNumber_EscapesTheJsonMessage()
        {
            var listener = listen(out string url);
            var body = answer(listener, (q, b) => "ok");
            var repo = new SmsApiConfigRepository(new InMemoryMasterDbContext());
            string err = "", pdf = Path.GetTempFileName();
            repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "File", uploadFileToServer = 1, smsApi = url }, 1, ref err);
            repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "Json", uploadFileToServer = 2, mobileParameter = "#MOB#", messageParameter = "#MSG#", smsApi = url + "|||{\"to\":\"#MOB#\",\"msg\":\"#MSG#\"}" }, 1, ref err);
            var vm = bare<SendSMSViewModel>();
            void set(string f, object v) => typeof(SendSMSViewModel).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, v);
            set("_smsApiRepo", repo); set("_whatsappNo", "9123456789"); set("_messageBodyText", "Say \"hi\"\nbye"); set("pdfFilePath", pdf);
            try
            {
                // The send ends in the screen's popup (WPF, not in Mono): the first call stops where the method
                // is compiled, the next runs up to the popup. The upload stand-in fails: the PDF stays for a new Send.
                set("_smsApi", "File");
                for (int i = 0; i < 2; i++) Record.Exception(() => call(vm, "sendSms"));
                Assert.True(File.Exists(pdf));
                set("_smsApi", "Json");
                Record.Exception(() => call(vm, "sendSms"));
                Assert.True(body.Wait(5000));
                Assert.Equal("{\"to\":\"919123456789\",\"msg\":\"Say \\\"hi\\\"\\nbye\"}", body.Result);
                // A plain URL API gets its user name, password and sender ID filled in.
                string sentUrl = "";
                body = answer(listener, (q, b) => { sentUrl = q.Url.PathAndQuery; return "ok"; });
                repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "Plain", mobileParameter = "#MOB#", smsApi = url + "send?u=#U#&p=#P#&s=#S#&to=#MOB#",
                    uid = new SmsParameterInfoDTO { parameterName = "#U#", parameterValue = "acme" }, pwd = new SmsParameterInfoDTO { parameterName = "#P#", parameterValue = "pw" },
                    senderId = new SmsParameterInfoDTO { parameterName = "#S#", parameterValue = "ACMEIN" } }, 1, ref err);
                set("_smsApi", "Plain");
                Record.Exception(() => call(vm, "sendSms"));
                Assert.True(body.Wait(5000));
                Assert.Equal("/send?u=acme&p=pw&s=ACMEIN&to=919123456789", sentUrl);
            }
            finally
            {
                listener.Close();
                File.Delete(pdf);
            }
        }
    }
}
