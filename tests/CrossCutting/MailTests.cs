using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CrossCutting.Constants;
using CrossCutting.Email.DTOs;
using CrossCutting.Email.Services;
using Xunit;

namespace Tests.CrossCutting
{
    public class MailTests
    {
        /// <summary>A one-message SMTP server on 127.0.0.1 that records the dialogue.</summary>
        private static (int port, Task<string> dialogue) StartSmtpStandIn()
        {
            // EmailDTO keeps the port in a short, so the stand-in takes a port below 32768.
            TcpListener listener = null;
            for (int p = 20000 + new System.Random().Next(12000); listener == null; p++)
            {
                try { listener = new TcpListener(IPAddress.Loopback, p); listener.Start(); }
                catch (SocketException) { listener = null; }
            }
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var task = Task.Run(() =>
            {
                var log = new StringBuilder();
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 localhost ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        log.AppendLine(line);
                        string cmd = line.ToUpperInvariant();
                        if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO")) writer.WriteLine("250 localhost");
                        else if (cmd.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 go on");
                            while ((line = reader.ReadLine()) != null && line != ".") log.AppendLine(line);
                            writer.WriteLine("250 queued");
                        }
                        else if (cmd.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
                listener.Stop();
                return log.ToString();
            });
            return (port, task);
        }

        private static EmailDTO Mail(int provider, int port) => new EmailDTO
        {
            EmailProvider = provider,
            EmailProviderSMTPHost = "127.0.0.1",
            EmailProviderSMTPPort = (short)port,
            FromAddress = "shop@example.com",
            ToAddressess = "a@example.com; b@example.com",
            CCAddressess = new List<string> { "c@example.com" },
            Subject = "Invoice 12",
            EmailBody = "Please find the invoice.",
            InReplyTo = "<1@example.com>",
        };

        [Fact]
        public void GmailSenderDeliversToEveryRecipientOverSmtp()
        {
            var (port, dialogue) = StartSmtpStandIn();
            new EmailService().send(Mail(ProjConstants.GMAIL_EMAIL_PROVIDER, port), out string retmsg);
            Assert.Equal("Mail sent successfully.", retmsg);
            Assert.True(dialogue.Wait(10000), "the SMTP stand-in got no message");
            string log = dialogue.Result;
            Assert.Contains("RCPT TO:<a@example.com>", log);
            Assert.Contains("RCPT TO:<b@example.com>", log);
            Assert.Contains("RCPT TO:<c@example.com>", log);
            Assert.Contains("Subject: Invoice 12", log);
            Assert.Contains("In-Reply-To: <1@example.com>", log);
        }

        [Fact]
        public void OutlookSenderReportsAFailedSendInTheMessage()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            new EmailService().send(Mail(ProjConstants.OUTLOOK_EMAIL_PROVIDER, closedPort), out string retmsg);
            Assert.NotEqual("Mail sent successfully.", retmsg);
            Assert.False(string.IsNullOrEmpty(retmsg));
        }
    }
}
