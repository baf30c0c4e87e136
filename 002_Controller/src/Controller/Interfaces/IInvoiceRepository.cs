namespace Controller.Interfaces;

using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.DTOs;

/// <summary>
/// Contains the database operations used by the UI for the CRUD of invoice.
/// </summary>
public interface IInvoiceRepository
{
	/// <summary>
	/// To create invoice.
	/// </summary>
	/// <param name="invoiceXml">String representing the details of the invoice in XML format.</param>
	/// <param name="code">The code of the invoice.</param>
	/// <param name="errorMessage">Return parameter for an error message to be shown, in case any.</param>
	/// <returns>
	/// T→ To indicate the success or failure of the invoice creation.
	/// </returns>
	bool createInvoice(string invoiceXml, int code, ref string errorMessage, bool modify, int seriesCode, ref long vchCode, int fyCode = 0);

	/// <summary>
	/// To get the invoice for the given invoice number.
	/// </summary>
	/// <param name="invoiceNo">Invoice number of the invoice for which invoice is required.</param>
	/// <returns>String representing the invoice in XML format.</returns>
	string getInvoiceByNo(string invoiceNo);

	/// <summary>
	/// To check if the invoice exists for the given invoice number.
	/// </summary>
	/// <param name="invoiceNo">Invoice number of the invoice to be checked for existance.</param>
	/// <returns>
	/// T→ if the invoice exists for the given invoice number.
	/// False→ Otherwise.
	/// </returns>
	bool checkIfInvoiceExists(string invoiceNo);

	/// <summary>
	/// To check whether the voucher code exists.
	/// </summary>
	/// <param name="vchCode">Voucher code.</param>
	/// <returns>True if the voucher code exists.</returns>
	bool vchCodeExist(long vchCode);

	/// <summary>
	/// Returns the stored stamp of a voucher.
	/// </summary>
	int getVchStamp(long vchCode);

	/// <summary>
	/// To get the invoice for a given code.
	/// </summary>
	/// <param name="code">Code of the invoice for which invoice is required.</param>
	/// <returns>String representing the invoice for the given code in XML format.</returns>
	string getInvoiceByCode(long code);

	/// <summary>
	/// To get the invoice for the given code— also for the given FY code only.
	/// </summary>
	/// <param name="code">Code of the invoice for which invoice is required.</param>
	/// <param name="fyCode">FY code for which invoice is required.</param>
	/// <returns>String representing the invoice for the given code in XML format.</returns>
	string getInvoiceByCode(long code, int fyCode);

	/// <summary>
	/// To export the VCH# data to XML.
	/// </summary>
	/// <param name="exportInfo">Contains the information about the VCH# data exporting criteria.</param>
	/// <param name="xmlData">Exported XML data.</param>
	/// <returns>True if the data is exported successfully otherwise false.</returns>
	bool exportVchData2XML(XMLVchExportInfoDTO exportInfo, out string xmlData);

	/// <summary>
	/// Retrieves item scheme transaction info for a given voucher code.
	/// </summary>
	/// <param name="vchCode">A code of the voucher.</param>
	/// <returns>A collection of item scheme transaction info.</returns>
	List<ItemSchemeTranInfo> getItemSchemeInfoForVch(long vchCode);

	/// <summary>
	/// To get the invoice for the given code, based on the given FY code only.
	/// </summary>
	/// <param name="code">Code of the invoice for which invoice is required.</param>
	/// <param name="fyCode">FY code for which specific invoice is required.</param>
	/// <returns>String representing the invoice for the given code in XML format.</returns>
	string getInvoiceByCodeForYear(long code, int fyCode);

	/// <summary>
	/// Returns the voucher XML from the given past FY's database.
	/// </summary>
	string getInvoiceXmlFromOtherFY(long vchCode, int fyCode);

	/// <summary>
	/// Per-FY reads, where fyCode selects which year's database is queried.
	/// </summary>
	string getItemHSNForYear(string itemName, DateTime date, int fyCode);

	/// <summary>
	/// Both discount and markup types come back as out values, and the bool reports success.
	/// </summary>
	bool getItemWiseDiscMarkupTypeForYear(int fyCode, out int discountType, out int markupType);

	/// <summary>
	/// Returns the voucher amount from the given year's database.
	/// </summary>
	double getVchAmountForYear(long vchCode, int fyCode);

	/// <summary>
	/// Returns the voucher type and date from the given year's database.
	/// </summary>
	bool getVchTypeAndDateForYear(long vchCode, int fyCode, out int vchType, out DateTime vchDate);

	/// <summary>
	/// Returns series names, while loadVchSeriesCodes returns the codes.
	/// </summary>
	List<string> loadVchSeries(int VchType);

	/// <summary>
	/// Returns all FY-specific SeriesCode values for the given vch type.
	/// </summary>
	List<int> loadVchSeriesCodes(int vchType);

	/// <summary>
	/// Rebuilds the FY-scoped context so the next read reflects changes persisted elsewhere.
	/// </summary>
	void refreshContext();

	/// <summary>
	/// To get the code of the account for the given account name.
	/// </summary>
	/// <param name="accountName"> Name of the account in which code is required.</param>
	/// <returns>Code of the account.</returns>
	long getAccountCode(string accountName);

	/// <summary>
	/// To get the balance of the account for the given date.
	/// </summary>
	/// <param name="accCode"> Code of the account for the balance is required.</param>
	/// <param name="balDate"> Date as of which the balance is required.</param>
	/// <param name="exclVchCode"> Vouchercode only to be excluded.</param>
	/// <param name="doZero"> Whether it is already zeroed.</param>
	/// <returns>Closing balance of the account.</returns>
	double getAccountBalance(long accCode, DateTime balDate, long exclVchCode = 0L, bool doZero = false);

	/// <summary>
	/// To check if a voucher already exists with the given voucher number for the given voucher type.
	/// </summary>
	/// <param name="eventName">        Event name for which duplicate voucher number is to be checked.</param>
	/// <param name="vchNo">Voucher number for which duplicate voucher number is to be checked.</param>
	/// <param name="vchType">    Voucher type for which duplicate voucher numbers are not allowed.</param>
	/// <param name="exclVchCode">If non-zero, the voucher with this code will not be taken into consideration.</param>
	/// <returns>True if voucher already exists and false otherwise.</returns>
	bool checkDuplicateVoucher(string eventName, string vchNo, int vchType, long exclVchCode = 0L);

	/// <summary>
	/// To check if a voucher already exists with the given series code and voucher number.
	/// </summary>
	/// <param name="seriesCode">Series code of which the given voucher number series falls in.</param>
	/// <param name="vchNo"> Voucher number for which duplicate voucher number is to be checked.</param>
	/// <param name="vchType"> Voucher type for which duplicate voucher numbers are not allowed.</param>
	/// <param name="exclVchCode">If non-zero, the voucher with this code will not be taken into consideration.</param>
	/// <returns>True if voucher already exists and false otherwise.</returns>
	bool checkDuplicateVoucherBySeriesCode(int seriesCode, string vchNo, int vchType, long exclVchCode = 0L);

	/// <summary>
	/// To check whether the voucher number exists in series or not.
	/// </summary>
	/// <param name="seriesCode">Series code.</param>
	/// <param name="vchNo">Voucher number.</param>
	/// <param name="vchDate">Date of the voucher found with this number.</param>
	/// <param name="vchCode">Code of the voucher found with this number.</param>
	/// <param name="refCode">Reference code of the voucher found with this number.</param>
	/// <param name="exclVchCode">Voucher code to exclude</param>
	/// <param name="exclRefCode">Reference Code to exclude</param>
	/// <param name="vchType">Type of the voucher found with this number.</param>
	/// <returns>True if the given voucher number exists within this series and false otherwise.</returns>
	bool vchNoExistInSeries(
		long seriesCode,
		string vchNo,
		out DateTime vchDate,
		out long vchCode,
		out long refCode,
		long exclVchCode,
		long exclRefCode,
		out int vchType);

	/// <summary>
	/// The out vchCode identifies the voucher that matched.
	/// </summary>
	bool checkIfVchExist4CSData(short vchType, string vchNo, int seriesCode, out long vchCode);

	/// <summary>
	/// A voucher matches on type, number, date, party and series together.
	/// </summary>
	bool isVchExistForImport(int vchType, string vchNo, DateTime vchDate, long partyCode, int seriesCode, out long vchCode);

	/// <summary>
	/// Summaries of existing vouchers, used for duplicate checks during import.
	/// </summary>
	List<ExistingVchSummaryDTO> loadExistingVouchersForImport(int vchType);

	/// <summary>
	/// Returns the last manually entered voucher number in the series.
	/// </summary>
	string getLastManualVchNo(long seriesCode);

	/// <summary>
	/// Returns the cost-centre entries of the voucher.
	/// </summary>
	List<CCDataDTO> getCCEntriesByVchCode(long vchCode);

	/// <summary>
	/// Checks whether the series is used in data sync.
	/// </summary>
	bool isVchSeriesUsedInSync(int vchType, long seriesCode);

	/// <summary>
	/// This repeats the dealer-type lookup also found on the GST advance repository.
	/// </summary>
	int getPartyTypeOfDealerGST(long partyCode);

	/// <summary>
	/// Finds the debit or credit note section from the voucher number, date and type.
	/// </summary>
	int getDrCrNoteSectionFromVoucher(string vchNo, DateTime vchDate, int vchType);

	/// <summary>
	/// When set, exclVchCode and partyCode narrow the check. Both default to 0.
	/// </summary>
	bool purcBillNoExistInSeries(long seriesCode, string billNo, out DateTime billDate, out long vchCode, out long refCode, long exclVchCode = 0L, long partyCode = 0L);

	/// <summary>
	/// Checks if any transport master record has a blank PortAddress field.
	/// </summary>
	/// <param name="cacheKey">Batch cache key for efficient lookup.</param>
	/// <returns>True if any transport master has an empty or null PortAddress.</returns>
	bool ifBlankPortAddressExist(string cacheKey);

	/// <summary>
	/// Retrieves the master name for a given master code.
	/// </summary>
	/// <param name="masterCode">The code of the transport master.</param>
	/// <returns>The master name.</returns>
	string getMasterNameByCode(long masterCode);

	/// <summary>
	/// Returns the last voucher in the given series.
	/// </summary>
	InvoiceDTO getLastVchInSeries(int seriesCode, bool includeCashBills, bool includeCreditBills);

	/// <summary>
	/// Returns the last voucher in the given series for billing update.
	/// </summary>
	/// <param name="seriesCode">Series code to be considered.</param>
	InvoiceDTO getLastVchInSeriesForBillingUpdate(int seriesCode);

	/// <summary>
	/// Gets the last voucher by voucher type instead of by series.
	/// </summary>
	InvoiceDTO getLastVch(short vchType, bool includeCashBills, bool includeCreditBills);

	/// <summary>
	/// Returns the last voucher within the given series codes.
	/// </summary>
	/// <param name="seriesCodes">List of series codes.</param>
	InvoiceDTO getLastVchForFixSeriesCol(List<long> seriesCodes, bool includeCashBills, bool includeCreditBills);

	/// <summary>
	/// Unlike the fixed-series variant, this one has no credit-bill flag.
	/// </summary>
	InvoiceDTO getLastVchInSeriesCol(List<long> seriesCodes, bool includeCashBills);

	/// <summary>
	/// Returns the most recent saved transport details (Gr/Rr No, Transport name and
	/// Station) from a party's recently posted vouchers, used to pre-fill the
	/// Transport-detail dialog on a sales / purchase voucher entry.
	/// </summary>
	VchOtherInfoDTO getLastTransportDetOfPartyMaster(long partyCode, long exclVchCode, DateTime vchDate);

	/// <summary>
	/// Returns the date of the most recent voucher.
	/// </summary>
	DateTime GetLastVchDate();

	/// <summary>
	/// Optional filters default to 0, empty or null, which leaves them unapplied.
	/// </summary>
	PendingVchItemResult getPenOrderItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "");

	/// <summary>
	/// Unlike the order and quotation variants, voucher type is required here.
	/// </summary>
	PendingVchItemResult getPenChallanItemsInVch(long partyCode, int vchType, long vchCode = 0L, string refNo = "", DateTime? vchDate = default, string filterText = "", string sortField = "");

	/// <summary>
	/// Quotation counterpart of the pending order items lookup.
	/// </summary>
	PendingVchItemResult getPenQtnItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "");

	/// <summary>
	/// The pending order items in another financial year's data (fyCode), of the voucher when given.
	/// </summary>
	PendingVchItemResult getPenOrderItemsInVchForYear(int fyCode, long vchCode = 0L);

	/// <summary>
	/// Returns the reference number for one item line of a voucher.
	/// </summary>
	string getTran3RefNo(int vchType, long vchCode, long itemCode, long refCode);

	/// <summary>
	/// Returns the voucher's item data as XML.
	/// </summary>
	string getItemDataArrXML(long vchCode, int vchType);

	/// <summary>
	/// tillDate defaults to null and the codes default to 0.
	/// </summary>
	List<ReferenceDTO> getPendingRefs(int refType, int vchType, long partyCode, long itemCode, long exclVchCode = 0L, DateTime? tillDate = default, long mcCode = 0L, long refCode = 0L);

	/// <summary>
	/// Returns the highest reference code for the party and item.
	/// </summary>
	long getMaxRefCode(int refType, long partyCode, long itemCode);

	/// <summary>
	/// Looks up the price attached to a reference.
	/// </summary>
	double getRefPrice(long refCode, int vchType, long itemCode, long partyCode);

	/// <summary>
	/// Results come back only through ref, so initialise qty, altQty and amount before the call.
	/// </summary>
	void getRefBalances(long refCode, int vchType, long itemCode, long exclVchCode, ref double qty, ref double altQty, ref double amount);

	/// <summary>
	/// Same as getRefBalances, but keyed by reference code alone.
	/// </summary>
	void getRefBalancesByRefCode(long refCode, ref double qty, ref double altQty, ref double amount, long exclVchCode = 0L);

	/// <summary>
	/// Returns the tax category and also fills the rates through ref parameters.
	/// </summary>
	double getItemTaxCategoryforSaletype(long itemCode, DateTime date, ref double taxRate, ref double addTaxRate, ref double cessRate, ref double surcharge);

	/// <summary>
	/// includeZero defaults to false, and so does allMC, which widens the search to every material
	/// centre.
	/// </summary>
	List<MRPDetails> GetMRPPendingStock(long itemCode, long mcCode, DateTime date, long exclVchCode = 0L, bool includeZero = false, bool allMC = false);

	/// <summary>
	/// count limits how many past transactions are returned.
	/// </summary>
	List<ItemLastTransactions> getItemLastTransactionsForSalePurc(string itemName, string partyName, int vchType, int count, DateTime date, long exclVchCode, int fyCode);

	/// <summary>
	/// Returns the item-wise GST sums of the voucher.
	/// </summary>
	VchGstSumDTO getVchGSTSumItemWiseByVchCode(long vchCode);

	/// <summary>
	/// Returns the STPT code of the voucher.
	/// </summary>
	int getStptCodeForVch(long vchCode);

	/// <summary>
	/// Tells the VAT or GST type of an STPT code.
	/// </summary>
	int getSTPTVATGSTType(long stptCode);

	/// <summary>
	/// Loads the reference data of the voucher.
	/// </summary>
	InvoiceDTO getVchRefData(long vchCode);

	/// <summary>
	/// Checks whether any reference adjustment exists against the voucher.
	/// </summary>
	bool checkIfVchRefsAdjustmentExist(int vchType, long vchCode, string refNo, long partyCode);

	/// <summary>
	/// Pending bill references for an account. All filters default to 0, null or false.
	/// </summary>
	List<ReferenceDTO> GetPendingReferences(long accCode, double amount, DateTime? tillDate = default, long exclVchCode = 0L, long refCode = 0L, long groupCode = 0L, bool includeAll = false);

	/// <summary>
	/// Returns the references of one account within a voucher.
	/// </summary>
	List<ReferenceDTO> getVoucherAccRefs(long vchCode, long accCode, long refCode);

	/// <summary>
	/// fyCode 0 means the current FY is used.
	/// </summary>
	long getVchSeriesCodeFromVchCode(long vchCode, int fyCode = 0);

	/// <summary>
	/// The out values are meaningful only when the method returns true.
	/// </summary>
	bool NewRefExist(int refType, long accCode, long exclVchCode, string refNo, out long refCode, out int vchType, out DateTime refDate, out string narration);

	/// <summary>
	/// Returns the reference code for the reference number, excluding the given voucher.
	/// </summary>
	long GetNewRefCodeFromRefNo(int refType, long accCode, long exclVchCode, string refNo);

	/// <summary>
	/// Gives back the debit and credit totals of a reference.
	/// </summary>
	void GetNewRefValuesFromRefcode(long refCode, out double debit, out double credit);

	/// <summary>
	/// Returns the due date of a reference.
	/// </summary>
	DateTime GetNewRefDueDate(long refCode);

	/// <summary>
	/// Gives back the group code and narration of a reference.
	/// </summary>
	void GetRefGrpNarrationFromRefcode(long refCode, out long groupCode, out string narration);

	/// <summary>
	/// Adds a text entry under the given help type.
	/// </summary>
	void AddToHelp2(long code, int helpType, string text);

	/// <summary>
	/// Deletes by code, and errorMessage explains a refusal.
	/// </summary>
	bool delete(long vchCode, int vchType, ref string errorMessage);

	/// <summary>
	/// Finds the voucher by type, number, date and series name, then deletes it.
	/// </summary>
	bool deleteVch(int vchType, string vchNo, DateTime vchDate, string seriesName, ref string errorMessage);

	/// <summary>
	/// Checked before delete, and the reason for refusal goes into errorMessage.
	/// </summary>
	bool canBeDeleted(long vchCode, int vchType, ref string errorMessage);

	/// <summary>
	/// Checks that deleting the voucher would not orphan existing next-FY references.
	/// </summary>
	bool canDeleteVch(long vchCode, DateTime vchDate, long seriesCode, ref string errorMessage);

	/// <summary>
	/// Returns the audit status of the voucher.
	/// </summary>
	short getAuditStatus(long vchCode);

	/// <summary>
	/// Returns the ITC-claimed status of the voucher.
	/// </summary>
	short getITCClaimedStatus(long vchCode);

	/// <summary>
	/// Null means there is no earlier voucher in the series.
	/// </summary>
	long? getPrevVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo);

	/// <summary>
	/// Null means there is no later voucher in the series.
	/// </summary>
	long? getNextVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo);

	(long vchCode, DateTime vchDate, long seriesCode)? lookupVchByVchNo(string vchNo, int vchType, long seriesCode, DateTime vchDate);

	/// <summary>
	/// The out vchCode is meaningful only when the method returns true.
	/// </summary>
	bool getLastVchInSeries4AutomaticNum(long seriesCode, int vchType, DateTime vchDate, out long vchCode);

	/// <summary>
	/// Each tuple pairs the voucher's order group (vouchers numbered automatically first) with its code, latest first.
	/// </summary>
	List<(long order, long vchCode)> orderByAutoVchNoDesc(List<long> vchCodes);

	/// <summary>
	/// Checks whether order adjustments exist against the voucher.
	/// </summary>
	bool checkIfOrderAdjustmentExist(long vchCode);

	/// <summary>
	/// Checks the next FY, because references can be adjusted there.
	/// </summary>
	bool checkIfOrderAdjustmentExistInNextFY(List<string> refNos);

	/// <summary>
	/// Checks whether challan adjustments exist against the voucher.
	/// </summary>
	bool checkIfChallanAdjustmentExist(long vchCode);

	/// <summary>
	/// Next-FY check for challans, scoped to one party.
	/// </summary>
	bool checkIfChallanAdjustmentExistInNextFY(List<string> refNos, long partyCode);

	/// <summary>
	/// Checks whether a consignment order has been adjusted, with the reason in errorMessage.
	/// </summary>
	bool checkIfConsignmentOrderIsAdjusted(string refNo, ref string errorMessage);

	/// <summary>
	/// The reason is kept with the cancelled invoice, and a failure sets errorMessage.
	/// </summary>
	bool cancelInvoice(long vchCode, string reason, ref string errorMessage);

	/// <summary>
	/// Returns the clearing status of the voucher.
	/// </summary>
	int getVchClearingStatus(long vchCode);

	/// <summary>
	/// Tells whether the voucher is cancelled.
	/// </summary>
	bool isVchCancelled(long vchCode);

	/// <summary>
	/// The voucher number and type come back for the liability voucher that uses the account.
	/// </summary>
	bool checkForExpenseAccountUsedInRCMLiability(long accCode, DateTime date, out string vchNo, out int vchType);

	/// <summary>
	/// The voucher number and type come back for the voucher found.
	/// </summary>
	bool checkIfRCMLiabilityVchExistOnGivenDate(DateTime date, out string vchNo, out int vchType);

	/// <summary>
	/// Stores the e-way bill number and dates, with a flag for generation by IRN.
	/// </summary>
	void updateVchOtherInfoForEWayBill(long vchCode, string eWayBillNo, DateTime eWayBillDate, DateTime validUpto, bool generatedByIrn);

	/// <summary>
	/// Tells whether the e-way bill was generated by IRN.
	/// </summary>
	bool chkIfGenEwbByIrn(long vchCode);

	/// <summary>
	/// message explains why e-invoice does not apply to the voucher.
	/// </summary>
	bool checkIfEInvAppForVch(long vchCode, out string message);

	/// <summary>
	/// Updates the e-way bill distance of the voucher.
	/// </summary>
	void updateDistance4Ewaybill(double distance, long vchCode);

	(string ackNo, DateTime? ackDate, string irnNo, DateTime? vehUpdDateTime) getEInvoiceEWayBillDetsFromVchCode(long vchCode);

	/// <summary>
	/// sameParty defaults to true, which limits the search to this party's prices.
	/// </summary>
	PricingInfo getLastPartyItemPriceFromTran2(long partyCode, long itemCode, int vchType, DateTime date, long mcCode, long exclVchCode, bool inclTax, bool sameParty = true);

	/// <summary>
	/// pendingOnly defaults to true, so by default only pending vouchers are listed.
	/// </summary>
	List<EWayBillVchDTO> getVouchersForTransportDet(int vchType, DateTime fromDate, DateTime toDate, string vchNo = "", int seriesCode = 0, long partyCode = 0L, bool pendingOnly = true, string transport = "", string station = "");

	/// <summary>
	/// Lists voucher codes and numbers for a bulk image upload.
	/// </summary>
	List<(long vchCode, string vchNo)> getVchCodesByTypeAndSeriesForBulkImage(int vchType, long seriesCode);

	/// <summary>
	/// Purchase counterpart, which is pending only by default.
	/// </summary>
	List<EWayBillVchDTO> getVouchersForPurchaseBillDet(DateTime fromDate, DateTime toDate, string vchNo = "", int seriesCode = 0, long partyCode = 0L, bool pendingOnly = true, string billNo = "", string partyName = "");

	/// <summary>
	/// vchCodes can be left null to avoid limiting the list.
	/// </summary>
	List<EWayBillVchDTO> getEWayBillVchList(int vchType, long seriesCode, DateTime fromDate, DateTime toDate, bool pendingOnly, long partyCode, int status, List<long> vchCodes = null);

	/// <summary>
	/// exclCode defaults to 0.
	/// </summary>
	List<long> GetAllMC(long mcCode, bool includeSelf, long groupCode, long exclCode = 0L);

	/// <summary>
	/// Serial numbers of the voucher, keyed by an int.
	/// </summary>
	Dictionary<int, List<ItemSerialNoDataDTO>> getSerialNumbersByVchCode(long vchCode);

	/// <summary>
	/// The cash part comes back separately in cashAmount.
	/// </summary>
	double getDrCrAmtIn1DayWithCash(long accCode, DateTime date, int vchType, long exclVchCode, out double cashAmount);

	/// <summary>
	/// Checks for a blank or duplicate voucher number, with the reason in errorMessage.
	/// </summary>
	bool check4BlankDuplicateVchNo(int vchType, int seriesCode, string vchNo, ref string errorMessage, string seriesName, long exclVchCode);

	/// <summary>
	/// On a match, the ref values describe the conflicting voucher.
	/// </summary>
	bool checkVchNo4SalePurcRetValidation(long partyCode, string vchNo, int vchType, long exclVchCode, ref long vchCode, ref DateTime vchDate, ref string seriesName, ref string errorMessage);

	/// <summary>
	/// On a match, the ref values give the invoice's HSN/SAC, unit and date.
	/// </summary>
	bool purchaseVchnoExistInB2b(string seriesName, long partyCode, string invoiceNo, ref string hsnCode, ref string unitName, ref DateTime invoiceDate);

	/// <summary>
	/// Returns the VAT summary of the voucher.
	/// </summary>
	List<VchVATSumData> getVchVATSumRst(long vchCode);

	/// <summary>
	/// Initialise the ref amounts before the call. exclusive defaults to false.
	/// </summary>
	void getSaleAndTaxAmt(long vchCode, ref double saleAmount, ref double taxAmount, ref double totalAmount, bool exclusive = false);

	/// <summary>
	/// GST-split version, which fills IGST, CGST, SGST, cess and tax type.
	/// </summary>
	void getSaleAndTaxAmt4GSTINDIA(long vchCode, ref double saleAmount, ref double igst, ref double cgst, ref double sgst, ref int taxType, ref double cess, ref double totalAmount);

	/// <summary>
	/// Reads and updates the voucher number and date through ref.
	/// </summary>
	bool getVchNoDateFromDB(int vchType, ref string vchNo, ref DateTime vchDate);

	/// <summary>
	/// vchCode carries the voucher that was found.
	/// </summary>
	bool advanceTaxAccVchExist(ref long vchCode, DateTime date, int vchType, long accCode);

	/// <summary>
	/// This overload has no interest type, while the next one adds it.
	/// </summary>
	bool interestVchExist(ref long vchCode, DateTime date, int vchType, int seriesCode, long accCode, long partyCode);

	/// <summary>
	/// Same check as above, also matching on the interest type.
	/// </summary>
	bool interestVchExist(ref long vchCode, DateTime date, int vchType, int seriesCode, int interestType, long accCode, long partyCode);

	/// <summary>
	/// Tags the voucher with its interest type.
	/// </summary>
	void tagInterestVch(long vchCode, int interestType);

	/// <summary>
	/// Checks for an adjustment voucher in the date range, and vchCode carries any match.
	/// </summary>
	bool differentialITCAdjVchExist(ref long vchCode, DateTime fromDate, DateTime toDate, int vchType, int seriesCode);

	/// <summary>
	/// summaryType defaults to -1.
	/// </summary>
	bool gstSummaryVchExist(ref long vchCode, DateTime fromDate, DateTime toDate, int vchType, long accCode, int summaryType = -1);

	/// <summary>
	/// Loads the configuration for advance voucher posting.
	/// </summary>
	AdvanceVchConfigDTO loadConfigDataForAdvanceVchPosting(int vchType, long accCode);

	/// <summary>
	/// Saves the advance voucher posting configuration loaded above.
	/// </summary>
	void saveConfigDataForAdvanceVchPosting(int vchType, long accCode, AdvanceVchConfigDTO config);

	/// <summary>
	/// Saves the settings for clearing account balances.
	/// </summary>
	void saveClearAccBalConfig(int vchType, int seriesCode, int clearType, bool includeDebit, bool includeCredit, double limit);

	/// <summary>
	/// Returns false when no configuration is saved, in which case the out values carry nothing.
	/// </summary>
	bool loadClearAccBalConfig(out int vchType, out int seriesCode, out int clearType, out bool includeDebit, out bool includeCredit, out double limit);

	/// <summary>
	/// Returns the voucher number for a code.
	/// </summary>
	string getVchNoFromVchCode(long vchCode);

	/// <summary>
	/// Returns the stored source value of the voucher.
	/// </summary>
	short getVchSourceFromVchCode(long vchCode);

	/// <summary>
	/// Sets the source value of the voucher.
	/// </summary>
	void setVchSource(long vchCode, short source);

	/// <summary>
	/// exclVchCode leaves out the voucher being edited.
	/// </summary>
	bool checkForDuplicateRCMInvoiceNo(string invoiceNo, long exclVchCode);

	/// <summary>
	/// Returns the invoice subject for the voucher type.
	/// </summary>
	InvoiceSubjectDTO getInvoiceSubject(int vchType);

	/// <summary>
	/// Stores the Google Drive document link of the voucher.
	/// </summary>
	void updateGoogleDriveDocLink(long vchCode, string docLink);

	/// <summary>
	/// Stores the Google Drive document name of the voucher.
	/// </summary>
	void updateGoogleDriveDocName(long vchCode, string docName);

	/// <summary>
	/// Loads the billing details of the voucher.
	/// </summary>
	BillingDetDTO loadBillingDet(long vchCode);

	/// <summary>
	/// Saves the billing details of the voucher.
	/// </summary>
	bool saveBillingDet(long vchCode, BillingDetDTO billingDet);

	/// <summary>
	/// Filters by date range, type, series, status and party.
	/// </summary>
	List<InvoiceDTO> loadVouchersForDateWiseBilling(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, int status, long partyCode);

	/// <summary>
	/// Saves billing details for many vouchers in one call.
	/// </summary>
	bool saveBulkBillingDet(List<InvoiceDTO> invoices);

	/// <summary>
	/// Checks whether any post-dated cheque exists up to the given date.
	/// </summary>
	bool checkIfPDCExistsTillDate(DateTime tillDate);

	/// <summary>
	/// Tells whether the party has due bills on the date.
	/// </summary>
	bool hasDueBills(long partyCode, DateTime date, bool includeAll);

	/// <summary>
	/// keyField selects the field to search, and keyValue is matched against it.
	/// </summary>
	BillingDetDTO getDataAccToBillingKeyField(int keyField, string keyValue, long partyCode = 0L, long itemCode = 0L, long exclVchCode = 0L);

	/// <summary>
	/// filter is a text filter applied to the listed vouchers.
	/// </summary>
	List<GeneralDTO> loadLV(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, string filter);

	/// <summary>
	/// To get the party name from the vchcode given.
	/// </summary>
	/// <param name="vchCode">vchcode </param>
	/// <returns>Name of the Party</returns>
	string getParty(long vchCode);

	/// <summary>
	/// To format the name, used in getRefStatement.
	/// </summary>
	/// <param name="masterCode">code of mastername</param>
	/// <returns>Master name formatted as a string</returns>
	string formatName(long masterCode);

	/// <summary>
	/// To check whether the document is enabled.
	/// </summary>
	/// <param name="docCode">Code of the document</param>
	/// <returns>Whether the document is enabled or disabled, as a boolean</returns>
	bool docEnabled(long docCode);

	/// <summary>
	/// To get list of pending references.
	/// </summary>
	/// <returns>List containing the statement of references</returns>
	List<ReferenceDTO> getPendingOrderRefCol(DateTime date, int seriesCode, int vchType, long partyCode, long itemCode, int orderType, int salesType, long exclVchCode, int consignOption, int status);

	/// <summary>
	/// To check if a cancel ref exist.
	/// </summary>
	/// <param name="vchCode">Voucher code</param>
	/// <param name="salesAmount">Sales Amount</param>
	/// <param name="taxAmount">Tax Amount</param>
	/// <returns>True/False as a boolean</returns>
	bool ifCancelRefExist(long vchCode, ref double salesAmount, ref double taxAmount);

	/// <summary>
	/// To get operation date and narration using cancel
	/// </summary>
	/// <param name="vchCode">Voucher Code</param>
	/// <param name="opDate">New ref opdate </param>
	/// <param name="narration">New ref narration</param>
	/// <returns>True or False as boolean result</returns>
	bool getCancelRefDateNarration(long vchCode, out DateTime opDate, out string narration);

	/// <summary>
	/// To save given canceledRef
	/// </summary>
	/// <param name="cancelRef">The ReferenceDTO to save as a cancel reference row.</param>
	/// <returns>True or False as boolean result</returns>
	bool saveCanceledRef(ReferenceDTO cancelRef);

	/// <summary>
	/// To get the material centre code and price for a refcode
	/// </summary>
	/// <param name="refCode">refcode </param>
	/// <param name="salesAmount">Sales Amount </param>
	/// <param name="taxAmount">Tax Amount </param>
	/// <returns>MCCode as a long</returns>
	long getMCCodePriceForNewRefs(long refCode, ref double salesAmount, ref double taxAmount);

	/// <summary>
	/// To get date of a record in refcode
	/// </summary>
	/// <param name="refCode">refcode </param>
	/// <returns>Date of the refcode as a DateTime variable</returns>
	DateTime getRefLastDate(long refCode);

	/// <summary>
	/// To get vchtype from refcode
	/// </summary>
	/// <param name="refCode">refcode </param>
	/// <returns>Voucher type</returns>
	int getVchTypeFromRefCode(long refCode);

	/// <summary>
	/// Retrieves the reference number and operation date for a new reference code.
	/// </summary>
	/// <param name="refCode">Reference code.</param>
	/// <param name="refNo">Out: new reference number.</param>
	/// <param name="opDate">Out: operation date.</param>
	void getNewRefNoDate(long refCode, out string refNo, out DateTime opDate);

	/// <summary>
	/// Returns the cancelled quantity for the given refcode.
	/// </summary>
	/// <param name="refCode">refcode</param>
	/// <param name="qty">value of qty is taken here as a reference</param>
	double getCancelRefQtyForRefCode(long refCode, ref double qty);

	/// <summary>
	/// Checks whether the reference uses the multi-parameter variant.
	/// </summary>
	bool checkIfParameterExistForReference(long refCode);

	/// <summary>
	/// Gives param1 to param5 to pick out the parameter combination. qty comes back through ref.
	/// </summary>
	double getParamRefBalances(long refCode, long itemCode, string param1, string param2, string param3, string param4, string param5, ref double qty, double price);

	/// <summary>
	/// Returns the voucher type for the parameter combination.
	/// </summary>
	int getParamVchTypeFromVchCode(long vchCode, int vchType, string param1, string param2, string param3, string param4, string param5);

	/// <summary>
	/// Returns the cancelled details of the parameter combination.
	/// </summary>
	MultiParamStockDataDTO getCanceledParamRefDetails(long refCode, int vchType, string param1, string param2, string param3, string param4, string param5, double qty);

	/// <summary>
	/// index selects which parameter detail to return.
	/// </summary>
	MultiParamStockDataDTO getParamRefDets(long refCode, int vchType, string param1, string param2, string param3, string param4, string param5, int index, double qty);

	/// <summary>
	/// Saves a cancelled parameter reference.
	/// </summary>
	bool saveCanceledParamRef(MultiParamStockDataDTO cancelRef);

	/// <summary>
	/// To save the given cancelled reference.
	/// </summary>
	/// <param name="cancelRef">CancellationRef</param>
	/// <returns>True or False as a boolean</returns>
	bool saveCanceledRefCom(ReferenceDTO cancelRef);

	/// <summary>
	/// Multi-parameter counterpart of saveCanceledRefCom.
	/// </summary>
	bool saveCanceledParamRefCom(MultiParamStockDataDTO cancelRef);

	/// <summary>
	/// found reports whether a tagged default exists, and defaultValue is valid only when it does.
	/// </summary>
	bool getBSDefValTaggedWithParty(long partyCode, long accCode, long itemCode, out double defaultValue, out bool found, int vchType, int fyCode);

	/// <summary>
	/// The sales price of the item's latest sale line on or before upToDate whose MRP equals mrp
	/// (in material centre mcCode when mcCode > 0); 0 when there is none.
	/// </summary>
	double getItemLastSalePrice(int itemCode, int mcCode, DateTime upToDate, double mrp);
}
