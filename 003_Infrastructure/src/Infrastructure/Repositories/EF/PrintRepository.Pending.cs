using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.DTOs;
using Domain.Entities;
using Controller.Interfaces;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The IPrintRepository members not written yet: each reads voucher or master data the company model
/// does not hold yet (tax sums, optional fields, instruments, e-way bills, script generation, hardware
/// configuration, ...), so it refuses with NotSupportedException instead of giving an answer. The
/// written members are in PrintRepository.Formats.cs.
/// </summary>
public partial class PrintRepository
{
    private static string notInModel(string member) => "IPrintRepository." + member + " is not written yet: the company model does not hold its data.";

    public bool getMultiTaxStatus(int repId)
        => throw new NotSupportedException(notInModel(nameof(getMultiTaxStatus)));

    public string getStptMastDto(int vchType, short stptSeqNo)
        => throw new NotSupportedException(notInModel(nameof(getStptMastDto)));

    public string masterCode2Choice(long masterCode, int day)
        => throw new NotSupportedException(notInModel(nameof(masterCode2Choice)));

    public string getMarkupStructDetails(string markupStructName, bool fetchMrpOnly = false)
        => throw new NotSupportedException(notInModel(nameof(getMarkupStructDetails)));

    public double GetItemNettAmtInVch(long vchCode, long itemCode)
        => throw new NotSupportedException(notInModel(nameof(GetItemNettAmtInVch)));

    public List<VchVATSumData> GetVchVATSumData(long vchCode)
        => throw new NotSupportedException(notInModel(nameof(GetVchVATSumData)));

    public MasterSupportTaxData GetMasterSupportTaxData(long vchCode)
        => throw new NotSupportedException(notInModel(nameof(GetMasterSupportTaxData)));

    public List<Tran2ItemData> GetTran2ItemData(long vchCode, long itemCode)
        => throw new NotSupportedException(notInModel(nameof(GetTran2ItemData)));

    public List<VchVatSumItemWiseData> GetVchVatSumItemWiseData(long vchCode, long itemCode)
        => throw new NotSupportedException(notInModel(nameof(GetVchVatSumItemWiseData)));

    public List<VchGstDistinctRateDto> GetVchGstSumDistinctRates(long vchCode)
        => throw new NotSupportedException(notInModel(nameof(GetVchGstSumDistinctRates)));

    public List<VchVatSumDto> GetVchGstSumGroupedByRate(long vchCode, double normalRate, double? discNCrNTDSAmt, double? TCSAmt)
        => throw new NotSupportedException(notInModel(nameof(GetVchGstSumGroupedByRate)));

    public AdditionalPrintingOptionsDto loadAdditionalPrintOptions()
        => throw new NotSupportedException(notInModel(nameof(loadAdditionalPrintOptions)));

    public void deleteFormat(int repId, int configCat, string pFmt, bool isDashboard)
        => throw new NotSupportedException(notInModel(nameof(deleteFormat)));

    public void saveFormat(int repId, int configCat, string pFmt)
        => throw new NotSupportedException(notInModel(nameof(saveFormat)));

    public List<AccRegFldDTO> getAccRegCols(int repId, int configCat, string formatName = "")
        => throw new NotSupportedException(notInModel(nameof(getAccRegCols)));

    public void updateAccRegCols(List<AccRegFldDTO> dtoList, int repId, int configCat, bool isDelete, string formatName = "", int vchTypeCode = 0)
        => throw new NotSupportedException(notInModel(nameof(updateAccRegCols)));

    public Dictionary<string, List<string>> createScript(int vchType, int series, string optField, ref string prFormat, ref string pdfName, ref string excelFileName, ref string buttonsToSelect)
        => throw new NotSupportedException(notInModel(nameof(createScript)));

    public DateTime getCreationTIme(int vchCode)
        => throw new NotSupportedException(notInModel(nameof(getCreationTIme)));

    public string getNarration1(int vchCode)
        => throw new NotSupportedException(notInModel(nameof(getNarration1)));

    public string getInvoiceDescription(int vchCode)
        => throw new NotSupportedException(notInModel(nameof(getInvoiceDescription)));

    public string getItemDetails(string itemsSummary)
        => throw new NotSupportedException(notInModel(nameof(getItemDetails)));

    public string getBSMastDet(string tagInvoiceCategory)
        => throw new NotSupportedException(notInModel(nameof(getBSMastDet)));

    public double getDiscountPercent(int vchCode, int txnSrNo, int adjSrNo)
        => throw new NotSupportedException(notInModel(nameof(getDiscountPercent)));

    public bool saveHardwareConfig(UserPreferencesEntity up, UserPreferences1Entity userPreferences1Entity)
        => throw new NotSupportedException(notInModel(nameof(saveHardwareConfig)));

    public double getListPriceForItem(int vchCode, int itemCode)
        => throw new NotSupportedException(notInModel(nameof(getListPriceForItem)));

    public bool checkIfParty(int accCode)
        => throw new NotSupportedException(notInModel(nameof(checkIfParty)));

    public void deleteExistingScript(int repId)
        => throw new NotSupportedException(notInModel(nameof(deleteExistingScript)));

    public string getInstrumentNo(int vchCode, bool isPickFirst = false, int instrumentType = 0)
        => throw new NotSupportedException(notInModel(nameof(getInstrumentNo)));

    public int getInstrumentType(int vchCode, bool isPickFirst = false, int instrumentNo = 0)
        => throw new NotSupportedException(notInModel(nameof(getInstrumentType)));

    public List<string> getOptionalFieldNames(int repId)
        => throw new NotSupportedException(notInModel(nameof(getOptionalFieldNames)));

    public double getDiscAmt(int vchCode, int txnSrNo, int adjSrNo)
        => throw new NotSupportedException(notInModel(nameof(getDiscAmt)));

    public bool getOptionalFieldToPrintMode(int reprot, ref bool mode)
        => throw new NotSupportedException(notInModel(nameof(getOptionalFieldToPrintMode)));

    public double getSurchargeAmt(int vchCode, int txnSrNo)
        => throw new NotSupportedException(notInModel(nameof(getSurchargeAmt)));

    public double getAccessAmt(int vchCode, int txnSrNo)
        => throw new NotSupportedException(notInModel(nameof(getAccessAmt)));

    public MCDTO getMCDetailsForStkTransfer(int vchCode, bool fromdestination = false)
        => throw new NotSupportedException(notInModel(nameof(getMCDetailsForStkTransfer)));

    public string getEwayBillNo(int vchCode)
        => throw new NotSupportedException(notInModel(nameof(getEwayBillNo)));

    public string getBrokerName(int accCode)
        => throw new NotSupportedException(notInModel(nameof(getBrokerName)));

    public Dictionary<int, string> getItemOptionalFields(int vchCode)
        => throw new NotSupportedException(notInModel(nameof(getItemOptionalFields)));

}
