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


        public string getTran3RefNo(int vchType, long vchCode, long itemCode, long refCode)
            => throw new NotSupportedException(notInModel(nameof(getTran3RefNo)));

        public string getItemDataArrXML(long vchCode, int vchType)
            => throw new NotSupportedException(notInModel(nameof(getItemDataArrXML)));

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

        public void updateDistance4Ewaybill(double distance, long vchCode)
            => throw new NotSupportedException(notInModel(nameof(updateDistance4Ewaybill)));

        public PricingInfo getLastPartyItemPriceFromTran2(long partyCode, long itemCode, int vchType, DateTime date, long mcCode, long exclVchCode, bool inclTax, bool sameParty = true)
            => throw new NotSupportedException(notInModel(nameof(getLastPartyItemPriceFromTran2)));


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


        public long getMCCodePriceForNewRefs(long refCode, ref double salesAmount, ref double taxAmount)
            => throw new NotSupportedException(notInModel(nameof(getMCCodePriceForNewRefs)));


        public bool saveCanceledParamRef(MultiParamStockDataDTO cancelRef)
            => throw new NotSupportedException(notInModel(nameof(saveCanceledParamRef)));

        public bool getBSDefValTaggedWithParty(long partyCode, long accCode, long itemCode, out double defaultValue, out bool found, int vchType, int fyCode)
            => throw new NotSupportedException(notInModel(nameof(getBSDefValTaggedWithParty)));
    }
}
