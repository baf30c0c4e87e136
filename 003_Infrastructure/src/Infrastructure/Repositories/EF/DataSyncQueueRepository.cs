using Controller.DTOs;
using Controller.Interfaces;
using Newtonsoft.Json;
using System.Data.Entity;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
namespace Infrastructure.Repositories.EF
{
	/// <summary>
	/// The DataSync queue (DataSyncStore) as the head office reads and keeps it: entries received
	/// from a branch are RecordType BoToHo, entries the head office sends HoToBo, entries a branch
	/// sent back as rejected BoRejected, deleted entries BoDeleted / HoDeleted. A branch keeps its
	/// entries for the head office as BoToHo... rows too. Branch sync
	/// acknowledgements are Config rows RECTYPE_BO_SYNC_ACK (Code = row id, Value = the JSON of a
	/// BoSyncTimingDTO with its branch).
	/// </summary>
	public class DataSyncQueueRepository : IDataSyncQueueRepository
	{
		/// <summary>
		/// Static readonly fixes only the array references; their elements can still be
		/// overwritten.
		/// </summary>
		private static readonly short[] pendingStatuses = { (short)SyncRecordType.BoToHo, (short)SyncRecordType.BoDeleted, (short)SyncRecordType.BoToHoBankReco, (short)SyncRecordType.BoToHoCancelOrder, (short)SyncRecordType.BoToHoCancelQuotation, (short)SyncRecordType.BoToHoCancelIndent };
		private static readonly short[] completedStatuses = { (short)SyncRecordType.HoRejected };
		/// <summary>
		/// The rows the head office sends its branches.
		/// </summary>
		private static readonly short[] toBranchStatuses = { (short)SyncRecordType.HoToBo, (short)SyncRecordType.HoRejected, (short)SyncRecordType.HoDeleted, (short)SyncRecordType.HoToBoBankReco, (short)SyncRecordType.HoToBoCancelOrder, (short)SyncRecordType.HoToBoCancelQuotation, (short)SyncRecordType.HoToBoCancelIndent };

		public const short RECTYPE_BO_SYNC_ACK = 140;

		/// <summary>
		/// Vouchers saved from the other side's records: Code = the voucher's code here, Value = "branch
		/// code:the voucher's code on the side that sent it" (branch code 0 = the head office).
		/// </summary>
		public const short RECTYPE_SYNCED_VCH_CODE = 176;

		private readonly IMasterDbContext oDbcontext;

		public DataSyncQueueRepository(IMasterDbContext dbContext)
		{
			oDbcontext = dbContext;
		}

		private List<(ConfigEntity Config, DataSyncStore.Row Row)> rows() => DataSyncStore.Rows(oDbcontext);

		private static bool pending(DataSyncStore.Row r) => pendingStatuses.Contains((short)r.Record.RecordType);

		private static SyncRecordDTO recordOf(DataSyncStore.Row r) => r.Record;

		#region One-off settings and counters

		/// <summary>
		/// The first branch with entries waiting to be received; 0 when none waits.
		/// </summary>
		public long GetBranchCodeIfSyncRequired()
			=> rows().Where(r => pending(r.Row) && r.Row.BranchCode > 0).Select(r => r.Row.BranchCode).FirstOrDefault();

		/// <summary>
		/// Every branch that has entries in the queue, in code order.
		/// </summary>
		public IReadOnlyList<long> GetBranchCodeColFromServer()
			=> rows().Where(r => r.Row.BranchCode > 0).Select(r => r.Row.BranchCode).Distinct().OrderBy(b => b).ToList();

		#endregion

		#region BO data compilation

		public IReadOnlyList<SyncRecordDTO> ReadPendingRows(long branchCode)
			=> rows().Where(r => r.Row.BranchCode == branchCode && pending(r.Row)).Select(r => recordOf(r.Row)).ToList();

		/// <summary>
		/// The voucher series masters of the branch.
		/// </summary>
		public IReadOnlyList<BoSeriesRowDTO> ReadBoVoucherSeries(long branchCode)
		{
			short seriesType = Controller.Constants.MasterConstants.SERIES_MAST;
			int branch = (int)branchCode;
			return oDbcontext.Master1Set.Where(m => m.MasterType == seriesType && m.BranchCode == branch).OrderBy(m => m.Code).ToList()
				.Select(m => new BoSeriesRowDTO { Number = m.Code, Description = m.Name, SiteID = branchCode }).ToList();
		}

		/// <summary>
		/// The branch's received entries to save; processedCount gets those that are deletions.
		/// </summary>
		public long GetXmlCountFromHo(long branchCode, out long processedCount)
		{
			var received = rows().Where(r => r.Row.BranchCode == branchCode && pending(r.Row)).ToList();
			processedCount = received.Count(r => r.Row.Record.ActionType == SyncAction.Delete);
			return received.Count - processedCount;
		}

		public long GetXmlCountInHoRejectedByBo(long branchCode)
			=> rows().Count(r => r.Row.BranchCode == branchCode && r.Row.Record.RecordType == SyncRecordType.BoRejected);

		/// <summary>
		/// The branch's entries it rejected, to be resent as recordType or deleted.
		/// </summary>
		public IReadOnlyList<SyncRecordDTO> GetRejectedDataSyncColByBo(SyncRecordType recordType, long branchCode)
			=> rows().Where(r => r.Row.BranchCode == branchCode && r.Row.Record.RecordType == SyncRecordType.BoRejected)
				.Select(r => recordOf(r.Row)).ToList();

		/// <summary>
		/// The branch's rejected entries become recordType again (resent), their error cleared.
		/// </summary>
		public void UpdateRecTypeInHoOfRejectedEntries(SyncRecordType recordType, long branchCode)
		{
			foreach (var r in rows().Where(r => r.Row.BranchCode == branchCode && r.Row.Record.RecordType == SyncRecordType.BoRejected))
			{
				r.Row.Record.RecordType = recordType;
				r.Row.ErrorMessage = null;
				DataSyncStore.Save(r.Config, r.Row);
			}
			oDbcontext.SaveChanges();
		}

		public void DeleteRejectedDataSyncRow(long syncCode) => DeleteSyncRecordFromDataSync(syncCode);

		/// <summary>
		/// Removes the entry the record was read from (its sync no. in I_SeqOrder).
		/// </summary>
		public void DeleteSyncedDataFromDataSync(SyncRecordDTO record)
		{
			if (record == null) return;
			DeleteSyncRecordFromDataSync(record.I_SeqOrder);
		}

		/// <summary>
		/// Keeps the save error with the entry, which then counts as rejected by the head office.
		/// </summary>
		public void UpdateDataSyncForSaveError(string errorMessage, SyncRecordDTO record)
		{
			if (record == null) return;
			var found = rows().FirstOrDefault(r => r.Row.SyncNo == record.I_SeqOrder);
			if (found.Row == null) return;
			found.Row.ErrorMessage = errorMessage;
			found.Row.Record.RecordType = SyncRecordType.HoRejected;
			DataSyncStore.Save(found.Config, found.Row);
			oDbcontext.SaveChanges();
		}

		/// <summary>
		/// Removes the bank reconciliation entries (voucher type BANK_RECO_ENTRIES) of the record type.
		/// </summary>
		public void DeleteBankRecoEntriesFromDataSync(SyncRecordType recordType)
		{
			DataSyncStore.Remove(oDbcontext, rows().Where(r => r.Row.Record.RecordType == recordType && r.Row.Record.Kind == SyncEntityKind.Voucher
				&& r.Row.Record.VmType == Controller.Constants.VoucherConstants.BANK_RECO_ENTRIES));
			oDbcontext.SaveChanges();
		}

		public Dictionary<int, string> GetMasterCodeNameMap(short masterType)
			=> oDbcontext.Master1Set.Where(m => m.MasterType == masterType).ToList().ToDictionary(m => m.Code, m => m.Name);

		public void InsertHoToBoMasterRow(int masterCode, short masterType, string name, string data, DataSyncApprovalDTO approval, DateTime syncDate, string xmlData)
		{
			DataSyncStore.Add(oDbcontext, new DataSyncStore.Row
			{
				SyncDate = syncDate, XmlData = xmlData, Approval = approval,
				Record = new SyncRecordDTO
				{
					RecordType = SyncRecordType.HoToBo, Kind = SyncEntityKind.Master, I_Objectid = masterCode, VmType = masterType,
					MasterName = name, Payload = data, CreatedAt = syncDate, Date = syncDate
				}
			});
			oDbcontext.SaveChanges();
		}

		public void InsertHoToBoVoucherRow(int vchCode, int recordType, string vchNo, long branchCode, string data, DateTime? vchDate, string xmlData, DataSyncApprovalDTO approval, DateTime syncDate, string source)
		{
			DataSyncStore.Add(oDbcontext, new DataSyncStore.Row
			{
				BranchCode = branchCode, SyncDate = syncDate, XmlData = xmlData, Approval = approval, Source = source,
				Record = new SyncRecordDTO
				{
					RecordType = (SyncRecordType)recordType, Kind = SyncEntityKind.Voucher, I_Objectid = vchCode,
					VchNo = vchNo, Payload = data, CreatedAt = syncDate, Date = vchDate ?? DateTime.MinValue
				}
			});
			oDbcontext.SaveChanges();
		}

		/// <summary>
		/// A received entry that names no branch (BranchCode 0) cannot be saved to any branch.
		/// </summary>
		public bool IfDataSyncImproperEntryExist() => rows().Any(r => pending(r.Row) && r.Row.BranchCode == 0);

		#endregion

		#region HO-side compile-and-flush

		public IReadOnlyList<SyncRecordDTO> GetDataSyncDetail(long branchCode, SyncEntityKind entityKind, int code, SyncRecordType recordType)
			=> rows().Where(r => r.Row.BranchCode == branchCode && r.Row.Record.Kind == entityKind && r.Row.Record.I_Objectid == code
				&& r.Row.Record.RecordType == recordType).Select(r => recordOf(r.Row)).ToList();

		public void DeleteSyncRecordFromDataSync(long syncNo)
		{
			DataSyncStore.Remove(oDbcontext, rows().Where(r => r.Row.SyncNo == syncNo));
			oDbcontext.SaveChanges();
		}

		/// <summary>
		/// Removes the other entries of the same object and record type, keeping entry syncNo.
		/// </summary>
		public void DeleteSyncObjectsByRecType(SyncEntityKind entityKind, int code, SyncRecordType recordType, long syncNo)
		{
			DataSyncStore.Remove(oDbcontext, rows().Where(r => r.Row.Record.Kind == entityKind && r.Row.Record.I_Objectid == code
				&& r.Row.Record.RecordType == recordType && r.Row.SyncNo != syncNo));
			oDbcontext.SaveChanges();
		}

		private class AckRow
		{
			public long BranchCode;
			public BoSyncTimingDTO Timing;
		}

		private List<(ConfigEntity Config, AckRow Ack)> acks()
			=> oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BO_SYNC_ACK).OrderBy(c => c.Code).ToList()
				.Select(c => (c, JsonConvert.DeserializeObject<AckRow>(c.Value ?? "{}"))).Where(a => a.Item2?.Timing != null).ToList();

		/// <summary>
		/// The acknowledged syncs dated fromDate..toDate, of one branch when branchCode is given.
		/// </summary>
		public IReadOnlyList<BoSyncTimingDTO> GetBoSyncTimingDetails(DateTime fromDate, DateTime toDate, long? branchCode)
			=> acks().Where(a => a.Ack.Timing.SyncDateTime >= fromDate && a.Ack.Timing.SyncDateTime <= toDate
				&& (!branchCode.HasValue || a.Ack.BranchCode == branchCode.Value))
				.Select(a => { a.Ack.Timing.RowId = a.Config.Code; return a.Ack.Timing; }).ToList();

		/// <summary>
		/// Drops the acknowledgements older than cutoff, of one branch when branchCode is given.
		/// </summary>
		public void PurgeBoSyncAcks(DateTime cutoff, long? branchCode)
		{
			foreach (var a in acks().Where(a => a.Ack.Timing.SyncDateTime < cutoff && (!branchCode.HasValue || a.Ack.BranchCode == branchCode.Value)))
				oDbcontext.ConfigSet.Remove(a.Config);
			oDbcontext.SaveChanges();
		}

		#endregion

		#region Exchange through the data-sync service

		public IReadOnlyList<SyncRecordDTO> ReadRowsToSend(long branchCode, bool toBranch)
			=> rows().Where(r => toBranch
					? toBranchStatuses.Contains((short)r.Row.Record.RecordType) && (r.Row.BranchCode == branchCode || (r.Row.BranchCode == 0 && r.Row.Record.Kind == SyncEntityKind.Master))
					: pending(r.Row))
				.Select(r =>
				{
					if (!string.IsNullOrEmpty(r.Row.ErrorMessage)) r.Row.Record.I_Narration = r.Row.ErrorMessage;
					return recordOf(r.Row);
				}).ToList();

		/// <summary>
		/// A refusal's reason (I_Narration) is kept as the row's error.
		/// </summary>
		public void InsertReceivedRow(long branchCode, SyncRecordDTO record)
		{
			if (record == null) return;
			DataSyncStore.Add(oDbcontext, new DataSyncStore.Row { BranchCode = branchCode, SyncDate = DateTime.Now, ErrorMessage = record.I_Narration, Record = record });
			oDbcontext.SaveChanges();
		}

		public long GetSyncedVchCode(long branchCode, long remoteVchCode)
		{
			string key = branchCode + ":" + remoteVchCode;
			return oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SYNCED_VCH_CODE && c.Value == key).Select(c => (int?)c.Code).FirstOrDefault() ?? 0;
		}

		public void SetSyncedVchCode(long branchCode, long remoteVchCode, long vchCode)
		{
			string key = branchCode + ":" + remoteVchCode;
			int code = (int)vchCode;
			foreach (var c in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_SYNCED_VCH_CODE && (c.Value == key || c.Code == code)).ToList())
				oDbcontext.ConfigSet.Remove(c);
			if (code > 0) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_SYNCED_VCH_CODE, Code = code, Value = key });
			oDbcontext.SaveChanges();
		}

		#endregion
	}
}
