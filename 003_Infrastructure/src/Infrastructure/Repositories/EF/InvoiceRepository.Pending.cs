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

        public void refreshContext()
            => throw new NotSupportedException(notInModel(nameof(refreshContext)));

        public List<ExistingVchSummaryDTO> loadExistingVouchersForImport(int vchType)
            => throw new NotSupportedException(notInModel(nameof(loadExistingVouchersForImport)));

        public PendingVchItemResult getPenOrderItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "")
            => throw new NotSupportedException(notInModel(nameof(getPenOrderItemsInVch)));

        public PendingVchItemResult getPenChallanItemsInVch(long partyCode, int vchType, long vchCode = 0L, string refNo = "", DateTime? vchDate = default, string filterText = "", string sortField = "")
            => throw new NotSupportedException(notInModel(nameof(getPenChallanItemsInVch)));

        public PendingVchItemResult getPenQtnItemsInVch(long partyCode, long vchCode = 0L, string refNo = "", int seriesCode = 0, int vchType = 0, DateTime? vchDate = default, string filterText = "", string sortField = "")
            => throw new NotSupportedException(notInModel(nameof(getPenQtnItemsInVch)));

        public string getTran3RefNo(int vchType, long vchCode, long itemCode, long refCode)
            => throw new NotSupportedException(notInModel(nameof(getTran3RefNo)));

        public string getItemDataArrXML(long vchCode, int vchType)
            => throw new NotSupportedException(notInModel(nameof(getItemDataArrXML)));

        public List<ReferenceDTO> getPendingRefs(int refType, int vchType, long partyCode, long itemCode, long exclVchCode = 0L, DateTime? tillDate = default, long mcCode = 0L, long refCode = 0L)
            => throw new NotSupportedException(notInModel(nameof(getPendingRefs)));

        public long getMaxRefCode(int refType, long partyCode, long itemCode)
            => throw new NotSupportedException(notInModel(nameof(getMaxRefCode)));

        public double getRefPrice(long refCode, int vchType, long itemCode, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(getRefPrice)));

        public void getRefBalances(long refCode, int vchType, long itemCode, long exclVchCode, ref double qty, ref double altQty, ref double amount)
            => throw new NotSupportedException(notInModel(nameof(getRefBalances)));

        public void getRefBalancesByRefCode(long refCode, ref double qty, ref double altQty, ref double amount, long exclVchCode = 0L)
            => throw new NotSupportedException(notInModel(nameof(getRefBalancesByRefCode)));

        public double getItemTaxCategoryforSaletype(long itemCode, DateTime date, ref double taxRate, ref double addTaxRate, ref double cessRate, ref double surcharge)
            => throw new NotSupportedException(notInModel(nameof(getItemTaxCategoryforSaletype)));

        public List<MRPDetails> GetMRPPendingStock(long itemCode, long mcCode, DateTime date, long exclVchCode = 0L, bool includeZero = false, bool allMC = false)
            => throw new NotSupportedException(notInModel(nameof(GetMRPPendingStock)));

        public int getStptCodeForVch(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getStptCodeForVch)));

        public int getSTPTVATGSTType(long stptCode)
            => throw new NotSupportedException(notInModel(nameof(getSTPTVATGSTType)));

        public InvoiceDTO getVchRefData(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchRefData)));

        public List<ReferenceDTO> GetPendingReferences(long accCode, double amount, DateTime? tillDate = default, long exclVchCode = 0L, long refCode = 0L, long groupCode = 0L, bool includeAll = false)
            => throw new NotSupportedException(notInModel(nameof(GetPendingReferences)));

        public bool NewRefExist(int refType, long accCode, long exclVchCode, string refNo, out long refCode, out int vchType, out DateTime refDate, out string narration)
            => throw new NotSupportedException(notInModel(nameof(NewRefExist)));

        public long GetNewRefCodeFromRefNo(int refType, long accCode, long exclVchCode, string refNo)
            => throw new NotSupportedException(notInModel(nameof(GetNewRefCodeFromRefNo)));

        public void GetRefGrpNarrationFromRefcode(long refCode, out long groupCode, out string narration)
            => throw new NotSupportedException(notInModel(nameof(GetRefGrpNarrationFromRefcode)));

        public bool checkIfOrderAdjustmentExist(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(checkIfOrderAdjustmentExist)));

        public bool checkIfOrderAdjustmentExistInNextFY(List<string> refNos)
            => throw new NotSupportedException(notInModel(nameof(checkIfOrderAdjustmentExistInNextFY)));

        public bool checkIfChallanAdjustmentExist(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(checkIfChallanAdjustmentExist)));

        public bool checkIfChallanAdjustmentExistInNextFY(List<string> refNos, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(checkIfChallanAdjustmentExistInNextFY)));

        public bool checkIfConsignmentOrderIsAdjusted(string refNo, ref string errorMessage)
            => throw new NotSupportedException(notInModel(nameof(checkIfConsignmentOrderIsAdjusted)));

        public bool checkForExpenseAccountUsedInRCMLiability(long accCode, DateTime date, out string vchNo, out int vchType)
            => throw new NotSupportedException(notInModel(nameof(checkForExpenseAccountUsedInRCMLiability)));

        public bool chkIfGenEwbByIrn(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(chkIfGenEwbByIrn)));

        public void updateDistance4Ewaybill(double distance, long vchCode)
            => throw new NotSupportedException(notInModel(nameof(updateDistance4Ewaybill)));

        public PricingInfo getLastPartyItemPriceFromTran2(long partyCode, long itemCode, int vchType, DateTime date, long mcCode, long exclVchCode, bool inclTax, bool sameParty = true)
            => throw new NotSupportedException(notInModel(nameof(getLastPartyItemPriceFromTran2)));


        public bool purchaseVchnoExistInB2b(string vchNo, long partyCode, string gstin, ref string invoiceNo, ref string message, ref DateTime invoiceDate)
            => throw new NotSupportedException(notInModel(nameof(purchaseVchnoExistInB2b)));

        public List<VchVATSumData> getVchVATSumRst(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchVATSumRst)));

        public void getSaleAndTaxAmt(long vchCode, ref double saleAmount, ref double taxAmount, ref double totalAmount, bool exclusive = false)
            => throw new NotSupportedException(notInModel(nameof(getSaleAndTaxAmt)));

        public bool getVchNoDateFromDB(int vchType, ref string vchNo, ref DateTime vchDate)
            => throw new NotSupportedException(notInModel(nameof(getVchNoDateFromDB)));

        public bool interestVchExist(ref long vchCode, DateTime date, int vchType, int seriesCode, int interestType, long accCode, long partyCode)
            => throw new NotSupportedException(notInModel(nameof(interestVchExist)));

        public void tagInterestVch(long vchCode, int interestType)
            => throw new NotSupportedException(notInModel(nameof(tagInterestVch)));

        public short getVchSourceFromVchCode(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getVchSourceFromVchCode)));

        public void setVchSource(long vchCode, short source)
            => throw new NotSupportedException(notInModel(nameof(setVchSource)));

        public bool hasDueBills(long partyCode, DateTime date, bool includeAll)
            => throw new NotSupportedException(notInModel(nameof(hasDueBills)));

        public List<ReferenceDTO> getPendingOrderRefCol(DateTime date, int seriesCode, int vchType, long partyCode, long itemCode, int orderType, int salesType, long exclVchCode, int consignOption, int status)
            => throw new NotSupportedException(notInModel(nameof(getPendingOrderRefCol)));

        public bool ifCancelRefExist(long vchCode, ref double salesAmount, ref double taxAmount)
            => throw new NotSupportedException(notInModel(nameof(ifCancelRefExist)));

        public bool getCancelRefDateNarration(long vchCode, out DateTime opDate, out string narration)
            => throw new NotSupportedException(notInModel(nameof(getCancelRefDateNarration)));

        public bool saveCanceledRef(ReferenceDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledRef)));

        public long getMCCodePriceForNewRefs(long refCode, ref double salesAmount, ref double taxAmount)
            => throw new NotSupportedException(notInModel(nameof(getMCCodePriceForNewRefs)));

        public DateTime getRefLastDate(long refCode)
            => throw new NotSupportedException(notInModel(nameof(getRefLastDate)));

        public int getVchTypeFromRefCode(long refCode)
            => throw new NotSupportedException(notInModel(nameof(getVchTypeFromRefCode)));

        public void getNewRefNoDate(long refCode, out string refNo, out DateTime opDate)
            => throw new NotSupportedException(notInModel(nameof(getNewRefNoDate)));

        public double getCancelRefQtyForRefCode(long refCode, ref double qty)
            => throw new NotSupportedException(notInModel(nameof(getCancelRefQtyForRefCode)));

        public double getParamRefBalances(long refCode, long itemCode, string param1, string param2, string param3, string param4, string param5, ref double qty, double price)
            => throw new NotSupportedException(notInModel(nameof(getParamRefBalances)));

        public int getParamVchTypeFromVchCode(long vchCode, int vchType, string param1, string param2, string param3, string param4, string param5)
            => throw new NotSupportedException(notInModel(nameof(getParamVchTypeFromVchCode)));

        public MultiParamStockDataDTO getCanceledParamRefDetails(long refCode, int vchType, string param1, string param2, string param3, string param4, string param5, double qty)
            => throw new NotSupportedException(notInModel(nameof(getCanceledParamRefDetails)));

        public MultiParamStockDataDTO getParamRefDets(long refCode, int vchType, string param1, string param2, string param3, string param4, string param5, int index, double qty)
            => throw new NotSupportedException(notInModel(nameof(getParamRefDets)));

        public bool saveCanceledParamRef(MultiParamStockDataDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledParamRef)));

        public bool saveCanceledRefCom(ReferenceDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledRefCom)));

        public bool saveCanceledParamRefCom(MultiParamStockDataDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledParamRefCom)));

        public bool getBSDefValTaggedWithParty(long partyCode, long accCode, long itemCode, out double defaultValue, out bool found, int vchType, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getBSDefValTaggedWithParty)));
    }
}
