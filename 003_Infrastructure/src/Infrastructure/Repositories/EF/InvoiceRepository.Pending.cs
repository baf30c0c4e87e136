using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The IInvoiceRepository members not written yet: each reads or writes voucher data the company
    /// model does not hold yet (item lines with batches, taxes and schemes, billing details, XML
    /// export/import, e-invoice JSON, documents, ...), so it refuses with NotSupportedException
    /// instead of giving an answer. The written members are in InvoiceRepository.Members.cs.
    /// </summary>
    public partial class InvoiceRepository
    {
        private static string notInModel(string member) => "IInvoiceRepository." + member + " is not written yet: the company model does not hold its data.";

        public string getInvoiceByCodeForYear(long code, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getInvoiceByCodeForYear)));

        public string getItemHSNForYear(string itemName, DateTime date, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getItemHSNForYear)));

        public bool getItemWiseDiscMarkupTypeForYear(int fyCode, out int discountType, out int markupType)
            => throw new NotSupportedException(notInModel(nameof(getItemWiseDiscMarkupTypeForYear)));

        public double getVchAmountForYear(long vchCode, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getVchAmountForYear)));

        public bool getVchTypeAndDateForYear(long vchCode, int fyCode, out int vchType, out DateTime vchDate)
            => throw new NotSupportedException(notInModel(nameof(getVchTypeAndDateForYear)));

        public void refreshContext()
            => throw new NotSupportedException(notInModel(nameof(refreshContext)));

        public List<ExistingVchSummaryDTO> loadExistingVouchersForImport(int vchType)
            => throw new NotSupportedException(notInModel(nameof(loadExistingVouchersForImport)));

        public bool isVchSeriesUsedInSync(int vchType, long seriesCode)
            => throw new NotSupportedException(notInModel(nameof(isVchSeriesUsedInSync)));

        public int getPartyTypeOfDealerGST(long partyCode)
            => throw new NotSupportedException(notInModel(nameof(getPartyTypeOfDealerGST)));

        public int getDrCrNoteSectionFromVoucher(string vchNo, DateTime vchDate, int vchType)
            => throw new NotSupportedException(notInModel(nameof(getDrCrNoteSectionFromVoucher)));

        public bool ifBlankPortAddressExist(string cacheKey)
            => throw new NotSupportedException(notInModel(nameof(ifBlankPortAddressExist)));

        public string getTran3RefNo(int vchType, long vchCode, long itemCode, long refCode)
            => throw new NotSupportedException(notInModel(nameof(getTran3RefNo)));

        public string getItemDataArrXML(long vchCode, int vchType)
            => throw new NotSupportedException(notInModel(nameof(getItemDataArrXML)));

        public double getItemTaxCategoryforSaletype(long itemCode, DateTime date, ref double taxRate, ref double addTaxRate, ref double cessRate, ref double surcharge)
            => throw new NotSupportedException(notInModel(nameof(getItemTaxCategoryforSaletype)));

        public List<MRPDetails> GetMRPPendingStock(long itemCode, long mcCode, DateTime date, long exclVchCode = 0L, bool includeZero = false, bool allMC = false)
            => throw new NotSupportedException(notInModel(nameof(GetMRPPendingStock)));

        public List<ItemLastTransactions> getItemLastTransactionsForSalePurc(string itemName, string partyName, int vchType, int count, DateTime date, long exclVchCode, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getItemLastTransactionsForSalePurc)));

        public int getStptCodeForVch(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getStptCodeForVch)));

        public int getSTPTVATGSTType(long stptCode)
            => throw new NotSupportedException(notInModel(nameof(getSTPTVATGSTType)));

        public InvoiceDTO getVchRefData(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchRefData)));

        public void AddToHelp2(long code, int helpType, string text)
            => throw new NotSupportedException(notInModel(nameof(AddToHelp2)));

        public short getITCClaimedStatus(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getITCClaimedStatus)));

        public bool checkIfOrderAdjustmentExistInNextFY(List<string> refNos)
            => throw new NotSupportedException(notInModel(nameof(checkIfOrderAdjustmentExistInNextFY)));

        public bool checkIfChallanAdjustmentExistInNextFY(List<string> refNos, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(checkIfChallanAdjustmentExistInNextFY)));

        public bool checkIfConsignmentOrderIsAdjusted(string refNo, ref string errorMessage)
            => throw new NotSupportedException(notInModel(nameof(checkIfConsignmentOrderIsAdjusted)));

        public bool checkForExpenseAccountUsedInRCMLiability(long accCode, DateTime date, out string vchNo, out int vchType)
            => throw new NotSupportedException(notInModel(nameof(checkForExpenseAccountUsedInRCMLiability)));

        public bool chkIfGenEwbByIrn(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(chkIfGenEwbByIrn)));

        public bool checkIfEInvAppForVch(long vchCode, out string message)
            => throw new NotSupportedException(notInModel(nameof(checkIfEInvAppForVch)));

        public void updateDistance4Ewaybill(double distance, long vchCode)
            => throw new NotSupportedException(notInModel(nameof(updateDistance4Ewaybill)));

        public (string ackNo, DateTime? ackDate, string irnNo, DateTime? vehUpdDateTime) getEInvoiceEWayBillDetsFromVchCode(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getEInvoiceEWayBillDetsFromVchCode)));

        public PricingInfo getLastPartyItemPriceFromTran2(long partyCode, long itemCode, int vchType, DateTime date, long mcCode, long exclVchCode, bool inclTax, bool sameParty = true)
            => throw new NotSupportedException(notInModel(nameof(getLastPartyItemPriceFromTran2)));

        public List<EWayBillVchDTO> getVouchersForPurchaseBillDet(DateTime fromDate, DateTime toDate, string vchNo = "", int seriesCode = 0, long partyCode = 0L, bool pendingOnly = true, string billNo = "", string partyName = "")
            => throw new NotSupportedException(notInModel(nameof(getVouchersForPurchaseBillDet)));

        public List<EWayBillVchDTO> getEWayBillVchList(int vchType, long seriesCode, DateTime fromDate, DateTime toDate, bool pendingOnly, long partyCode, int status, List<long> vchCodes = null)
            => throw new NotSupportedException(notInModel(nameof(getEWayBillVchList)));

        public List<long> GetAllMC(long mcCode, bool includeSelf, long groupCode, long exclCode = 0L)
            => throw new NotSupportedException(notInModel(nameof(GetAllMC)));

        public Dictionary<int, List<ItemSerialNoDataDTO>> getSerialNumbersByVchCode(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getSerialNumbersByVchCode)));

        public bool checkVchNo4SalePurcRetValidation(long partyCode, string vchNo, int vchType, long exclVchCode, ref long vchCode, ref DateTime vchDate, ref string seriesName, ref string errorMessage)
            => throw new NotSupportedException(notInModel(nameof(checkVchNo4SalePurcRetValidation)));

        public bool purchaseVchnoExistInB2b(string vchNo, long partyCode, string gstin, ref string invoiceNo, ref string message, ref DateTime invoiceDate)
            => throw new NotSupportedException(notInModel(nameof(purchaseVchnoExistInB2b)));

        public List<VchVATSumData> getVchVATSumRst(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchVATSumRst)));

        public void getSaleAndTaxAmt(long vchCode, ref double saleAmount, ref double taxAmount, ref double totalAmount, bool exclusive = false)
            => throw new NotSupportedException(notInModel(nameof(getSaleAndTaxAmt)));

        public void getSaleAndTaxAmt4GSTINDIA(long vchCode, ref double saleAmount, ref double igst, ref double cgst, ref double sgst, ref int taxType, ref double cess, ref double totalAmount)
            => throw new NotSupportedException(notInModel(nameof(getSaleAndTaxAmt4GSTINDIA)));

        public bool getVchNoDateFromDB(int vchType, ref string vchNo, ref DateTime vchDate)
            => throw new NotSupportedException(notInModel(nameof(getVchNoDateFromDB)));

        public bool advanceTaxAccVchExist(ref long vchCode, DateTime date, int vchType, long accCode)
            => throw new NotSupportedException(notInModel(nameof(advanceTaxAccVchExist)));

        public bool interestVchExist(ref long vchCode, DateTime date, int vchType, int seriesCode, long accCode, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(interestVchExist)));

        public bool interestVchExist(ref long vchCode, DateTime date, int vchType, int seriesCode, int interestType, long accCode, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(interestVchExist)));

        public void tagInterestVch(long vchCode, int interestType)
            => throw new NotSupportedException(notInModel(nameof(tagInterestVch)));

        public bool differentialITCAdjVchExist(ref long vchCode, DateTime fromDate, DateTime toDate, int vchType, int seriesCode)
            => throw new NotSupportedException(notInModel(nameof(differentialITCAdjVchExist)));

        public bool gstSummaryVchExist(ref long vchCode, DateTime fromDate, DateTime toDate, int vchType, long accCode, int summaryType = -1)
            => throw new NotSupportedException(notInModel(nameof(gstSummaryVchExist)));

        public AdvanceVchConfigDTO loadConfigDataForAdvanceVchPosting(int vchType, long accCode)
            => throw new NotSupportedException(notInModel(nameof(loadConfigDataForAdvanceVchPosting)));

        public void saveConfigDataForAdvanceVchPosting(int vchType, long accCode, AdvanceVchConfigDTO config)
            => throw new NotSupportedException(notInModel(nameof(saveConfigDataForAdvanceVchPosting)));

        public void saveClearAccBalConfig(int vchType, int seriesCode, int clearType, bool includeDebit, bool includeCredit, double limit)
            => throw new NotSupportedException(notInModel(nameof(saveClearAccBalConfig)));

        public bool loadClearAccBalConfig(out int vchType, out int seriesCode, out int clearType, out bool includeDebit, out bool includeCredit, out double limit)
            => throw new NotSupportedException(notInModel(nameof(loadClearAccBalConfig)));

        public short getVchSourceFromVchCode(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchSourceFromVchCode)));

        public void setVchSource(long vchCode, short source)
            => throw new NotSupportedException(notInModel(nameof(setVchSource)));

        public bool checkForDuplicateRCMInvoiceNo(string invoiceNo, long exclVchCode)
            => throw new NotSupportedException(notInModel(nameof(checkForDuplicateRCMInvoiceNo)));

        public InvoiceSubjectDTO getInvoiceSubject(int vchType)
            => throw new NotSupportedException(notInModel(nameof(getInvoiceSubject)));

        public void updateGoogleDriveDocLink(long vchCode, string docLink)
            => throw new NotSupportedException(notInModel(nameof(updateGoogleDriveDocLink)));

        public void updateGoogleDriveDocName(long vchCode, string docName)
            => throw new NotSupportedException(notInModel(nameof(updateGoogleDriveDocName)));

        public BillingDetDTO loadBillingDet(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(loadBillingDet)));

        public bool saveBillingDet(long vchCode, BillingDetDTO billingDet)
            => throw new NotSupportedException(notInModel(nameof(saveBillingDet)));

        public List<InvoiceDTO> loadVouchersForDateWiseBilling(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, int status, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(loadVouchersForDateWiseBilling)));

        public bool saveBulkBillingDet(List<InvoiceDTO> invoices)
            => throw new NotSupportedException(notInModel(nameof(saveBulkBillingDet)));

        public bool checkIfPDCExistsTillDate(DateTime tillDate)
            => throw new NotSupportedException(notInModel(nameof(checkIfPDCExistsTillDate)));

        public bool hasDueBills(long partyCode, DateTime date, bool includeAll)
            => throw new NotSupportedException(notInModel(nameof(hasDueBills)));

        public BillingDetDTO getDataAccToBillingKeyField(int keyField, string keyValue, long partyCode = 0L, long itemCode = 0L, long exclVchCode = 0L)
            => throw new NotSupportedException(notInModel(nameof(getDataAccToBillingKeyField)));

        public List<GeneralDTO> loadLV(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, string filter)
            => throw new NotSupportedException(notInModel(nameof(loadLV)));

        public string getParty(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getParty)));

        public string formatName(long masterCode)
            => throw new NotSupportedException(notInModel(nameof(formatName)));

        public bool docEnabled(long docCode)
            => throw new NotSupportedException(notInModel(nameof(docEnabled)));

        public long getMCCodePriceForNewRefs(long refCode, ref double salesAmount, ref double taxAmount)
            => throw new NotSupportedException(notInModel(nameof(getMCCodePriceForNewRefs)));

        public bool checkIfParameterExistForReference(long refCode)
            => throw new NotSupportedException(notInModel(nameof(checkIfParameterExistForReference)));

        public bool saveCanceledParamRef(MultiParamStockDataDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledParamRef)));

        public bool getBSDefValTaggedWithParty(long partyCode, long accCode, long itemCode, out double defaultValue, out bool found, int vchType, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getBSDefValTaggedWithParty)));
    }
}
