using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Report-driven journal posting (clear balances) and the carry / head-office sync config
    /// rules of their screens (FrmClearAccBal, FrmCarryITCEntriesToBeTagged, frmConfigDataSyncHO).
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class PostingAndHeadOfficeConfigTests
    {
        /// <summary>An interface whose named methods answer through the given functions (args may be set for out/ref).</summary>
        private sealed class Answering<T> : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;
            public Answering(Dictionary<string, Func<object[], object>> answers) : base(typeof(T)) { this.answers = answers; }
            public T Object => (T)GetTransparentProxy();
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (!answers.TryGetValue(call.MethodName, out var f)) throw new NotSupportedException(call.MethodName);
                object[] args = call.Args;
                object result = f(args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
        }

        private sealed class HOStore : IHeadOfficeSyncConfigRepository
        {
            public HoBoSyncConfigDTO Saved;
            public long StoredStamp = 5;
            public bool LoadBranchHOConfig(long branchCode, out HoBoSyncConfigDTO config, out List<MasterSyncGridRow> masters, out List<VoucherSyncGridRow> vouchers, out long stamp)
            { config = Saved; masters = null; vouchers = null; stamp = StoredStamp; return Saved != null; }
            public bool SaveBranchHOConfig(long branchCode, HoBoSyncConfigDTO config, List<MasterSyncGridRow> masters, List<VoucherSyncGridRow> vouchers, long expectedStamp, out long newStamp, out string error)
            {
                newStamp = StoredStamp; error = null;
                if (expectedStamp != StoredStamp) { error = "changed by another user"; return false; }
                Saved = config; newStamp = ++StoredStamp; return true;
            }
            public void TagBranchVchSeriesGrp(long branchCode, long vchSeriesGrpCode) { }
        }

        private static void withRegistered<T>(T impl, Action body) where T : class
        {
            var saved = ServiceRegistry.IsRegistered<T>() ? ServiceRegistry.Resolve<T>() : null;
            ServiceRegistry.Register(impl);
            try { body(); }
            finally { if (saved != null) ServiceRegistry.Register(saved); }
        }

        [Fact]
        public void PendingITCEntriesAreGroupedByAprilToMarchYear()
        {
            var rows = new List<GeneralDTO>
            {
                new GeneralDTO { S1 = "A", Date1 = new DateTime(2024, 3, 31) },
                new GeneralDTO { S1 = "B", Date1 = new DateTime(2024, 4, 1) },
                new GeneralDTO { S1 = "C", Date1 = new DateTime(2025, 1, 15) },
            };
            var byYear = new ITCPendingService().GetITCPendingVchDet4CurYear(rows);
            Assert.Equal(new[] { "A" }, byYear["2023"].ConvertAll(r => r.S1));
            Assert.Equal(new[] { "B", "C" }, byYear["2024"].ConvertAll(r => r.S1));
        }

        [Fact]
        public void HeadOfficeSaveStoresHOAndBOFlagsAndRefusesAStaleStamp()
        {
            var store = new HOStore();
            withRegistered<IHeadOfficeSyncConfigRepository>(store, () =>
            {
                var request = new HeadOfficeConfigSaveRequest
                {
                    BranchCode = "12", Stamp = 5, EnableDataSync = true,
                    AccOpBalHO = true, ItemOpBalBO = true, BankRecoHO = true, BankRecoBO = true,
                };
                var ok = new HeadOfficeConfigService().Save(request);
                Assert.True(ok.Success);
                Assert.True(store.Saved.EnableDataSync);
                Assert.True(store.Saved.AccountOpeningBalance.UpdateInHO);
                Assert.False(store.Saved.AccountOpeningBalance.UpdateInBO);
                Assert.False(store.Saved.ItemOpeningBalance.UpdateInHO);
                Assert.True(store.Saved.ItemOpeningBalance.UpdateInBO);
                Assert.True(store.Saved.BankReconciliation.UpdateInBO);

                var stale = new HeadOfficeConfigService().Save(new HeadOfficeConfigSaveRequest { BranchCode = "12", Stamp = 5 });
                Assert.False(stale.Success);
                Assert.Equal("changed by another user", stale.Error);
            });
        }

        [Fact]
        public void NotRequiredSeriesAreFoundAndSwitchedToManual()
        {
            var types = new Dictionary<long, int> { { 7, (int)enuNumType.NotRequired }, { 8, (int)enuNumType.Automatic } };
            var modified = new List<VoucherNumberingDTO>();
            var numbering = new Answering<IVoucherNumberingRepository>(new Dictionary<string, Func<object[], object>>
            {
                ["GetVchNumberingType"] = a => types[(long)a[0]],
                ["load"] = a => new VoucherNumberingDTO { NumberingType = types[(int)a[0]] },
                ["modify"] = a => { modified.Add((VoucherNumberingDTO)a[0]); return true; },
            });
            withRegistered(numbering.Object, () =>
            {
                var svc = new HeadOfficeConfigService();
                var rows = new List<VoucherSyncGridRow>
                {
                    new VoucherSyncGridRow { SeriesCode = 7 }, new VoucherSyncGridRow { SeriesCode = 8 }, new VoucherSyncGridRow { SeriesCode = 7 },
                };
                List<long> notRequired = svc.GetNotRequiredSeries(rows);
                Assert.Equal(new long[] { 7 }, notRequired);
                string err = null;
                Assert.True(svc.SetSeriesToManual(notRequired, ref err));
                Assert.Single(modified);
                Assert.Equal((int)enuNumType.Manual, modified[0].NumberingType);
            });
        }

        [Fact]
        public void SeriesOfAnotherBranchIsRefused()
        {
            var sync = new Answering<IBranchSyncRepository>(new Dictionary<string, Func<object[], object>>
            {
                ["ListBranches"] = a => (IReadOnlyList<BranchListItemDTO>)new List<BranchListItemDTO>
                    { new BranchListItemDTO { Bid = 1, BranchName = "North" }, new BranchListItemDTO { Bid = 2, BranchName = "South" } },
                ["LoadGroupSeriesCodes"] = a => (long)a[0] == 2 ? new List<long> { 30 } : new List<long> { 10 },
            });
            withRegistered(sync.Object, () =>
            {
                var svc = new HeadOfficeConfigService();
                Assert.Null(svc.ValidateCrossBranch("1", new List<VoucherSyncGridRow> { new VoucherSyncGridRow { SeriesCode = 10, SeriesName = "Main" } }));
                string err = svc.ValidateCrossBranch("1", new List<VoucherSyncGridRow> { new VoucherSyncGridRow { SeriesCode = 30, SeriesName = "S-South" } });
                Assert.Contains("S-South", err);
                Assert.Contains("South", err);
            });
        }
        [Fact]
        public void ClearBalancesPostsOnlyBalancesWithinTheLimit()
        {
            var db = new Tests.Infrastructure.InMemoryMasterDbContext();
            int code = 100;
            foreach (string name in new[] { "Big Party", "Small Party", "Other Party", "Round Off" })
                db.Master1Set.Add(new global::Domain.Entities.Master1Entity { Code = ++code, MasterType = 2, Name = name });
            withRegistered<IMasterServiceRepository>(new global::Infrastructure.Repositories.EF.MasterServiceRepository(db), () =>
            withRegistered<IInvoiceRepository>(new global::Infrastructure.Repositories.EF.InvoiceRepository(db), () =>
            {
                var rows = new List<GeneralDTO>
                {
                    new GeneralDTO { S1 = "Big Party", D1 = 900 },
                    new GeneralDTO { S1 = "Small Party", D1 = -4.5 },
                    new GeneralDTO { S1 = "Other Party", D1 = 3 },
                };
                var header = new GeneralDTO { S1 = "Main", S2 = "Round Off", D5 = 10, Date1 = new DateTime(2025, 3, 31) };
                int count = 0;
                string err = null;
                // The two balances within the limit are cleared by a journal each, the big one is not.
                new ClearAccBalService().createVch(rows, header, new RepOptionsDTO(), ref count, ref err);
                Assert.Null(err);
                Assert.Equal(2, count);
                Assert.Equal(2, System.Linq.Enumerable.Count(db.Tran1Set));
            }));
        }
    }
}
