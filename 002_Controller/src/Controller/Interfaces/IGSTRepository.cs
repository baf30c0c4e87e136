namespace Controller.Interfaces;

using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

/// <summary>
/// Interface for the GST cluster.
/// <para>
/// Covers the GST-specific surface used by the GSTR1 export, HSN accumulator,
/// e-invoice / EWayBill cancellations, IMS B2B/B2A, and the bulk-verify uploads.
/// </para>
/// </summary>
public interface IGSTRepository
{
	/// <summary>Checks whether portal-wise HSN details exist in the database.</summary>
	bool checkHSNDetPortalWiseInBusyDB(string hsnCode, out GeneralDTO hsnDet);

	/// <summary>Saves portal-wise HSN details in the database.</summary>
	void saveHSNDetPortalWiseInDB(GeneralDTO hsnDet);

	/// <summary>
	/// Reads the transport and e-way bill details stored against a voucher.
	/// </summary>
	VchOtherInfoDTO loadVchOtherInfo(long vchCode);

	/// <summary>
	/// The GR date and the e-way bill date are plain DateTime values, so callers must pass a value
	/// even when none applies. The isCombined and generatedByIrn flags default to false; a null pinCode
	/// keeps the PIN stored.
	/// </summary>
	void saveVchOtherInfo(long vchCode, string transport, string grNo, DateTime grDate, int transportMode, double distance, string vehicleNo, string station, string eWayBillNo, string portCode, DateTime eWayBillDate, bool isCombined = false, bool generatedByIrn = false, string pinCode = null);

	/// <summary>
	/// Stores the supplier bill number and bill date against a purchase voucher.
	/// </summary>
	void savePurcBillDet(long vchCode, string billNo, DateTime billDate);

	/// <summary>
	/// Records the e-invoice acknowledgement and IRN for a voucher. The signed QR code is optional
	/// and defaults to null.
	/// </summary>
	void updateEInvDetails(long vchCode, string ackNo, DateTime ackDate, string irnNo, string signedQrCode = null);

	/// <summary>
	/// Stores the signed invoice returned for the voucher's e-invoice.
	/// </summary>
	void updateEInvSignedInvoice(long vchCode, string signedInvoice);

	/// <summary>
	/// Sets only the combined e-way bill flag, leaving the other transport fields as they are.
	/// </summary>
	void updateVchOtherInfoCombinedEwb(long vchCode, bool isCombined);

	(string AckNo, DateTime? AckDate, string IrnNo) loadEInvDetails(long vchCode);

	/// <summary>
	/// The material centre's from place (its address's station) and PIN, as the transport details screen reads them.
	/// </summary>
	(string Place, string Pin) getFromPlacePINFromMCMast(long mcCode);

	/// <summary>
	/// This repeats the voucher-existence check also found on the invoice repository.
	/// </summary>
	bool vchCodeExist(long vchCode);

	/// <summary>Load VchOtherInfo including optional fields.</summary>
	VchOtherInfoDTO loadVchOtherInfoWithOF(long vchCode);

	/// <summary>Save optional fields of a voucher.</summary>
	bool saveVchOptionalFields(long vchCode, VchOtherInfoDTO otherInfo);

	/// <summary>Load vouchers for date-wise optional fields detail with filters.</summary>
	List<InvoiceDTO> loadVouchersForDateWiseOF(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, int status, long partyCode);

	/// <summary>Get HSN codes with unit codes for bulk HSN upload.</summary>
	List<GeneralDTO> getHSNDataForBulk(long groupCode);

	/// <summary>Load HSN code + description.</summary>
	List<GeneralDTO> loadHSNCodeDesc();

	/// <summary>Save HSN code + description.</summary>
	void saveHSNCodeDesc(List<GeneralDTO> hsnCodes);

	/// <summary>
	/// Returns the distinct HSN codes and unit codes.
	/// </summary>
	List<GeneralDTO> getDistinctHSNAndUnitCodes();

	/// <summary>
	/// Loads the GSTR2A review rows.
	/// </summary>
	List<GeneralDTO> loadGSTR2AFile(int month, int year, bool includeAll = false);

	/// <summary>
	/// Loads the GSTR2A review rows for a month range.
	/// </summary>
	List<GeneralDTO> loadGSTR2AFileNew(int fromMonth, int fromYear, int toMonth, int toYear, bool includeAll);

	/// <summary>
	/// Returns true when GSTR2A data exists for the given month range.
	/// </summary>
	bool hasGSTR2ADataForMonthRange(int fromMonth, int fromYear, int toMonth, int toYear);

	/// <summary>
	/// Returns nothing, so any result it produces reaches the caller through side effects or
	/// exceptions.
	/// </summary>
	void checkIfGSTR2AOldJSONFileExist(int month, int year);

	/// <summary>
	/// fileType selects which GSTR2A file of the month is removed.
	/// </summary>
	void deleteGSTR2AFile(int month, int year, int fileType);

	/// <summary>
	/// Get GSTIN data for bulk GSTIN upload.
	/// </summary>
	List<GeneralDTO> getGSTINDataForBulk(bool includeParties, bool portalOnly, long groupCode, long fromCode = 0L, long toCode = 0L);

	/// <summary>
	/// Removes the EWayBillDet rows of a voucher.
	/// </summary>
	bool DeleteEWayBillDet(long vchCode);

	/// <summary>
	/// Inserts one row into EWayBillCancel.
	/// </summary>
	void logEWayBillCancellation(EWayBillCancelDTO cancelInfo);

	/// <summary>
	/// Expands a group into its account codes, for example to feed the account filter of the cancel
	/// register.
	/// </summary>
	List<long> getAccCodesUnderGroup(long groupCode);

	/// <summary>
	/// Returns the account code as an int, while the other methods here carry account codes as
	/// long.
	/// </summary>
	int getVchAccCode(long vchCode);

	/// <summary>
	/// accCodes narrows the register to the given accounts.
	/// </summary>
	List<EWayBillCancelDTO> getEWayBillCancelRegister(DateTime fromDate, DateTime toDate, List<long> accCodes, int vchType);

	/// <summary>
	/// Reverse lookup from an e-way bill number to its voucher.
	/// </summary>
	EWayBillVchDTO getVchByEWayBillNo(string eWayBillNo);

	/// <summary>
	/// The cancel date and reason are meaningful only when the method returns true.
	/// </summary>
	bool wasEWayBillAlreadyCancelled(long vchCode, string eWayBillNo, out DateTime cancelDate, out string reason);

	/// <summary>
	/// Counts generated e-way bill rows for one date within an FY.
	/// </summary>
	int getGeneratedEWayBillDetCount(DateTime date, int fyCode);

	/// <summary>
	/// Clears that date's generated rows for the FY, which allows a fresh list to be saved
	/// afterwards.
	/// </summary>
	void deleteGeneratedEWayBillDet(DateTime date, int fyCode);

	/// <summary>
	/// Saves a generated e-way bill list, typically after the matching delete for the date.
	/// </summary>
	void saveGeneratedEWayBillDetList(List<GeneralDTO> eWayBills);

	/// <summary>
	/// Gives the latest date already saved, so a refresh can resume from there.
	/// </summary>
	DateTime getLastGeneratedEWayBillDate(int fyCode);

	/// <summary>
	/// The isGSTR2B flag switches the check between GSTR2B data and GSTR2A data.
	/// </summary>
	bool checkIfCessProvidedInGSTR2AData(string gstin, RepOptionsDTO repOptions, bool isGSTR2B);

	/// <summary>
	/// isAmendment selects the amendment data instead of the original data.
	/// </summary>
	bool checkIfGSTR1Saved(string gstin, List<int> months, bool isAmendment);

	/// <summary>
	/// Returns the voucher type and gives out why it cannot (empty when the voucher exists).
	/// </summary>
	int getVchTypeFromVchCode(long vchCode, out string vchNo);

	/// <summary>
	/// Any failure is reported through errorMessage instead of a return value.
	/// </summary>
	void updateITCClaimedStatusInTable(bool claimed, int vchType, long vchCode, string gstin, DateTime invoiceDate, string invoiceNo, DateTime claimDate, int month, int year, bool isGSTR2B, int itcType, int returnType, int status, out string errorMessage);

	/// <summary>
	/// found reports whether matching rows were located. matchedRows is supplied by the caller.
	/// </summary>
	List<GeneralDTO> getGSTR2BDet4VchCode(long vchCode, out bool found, out string errorMessage, bool isAmendment, List<object> matchedRows);

	/// <summary>
	/// Same contract as the GSTR2B variant, applied to GSTR2A data.
	/// </summary>
	List<GeneralDTO> getGSTR2ADet4VchCode(long vchCode, out bool found, out string errorMessage, bool isAmendment, List<object> matchedRows);

	/// <summary>
	/// useInvoiceDate defaults to true.
	/// </summary>
	DateTime getVchDate4GSTR2A(int month, int year, long vchCode, string gstin, out string vchNo, bool useInvoiceDate = true);

	/// <summary>
	/// Returns true when the voucher is applicable for GSTR2A.
	/// </summary>
	bool isVchApplicableForGSTR2A(long vchCode, out string gstin);

	/// <summary>
	/// Null means no action date has been recorded for the action type and GSTIN.
	/// </summary>
	DateTime? getIMSActionDate(int actionType, string gstin);

	/// <summary>
	/// Tells whether the last IMS action for the GSTIN was a download.
	/// </summary>
	bool chkIfIMSLastActionDownload(string gstin);

	/// <summary>
	/// Checks whether there is IMS data ready to upload for the GSTIN.
	/// </summary>
	bool checkIMSDataForUpload(string gstin);

	/// <summary>
	/// Records the time of the IMS action for later calls to getIMSActionDate.
	/// </summary>
	void saveIMSActionDate(int actionType, string gstin);

	/// <summary>
	/// Fetches the IMS rows for one month to upload for the GSTIN.
	/// </summary>
	List<IMSInfoEntity> getIMSDataForUpload(int month, int year, string gstin);

	/// <summary>
	/// Checked before saveGSTUserActivityLog to decide whether logging is allowed.
	/// </summary>
	bool canSaveGSTActivityLog(int activityType, string gstin);

	/// <summary>
	/// details defaults to an empty string.
	/// </summary>
	void saveGSTUserActivityLog(string userName, int activityType, string gstin, string returnType, string period, string status, string message, string details = "");

	/// <summary>
	/// Updates the IMS status of one invoice, identified by its invoice key, for the given month.
	/// </summary>
	void updateIMSStatusInTable(string invoiceKey, string status, string gstin, int month);

	/// <summary>
	/// Returns the IMS summary rows for the given input and GSTIN.
	/// </summary>
	List<IMSSummaryDTO> getIMSSummaryData(IMSSummaryInputDTO input, string gstin);

	/// <summary>
	/// invoiceNo and claimDate are optional, and their defaults are null.
	/// </summary>
	void updateITCStatusMonthInTable(bool claimed, int vchType, string gstin, int month, int year, long vchCode, string invoiceNo = null, DateTime? claimDate = default);

	/// <summary>
	/// Returns the input type stored against the voucher.
	/// </summary>
	int getInputTypeFromVchCode(long vchCode);

	/// <summary>
	/// Stores the GST filing status rows for one GSTIN and financial year.
	/// </summary>
	void saveGSTFilingStatusDetInDB(List<GeneralDTO> filingStatus, string gstin, string financialYear);

	/// <summary>
	/// Gets the next note ID, which insertReportNote then uses.
	/// </summary>
	int getNewReportNoteID();

	/// <summary>
	/// The ID comes from getNewReportNoteID, and note rows are keyed by report, month and year.
	/// </summary>
	void insertReportNote(int noteId, int reportId, int month, int year, string note, DateTime noteDate, string userName, DateTime modifiedOn);

	/// <summary>
	/// Changes only the text and the modified time of an existing note.
	/// </summary>
	void updateReportNotes(int noteId, string note, DateTime modifiedOn);

	/// <summary>
	/// Removes the note with the given ID.
	/// </summary>
	void deleteReportNote(int noteId);

	/// <summary>
	/// Loads the notes of one report for a whole year.
	/// </summary>
	List<ReportNotesEntity> loadReportNotes(int reportId, int year);

	/// <summary>
	/// paymentType defaults to 0, and includeAll defaults to false.
	/// </summary>
	List<GstJvDTO> getGSTPaymentInfo(DateTime fromDate, DateTime toDate, long accCode, bool includeAll = false, int paymentType = 0);

	/// <summary>
	/// Results come back only through the ref parameters, so callers must initialise them first.
	/// </summary>
	void getGSTCrossAdjustedAmt(long accCode, int taxType, int vchType, DateTime fromDate, DateTime toDate, ref double igst, ref double cgst, ref double sgst, ref double cess, ref double total, ref long vchCode, int adjustmentType = 0);

	/// <summary>
	/// Saves the GST payment details held against the voucher.
	/// </summary>
	void saveGSTInfo(long vchCode, GstJvDTO gstInfo);

	/// <summary>
	/// Removes the GST payment details held against the voucher.
	/// </summary>
	void deleteGSTInfo(long vchCode);
}
