using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Enums;

namespace Controller.Interfaces;

/// <summary>
/// This data-access interface exposes the services invoked by DataSyncController.
/// </summary>
public interface IDataSyncQueueRepository
{
	// ===========================================================
	// One-off settings and counters
	// ===========================================================

	/// <summary>
	/// Returns BranchCode from the database if the current system is eligible for data synchronisation.
	/// Returns 0 when the current system is not eligible for synchronisation.
	/// </summary>
	long GetBranchCodeIfSyncRequired();

	/// <summary>
	/// Returns the branch codes of the current system from the central server.
	/// </summary>
	IReadOnlyList<long> GetBranchCodeColFromServer();

	// ===========================================================
	// BO data compilation
	// ===========================================================

	/// <summary>
	/// Returns the pending data-sync rows for the given branch.
	/// </summary>
	IReadOnlyList<SyncRecordDTO> ReadPendingRows(long branchCode);

	/// <summary>
	/// Returns the voucher series rows of the given branch office.
	/// </summary>
	IReadOnlyList<BoSeriesRowDTO> ReadBoVoucherSeries(long branchCode);

	/// <summary>
	/// Returns the count of XML rows present in the HO DataSync for this BO.
	/// </summary>
	long GetXmlCountFromHo(long branchCode, out long processedCount);

	/// <summary>
	/// Returns the count of data sync rows rejected by HO for the given BO.
	/// </summary>
	long GetXmlCountInHoRejectedByBo(long branchCode);

	/// <summary>
	/// Returns the rows rejected at HO for the given BO and record type.
	/// </summary>
	IReadOnlyList<SyncRecordDTO> GetRejectedDataSyncColByBo(SyncRecordType recordType, long branchCode);

	/// <summary>
	/// Updates the record type of the rejected rows in the HO DataSync for the given BO.
	/// </summary>
	void UpdateRecTypeInHoOfRejectedEntries(SyncRecordType recordType, long branchCode);

	/// <summary>
	/// Deletes a rejected row from the HO DataSync table.
	/// </summary>
	void DeleteRejectedDataSyncRow(long syncCode);

	/// <summary>
	/// Deletes the given synced record from the DataSync table.
	/// </summary>
	void DeleteSyncedDataFromDataSync(SyncRecordDTO record);

	/// <summary>
	/// Records a save error against the given DataSync row.
	/// </summary>
	void UpdateDataSyncForSaveError(string errorMessage, SyncRecordDTO record);

	/// <summary>
	/// Deletes rows for the given record type from the DataSync table without
	/// touching any other record types.
	/// </summary>
	void DeleteBankRecoEntriesFromDataSync(SyncRecordType recordType);

	/// <summary>
	/// Returns a dictionary keyed by master code with the master's name.
	/// </summary>
	Dictionary<int, string> GetMasterCodeNameMap(short masterType);

	/// <summary>
	/// Queues a MASTER row into HO's "DataSync" table.
	/// </summary>
	void InsertHoToBoMasterRow(int masterCode, short masterType, string name, string data, DataSyncApprovalDTO approval, DateTime syncDate, string xmlData);

	/// <summary>
	/// Queues a VOUCHER row into HO's "DataSync" table.
	/// </summary>
	void InsertHoToBoVoucherRow(int vchCode, int recordType, string vchNo, long branchCode, string data, DateTime? vchDate, string xmlData, DataSyncApprovalDTO approval, DateTime syncDate, string source);

	/// <summary>
	/// Returns true if any row in "DataSync" is flagged as an improper entry.
	/// </summary>
	bool IfDataSyncImproperEntryExist();

	// ===========================================================
	// HO-side compile-and-flush
	// ===========================================================

	/// <summary>
	/// Returns the rows of "DataSync" matching the requested filter.
	/// </summary>
	IReadOnlyList<SyncRecordDTO> GetDataSyncDetail(long branchCode, SyncEntityKind entityKind, int code, SyncRecordType recordType);

	/// <summary>
	/// Clears a single GivenSyncNo from the HO DataSync table.
	/// </summary>
	void DeleteSyncRecordFromDataSync(long syncNo);

	/// <summary>
	/// Deletes the master or voucher rows for the given code and record type, together
	/// with the associated DataSync rows.
	/// </summary>
	void DeleteSyncObjectsByRecType(SyncEntityKind entityKind, int code, SyncRecordType recordType, long syncNo);

	/// <summary>
	/// Returns the BO synchronisation timings between the given dates, optionally
	/// filtered to a single BO.
	/// </summary>
	IReadOnlyList<BoSyncTimingDTO> GetBoSyncTimingDetails(DateTime fromDate, DateTime toDate, long? branchCode);

	/// <summary>
	/// Purges the BO synchronisation acknowledgements older than the cutoff, optionally
	/// scoped to a single BO.
	/// </summary>
	void PurgeBoSyncAcks(DateTime cutoff, long? branchCode);

	// ===========================================================
	// Exchange through the data-sync service
	// ===========================================================

	/// <summary>
	/// The queued rows this company sends through the data-sync service: the head office (toBranch) those
	/// queued for the branch and the masters queued for every branch, its refusals with their reason in
	/// I_Narration; a branch those it queued for the head office. I_SeqOrder carries each row's sync no.
	/// </summary>
	IReadOnlyList<SyncRecordDTO> ReadRowsToSend(long branchCode, bool toBranch);

	/// <summary>
	/// Queues a record received through the data-sync service, as sent, under the branch code.
	/// </summary>
	void InsertReceivedRow(long branchCode, SyncRecordDTO record);

	/// <summary>
	/// The voucher here saved from the voucher remoteVchCode of the other side (branchCode, 0 for the head
	/// office); 0 when none.
	/// </summary>
	long GetSyncedVchCode(long branchCode, long remoteVchCode);

	/// <summary>
	/// Keeps which voucher here was saved from the voucher remoteVchCode of the other side; vchCode 0 forgets it.
	/// </summary>
	void SetSyncedVchCode(long branchCode, long remoteVchCode, long vchCode);
}
