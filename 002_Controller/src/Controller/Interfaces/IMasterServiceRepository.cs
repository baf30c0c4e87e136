/*
 * Declares the data-access contract that controller code uses for masters, voucher series,
 * approvals, balances, item serial and batch numbering, stock parameters, pricing and assorted
 * configuration. Callers depend only on these signatures, so every change here has to be made in
 * each implementing class as well. Many results come back as unnamed tuples, out parameters or ref
 * parameters rather than DTOs, so callers rely on element position and argument order. Several
 * members are overloaded on int versus long or short arguments, and the static type of the
 * caller's argument decides which overload runs.
 */
using System.Collections.Generic;
using Domain;
using Controller.DTOs;
using Controller.Constants;
using Controller.Services;
using Newtonsoft.Json;
using System;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Controller.Interfaces
{
    public interface IMasterServiceRepository
    {
        bool masterNameExists(int mastType, string name);
        bool nameOrAliasExists(int mastType, string name, long ignoreAliasCode);
        string getMasterName(long mastCode);

        /// <summary>
        /// The two pending lists differ in shape: masters come back as ApprovalMasterRowDTO rows
        /// filtered only by user and flags, while vouchers add a voucher type, a series code and a
        /// fromDate/toDate range and return ApprovalVoucherRowDTO rows.
        /// </summary>
        List<ApprovalMasterRowDTO> getPendingApprovalMasters(bool isAdmin, string userName, bool includeAll);
        List<ApprovalVoucherRowDTO> getPendingApprovalVouchers(int vchType, int seriesCode, DateTime fromDate, DateTime toDate, bool isAdmin, string userName, bool includeAll);
        List<ApprovalMasterRowDTO> getRejectedForUserMasters(string userName, bool includeAll);
        /// <summary>
        /// Unlike the pending voucher list, this one takes an applyDate flag beside its date
        /// bounds; the bounds are not optional, so callers still supply both DateTime values when
        /// applyDate is false.
        /// </summary>
        List<ApprovalVoucherRowDTO> getRejectedForUserVouchers(int vchType, int seriesCode, bool applyDate, DateTime fromDate, DateTime toDate, string userName, bool includeAll);
        bool isUserAuthorisedForVoucher(int vchType, int seriesCode, string userName, bool isAdmin);
        bool isUserAuthorisedForMaster(int mastType, string userName, bool isAdmin);
        bool isUserAuthorisedForAnyApproval(string userName);
        bool checkIfAnyRejectedVchExistForUser(string userName, bool isAdmin);
        bool maintainCheckList();
        ApprovalDetailsDTO loadCheckListDet(bool isMaster, long code);
        /// <summary>
        /// The approve, reject and unreject calls take int codes, while getApprovalStatus,
        /// getRejectionStatus and loadCheckListDet take long ones, so a long code must be cast to
        /// int before it is passed here; an unchecked cast of a value above int.MaxValue wraps to a
        /// negative number. Codes arrive as IEnumerable&lt;int&gt;, so a deferred LINQ query passed
        /// in is re-run each time it is enumerated.
        /// </summary>
        int approveMasters(IEnumerable<int> codes, string userName, string notes);
        int rejectMasters(IEnumerable<int> codes, string userName, string reason);
        int approveVouchers(IEnumerable<int> codes, string userName, string notes);
        int rejectVouchers(IEnumerable<int> codes, string userName, string reason);
        int unrejectMasters(IEnumerable<int> codes);
        int unrejectVouchers(IEnumerable<int> codes);
        /// <summary>
        /// Status and reason lookups take (code, isMaster) while loadCheckListDet takes (isMaster,
        /// code); because the two types differ, a swapped call fails to compile rather than running
        /// wrongly.
        /// </summary>
        int getApprovalStatus(long code, bool isMaster);
        int getRejectionStatus(long code, bool isMaster);
        string getRejectionReason(long code, bool isMaster);
        void patchVoucherCheckListNotes(IEnumerable<int> codes, string notes);

        /// <summary>
        /// getParentGrp has a second overload further down with a long parameter and long result;
        /// an int argument binds to this overload and a long argument to the other, since an exact
        /// match beats a widening conversion.
        /// </summary>
        int getMasterCode(string name, int mastType);
        int getParentGrp(int mastCode);
        (int, string) getMasterCodeAndNameByAlias(string alias, int mastType);
        int getMasterCodeByNameOrAlias(string nameOrAlias, int mastType);
        string resolveMasterActualName(string name, int mastType, bool checkAlias);
        bool isMasterSynced(string name, int mastType);
        /// <summary>
        /// Reports through both the bool result and an out message; because message is out, the
        /// implementation must assign it on every normal return, so callers can read it after any
        /// call that does not throw, though the value may be null.
        /// </summary>
        bool ifTranExistForSL(int mastCode, out string message);
        (double?, double?, double?) getOpBalsFromFolio(int mastCode);
        (double, double) getCurrentBalofVch(int mastCode, int vchType, int seriesCode, long vchCode);
        (double, double, double, double) getDailySumTotals(int mastCode, DateTime date);
        (double, double) getPDCBalance(int mastCode, int vchType, DateTime date);
        bool checkMultiBranchOpBals(int mastCode);
        bool checkMultiCurrency(int mastCode);
        (double, double)? getBranchOpBalTran4(int mastCode, int branchCode);
        (double, double)? getBranchAndCurOpBalTran4(int mastCode, int branchCode, int currencyCode);
        (double, double) getAccClosingBalForBranchAndCurTransBal(int mastCode, DateTime date, long vchCode, List<int> branchCodes, bool includeAll, int currencyCode);
        /// <summary>
        /// One balance is the return value and a second comes through out curBal, so a single call
        /// yields both.
        /// </summary>
        double getCurOpBalFromTran4(int mastCode, int currencyCode, out double curBal);
        double getAccClosingBalForBranchTransBal(int mastCode, DateTime date, bool includeAll, long vchCode, List<int> branchCodes);
        double getCCOpBalD1FromTran4(long ccCode, long accCode);
        /// <summary>
        /// accCode is optional and becomes 0 when omitted. Default values declared on an interface
        /// are copied into each calling site at compile time, and a call made through the interface
        /// uses these defaults, not any declared on the implementing class.
        /// </summary>
        double getTran5SumForCC(int ccCode, DateTime date, int accCode = 0);
        double getSubAccClosingBalForBranchTransBal(int mastCode, DateTime date, bool includeAll, List<int> branchCodes);
        string getItemCodeOfItemForParticularParty(int itemCode, int partyCode);
        (double, double) getAccClosingBalForCurTransBal(int mastCode, int currencyCode, DateTime date, long vchCode);
        double getAccReconcileBal(int mastCode, DateTime fromDate, DateTime toDate, bool reconciled, int branchCode = 0);
        List<BankRecoChequeDTO> getUnclearedEntries(int mastCode, DateTime date);
        (double, double, double, double, double, double) getMasterSumFromDailySum(int mastType, int mastCode, int mcCode, DateTime fromDate, DateTime toDate);
        long getMasterLastCode();
        string getPartyNameByUdyamNo(string udyamNo, int mastCode);
        string getMasterPrintName(string name, int mastType);
        string masterName2Alias(string name, int mastType);
        bool checkIfMultipleAliasExistsForGivenAcc(long mastCode, string alias);
        string masterAlias2Name(string alias, int mastType);
        int masterAlias2Code(string alias, int mastType);
        string masterCode2Alias(int mastCode, int mastType);
        string stateCode2TinDigit(int stateCode);
        int tinDigit2StateCode(string tinDigit);
        int tinDigit2CountryCode(string tinDigit);
        string countryCode2TinDigit(int countryCode);
        int getStateCodeFromParty(int partyCode);
        List<int> getAllVchSeriesCodes(int vchType, string userName);
        /// <summary>
        /// vchType is an int? that defaults to null, so omitting it passes null, which is a
        /// different value from passing 0.
        /// </summary>
        List<VchSeriesIDDTO> loadAllVchSeries(int? vchType = null);
        Dictionary<int, string> getVchSeriesNameByCodeMap();
        List<int> getVchSeriesCodesInGroup(int groupCode);
        /// <summary>
        /// filter defaults to null and maxCount to 500; a change to either default reaches a caller
        /// only when that caller is recompiled.
        /// </summary>
        List<(int, string)> listMastersByType(int mastType, string filter = null, int maxCount = 500);
        List<(long, string, string)> getMastersForBulkImageUpload(int mastType);
        List<(long, string, string)> getItemsForAliasGeneration(bool onlyWithoutAlias);
        /// <summary>
        /// groupName is ref, so the caller must initialise it before the call and the
        /// implementation can both read and replace it, while the DTO is the return value.
        /// </summary>
        VchSeriesGrpConfigDTO loadVchSeriesGrpConfig(int groupCode, ref string groupName);
        List<VchSeriesIDDTO> getGSTINDIAAccList();
        /// <summary>
        /// These removal calls take an int code; deleteMastFootPrint also has a long overload
        /// further down, which is chosen when the argument is a long.
        /// </summary>
        void removeFromHelp1Db(int mastCode);
        void deleteMastFootPrint(int mastCode);
        void deleteMasterRecord(int mastCode);
        void deleteFromTran10(int mastCode);
        void deleteCaptionDetailsOfSeriesFromConfig(int seriesCode);
        /// <summary>
        /// There are eleven required parameters, seven of them int and several adjacent (mastType,
        /// parentGrp, stateCode; taxType, seriesGrpCode, deactiveFlag), so swapping two of them
        /// still compiles; named arguments guard against that. multiAliases is optional and
        /// defaults to null, not to an empty list.
        /// </summary>
        void addRec2Help1Db(int mastCode, string name, string alias, int mastType, int parentGrp, int stateCode, string printName, int taxType, int seriesGrpCode, int deactiveFlag, string gstin, List<MultiAliasDTO> multiAliases = null);
        bool isTranExistForMaster(int mastCode, int mastType);
        /// <summary>
        /// This overload adds a ref message, which the caller must initialise and the
        /// implementation may overwrite; a call with only two arguments binds to the overload
        /// above.
        /// </summary>
        bool isTranExistForMaster(int mastCode, int mastType, ref string message);
        bool isMasterTaggedInJobWorkConfig(int mastCode);
        bool isMasterTaggedInTriggerOrSelectiveApproval(int mastCode);
        bool isVchReviewSkipped();
        SilentConfigDTO getSilentConfig(int configType = 0);
        bool updateVchReconcileFlag(bool value);
        bool updateVchReviewFlag(bool value);
        /// <summary>
        /// Both flags come back through out parameters rather than a return value, so the caller
        /// declares two bools (or uses out var) and reads them after the call.
        /// </summary>
        void getVchReviewAndReconcileFlags(out bool reviewFlag, out bool reconcileFlag);
        List<VchReconcileDTO> loadReconcileVouchers(out string errorMsg);
        bool isTempVoucher(long vchCode);
        void saveGSTINStatusDet(GSTStatusDetDTO statusDet);
        GSTStatusDetDTO getGSTStatusDet(string gstin);
        string getPartyNameByGSTIN(string gstin);
        int chkToValidateGSTIN_HSNInDemoMode();
        void updateValidateGstinHsnDemoCtr();
        string GetStateNameByTINDigit(string tinDigit);
        bool isSeriesUsedInVoucherSeriesGroup(int seriesCode);
        /// <summary>
        /// name and message are both ref, so each must hold a value before the call; the bool
        /// result and whatever the implementation writes back into them are the outputs.
        /// </summary>
        bool checkControlMaster(int mastCode, ref string name, ref string message);
        List<int> getGroupCodeList(int mastType);
        List<int> getVchSeriesCodeCol(long groupCode);
        /// <summary>
        /// Failure is reported through the bool result with errorMsg passed by ref, unlike the out
        /// errorMsg used by loadReconcileVouchers and saveXMLImportConfig, so here the caller has
        /// to initialise the string first.
        /// </summary>
        bool deleteMasterByCode(int mastCode, ref string errorMsg);
        /// <summary>
        /// mastType is short here while most members take int; an int variable needs an explicit
        /// cast, though a constant int expression within short range converts implicitly.
        /// </summary>
        long getPrevMaster(string name, short mastType);
        long getNextMaster(string name, short mastType);
        bool IfSingleMC();
        string getFirstMCName();
        void deleteFromHelp2(int mastType, int vchType, long code, string name);
        List<string> getNonPartyGroupNames(int mastType);

        /// <summary>
        /// Serial-number and batch structures are handled by parallel members through
        /// isStructureExistInItemMasterForBatch and updateItemBatchAutoNumStructure: each Sr member
        /// has a Batch twin with the same parameter list, and the load and save pairs share
        /// ItemSrAutoNumStructDTO, so the twins are kept in step.
        /// </summary>
        List<string> getAllItemSrAutoNumFormats();
        List<string> getAllItemBatchAutoNumFormats();
        ItemSrAutoNumStructDTO loadItemSrAutoNumConfig(string structName);
        ItemSrAutoNumStructDTO loadItemBatchAutoNumConfig(string structName);
        bool saveItemSrAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg);
        bool saveItemBatchAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg);
        bool deleteItemSrAutoNumConfig(string structName);
        bool deleteItemBatchAutoNumConfig(string structName);
        bool isItemSrAutoNumStructureExists(string structName);
        bool isItemBatchAutoNumStructureExists(string structName);
        bool isStructureExistInItemMaster(string structName);
        bool isStructureExistInItemMasterForBatch(string structName);
        bool updateItemSrAutoNumStructure(string oldName, string newName);
        bool updateItemBatchAutoNumStructure(string oldName, string newName);
        bool renumberAllItemSerialNumbers(string structName, int itemCode, ref string errorMsg);
        ItemSerialNoDetail getLastItemAutoSerialNumber(int itemCode, DateTime date, int vchType, int seriesCode);
        ItemSerialNoDetail getLastItemSerialNumberDet(int itemCode, bool isBatch);
        void renumberAutomatic2Manual(int itemCode);
        /// <summary>
        /// The three trailing parameters are optional (seriesCode 0, isBatch false, renumberAll
        /// false); the two bools are adjacent, so passing them by position invites a swap.
        /// </summary>
        bool renumberManual2Automatic(int itemCode, int startNo, string structName, int seriesCode = 0, bool isBatch = false, bool renumberAll = false);
        List<ItemSerialNoDetail> getAutoGeneratedItemSerialNumbers(ItemSerialNoInput input);
        /// <summary>
        /// vchCode and mcCode are int here, while most voucher and MC codes in this contract are
        /// long; the three adjacent bools (isBatch, isIssue, checkPending) are safest passed as
        /// named arguments, and errorMsg is out.
        /// </summary>
        bool isItemSerialNumberExists(int itemCode, int vchCode, List<ItemSerialNoDetail> serialNos, int mcCode, bool isBatch, bool isIssue, bool checkPending, out string errorMsg);
        List<ItemSerialNoDetail> getPendingItemSerialNumbers(int itemCode, int mcCode, int vchCode, DateTime date);

        (short?, double?, double?, double?) getItemPurcPriceDetails(long itemCode);
        double getItemConversionFactor(long itemCode);
        (string, string) getItemUnitNames(long itemCode);
        (double, double) getItemMRPOpBal(long itemCode, DateTime date, double mrp, double qty, long mcCode, bool includeAll);
        (double, double, double)? getItemDailySumDetails(long itemCode, long mcCode, DateTime date, bool upToDate);
        (double, double, double) getOpBalsFromMCOpStock(long itemCode, long mcCode);
        (double, double) getItemClosingBals(long itemCode, DateTime date);
        (double, double)? getItemMCClosingBalsFromDailySum(long itemCode, long mcCode, DateTime date);
        DateTime? getStockUpdationDate(long itemCode);
        (double, double) getCurrentBalofVchForItem(int vchType, long itemCode, long mcCode, long vchCode);
        List<Tran2ItemDataDTO> getTran2ItemDataRecords(long itemCode, long mcCode, DateTime date);
        bool dailySumExists(long itemCode, long mcCode, DateTime date);
        /// <summary>
        /// Thirteen parameters, ten of them adjacent doubles and two adjacent long codes, so a
        /// transposed pair compiles unnoticed; named arguments keep the in, out and closing values
        /// in their slots.
        /// </summary>
        void upsertDailySum(long itemCode, long mcCode, DateTime date, double qtyIn, double qtyOut, double altQtyIn, double altQtyOut, double amountIn, double amountOut, double closingQty, double closingAltQty, double closingAmount, double closingValue);
        void deleteOrphanDailySums(long itemCode, long mcCode, DateTime fromDate, List<DateTime> validDates);
        List<long> getAllMCForItemTran(long itemCode);
        /// <summary>
        /// This is the long overload of deleteMastFootPrint(int) above: a long argument binds here
        /// and an int argument binds to the int overload.
        /// </summary>
        void deleteMastFootPrint(long mastCode);
        void updateGrpMasterForCrossLoop(long mastCode);
        void updateFolioSummaryInParentGrps(long mastCode, List<long> parentGrps, bool subtract);
        long getParentGrp(long mastCode);
        /// <summary>
        /// This is the array counterpart of the tuple overload above; results are read by index,
        /// and the signature does not fix the array length.
        /// </summary>
        double[] getMasterSumFromDailySum(short mastType, long mastCode, long mcCode, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// The six arrays are out parameters, so callers pass unassigned variables and read the
        /// arrays the implementation assigned.
        /// </summary>
        void getMasterMonthlySumFromDailySum(short mastType, long mastCode, long mcCode, out double[] debit, out double[] credit, out double[] qtyIn, out double[] qtyOut, out double[] altQtyIn, out double[] altQtyOut);
        double[] getAccSumFromTrans(long mastCode, DateTime fromDate, DateTime toDate, long branchCode, long currencyCode, bool includeAll);
        double[] getCcSumFromTrans(long ccCode, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// The six arrays appear in the same order as the out arrays of
        /// getMasterMonthlySumFromDailySum (debit, credit, qtyIn, qtyOut, altQtyIn, altQtyOut), so
        /// its results can be passed straight through by position alongside monthCount.
        /// </summary>
        void updateFolioFromTran(long mastCode, short mastType, int monthCount, double[] debit, double[] credit, double[] qtyIn, double[] qtyOut, double[] altQtyIn, double[] altQtyOut);
        /// <summary>
        /// oldDate and newDate are DateTime?, so either may be null, while the amounts are plain
        /// doubles; in each old/new pair the old value comes first.
        /// </summary>
        void updateMastDailySum(short mastType, long mastCode, long mcCode, long vchCode, DateTime? oldDate, DateTime? newDate, double oldDebit, double oldCredit, double oldQty, double newDebit, double newCredit, double newQty);
        bool checkForGeneralLedgerByCode(long mastCode);
        bool seriesExistForVch(long seriesCode, int vchType);
        /// <summary>
        /// value is out and so is assigned on every normal return, which means it is defined even
        /// when the bool result is false.
        /// </summary>
        bool getItemMCCriticalLevelVal(long itemCode, long mcCode, out double value, int levelType);
        void updateMastDailySumForYear(long mastCode, long mcCode, short mastType);
        void initFolio();
        /// <summary>
        /// updateGrpList is overloaded for short and int mastType; an int variable or int literal
        /// picks the int overload further down, and only a short argument binds here.
        /// </summary>
        List<string> updateGrpList(short mastType);
        (List<string>, List<string>, List<string>, List<string>, List<string>, List<string>) updateAllGrpList();
        void deleteAllDailySum();
        /// <summary>
        /// Each row is a six-element tuple (int, short, string, int, int, bool); the two adjacent
        /// ints share a type, so only their position tells them apart.
        /// </summary>
        List<(int, short, string, int, int, bool)> getMastersForBalanceUpdate();
        List<VchSeriesGroupDTO> getVchSeriesGroupList();
        List<VchSeriesGroupDTO> getMasterSeriesGroupList();
        List<string> getAllMCNames();
        MaxElmtInGridDTO getMaxElmtInGrid();
        bool updateMasterBalances(int mastType);
        int getVchSeriesGrpCodeForUser(string userName);
        bool checkIfVchConfigExistsForVOF(long mastCode);
        bool checkIfRecordExistsForVOI(int vchType, long mastCode);
        bool tranExistForSettlementMode(long mastCode, int vchType, bool isSettlement);
        List<DSMastDTO> loadDiscStructures(int discType);
        DSMastDTO getDiscStructure(long structCode);
        List<string> GetAllPRFormats(int formatType, int vchType = 0);
        (long, string) GetItemTaxDetails(long itemCode);
        /// <summary>
        /// A long result plus two out ints; the MC variant on the next line has the identical
        /// shape.
        /// </summary>
        long getBillRefGrpInItemGrp(long itemCode, out int refType, out int refGrpType);
        long getBillRefGrpInMC(long mcCode, out int refType, out int refGrpType);
        /// <summary>
        /// overwriteExisting and clearTagging are adjacent optional bools, both false unless
        /// passed.
        /// </summary>
        bool updateSchedule3TaggingToAllChilds(int mastType, long grpCode, int headCode, int subHeadCode, bool overwriteExisting = false, bool clearTagging = false);
        string genQryInStrForParentGrps(long mastCode, int mastType);
        /// <summary>
        /// Returns a string from a list of codes; quote is optional and false by default.
        /// </summary>
        string genQryInStrFromCol(List<long> codes, bool quote = false);
        List<long> getAllChildsInGrpCol(long grpCode, bool includeGroups, List<string> grpList);
        List<long> getAllChildsFromDataBase(long grpCode, bool includeGroups, int mastType);
        void setDeactiveMaster(long mastCode, bool deactive);
        bool getMasterDeactiveStatus(long mastCode);
        int getMasterTypeFromCode(long mastCode);
        List<string> updateGrpList(int mastType);
        List<string> getGrpList(int mastType);
        /// <summary>
        /// The long code is the result and the name comes back through an out string, which is
        /// assigned on every normal return.
        /// </summary>
        long masterMultipleAlias2CodeIfExist(string alias, int mastType, out string name);
        List<int> getAllItemCodesforMultipleAliases();
        bool multipleAccAliasExist();
        void deleteAllMasterMultipleAccAlias();
        List<int> getAllAccCodesforMultipleAliases();
        void writeAccMultiAliasMasterSupport(int mastCode, List<AddressDTO> addresses);
        GroupMastDTO getGrpMastData(int grpCode);
        void deleteMastFootPrintForMastType(int mastType);
        void deleteAllItemMastDescWithFootPrint();
        void getScheduleIIITagLinkedInAcGrp(int grpCode, out int headCode, out int subHeadCode);
        udtGeneral getDetailsFromMultipleAliasofItem(long itemCode, string alias);
        AddressDTO getDetailsFromMultipleAliasofAccount(long accCode, string alias);
        bool ifUnitConExist(long itemCode, long unitCode, int conType);
        bool getEnableBarcodeReadingForMultipleAlias();
        void updateEnableBarcodeReadingForMultipleAlias(bool enable);
        bool getShowMobileAppConfigPopup();
        void updateShowMobileAppConfigPopup(bool show);
        short getSilentConfigExportType();
        void updateSilentConfigExportType(short exportType);
        void updateSilentConfigIncludeRejected(int includeRejected);
        string getSilentConfigSharedFolderPath();
        void updateSilentConfigSPFromPPConfig(string path);
        void updateSilentConfigSharedFolderPath(string path);
        bool getVchReconcileFlag();
        bool tryAcquireVchReconcileLock();
        bool getVchReviewFlag();

        long getLastParamAutoBCN();
        (bool, string) checkIfParamDetExistsForAnItem(long itemCode);
        ItemParamPriceDTO getItemBCNPriceFromUtility(long itemCode, string bcn, DateTime date);
        /// <summary>
        /// param4 and param5 default to empty strings rather than null, so an omitted value and an
        /// explicitly passed null arrive differently.
        /// </summary>
        ItemParamPriceDTO getItemParamPrice(long itemCode, DateTime date, string param1, string param2, string param3, string param4 = "", string param5 = "");
        /// <summary>
        /// Here param3 through param5 are optional, one more optional parameter than
        /// getItemParamPrice allows.
        /// </summary>
        bool infoSavedOrNotForParticularParams(long itemCode, int priceType, DateTime date, string bcn, string param1, string param2, string param3 = "", string param4 = "", string param5 = "");
        (DateTime, double) getLastPurcDateOfBCN(string bcn, long itemCode, DateTime date, double mrp = 0d);
        (DateTime, double) getLastPurcDateOfParam(string param1, string param2, string param3, string param4, string param5, long itemCode, int vchType, DateTime date, double mrp);
        double calSalesPrice4Grouping(long itemCode, List<string> paramValues, double purcPrice);
        (bool, double, double) getParamNewRefPrice(long itemCode, long mcCode, string param1, string param2, string param3, string param4, string param5, double purcPrice, double mrp);
        (double, double, double, double, double) getParamClosingStock(long itemCode, long mcCode, DateTime date, string param1, string param2, string param3, string param4, string param5, double mrp, double qty, long vchCode, bool includeAll, double price = 0d, int stockType = 0);
        (double, double, double, double) getBCNClosingStock(string bcn, long itemCode, DateTime date, double mrp, double qty, long vchCode, bool includeAll);
        (double, double) getMRPClosingStock(long itemCode, long mcCode, DateTime date, double mrp, double qty, bool includeAll, long vchCode);
        double getCurrStockForUnit(string unitName, ItemDTO item, double mainQty, double altQty);
        List<ParamStockDetails> getAllMRPForBCN(string bcn, long itemCode, DateTime date, long mcCode, bool includeAll);
        (bool, ParamStockDetails) getParamDetailsFromBCN(string bcn, long itemCode, long mcCode, double mrp = 0d, DateTime? date = null);
        (bool, ParamStockDetails, bool) getParamDetailsFromBCNAtDate(string bcn, long itemCode, long mcCode, DateTime date);
        (bool, ParamStockDetails) getBCNLastQtyOutDet(string bcn, long itemCode, DateTime date, double mrp = 0d);
        /// <summary>
        /// onlyPending defaults to true and includeZero to false, and these two optional bools are
        /// adjacent.
        /// </summary>
        List<ParamStockDetails> getPendingItemParamStockForVch(long itemCode, long mcCode, long vchCode, DateTime date, int vchType, int seriesCode, int stockType, bool onlyPending = true, bool includeZero = false);
        List<ParamStockDetails> getPendingItemParamBCNStock(long itemCode, long mcCode, string param1, string param2, string param3, string param4, string param5, long vchCode, DateTime date, int vchType, double mrp = 0d);
        List<ParamStockDetails> getPendingItemParamStockForJobWorkVch(long itemCode, long mcCode, long vchCode, DateTime date, int vchType, int seriesCode, int stockType, long partyCode);
        bool infoExistsForItemBCNPriceUtility(long itemCode);
        bool infoExistsForItemParamPriceUtility(long itemCode);
        string IsTin_GSTAlreadyExist(string tinOrGstin, bool isGstin, long mastCode);
        int getTaxTypeFromAccCode(int accCode);
        (bool, long, long, long) ifBCNExists(string bcn, long itemCode);
        (bool, long, long, long) ifBCNExistsInQtyOut(string bcn, long itemCode, long vchCode);

        List<(string, int)> getMastersNameList(int mastType, int grpCode, int seriesGrpCode = 0, int branchCode = 0);
        List<(string, int)> getBankAccountsUnderGroup(int grpCode);
        List<long> getPartyCashBankCol();
        List<long> getAllMasterCode(int mastType, long grpCode, long seriesGrpCode = 0L, bool includeGroups = false);
        long getAccCodeFromTaxType(int taxType, ref string accName, int vchType);
        DateTime? getLastVchDate();
        DateTime? getLastPDCVchDate();
        void getRepOptValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, out string errorMsg);
        void saveRepOptionValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, string formatName = "");
        string GetStateNameFromTINDigit(string tinDigit);
        void UpdateFilingFreqOfGSTIN(string gstin, int filingFreq, bool updateAll = false);
        void UpdateTypeOfDealerInAccMast(string gstin, int dealerType);
        DateTime getRefsBegDate(int mastCode);
        bool saveMaxElmtInGrid(MaxElmtInGridDTO config);
        bool saveStockParamConfig(int configType, List<StockParamDetail> details);
        List<StockParamDetail> loadStockParamConfig(int configType, int itemCode);
        bool saveDigitalSignConfig(short signType, string certPath, string reason, string location, string contact);
        bool loadDigitalSignConfig(out short signType, out string certPath, out string reason, out string location, out string contact);
        bool saveXMLImportConfig(string filePath, short importType, bool overwriteExisting, bool createMissingMasters, bool skipErrors, bool autoImport, bool deleteAfterImport, out string errorMsg);
        string getXMLImportFilePath();
        void getXMLImportConfig(out short importType, out bool overwriteExisting, out bool createMissingMasters, out bool skipErrors, out bool autoImport, out bool deleteAfterImport);
        SLDataDTO getSLDataOfParty(long partyCode);
        string getGSTINForPartyCode(long partyCode);
        /// <summary>
        /// mastType defaults to 3 and partyCode to 0L when omitted.
        /// </summary>
        List<PartyDTO> GetPartiesWithInvalidGSTIN(int mastType = 3, long partyCode = 0L);
        List<string> loadSTPTMast4CSUser(int taxType, int userCode);
        long getMastSeriesGrpCodeForBranch(long branchCode);
        long getVchSeriesGrpCodeForBranch(long branchCode);
        BranchSeriesGrpTagDTO getBranchSeriesGrpTagging(long branchCode);
        List<int> getVchSeriesGrpCodesForBranch(long branchCode);
        List<long> getMCCodesForBranch(long branchCode);
        bool ifMasterSeriesTaggingEnableInMasterType(int mastType);
        List<long> getAllMSGrpTaggedWithBranchCodeCol(long branchCode);
        List<int> GetMSGrpQryStr(int mastType, long branchCode);
        /// <summary>
        /// The element names (Code, Auto, GrpCode) exist only at compile time; at runtime these are
        /// ValueTuple fields Item1 to Item3, so renaming them breaks source that uses the names but
        /// not the binary shape.
        /// </summary>
        List<(int Code, bool Auto, int GrpCode)> getAccountsForAutoAdjust(long grpCode);
        List<(int Code, int GrpCode)> getAccountsForOrderAutoAdjust();
        List<(int Code, bool Auto)> getItemsForAutoAdjust();
        int getFilingFrequencyFromPartyCode(long partyCode);
        FolioSumDTO getFolioSum(int mastCode);
        void updateClosingStock(int mastCode, double[] closingStock);
        /// <summary>
        /// closingStock and freeze are separate parallel arrays, and the signature does not require
        /// them to have equal lengths.
        /// </summary>
        void saveClosingStockWithFreeze(int mastCode, double[] closingStock, bool[] freeze);
        int getStockAccountForGroup(int grpCode);
        (double, double, double, double) getTrialBalanceTotals();
        List<string> getMasterList(int mastType);
        bool saveAuthorisationData(List<AuthorisationRowDTO> rows, int authType);
        List<AuthorisationRowDTO> loadAuthorisationData(int authType);
        bool masterLeftForApproval(int mastType = 0);
        bool vchLeftForApproval(int vchType = 0, long vchCode = 0L);
        (int, bool) resolveVoucherApproval(long vchCode, int vchType, long seriesCode, string userName, Action<string, string> onMessage = null);
        List<MasterRef> getMissingMasters(IEnumerable<MasterRef> masters);

        /// <summary>
        /// pricingInfo is ref, so the caller passes an initialised PricingInfo that the
        /// implementation may replace, while the bool result comes separately; getPIRPrice1 uses
        /// the same pattern.
        /// </summary>
        bool getIQDPrice(int vchType, long itemCode, long partyCode, double qty, DateTime date, ref PricingInfo pricingInfo);
        /// <summary>
        /// After three required parameters come eight optional ones, several sharing a type (long
        /// mcCode -1L, branchCode 0L, partyCode 0L; DateTime? date and toDate), so named arguments
        /// keep them apart.
        /// </summary>
        List<PIRData> loadPIR(int pirType, long code, int vchType, DateTime? date = null, long mcCode = -1L, bool allDates = false, long branchCode = 0L, DateTime? toDate = null, bool onlyLatest = false, List<long> itemCodes = null, long partyCode = 0L);
        /// <summary>
        /// saveMode is a plain int, and the optional date and mcCode take the same defaults as in
        /// loadPIR (null, -1L).
        /// </summary>
        void savePIR(int pirType, long code, long grpCode, List<PIRData> pirData, int vchType, long branchCode, List<long> itemCodes, int saveMode, DateTime? date = null, long mcCode = -1L);
        void savePIRForItem(int pirType, long itemCode, PIRData pirData, int vchType, DateTime date, long branchCode);
        bool checkPIRCombinationExist(int pirType, long code, long itemCode, int vchType, DateTime date, long branchCode);
        /// <summary>
        /// mastCode defaults to 0L, alias to an empty string and subType to 0.
        /// </summary>
        long createDefaultMaster(int mastType, string name, int parentGrp, long mastCode = 0L, string alias = "", int subType = 0);
        /// <summary>
        /// level defaults to -1 and includeGroups to false; mastType is short, so an int variable
        /// needs a cast.
        /// </summary>
        List<long> getAllChildArr(long grpCode, short mastType, int level = -1, bool includeGroups = false);
        bool getPIRPrice1(int vchType, long itemCode, long partyCode, long mcCode, long branchCode, ref PricingInfo pricingInfo, DateTime? date = null, bool ignoreDate = false);
        List<PIRData> getItemsDefaultPriceDisc(int vchType, long partyCode, long mcCode, List<long> itemCodes);
        List<PIRData> getItemsDefaultPriceDiscForBranch(long branchCode, int vchType, long partyCode, DateTime date, List<long> itemCodes);

        long getMappedMasterCode(string externalName, int mastType);
        void saveMasterMapping(string externalName, long mastCode, string mastName, int mastType);
        List<MasterMappingDTO> loadMappingDet(int mastType);
        bool saveMappingDet(int mastType, IList<MasterMappingDTO> mappings);
        XMLExportImportConfigDTO loadDataExportImportConfig(short configType);
        void saveDataExportImportConfig(short configType, XMLExportImportConfigDTO config);
        HolidaysDTO loadHolidays();
        void saveHolidays(HolidaysDTO holidays);
        EventNotiConfigDTO loadEventNotiConfig();
        void saveEventNotiConfig(EventNotiConfigDTO config);
        List<IntSlabDTO> loadInterestSlabs(int mastCode);
        bool saveInterestSlabs(List<IntSlabDTO> slabs, int mastCode, out string errorMsg);
    
        /// <summary>
        /// Sets the reconciled flag and remarks of the voucher's ledger line (ledType = the line kind,
        /// revDate = its clearing/review date); tableNo 1 for the voucher table (report 19), 17 for
        /// the other reports. Throws on failure.
        /// </summary>
        void updateReconStatusInLedger(bool reconciled, string remarks, long vchCode, int ledType, int tableNo, DateTime revDate);

        /// <summary>
        /// The column widths saved for the report ("header=width;header=width;..."), "" when none.
        /// </summary>
        string getReportColumnWidths(int repID);
        /// <summary>
        /// Takes the same repID as getReportColumnWidths, with all the widths passed as one string.
        /// </summary>
        void saveReportColumnWidths(int repID, string widths);

        /// <summary>
        /// The vouchers saved with a temporary number (VchOtherInfo.B2 set), in voucher code order, for
        /// the voucher review screen; empty when none.
        /// </summary>
        List<VchReconDTO> loadVchsToReview(out string errorMsg);
        /// <summary>
        /// The highest AutoVchNo of the series and type among vouchers not flagged temporary; 0 when none.
        /// </summary>
        long getLastPermanentAutoVchNo(long vchSeriesCode, int vchType);
        /// <summary>
        /// Gives the reviewed voucher its number and automatic number and clears its temporary flag;
        /// false with the reason when it is missing or another voucher of its type and series has the number.
        /// </summary>
        bool renumberReviewedVch(long vchCode, string newVchNo, long autoVchNo, out string errorMsg);
    }
}
