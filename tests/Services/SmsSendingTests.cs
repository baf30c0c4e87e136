using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Xunit;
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
    }
}
