using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Domain.Entities;
using Domain.Enums;
using global::Controller.DTOs;
using global::Controller.Interfaces;
using global::Controller.Registry;
using global::Controller.Services;
using Infrastructure.Repositories.EF;
using Infrastructure.Repositories.EF.Helpers;
using Tests.Infrastructure;
using Xunit;

namespace Tests.DataSync
{
    /// <summary>
    /// The branch office's data sync with its head office, through a head-office stand-in (HttpListener on
    /// 127.0.0.1 started here) that the branch's central server setting points at.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class DataSyncTests
    {
        // Head-office stand-in: answers each request by its service code; keeps what was posted.
        private sealed class HeadOffice : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public readonly ConcurrentQueue<string> Posted = new ConcurrentQueue<string>();
            public readonly CentralServerConfigDTO Cfg;

            public HeadOffice(Func<string, string> reply)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Cfg = new CentralServerConfigDTO { CentralSvrIP = "127.0.0.1:" + port, CompanyCode = "C1", BranchCode = "7", SvrUserName = "bo" };
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx;
                        try { ctx = await listener.GetContextAsync(); } catch { return; }
                        string sent;
                        using (var r = new StreamReader(ctx.Request.InputStream)) sent = r.ReadToEnd();
                        Posted.Enqueue(sent);
                        byte[] body = Encoding.UTF8.GetBytes(reply(sent));
                        ctx.Response.ContentType = "application/json";
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose() { try { listener.Close(); } catch { } }
        }

        private static InMemoryMasterDbContext branchDb()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 101, MasterType = 2, Name = "Party A" });
            db.Master1Set.Add(new Master1Entity { Code = 102, MasterType = 2, Name = "Party B" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 9, VchType = 9, VchNo = "S-1", Date = new DateTime(2026, 4, 5) });
            global::Infrastructure.Initializer.InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        private static string sc(string sent) => sent.Contains("\"SC\":3") ? "3" : sent.Contains("\"SC\":4") ? "4" : sent.Contains("\"SC\":5") ? "5" : sent.Contains("\"SC\":6") ? "6" : "?";

        [Fact]
        public void SendReceive_SendsPendingData_MarksItSynced_QueuesAndAcknowledgesWhatHOHolds()
        {
            var db = branchDb();
            using (var ho = new HeadOffice(sent =>
            {
                switch (sc(sent))
                {
                    case "3": return "{\"Ok\":true,\"MasterCounts\":{\"2\":1},\"VoucherCounts\":{}}";
                    case "5": return "{\"Ok\":true,\"Records\":[{\"RecordType\":3,\"I_LedgerType\":1,\"I_Objectid\":50,\"I_Type\":2,\"I_Name\":\"HO Party\",\"I_GuidNo\":\"g1\"}]}";
                    default: return "{\"Ok\":true}";
                }
            }))
            {
                var screen = new DataSyncBOScreenService().BuildScreenData(ho.Cfg);
                Assert.True(screen.Validated);
                Assert.Equal(2, screen.MasterSend[2]);
                Assert.Equal(1, screen.VoucherSend[9].Count);
                Assert.Equal(1, screen.MasterReceive[2]);
                Assert.True(screen.HasDataToSend && screen.HasDataToReceive);

                string err = null;
                var log = new StringBuilder();
                var transfer = new DataSyncBOTransferService();
                Assert.True(transfer.SendReceive(ho.Cfg, screen, ref err, s => log.AppendLine(s)));

                var posted = ho.Posted.ToList();
                Assert.Contains(posted, p => sc(p) == "4" && p.Contains("Party B") && p.Contains("\"BranchCode\":\"7\""));
                Assert.Contains(posted, p => sc(p) == "4" && p.Contains("S-1") && p.Contains("\"Payload\":\"{"));
                Assert.Contains(posted, p => sc(p) == "6" && p.Contains("g1"));
                Assert.Equal(3, transfer.SentCount);
                Assert.Empty(ServiceRegistry.Resolve<IDataSyncBOCountRepository>().GetSendMasterCandidateTypes());
                var queued = DataSyncStore.Rows(db).Single().Row.Record;
                Assert.Equal(SyncRecordType.HoToBo, queued.RecordType);
                Assert.Equal("HO Party", queued.MasterName);
                Assert.Contains("received from Head Office: 1", log.ToString());
            }
        }

        [Fact]
        public void Send_HeadOfficeRefuses_GivesItsReason_AndMarksNothingSynced()
        {
            branchDb();
            using (var ho = new HeadOffice(sent => sc(sent) == "3" ? "{\"Ok\":true}" : "{\"Ok\":false,\"Message\":\"Branch not registered\"}"))
            {
                var screen = new DataSyncBOScreenService().BuildScreenData(ho.Cfg);
                string err = null;
                Assert.False(new DataSyncBOTransferService().SendToHO(ho.Cfg, screen, ref err));
                Assert.Equal("Branch not registered", err);
                Assert.Equal(new short[] { 2 }, ServiceRegistry.Resolve<IDataSyncBOCountRepository>().GetSendMasterCandidateTypes().ToArray());

                // No answer at all (the server is gone): the screen says so and is not validated.
                ho.Dispose();
                var offline = new DataSyncBOScreenService().BuildScreenData(ho.Cfg);
                Assert.False(offline.Validated);
                Assert.False(string.IsNullOrEmpty(offline.ErrMsg));
            }
        }

        [Fact]
        public void ConfigMatch_ComparesByName_ReportsSettingsTheBranchDoesNotHoldAsNotComparable()
        {
            using (var ho = new HeadOffice(sent => sent.Contains("\"SC\":2")
                ? "{\"Ok\":true,\"Config\":{\"BranchRefId\":5,\"AllowLinkWithHO\":true,\"ShowKOTOption\":true}}" : "{\"Ok\":false,\"Message\":\"no\"}"))
            {
                var engine = new DataSyncBOEngine();
                var res = DataSyncConfigMatchService.ComputeAllSensitive(engine, ho.Cfg, out var remote, out string msg);
                Assert.NotNull(res);
                Assert.Equal(5, remote.BranchRefId);
                // None of the HO settings has a CompSettings member of its name: nothing is compared, nothing
                // blocks, and the sensitive ones are named as not comparable.
                Assert.True(res.Matched);
                Assert.False(res.HasManualMsg);
                Assert.Contains("BranchRefId", res.ManualMsg);
                Assert.Contains("AllowLinkWithHO", res.ManualMsg);
                Assert.DoesNotContain("ShowKOTOption", res.ManualMsg);
                Assert.Contains("ShowKOTOption", DataSyncConfigMatchService.NotComparable(false));
                Assert.Empty(DataSyncConfigMatchService.CheckNonSensitive(remote));
                Assert.True(DataSyncConfigMatchService.CheckMostSensitive(remote, out _, out _));
                Assert.False(DataSyncConfigMatchService.CheckMostSensitive(null, out string nullMsg, out _));
                Assert.False(string.IsNullOrEmpty(nullMsg));
            }
            // Head office unreachable: no comparison result, the reason instead.
            var gone = new CentralServerConfigDTO { CentralSvrIP = "127.0.0.1:1" };
            Assert.Null(DataSyncConfigMatchService.ComputeAllSensitive(new DataSyncBOEngine(), gone, out _, out string why));
            Assert.False(string.IsNullOrEmpty(why));
        }

        [Fact]
        public void HeadOffice_AppliesQueuedBranchRecords_DropsAppliedOnes_MarksRefusedOnesRejected()
        {
            var db = branchDb();
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var q = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            DataSyncStore.Add(db, new DataSyncStore.Row { BranchCode = 7, Record = new SyncRecordDTO { RecordType = SyncRecordType.BoToHo, Kind = SyncEntityKind.Voucher, I_Objectid = 77, VchNo = "B-7" } });
            DataSyncStore.Add(db, new DataSyncStore.Row { BranchCode = 7, Record = new SyncRecordDTO { RecordType = SyncRecordType.BoToHo, Kind = SyncEntityKind.Master, VmType = 2, MasterName = "Party A" } });
            db.SaveChanges();

            var engine = new HoDataSyncEngine();
            Assert.False(engine.LoadCurrentBranchMaster(8));
            Assert.True(engine.LoadCurrentBranchMaster(7));
            var batch = engine.LoadSyncBatch(7);
            Assert.Equal(SyncEntityKind.Master, batch.Records.First().Kind);   // masters before vouchers
            engine.SyncXmlInHo(batch, null, CancellationToken.None);

            Assert.True(engine.RejFound);
            Assert.Contains("B-7", engine.ErrorFileLines.Single());
            var left = DataSyncStore.Rows(db).Select(r => r.Row.Record).ToList();
            Assert.Equal(77, left.Single().I_Objectid);                        // the applied master left the queue
            Assert.Empty(q.ReadPendingRows(7));                                 // the refused voucher carries its save error
        }

        [Fact]
        public void BulkSend_StopsOnTheFirstChosenSeriesHoldingAnUnnumberedVoucher()
        {
            var db = branchDb();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 20, VchType = 9, VchNo = "", VchSeriesCode = 4 });
            db.SaveChanges();
            var svc = new BulkUpdationToHOService();
            var sel = new System.Collections.Generic.List<(int, System.Collections.Generic.IList<long>)> { (2, new long[] { 3 }), (9, new long[] { 5, 4 }) };
            Assert.Equal((9, 4L), svc.FirstUnnumbered(sel));
            Assert.Null(svc.FirstUnnumbered(sel.Take(1).ToList()));
        }
    }
}
