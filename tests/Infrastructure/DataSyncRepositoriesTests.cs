using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Domain.Enums;
using global::Controller.DTOs;
using Infrastructure.Repositories.EF;
using Infrastructure.Repositories.EF.Helpers;
using Xunit;

namespace Tests.Infrastructure
{
    public class DataSyncRepositoriesTests
    {
        private static void queue(InMemoryMasterDbContext db, long branch, SyncRecordType type, SyncAction action, int code)
            => DataSyncStore.Add(db, new DataSyncStore.Row
            {
                BranchCode = branch,
                Record = new SyncRecordDTO { RecordType = type, Kind = SyncEntityKind.Voucher, I_Objectid = code, ActionType = action }
            });

        [Fact]
        public void Queue_CountsReceivedEntries_SaveErrorTakesThemOut()
        {
            var db = new InMemoryMasterDbContext();
            queue(db, 7, SyncRecordType.BoToHo, SyncAction.Add, 1);
            queue(db, 7, SyncRecordType.BoToHo, SyncAction.Delete, 2);
            queue(db, 7, SyncRecordType.HoToBo, SyncAction.Add, 3);
            queue(db, 9, SyncRecordType.BoRejected, SyncAction.Add, 4);
            var repo = new DataSyncQueueRepository(db);

            Assert.Equal(7, repo.GetBranchCodeIfSyncRequired());
            Assert.Equal(new long[] { 7, 9 }, repo.GetBranchCodeColFromServer().ToArray());
            Assert.Equal(1, repo.GetXmlCountFromHo(7, out long deleted));
            Assert.Equal(1, deleted);
            Assert.False(repo.IfDataSyncImproperEntryExist());

            var first = repo.ReadPendingRows(7).First();
            repo.UpdateDataSyncForSaveError("no party", first);
            Assert.Single(repo.ReadPendingRows(7));
            repo.DeleteSyncedDataFromDataSync(repo.ReadPendingRows(7).Single());
            Assert.Equal(0, repo.GetBranchCodeIfSyncRequired());

            Assert.Equal(1, repo.GetXmlCountInHoRejectedByBo(9));
            repo.UpdateRecTypeInHoOfRejectedEntries(SyncRecordType.RecdFromBm, 9);
            Assert.Equal(0, repo.GetXmlCountInHoRejectedByBo(9));
            Assert.Equal(9, repo.GetBranchCodeIfSyncRequired());

            queue(db, 0, SyncRecordType.BoToHo, SyncAction.Add, 5);
            Assert.True(repo.IfDataSyncImproperEntryExist());
        }

        [Fact]
        public void BranchOffice_RestrictMarksAllSynced_ReArmUnmarksSeriesInDates()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchSeriesCode = 3, Date = new DateTime(2025, 4, 2) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchSeriesCode = 3, Date = new DateTime(2025, 5, 2) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchSeriesCode = 4, Date = new DateTime(2025, 4, 2) });
            var repo = new DataSyncBORepository(db);

            repo.UpdateSyncStatusOfAllObjectsInBO(true);
            Assert.True(repo.IsVoucherSynced(2));
            Assert.Equal(1, repo.ReArmVouchersForHoSend(3, new List<long>(), new DateTime(2025, 4, 1), new DateTime(2025, 4, 30)));
            Assert.False(repo.IsVoucherSynced(1));
            Assert.True(repo.IsVoucherSynced(2));
            Assert.True(repo.IsVoucherSynced(3));
            repo.UpdateSyncStatusOfAllObjectsInBO(false);
            Assert.False(repo.IsVoucherSynced(3));

            repo.SaveCentralServerConfig(new CentralServerConfigDTO { CentralSvrIP = "127.0.0.1", SyncTimer = 15 });
            Assert.Equal(15, repo.LoadCentralServerConfig().SyncTimer);
        }

        [Fact]
        public void BranchOfficeSend_UnsyncedOnly_MarkAndReArmByType()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 2, Name = "A" });
            db.Master1Set.Add(new Master1Entity { Code = 2, MasterType = 2, Name = "B" });
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 6, Name = "Pen" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 7, VchType = 9, VchNo = "S7", Date = new DateTime(2025, 4, 2), MasterCode1 = 1 });
            var repo = new DataSyncBOCountRepository(db);

            repo.MarkMastersSynced(new long[] { 1, 3 });
            Assert.Equal(new short[] { 2 }, repo.GetSendMasterCandidateTypes().ToArray());
            Assert.Equal(new long[] { 2 }, repo.GetSendMasterCodes(2).ToArray());
            Assert.Equal("A", repo.GetSendVoucherCandidates(0).Single().PartyName);
            repo.MarkVouchersSynced(new long[] { 7 });
            Assert.Empty(repo.GetSendVoucherCandidates(0));
            Assert.Null(repo.GetMaxUnsyncedVchDate());
            Assert.Equal(1, repo.ReArmMastersByType(0, 2));
            Assert.Equal(new long[] { 1, 2 }, repo.GetSendMasterCodes(2).ToArray());
            Assert.True(new DataSyncBORepository(db).IsVoucherSynced(7));
            repo.MarkMastersSynced(new long[] { 1, 2, 3 });
            repo.ReArmMasterSync(0, "3, 1");
            Assert.Equal(new long[] { 1 }, repo.GetSendMasterCodes(2).ToArray());
        }

        [Fact]
        public void HeadOfficeBranchConfig_StampRefusesStaleSave_SeriesGroupTagReadBack()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new HeadOfficeSyncConfigRepository(db);
            Assert.False(repo.LoadBranchHOConfig(4, out var cfg, out var masters, out var vouchers, out long stamp));
            Assert.Equal(0, stamp);
            Assert.True(repo.SaveBranchHOConfig(4, new HoBoSyncConfigDTO(), new List<MasterSyncGridRow>(), new List<VoucherSyncGridRow>(), 0, out long s1, out string err));
            Assert.Equal(1, s1);
            Assert.False(repo.SaveBranchHOConfig(4, new HoBoSyncConfigDTO(), null, null, 0, out long s2, out err));
            Assert.Equal(1, s2);
            Assert.True(repo.LoadBranchHOConfig(4, out cfg, out masters, out vouchers, out stamp));
            Assert.Equal(1, stamp);

            repo.TagBranchVchSeriesGrp(4, 51);
            Assert.Equal(51, new MasterServiceRepository(db).getVchSeriesGrpCodeForBranch(4));
        }
    }
}
