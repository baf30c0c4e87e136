using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Tests.Infrastructure;
using Xunit;
using Initializer = global::Infrastructure.Initializer.InfrastructureInitializer;

namespace Tests.DataSync
{
    /// <summary>
    /// A branch and its head office, each a company of its own (its repositories registered over its own data
    /// layer while it works), exchanging through the web services stand-in (stubs/WebServices, run in this
    /// process): the branch through its Exchange Data with HO services, the head office through its Receive Data
    /// from BO services and its bulk master sync.
    /// </summary>
    [Collection("ContextFactory")]
    public class HeadOfficeExchangeTests
    {
        internal static readonly Lazy<string> server = new Lazy<string>(startStandIn);
        /// <summary>The stand-in's data folder (its accounts.txt names the cloud-sync logins it accepts).</summary>
        internal static readonly string standInData = Path.Combine(Path.GetTempPath(), "ho-exchange-" + Guid.NewGuid().ToString("N"));
        internal static readonly DateTime day = new DateTime(2025, 6, 10);

        /// <summary>Runs the stand-in's Main on a free port of 127.0.0.1; its address.</summary>
        private static string startStandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Accounting.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            var main = Assembly.LoadFrom(Path.Combine(dir, "stubs", "WebServices", "bin", "Debug", "net48", "WebServices.exe")).EntryPoint;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            new Thread(() => main.Invoke(null, new object[] { new[] { url, standInData } })) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return url; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new InvalidOperationException("The web services stand-in did not start.");
        }

        internal sealed class Side
        {
            public readonly InMemoryMasterDbContext Db = new InMemoryMasterDbContext();
            public CentralServerConfigDTO Cfg;

            public Side(string company, string path, string branchCode)
            {
                Cfg = new CentralServerConfigDTO { WebIIS = server.Value + path, CompanyCode = company, BranchCode = branchCode };
                Db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = MasterConstants.AGRP_MAST, Name = "Sundry Debtors" });
                Db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = MasterConstants.SERIES_MAST, Name = "Main", Option1 = VoucherConstants.SALE });
                Db.SaveChanges();
            }

            /// <summary>This company is the one open: its repositories are registered.</summary>
            public Side Open()
            {
                Initializer.RegisterRepositories(Db);
                return this;
            }
        }

        internal static void applyAtHeadOffice(Side ho, long branch)
        {
            var engine = new HoDataSyncEngine();
            Assert.True(engine.ExchangeWithBranches(ho.Open().Cfg, out string err), err);
            Assert.True(engine.LoadCurrentBranchMaster(branch));
            engine.SyncXmlInHo(engine.LoadSyncBatch(branch), null, CancellationToken.None);
            Assert.False(engine.RejFound, string.Join("\n", engine.ErrorFileLines));
        }

        internal static void sendFromBranch(Side bo)
        {
            string err = "";
            var screen = new DataSyncBOScreenService().BuildScreenData(bo.Open().Cfg);
            Assert.True(screen.Validated, screen.ErrMsg);
            Assert.True(new DataSyncBOTransferService().SendToHO(bo.Cfg, screen, ref err), err);
        }

        [Fact]
        public void AccountAndSaleMadeAtBranch_ReachTheHeadOfficeWhole_AndTheirDeletionFollows()
        {
            var ho = new Side("C33A", "DataSync/HO", null);
            ho.Db.Master1Set.Add(new Master1Entity { Code = 1001, MasterType = MasterConstants.BRANCH_MAST, Name = "Pune" });
            ho.Db.SaveChanges();
            var bo = new Side("C33A", "DataSync", "Pune").Open();   // the branch's data-sync configuration names it
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors",
                Address = new AddressDTO { Address1 = "MG Road", GSTNo = "27AAAAA0000A1Z5" } }, ref err), err);
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Pen", SalePrice = 50 }, ref err), err);
            var sale = new InvoiceDTO { VchType = VoucherConstants.SALE, VchSeriesName = "Main", VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", ShortNar = "Counter sale" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500 });
            long boCode = 0;
            Assert.True(new InvoiceService().createInvoice(sale, ref err, false, 0, ref boCode), err);

            sendFromBranch(bo);
            applyAtHeadOffice(ho, 1001);

            var account = new AccountService().getAccountByName("Ravi Traders");
            Assert.Equal(("Sundry Debtors", "MG Road", "27AAAAA0000A1Z5"), (account.ParentGroup, account.Address.Address1, account.Address.GSTNo));
            var found = ServiceRegistry.Resolve<IInvoiceRepository>().lookupVchByVchNo("S-1", VoucherConstants.SALE, 0, day);
            Assert.NotNull(found);
            var atHo = new InvoiceService().getInvoiceByCode(found.Value.vchCode, VoucherConstants.SALE);
            Assert.Equal(("Ravi Traders", "Main", "Counter sale", 500.0), (atHo.MasterName1, atHo.VchSeriesName, atHo.ShortNar, atHo.NetAmt));
            Assert.Equal(("Pen", 10.0, 50.0), (atHo.ItemEntries.Single().ItemName, atHo.ItemEntries.Single().Qty, atHo.ItemEntries.Single().Price));

            bo.Open();
            Assert.True(new InvoiceService().delete(boCode, VoucherConstants.SALE, ref err), err);
            sendFromBranch(bo);
            applyAtHeadOffice(ho, 1001);
            Assert.Null(ServiceRegistry.Resolve<IInvoiceRepository>().lookupVchByVchNo("S-1", VoucherConstants.SALE, 0, day));
            Assert.Empty(ho.Db.Tran1Set);
        }

        [Fact]
        public void BankEntryClearedAtBranch_BulkSyncQueuesIt_AndTheExchangeBringsItToTheHeadOffice()
        {
            var ho = new Side("C33C", "DataSync/HO", null);
            ho.Db.Master1Set.Add(new Master1Entity { Code = 1001, MasterType = MasterConstants.BRANCH_MAST, Name = "Pune", Alias = "PN" });
            ho.Db.SaveChanges();
            var bo = new Side("C33C", "DataSync", "pn").Open();   // by its alias
            DataSyncBOConfigService.SaveCentralServerConfig(bo.Cfg);   // as the branch's data-sync configuration saves it
            bo.Db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = MasterConstants.ACC_MAST, Name = "HDFC Bank" });
            bo.Db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = MasterConstants.ACC_MAST, Name = "Rent" });
            bo.Db.SaveChanges();
            string err = "";
            var payment = new InvoiceDTO { VchType = VoucherConstants.PAYMENT, VchNo = "P-1", Date = day };
            payment.AccEntries.Add(new AccDetail { AccountName = "Rent", AmountType = VoucherConstants.DEBIT, AmtMainCur = 900 });
            payment.AccEntries.Add(new AccDetail { AccountName = "HDFC Bank", AmountType = VoucherConstants.CREDIT, AmtMainCur = 900 });
            long code = 0;
            Assert.True(new InvoiceService().createInvoice(payment, ref err, false, 0, ref code), err);
            ServiceRegistry.Resolve<IBankRecoExportRepository>().ClearBankEntries(new System.Collections.Generic.List<(long, DateTime)> { (code, day.AddDays(2)) }, 10, out _);

            Assert.Equal(1, new DataSyncBulkBankRecoWriter().ReQueueToHeadOffice(day, day, null).EntriesQueued);
            Assert.Equal(1, new DataSyncBOScreenService().BuildScreenData(bo.Cfg).SendBankReco);
            sendFromBranch(bo);
            Assert.Empty(ServiceRegistry.Resolve<IDataSyncQueueRepository>().ReadRowsToSend(0, false));

            Assert.True(new HoDataSyncEngine().ExchangeWithBranches(ho.Open().Cfg, out err), err);
            var received = ServiceRegistry.Resolve<IDataSyncQueueRepository>().ReadPendingRows(1001)
                .Single(r => r.RecordType == SyncRecordType.BoToHoBankReco);
            Assert.Equal(code, received.I_Objectid);
            Assert.Equal(day.AddDays(2), Newtonsoft.Json.JsonConvert.DeserializeObject<BankRecoSendRowDTO>(received.Payload).BalPaidInDate);
        }

        [Fact]
        public void MasterChangedAtHeadOffice_ReachesTheBranchAndIsApplied()
        {
            var ho = new Side("C33B", "DataSync/HO", null);
            ho.Db.Master1Set.Add(new Master1Entity { Code = 1001, MasterType = MasterConstants.BRANCH_MAST, Name = "Pune" });
            ho.Db.SaveChanges();
            var bo = new Side("C33B", "DataSync", "Pune");
            string err = "";
            foreach (var side in new[] { bo, ho })
            {
                side.Open();
                Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors",
                    Address = new AddressDTO { Address1 = "MG Road" } }, ref err), err);
            }
            var changed = new AccountService().getAccountByName("Ravi Traders");
            changed.Alias = "RT";
            changed.Address.Address1 = "FC Road";
            Assert.True(new AccountService().modifyAccount("Ravi Traders", changed, ref err), err);
            var pushed = new DataSyncBulkMasterWriter().WriteMastersToBranches(
                new System.Collections.Generic.List<BulkMasterSelection> { new BulkMasterSelection { MasterType = MasterConstants.ACC_MAST, Name = "Account" } },
                new System.Collections.Generic.List<int> { 1001 }, null);
            Assert.True(pushed.Success, pushed.ErrMsg);
            Assert.True(new HoDataSyncEngine().ExchangeWithBranches(ho.Cfg, out err), err);
            Assert.Empty(ServiceRegistry.Resolve<IDataSyncQueueRepository>().ReadRowsToSend(1001, true));   // sent, so no longer queued here

            bo.Open();
            var transfer = new DataSyncBOTransferService();
            Assert.True(transfer.ReceiveFromHO(bo.Cfg, ref err), err);
            Assert.Equal(1, transfer.ReceivedCount);
            var atBranch = new AccountService().getAccountByName("Ravi Traders");
            Assert.Equal(("RT", "FC Road"), (atBranch.Alias, atBranch.Address.Address1));
            // Taken from the head office, it is not sent back to it.
            Assert.DoesNotContain(MasterConstants.ACC_MAST, new DataSyncBOScreenService().BuildScreenData(bo.Cfg).MasterSend.Keys);
        }
    }
}
