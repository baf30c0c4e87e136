using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Constants;
using Controller.Services;
using Domain;
using Newtonsoft.Json.Linq;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The IMasterServiceRepository members that no caller reaches yet: each refuses with
/// NotSupportedException instead of giving an answer. The written members are in the other
/// MasterServiceRepository.*.cs files.
/// </summary>
public partial class MasterServiceRepository
{
    private static string notInModel(string member) => "IMasterServiceRepository." + member + " is not written yet: the company model does not hold its data.";

    public bool checkIfAnyRejectedVchExistForUser(string userName, bool isAdmin)
        => throw new NotSupportedException(notInModel(nameof(checkIfAnyRejectedVchExistForUser)));

    public ApprovalDetailsDTO loadCheckListDet(bool isMaster, long code)
        => throw new NotSupportedException(notInModel(nameof(loadCheckListDet)));

    public int unrejectMasters(IEnumerable<int> codes)
        => throw new NotSupportedException(notInModel(nameof(unrejectMasters)));

    public int unrejectVouchers(IEnumerable<int> codes)
        => throw new NotSupportedException(notInModel(nameof(unrejectVouchers)));

    public int getApprovalStatus(long code, bool isMaster)
        => throw new NotSupportedException(notInModel(nameof(getApprovalStatus)));

    public int getRejectionStatus(long code, bool isMaster)
        => throw new NotSupportedException(notInModel(nameof(getRejectionStatus)));

    public string getRejectionReason(long code, bool isMaster)
        => throw new NotSupportedException(notInModel(nameof(getRejectionReason)));

    public void patchVoucherCheckListNotes(IEnumerable<int> codes, string notes)
        => throw new NotSupportedException(notInModel(nameof(patchVoucherCheckListNotes)));

    public bool isMasterSynced(string name, int mastType)
        => throw new NotSupportedException(notInModel(nameof(isMasterSynced)));

    public (double?, double?, double?) getOpBalsFromFolio(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(getOpBalsFromFolio)));

    public (double, double) getCurrentBalofVch(int mastCode, int vchType, int seriesCode, long vchCode)
        => throw new NotSupportedException(notInModel(nameof(getCurrentBalofVch)));

    public (double, double, double, double) getDailySumTotals(int mastCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getDailySumTotals)));

    public (double, double) getPDCBalance(int mastCode, int vchType, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getPDCBalance)));

    public bool checkMultiBranchOpBals(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(checkMultiBranchOpBals)));

    public bool checkMultiCurrency(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(checkMultiCurrency)));

    public (double, double)? getBranchOpBalTran4(int mastCode, int branchCode)
        => throw new NotSupportedException(notInModel(nameof(getBranchOpBalTran4)));

    public (double, double)? getBranchAndCurOpBalTran4(int mastCode, int branchCode, int currencyCode)
        => throw new NotSupportedException(notInModel(nameof(getBranchAndCurOpBalTran4)));

    public (double, double) getAccClosingBalForBranchAndCurTransBal(int mastCode, DateTime date, long vchCode, List<int> branchCodes, bool includeAll, int currencyCode)
        => throw new NotSupportedException(notInModel(nameof(getAccClosingBalForBranchAndCurTransBal)));

    public double getCurOpBalFromTran4(int mastCode, int currencyCode, out double curBal)
        => throw new NotSupportedException(notInModel(nameof(getCurOpBalFromTran4)));

    public double getCCOpBalD1FromTran4(long ccCode, long accCode)
        => throw new NotSupportedException(notInModel(nameof(getCCOpBalD1FromTran4)));

    public double getTran5SumForCC(int ccCode, DateTime date, int accCode = 0)
        => throw new NotSupportedException(notInModel(nameof(getTran5SumForCC)));

    public string getItemCodeOfItemForParticularParty(int itemCode, int partyCode)
        => throw new NotSupportedException(notInModel(nameof(getItemCodeOfItemForParticularParty)));

    public (double, double) getAccClosingBalForCurTransBal(int mastCode, int currencyCode, DateTime date, long vchCode)
        => throw new NotSupportedException(notInModel(nameof(getAccClosingBalForCurTransBal)));

    public double getAccReconcileBal(int mastCode, DateTime fromDate, DateTime toDate, bool reconciled, int branchCode = 0)
        => throw new NotSupportedException(notInModel(nameof(getAccReconcileBal)));

    public List<BankRecoChequeDTO> getUnclearedEntries(int mastCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getUnclearedEntries)));

    public (double, double, double, double, double, double) getMasterSumFromDailySum(int mastType, int mastCode, int mcCode, DateTime fromDate, DateTime toDate)
        => throw new NotSupportedException(notInModel(nameof(getMasterSumFromDailySum)));

    public string getPartyNameByUdyamNo(string udyamNo, int mastCode)
        => throw new NotSupportedException(notInModel(nameof(getPartyNameByUdyamNo)));


    public List<(long, string, string)> getItemsForAliasGeneration(bool onlyWithoutAlias)
        => throw new NotSupportedException(notInModel(nameof(getItemsForAliasGeneration)));

    public void deleteMasterRecord(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(deleteMasterRecord)));

    public void deleteFromTran10(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(deleteFromTran10)));

    public void deleteCaptionDetailsOfSeriesFromConfig(int seriesCode)
        => throw new NotSupportedException(notInModel(nameof(deleteCaptionDetailsOfSeriesFromConfig)));

    public void addRec2Help1Db(int mastCode, string name, string alias, int mastType, int parentGrp, int stateCode, string printName, int taxType, int seriesGrpCode, int deactiveFlag, string gstin, List<MultiAliasDTO> multiAliases = null)
        => throw new NotSupportedException(notInModel(nameof(addRec2Help1Db)));

    public bool isMasterTaggedInJobWorkConfig(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(isMasterTaggedInJobWorkConfig)));

    public bool isMasterTaggedInTriggerOrSelectiveApproval(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(isMasterTaggedInTriggerOrSelectiveApproval)));

    public bool isSeriesUsedInVoucherSeriesGroup(int seriesCode)
        => throw new NotSupportedException(notInModel(nameof(isSeriesUsedInVoucherSeriesGroup)));


    public ItemSerialNoDetail getLastItemAutoSerialNumber(int itemCode, DateTime date, int vchType, int seriesCode)
        => throw new NotSupportedException(notInModel(nameof(getLastItemAutoSerialNumber)));

    public (short?, double?, double?, double?) getItemPurcPriceDetails(long itemCode)
        => throw new NotSupportedException(notInModel(nameof(getItemPurcPriceDetails)));

    public (double, double) getItemMRPOpBal(long itemCode, DateTime date, double mrp, double qty, long mcCode, bool includeAll)
        => throw new NotSupportedException(notInModel(nameof(getItemMRPOpBal)));

    public (double, double, double)? getItemDailySumDetails(long itemCode, long mcCode, DateTime date, bool upToDate)
        => throw new NotSupportedException(notInModel(nameof(getItemDailySumDetails)));

    public (double, double, double) getOpBalsFromMCOpStock(long itemCode, long mcCode)
        => throw new NotSupportedException(notInModel(nameof(getOpBalsFromMCOpStock)));

    public (double, double) getItemClosingBals(long itemCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getItemClosingBals)));

    public (double, double)? getItemMCClosingBalsFromDailySum(long itemCode, long mcCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getItemMCClosingBalsFromDailySum)));

    public DateTime? getStockUpdationDate(long itemCode)
        => throw new NotSupportedException(notInModel(nameof(getStockUpdationDate)));

    public (double, double) getCurrentBalofVchForItem(int vchType, long itemCode, long mcCode, long vchCode)
        => throw new NotSupportedException(notInModel(nameof(getCurrentBalofVchForItem)));

    public List<Tran2ItemDataDTO> getTran2ItemDataRecords(long itemCode, long mcCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getTran2ItemDataRecords)));

    public bool dailySumExists(long itemCode, long mcCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(dailySumExists)));

    public void upsertDailySum(long itemCode, long mcCode, DateTime date, double qtyIn, double qtyOut, double altQtyIn, double altQtyOut, double amountIn, double amountOut, double closingQty, double closingAltQty, double closingAmount, double closingValue)
        => throw new NotSupportedException(notInModel(nameof(upsertDailySum)));

    public void deleteOrphanDailySums(long itemCode, long mcCode, DateTime fromDate, List<DateTime> validDates)
        => throw new NotSupportedException(notInModel(nameof(deleteOrphanDailySums)));

    public List<long> getAllMCForItemTran(long itemCode)
        => throw new NotSupportedException(notInModel(nameof(getAllMCForItemTran)));

    public void updateGrpMasterForCrossLoop(long mastCode)
        => throw new NotSupportedException(notInModel(nameof(updateGrpMasterForCrossLoop)));

    public void updateFolioSummaryInParentGrps(long mastCode, List<long> parentGrps, bool subtract)
        => throw new NotSupportedException(notInModel(nameof(updateFolioSummaryInParentGrps)));

    public double[] getMasterSumFromDailySum(short mastType, long mastCode, long mcCode, DateTime fromDate, DateTime toDate)
        => throw new NotSupportedException(notInModel(nameof(getMasterSumFromDailySum)));

    public void getMasterMonthlySumFromDailySum(short mastType, long mastCode, long mcCode, out double[] debit, out double[] credit, out double[] qtyIn, out double[] qtyOut, out double[] altQtyIn, out double[] altQtyOut)
        => throw new NotSupportedException(notInModel(nameof(getMasterMonthlySumFromDailySum)));

    public double[] getAccSumFromTrans(long mastCode, DateTime fromDate, DateTime toDate, long branchCode, long currencyCode, bool includeAll)
        => throw new NotSupportedException(notInModel(nameof(getAccSumFromTrans)));

    public double[] getCcSumFromTrans(long ccCode, DateTime fromDate, DateTime toDate)
        => throw new NotSupportedException(notInModel(nameof(getCcSumFromTrans)));

    public void updateFolioFromTran(long mastCode, short mastType, int monthCount, double[] debit, double[] credit, double[] qtyIn, double[] qtyOut, double[] altQtyIn, double[] altQtyOut)
        => throw new NotSupportedException(notInModel(nameof(updateFolioFromTran)));

    public void updateMastDailySum(short mastType, long mastCode, long mcCode, long vchCode, DateTime? oldDate, DateTime? newDate, double oldDebit, double oldCredit, double oldQty, double newDebit, double newCredit, double newQty)
        => throw new NotSupportedException(notInModel(nameof(updateMastDailySum)));

    public bool checkForGeneralLedgerByCode(long mastCode)
        => throw new NotSupportedException(notInModel(nameof(checkForGeneralLedgerByCode)));

    public bool getItemMCCriticalLevelVal(long itemCode, long mcCode, out double value, int levelType)
        => throw new NotSupportedException(notInModel(nameof(getItemMCCriticalLevelVal)));

    public void updateMastDailySumForYear(long mastCode, long mcCode, short mastType)
        => throw new NotSupportedException(notInModel(nameof(updateMastDailySumForYear)));

    public void initFolio()
        => throw new NotSupportedException(notInModel(nameof(initFolio)));

    public (List<string>, List<string>, List<string>, List<string>, List<string>, List<string>) updateAllGrpList()
        => throw new NotSupportedException(notInModel(nameof(updateAllGrpList)));

    public void deleteAllDailySum()
        => throw new NotSupportedException(notInModel(nameof(deleteAllDailySum)));

    public List<(int, short, string, int, int, bool)> getMastersForBalanceUpdate()
        => throw new NotSupportedException(notInModel(nameof(getMastersForBalanceUpdate)));

    public List<VchSeriesGroupDTO> getMasterSeriesGroupList()
        => throw new NotSupportedException(notInModel(nameof(getMasterSeriesGroupList)));

    public bool updateMasterBalances(int mastType)
        => throw new NotSupportedException(notInModel(nameof(updateMasterBalances)));

    public int getVchSeriesGrpCodeForUser(string userName)
        => throw new NotSupportedException(notInModel(nameof(getVchSeriesGrpCodeForUser)));

    public bool checkIfVchConfigExistsForVOF(long mastCode)
        => throw new NotSupportedException(notInModel(nameof(checkIfVchConfigExistsForVOF)));

    public bool checkIfRecordExistsForVOI(int vchType, long mastCode)
        => throw new NotSupportedException(notInModel(nameof(checkIfRecordExistsForVOI)));

    public bool tranExistForSettlementMode(long mastCode, int vchType, bool isSettlement)
        => throw new NotSupportedException(notInModel(nameof(tranExistForSettlementMode)));

    public List<DSMastDTO> loadDiscStructures(int discType)
        => throw new NotSupportedException(notInModel(nameof(loadDiscStructures)));


    public long getBillRefGrpInItemGrp(long itemCode, out int refType, out int refGrpType)
        => throw new NotSupportedException(notInModel(nameof(getBillRefGrpInItemGrp)));

    public long getBillRefGrpInMC(long mcCode, out int refType, out int refGrpType)
        => throw new NotSupportedException(notInModel(nameof(getBillRefGrpInMC)));

    public string genQryInStrForParentGrps(long mastCode, int mastType)
        => throw new NotSupportedException(notInModel(nameof(genQryInStrForParentGrps)));

    public string genQryInStrFromCol(List<long> codes, bool quote = false)
        => throw new NotSupportedException(notInModel(nameof(genQryInStrFromCol)));

    public List<string> getGrpList(int mastType)
        => throw new NotSupportedException(notInModel(nameof(getGrpList)));

    public List<int> getAllItemCodesforMultipleAliases()
        => throw new NotSupportedException(notInModel(nameof(getAllItemCodesforMultipleAliases)));

    public bool multipleAccAliasExist()
        => throw new NotSupportedException(notInModel(nameof(multipleAccAliasExist)));

    public void deleteAllMasterMultipleAccAlias()
        => throw new NotSupportedException(notInModel(nameof(deleteAllMasterMultipleAccAlias)));

    public List<int> getAllAccCodesforMultipleAliases()
        => throw new NotSupportedException(notInModel(nameof(getAllAccCodesforMultipleAliases)));

    public void writeAccMultiAliasMasterSupport(int mastCode, List<AddressDTO> addresses)
        => throw new NotSupportedException(notInModel(nameof(writeAccMultiAliasMasterSupport)));

    public void deleteMastFootPrintForMastType(int mastType)
        => throw new NotSupportedException(notInModel(nameof(deleteMastFootPrintForMastType)));

    public void deleteAllItemMastDescWithFootPrint()
        => throw new NotSupportedException(notInModel(nameof(deleteAllItemMastDescWithFootPrint)));

    public void getScheduleIIITagLinkedInAcGrp(int grpCode, out int headCode, out int subHeadCode)
        => throw new NotSupportedException(notInModel(nameof(getScheduleIIITagLinkedInAcGrp)));

    public udtGeneral getDetailsFromMultipleAliasofItem(long itemCode, string alias)
        => throw new NotSupportedException(notInModel(nameof(getDetailsFromMultipleAliasofItem)));


    public void updateSilentConfigSPFromPPConfig(string path)
        => throw new NotSupportedException(notInModel(nameof(updateSilentConfigSPFromPPConfig)));

    public bool getVchReviewFlag()
        => throw new NotSupportedException(notInModel(nameof(getVchReviewFlag)));

    public (DateTime, double) getLastPurcDateOfParam(string param1, string param2, string param3, string param4, string param5, long itemCode, int vchType, DateTime date, double mrp)
        => throw new NotSupportedException(notInModel(nameof(getLastPurcDateOfParam)));

    public double calSalesPrice4Grouping(long itemCode, List<string> paramValues, double purcPrice)
        => throw new NotSupportedException(notInModel(nameof(calSalesPrice4Grouping)));

    public double getCurrStockForUnit(string unitName, ItemDTO item, double mainQty, double altQty)
        => throw new NotSupportedException(notInModel(nameof(getCurrStockForUnit)));

    public (bool, ParamStockDetails, bool) getParamDetailsFromBCNAtDate(string bcn, long itemCode, long mcCode, DateTime date)
        => throw new NotSupportedException(notInModel(nameof(getParamDetailsFromBCNAtDate)));

    public List<ParamStockDetails> getPendingItemParamStockForJobWorkVch(long itemCode, long mcCode, long vchCode, DateTime date, int vchType, int seriesCode, int stockType, long partyCode)
        => throw new NotSupportedException(notInModel(nameof(getPendingItemParamStockForJobWorkVch)));

    public bool infoExistsForItemBCNPriceUtility(long itemCode)
        => throw new NotSupportedException(notInModel(nameof(infoExistsForItemBCNPriceUtility)));

    public bool infoExistsForItemParamPriceUtility(long itemCode)
        => throw new NotSupportedException(notInModel(nameof(infoExistsForItemParamPriceUtility)));

    public (bool, long, long, long) ifBCNExists(string bcn, long itemCode)
        => throw new NotSupportedException(notInModel(nameof(ifBCNExists)));

    public (bool, long, long, long) ifBCNExistsInQtyOut(string bcn, long itemCode, long vchCode)
        => throw new NotSupportedException(notInModel(nameof(ifBCNExistsInQtyOut)));

    public string GetStateNameFromTINDigit(string tinDigit)
        => throw new NotSupportedException(notInModel(nameof(GetStateNameFromTINDigit)));

    public DateTime getRefsBegDate(int mastCode)
        => throw new NotSupportedException(notInModel(nameof(getRefsBegDate)));

    public bool saveDigitalSignConfig(short signType, string certPath, string reason, string location, string contact)
        => throw new NotSupportedException(notInModel(nameof(saveDigitalSignConfig)));

    public bool loadDigitalSignConfig(out short signType, out string certPath, out string reason, out string location, out string contact)
        => throw new NotSupportedException(notInModel(nameof(loadDigitalSignConfig)));

    public SLDataDTO getSLDataOfParty(long partyCode)
        => throw new NotSupportedException(notInModel(nameof(getSLDataOfParty)));

    public List<PartyDTO> GetPartiesWithInvalidGSTIN(int mastType = 3, long partyCode = 0L)
        => throw new NotSupportedException(notInModel(nameof(GetPartiesWithInvalidGSTIN)));


    public BranchSeriesGrpTagDTO getBranchSeriesGrpTagging(long branchCode)
        => throw new NotSupportedException(notInModel(nameof(getBranchSeriesGrpTagging)));

    public List<int> getVchSeriesGrpCodesForBranch(long branchCode)
        => throw new NotSupportedException(notInModel(nameof(getVchSeriesGrpCodesForBranch)));

    public bool ifMasterSeriesTaggingEnableInMasterType(int mastType)
        => throw new NotSupportedException(notInModel(nameof(ifMasterSeriesTaggingEnableInMasterType)));

    public List<long> getAllMSGrpTaggedWithBranchCodeCol(long branchCode)
        => throw new NotSupportedException(notInModel(nameof(getAllMSGrpTaggedWithBranchCodeCol)));

    public List<int> GetMSGrpQryStr(int mastType, long branchCode)
        => throw new NotSupportedException(notInModel(nameof(GetMSGrpQryStr)));

    public List<MasterRef> getMissingMasters(IEnumerable<MasterRef> masters)
        => throw new NotSupportedException(notInModel(nameof(getMissingMasters)));

    public long getMappedMasterCode(string externalName, int mastType)
        => throw new NotSupportedException(notInModel(nameof(getMappedMasterCode)));

    public void saveMasterMapping(string externalName, long mastCode, string mastName, int mastType)
        => throw new NotSupportedException(notInModel(nameof(saveMasterMapping)));
}
