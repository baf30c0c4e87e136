// The service's three jobs, run end to end through ServiceFixture (prosody, config API, the service under
// mono-service): vouchers written to DataSender.txt go out over XMPP, messages to a company user reach the
// engine, and a message the engine cannot take waits in DataReceiver.txt and is retried.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Sharp.Xmpp;
using Xunit;

namespace Tests.Service
{
    [Collection("Service")]
    public class ServiceTests
    {
        readonly ServiceFixture fx;
        public ServiceTests(ServiceFixture fx) { this.fx = fx; }

        string Sender => Path.Combine(fx.SameSeries, "DataSender.txt");
        string Receiver => Path.Combine(fx.SameSeries, "DataReceiver.txt");

        [Fact]
        public void DataSenderLineArrivesAtMappUser_UnsentLinesStay_BadLinesGo()
        {
            var received = new ConcurrentQueue<string>();
            using (var mapp = fx.ConnectMappUser())
            {
                mapp.Message += (s, e) => received.Enqueue(e.Jid.Node + ":" + e.Message.Body);

                File.AppendAllText(Sender,
                    "Sale|CO-SEND|V-17|100.00\n" +    // user names are matched in lower case
                    "Sale|nobody|V-18|5.00\n" +       // no such connected user: kept for the next run
                    "broken line\n");                 // fewer than 3 fields: dropped

                fx.WaitFor(() => received.Contains("co-send:Sale|CO-SEND|V-17|100.00"), 20, "the voucher at mapp-user");
                fx.WaitFor(() => ServiceFixture.ReadShared(Sender).Trim() == "Sale|nobody|V-18|5.00", 20,
                    "DataSender.txt to keep only the unsent line");
            }
            Assert.Contains("Failed to send nobody: XMPP user not connected: nobody", fx.Log());
            File.WriteAllText(Sender, "");
        }

        [Fact]
        public void CompanyUsersSignInOverAnEncryptedStream()
        {
            // prosody logs "<date> <session>\tinfo\tStream encrypted (...)" for each session that took STARTTLS.
            string[] log = ServiceFixture.ReadShared(Path.Combine(fx.Root, "prosody", "prosody.log")).Split('\n');
            string Session(string line) => line.Split('\t')[0].Split(' ').Last();
            var encrypted = log.Where(l => l.Contains("\tStream encrypted")).Select(Session).ToList();
            var signIns = log.Where(l => l.Contains("\tAuthenticated as co-")).Select(Session).ToList();
            Assert.NotEmpty(signIns);
            Assert.All(signIns, s => Assert.Contains(s, encrypted));
        }

        [Fact]
        public void MessageToCompanyUserReachesEngineWithItsBody()
        {
            using (var mapp = fx.ConnectMappUser())
                mapp.SendMessage((Jid)("co-recv@" + ServiceFixture.Host), "VCH-42");

            fx.WaitFor(() => ServiceFixture.ReadShared(fx.EngineFile).Contains("0002|2026|1|VCH-42"), 20,
                "the engine to receive VCH-42 for company 0002");
        }

        [Fact]
        public void FailedMessageIsKeptInDataReceiverAndRetriedUntilTheEngineTakesIt()
        {
            using (var mapp = fx.ConnectMappUser())
                mapp.SendMessage((Jid)("co-fail@" + ServiceFixture.Host), "VCH-77");

            // The company's data folder is missing, so opening it fails and the message waits in DataReceiver.txt.
            fx.WaitFor(() => ServiceFixture.ReadShared(Receiver).Contains("co-fail,VCH-77"), 20, "VCH-77 in DataReceiver.txt");
            fx.WaitFor(() => fx.Log().Contains("Processing failed for co-fail, will retry later."), 20, "a failed retry");
            Assert.DoesNotContain("VCH-77", ServiceFixture.ReadShared(fx.EngineFile));

            Directory.CreateDirectory(fx.MissingData);
            fx.WaitFor(() => ServiceFixture.ReadShared(fx.EngineFile).Contains("0003|2026|1|VCH-77"), 30,
                "the retry to reach the engine");
            fx.WaitFor(() => !ServiceFixture.ReadShared(Receiver).Contains("VCH-77"), 10, "DataReceiver.txt to drop VCH-77");
        }

        [Fact]
        public void LineAfterAFailingLineInDataReceiverStillReachesTheEngine()
        {
            // nobody has no company, so its line fails on every try; the line after it must not wait behind it.
            File.AppendAllText(Receiver, "nobody,VCH-91\nco-recv,VCH-92\n");

            fx.WaitFor(() => ServiceFixture.ReadShared(fx.EngineFile).Contains("0002|2026|1|VCH-92"), 30,
                "VCH-92 to reach the engine past the failing line");
            fx.WaitFor(() => ServiceFixture.ReadShared(Receiver).Trim() == "nobody,VCH-91", 20,
                "DataReceiver.txt to keep only the failing line");
            Assert.Contains("No DB info found for user nobody", fx.Log());
            File.WriteAllText(Receiver, "");
        }
    }
}
