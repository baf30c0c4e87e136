using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Rules below the screens: the e-mail screen's saved configuration and sending, the cloud
    /// sync queue the transport/e-way screens write to, the SGST/UTGST caption of the GST info
    /// screen, the PDF move of the export/e-mail screens and the Google Sheet link of the imports.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class MailSyncAndPrintingTests
    {
        /// <summary>An SMTP server on 127.0.0.1 taking `messages` connections, one dialogue each.</summary>
        internal static (int port, Task<List<string>> dialogues) StartSmtpStandIn(int messages)
        {
            TcpListener listener = null;
            for (int p = 20000 + new System.Random().Next(12000); listener == null; p++)
            {
                try { listener = new TcpListener(IPAddress.Loopback, p); listener.Start(); }
                catch (SocketException) { listener = null; }
            }
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var task = Task.Run(() =>
            {
                var logs = new List<string>();
                for (int i = 0; i < messages; i++)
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
                            if (cmd.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go on");
                                while ((line = reader.ReadLine()) != null && line != ".") log.AppendLine(line);
                                writer.WriteLine("250 queued");
                            }
                            else if (cmd.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                            else writer.WriteLine("250 ok");
                        }
                    }
                    logs.Add(log.ToString());
                }
                listener.Stop();
                return logs;
            });
            return (port, task);
        }

        // The e-mail screen (frmEmail) sends with the configuration saved on the e-mail settings
        // screen; the BCC address gets its own copy and never shows in the recipients' message.
        [Fact]
        public void EmailIsSentWithTheSavedConfiguration_AndBlindCopiesStayHidden()
        {
            var (port, dialogues) = StartSmtpStandIn(2);
            var service = new MailService(new UserPref1Repository(new InMemoryMasterDbContext()));
            string err = "";
            service.saveEmailConfig(new EmailDTO
            {
                emailSendMode = 1, smtpServer = "127.0.0.1", smtpPort = (short)port,
                senderEmail = "shop@example.com", senderUserName = "Shop", emailHeader = "Dear Sir,", rememberCC = true
            }, ref err);
            Assert.Equal("", err);

            EmailDTO config = service.getEmailConfig(out err);
            Assert.True(config.rememberCC);
            config.recipientEmailList = new List<string> { "party@example.com" };
            config.bccAddressList = new List<string> { "boss@example.com" };
            config.subject = "Invoice 12";
            config.emailBody = "Please find the invoice.";
            string sendErr = "";
            service.sendMail(config, ref sendErr);

            Assert.Equal("", sendErr);
            Assert.True(dialogues.Wait(10000), "the SMTP stand-in got no message");
            List<string> logs = dialogues.Result;
            Assert.Contains("RCPT TO:<party@example.com>", logs[0]);
            Assert.Contains("Dear Sir,", logs[0]);
            Assert.DoesNotContain("boss@example.com", logs[0]);
            Assert.Contains("RCPT TO:<boss@example.com>", logs[1]);
            Assert.DoesNotContain("RCPT TO:<party@example.com>", logs[1]);
        }

        [Fact]
        public void EmailWithoutSavedConfigurationOrRecipientIsRefused()
        {
            var service = new MailService(new UserPref1Repository(new InMemoryMasterDbContext()));
            Assert.Null(service.getEmailConfig(out _));

            string err = "";
            service.sendMail(new EmailDTO { subject = "x" }, ref err);
            Assert.Equal("Email configuration is not set up.", err);

            err = "";
            service.sendMail(new EmailDTO { emailSendMode = 1, smtpServer = "127.0.0.1" }, ref err);
            Assert.Equal("No recipient e-mail address is specified.", err);
        }

        // The transport details screen queues its changed data for cloud sync.
        [Fact]
        public void CloudSyncQueuesEachSavedRecordWithItsPayload()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<ICloudSyncRepository>(new CloudSyncRepository(db));
            string err = "";

            Assert.True(CommonFnc.SaveVchMastDataForCloudSync(15, 9, 4711, 2, false, "{\"a\":1}", ref err, 2, "", true));
            Assert.True(CommonFnc.SaveVchMastDataForCloudSync(3, 2, 12, 3, true, "<Master/>", ref err, 2, "", true));

            var rows = new CloudSyncRepository(db).GetAllIncrRecords();
            Assert.Equal(2, rows.Count);
            Assert.Equal("{\"a\":1}", rows[0].updatequerystr);
            Assert.Equal(4711, rows[0].masteridno);
            Assert.Equal("<Master/>", rows[1].updatequerystr);
            Assert.Equal("", err);
        }

        [Fact]
        public void StateTaxCaptionIsUTGSTOnlyForUnionTerritoriesWithoutLegislature()
        {
            string saved = CompanyConfig.state;
            try
            {
                CompanyConfig.state = "Chandigarh";
                Assert.Equal("UTGST", CompSettings.GetStateSGSTCaption());
                CompanyConfig.state = "Delhi";
                Assert.Equal("SGST", CompSettings.GetStateSGSTCaption());
                CompanyConfig.state = null;
                Assert.Equal("SGST", CompSettings.GetStateSGSTCaption());
            }
            finally { CompanyConfig.state = saved; }
        }

        [Fact]
        public void MovedPdfReplacesAnExistingFileOnlyWhenAsked()
        {
            string src = Path.Combine(Path.GetTempPath(), "pb2src" + System.Guid.NewGuid().ToString("N"));
            string dst = Path.Combine(Path.GetTempPath(), "pb2dst" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dst);
            try
            {
                File.WriteAllText(Path.Combine(src, "Inv.pdf"), "new");
                File.WriteAllText(Path.Combine(dst, "Inv.pdf"), "old");

                Assert.False(CommonFnc.movePdf(src, dst, "Inv.pdf", false));
                Assert.Equal("old", File.ReadAllText(Path.Combine(dst, "Inv.pdf")));
                Assert.True(File.Exists(Path.Combine(src, "Inv.pdf")));

                Assert.True(CommonFnc.movePdf(src, dst, "Inv.pdf"));
                Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "Inv.pdf")));
                Assert.False(File.Exists(Path.Combine(src, "Inv.pdf")));
            }
            finally { Directory.Delete(src, true); Directory.Delete(dst, true); }
        }

        [Fact]
        public void GoogleSheetLinkGivesItsSpreadsheetId()
        {
            Assert.Equal("1AbC-d_9", GoogleSheetHelpers.GetSpreadSheetIdFromLink(" https://docs.google.com/spreadsheets/d/1AbC-d_9/edit#gid=0 "));
            Assert.Equal("", GoogleSheetHelpers.GetSpreadSheetIdFromLink("C:\\data\\items.xlsx"));
            int end = 0;
            string err = null;
            Assert.Null(GoogleSheetHelpers.FetchAsMemoryReader("C:\\data\\items.xlsx", 1, ref end, ref err, null));
            Assert.False(string.IsNullOrEmpty(err));
        }
    }
}
