using System;
using System.Collections.Generic;
using Domain;
using Controller.DTOs;
using Controller.Constants;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// The master repository's calls, under the names and argument orders the screens use.
    /// </summary>
    public partial class MasterService
    {
        public string MasterCode2Name(long mastCode) => Repo.getMasterName(mastCode);
        public bool masterNameExists(string name, int mastType) => Repo.masterNameExists(mastType, name);
        public bool nameOrAliasExists(string name, int mastType, long ignoreAliasCode) => Repo.nameOrAliasExists(mastType, name, ignoreAliasCode);
        /// <summary>
        /// Series of a voucher type (0: of every type); with userRights only those the signed-in
        /// user may use.
        /// </summary>
        public List<VchSeriesIDDTO> loadAllVchSeries(bool userRights, int vchType = 0)
        {
            List<VchSeriesIDDTO> all = Repo.loadAllVchSeries(vchType == 0 ? (int?)null : vchType);
            if (!userRights || all == null) return all;
            var allowed = new Dictionary<int, HashSet<int>>();
            return all.FindAll(s =>
            {
                if (!allowed.TryGetValue(s.VchType, out HashSet<int> codes))
                    allowed[s.VchType] = codes = new HashSet<int>(Repo.getAllVchSeriesCodes(s.VchType, GlobalVars.currUser));
                return codes.Contains(s.TmpCode);
            });
        }

        /// <summary>
        /// True when the master is a control master (one the program itself needs), with the
        /// reason in message.
        /// </summary>
        public bool ControlMaster(int mastCode, ref string message)
        {
            string name = string.Empty;
            return Repo.checkControlMaster(mastCode, ref name, ref message);
        }

        /// <summary>Account groups that are no party groups (the account-group master type).</summary>
        public List<string> getNonPartyGroupNames() => Repo.getNonPartyGroupNames(MasterConstants.AGRP_MAST);

        public bool ifTranExistForSL(int mastCode, ref string message)
        {
            bool exists = Repo.ifTranExistForSL(mastCode, out string text);
            message = text;
            return exists;
        }
        public bool masterNameExists(int mastType, string name) => Repo.masterNameExists(mastType, name);
        public bool nameOrAliasExists(int mastType, string name, long ignoreAliasCode) => Repo.nameOrAliasExists(mastType, name, ignoreAliasCode);
        public string getMasterName(long mastCode) => Repo.getMasterName(mastCode);
        public int getMasterCode(string name, int mastType) => Repo.getMasterCode(name, mastType);
        public int getMasterCodeByNameOrAlias(string nameOrAlias, int mastType) => Repo.getMasterCodeByNameOrAlias(nameOrAlias, mastType);
        public string masterCode2Alias(int mastCode, int mastType) => Repo.masterCode2Alias(mastCode, mastType);
        public int tinDigit2StateCode(string tinDigit) => Repo.tinDigit2StateCode(tinDigit);
        public List<VchSeriesIDDTO> loadAllVchSeries(int? vchType = null) => Repo.loadAllVchSeries(vchType);
        public List<(long, string, string)> getMastersForBulkImageUpload(int mastType) => Repo.getMastersForBulkImageUpload(mastType);
        public VchSeriesGrpConfigDTO loadVchSeriesGrpConfig(int groupCode, ref string groupName) => Repo.loadVchSeriesGrpConfig(groupCode, ref groupName);
        public List<VchSeriesIDDTO> getGSTINDIAAccList() => Repo.getGSTINDIAAccList();
        public bool isTranExistForMaster(int mastCode, int mastType) => Repo.isTranExistForMaster(mastCode, mastType);
        public bool isTranExistForMaster(int mastCode, int mastType, ref string message) => Repo.isTranExistForMaster(mastCode, mastType, ref message);
        public List<int> getGroupCodeList(int mastType) => Repo.getGroupCodeList(mastType);
        public bool deleteMasterByCode(int mastCode, ref string errorMsg) => Repo.deleteMasterByCode(mastCode, ref errorMsg);
        public long getPrevMaster(string name, short mastType) => Repo.getPrevMaster(name, mastType);
        public long getNextMaster(string name, short mastType) => Repo.getNextMaster(name, mastType);
        public void deleteFromHelp2(int mastType, int vchType, long code, string name) => Repo.deleteFromHelp2(mastType, vchType, code, name);
        public List<string> getNonPartyGroupNames(int mastType) => Repo.getNonPartyGroupNames(mastType);
        public List<string> getAllItemSrAutoNumFormats() => Repo.getAllItemSrAutoNumFormats();
        public List<string> getAllItemBatchAutoNumFormats() => Repo.getAllItemBatchAutoNumFormats();
        public ItemSrAutoNumStructDTO loadItemSrAutoNumConfig(string structName) => Repo.loadItemSrAutoNumConfig(structName);
        public ItemSrAutoNumStructDTO loadItemBatchAutoNumConfig(string structName) => Repo.loadItemBatchAutoNumConfig(structName);
        public bool saveItemSrAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg) => Repo.saveItemSrAutoNumConfig(config, ref errorMsg);
        public bool saveItemBatchAutoNumConfig(ItemSrAutoNumStructDTO config, ref string errorMsg) => Repo.saveItemBatchAutoNumConfig(config, ref errorMsg);
        public bool deleteItemSrAutoNumConfig(string structName) => Repo.deleteItemSrAutoNumConfig(structName);
        public bool deleteItemBatchAutoNumConfig(string structName) => Repo.deleteItemBatchAutoNumConfig(structName);
        public bool isItemSrAutoNumStructureExists(string structName) => Repo.isItemSrAutoNumStructureExists(structName);
        public bool isItemBatchAutoNumStructureExists(string structName) => Repo.isItemBatchAutoNumStructureExists(structName);
        public bool isStructureExistInItemMaster(string structName) => Repo.isStructureExistInItemMaster(structName);
        public bool isStructureExistInItemMasterForBatch(string structName) => Repo.isStructureExistInItemMasterForBatch(structName);
        public bool updateItemSrAutoNumStructure(string oldName, string newName) => Repo.updateItemSrAutoNumStructure(oldName, newName);
        public bool updateItemBatchAutoNumStructure(string oldName, string newName) => Repo.updateItemBatchAutoNumStructure(oldName, newName);
        public bool renumberAllItemSerialNumbers(string structName, int itemCode, ref string errorMsg) => Repo.renumberAllItemSerialNumbers(structName, itemCode, ref errorMsg);
        public void renumberAutomatic2Manual(int itemCode) => Repo.renumberAutomatic2Manual(itemCode);
        public bool renumberManual2Automatic(int itemCode, int startNo, string structName, int seriesCode = 0, bool isBatch = false, bool renumberAll = false) => Repo.renumberManual2Automatic(itemCode, startNo, structName, seriesCode, isBatch, renumberAll);
        public (string, string) getItemUnitNames(long itemCode) => Repo.getItemUnitNames(itemCode);
        public bool seriesExistForVch(long seriesCode, int vchType) => Repo.seriesExistForVch(seriesCode, vchType);
        public List<string> updateGrpList(short mastType) => Repo.updateGrpList(mastType);
        public List<VchSeriesGroupDTO> getVchSeriesGroupList() => Repo.getVchSeriesGroupList();
        public MaxElmtInGridDTO getMaxElmtInGrid() => Repo.getMaxElmtInGrid();
        public List<string> GetAllPRFormats(int formatType, int vchType = 0) => Repo.GetAllPRFormats(formatType, vchType);
        public bool updateSchedule3TaggingToAllChilds(int mastType, long grpCode, int headCode, int subHeadCode, bool overwriteExisting = false, bool clearTagging = false) => Repo.updateSchedule3TaggingToAllChilds(mastType, grpCode, headCode, subHeadCode, overwriteExisting, clearTagging);
        public List<string> updateGrpList(int mastType) => Repo.updateGrpList(mastType);
        public bool ifUnitConExist(long itemCode, long unitCode, int conType) => Repo.ifUnitConExist(itemCode, unitCode, conType);
        public bool getEnableBarcodeReadingForMultipleAlias() => Repo.getEnableBarcodeReadingForMultipleAlias();
        public void updateEnableBarcodeReadingForMultipleAlias(bool enable) => Repo.updateEnableBarcodeReadingForMultipleAlias(enable);
        public ItemParamPriceDTO getItemBCNPriceFromUtility(long itemCode, string bcn, DateTime date) => Repo.getItemBCNPriceFromUtility(itemCode, bcn, date);
        public ItemParamPriceDTO getItemParamPrice(long itemCode, DateTime date, string param1, string param2, string param3, string param4 = "", string param5 = "") => Repo.getItemParamPrice(itemCode, date, param1, param2, param3, param4, param5);
        public bool infoSavedOrNotForParticularParams(long itemCode, int priceType, DateTime date, string bcn, string param1, string param2, string param3 = "", string param4 = "", string param5 = "") => Repo.infoSavedOrNotForParticularParams(itemCode, priceType, date, bcn, param1, param2, param3, param4, param5);
        public (DateTime, double) getLastPurcDateOfBCN(string bcn, long itemCode, DateTime date, double mrp = 0d) => Repo.getLastPurcDateOfBCN(bcn, itemCode, date, mrp);
        public (bool, ParamStockDetails) getBCNLastQtyOutDet(string bcn, long itemCode, DateTime date, double mrp = 0d) => Repo.getBCNLastQtyOutDet(bcn, itemCode, date, mrp);
        public List<ParamStockDetails> getPendingItemParamStockForVch(long itemCode, long mcCode, long vchCode, DateTime date, int vchType, int seriesCode, int stockType, bool onlyPending = true, bool includeZero = false) => Repo.getPendingItemParamStockForVch(itemCode, mcCode, vchCode, date, vchType, seriesCode, stockType, onlyPending, includeZero);
        public List<ParamStockDetails> getPendingItemParamBCNStock(long itemCode, long mcCode, string param1, string param2, string param3, string param4, string param5, long vchCode, DateTime date, int vchType, double mrp = 0d) => Repo.getPendingItemParamBCNStock(itemCode, mcCode, param1, param2, param3, param4, param5, vchCode, date, vchType, mrp);
        public int getTaxTypeFromAccCode(int accCode) => Repo.getTaxTypeFromAccCode(accCode);
        public List<(string, int)> getMastersNameList(int mastType, int grpCode, int seriesGrpCode = 0, int branchCode = 0) => Repo.getMastersNameList(mastType, grpCode, seriesGrpCode, branchCode);
        public List<long> getPartyCashBankCol() => Repo.getPartyCashBankCol();
        public List<long> getAllMasterCode(int mastType, long grpCode, long seriesGrpCode = 0L, bool includeGroups = false) => Repo.getAllMasterCode(mastType, grpCode, seriesGrpCode, includeGroups);
        public bool saveMaxElmtInGrid(MaxElmtInGridDTO config) => Repo.saveMaxElmtInGrid(config);
        public bool saveStockParamConfig(int configType, List<StockParamDetail> details) => Repo.saveStockParamConfig(configType, details);
        public List<StockParamDetail> loadStockParamConfig(int configType, int itemCode) => Repo.loadStockParamConfig(configType, itemCode);
        public List<string> loadSTPTMast4CSUser(int taxType, int userCode) => Repo.loadSTPTMast4CSUser(taxType, userCode);
        public long getMastSeriesGrpCodeForBranch(long branchCode) => Repo.getMastSeriesGrpCodeForBranch(branchCode);
        public List<(int Code, bool Auto, int GrpCode)> getAccountsForAutoAdjust(long grpCode) => Repo.getAccountsForAutoAdjust(grpCode);
        public List<(int Code, int GrpCode)> getAccountsForOrderAutoAdjust() => Repo.getAccountsForOrderAutoAdjust();
        public List<(int Code, bool Auto)> getItemsForAutoAdjust() => Repo.getItemsForAutoAdjust();
        public FolioSumDTO getFolioSum(int mastCode) => Repo.getFolioSum(mastCode);
        public void updateClosingStock(int mastCode, double[] closingStock) => Repo.updateClosingStock(mastCode, closingStock);
        public int getStockAccountForGroup(int grpCode) => Repo.getStockAccountForGroup(grpCode);
        public (double, double, double, double) getTrialBalanceTotals() => Repo.getTrialBalanceTotals();
        public (int, bool) resolveVoucherApproval(long vchCode, int vchType, long seriesCode, string userName, Action<string, string> onMessage = null) => Repo.resolveVoucherApproval(vchCode, vchType, seriesCode, userName, onMessage);
        public bool checkPIRCombinationExist(int pirType, long code, long itemCode, int vchType, DateTime date, long branchCode) => Repo.checkPIRCombinationExist(pirType, code, itemCode, vchType, date, branchCode);
        public long createDefaultMaster(int mastType, string name, int parentGrp, long mastCode = 0L, string alias = "", int subType = 0) => Repo.createDefaultMaster(mastType, name, parentGrp, mastCode, alias, subType);
        public List<long> getAllChildArr(long grpCode, short mastType, int level = -1, bool includeGroups = false) => Repo.getAllChildArr(grpCode, mastType, level, includeGroups);
        public List<PIRData> getItemsDefaultPriceDisc(int vchType, long partyCode, long mcCode, List<long> itemCodes) => Repo.getItemsDefaultPriceDisc(vchType, partyCode, mcCode, itemCodes);
        public List<PIRData> getItemsDefaultPriceDiscForBranch(long branchCode, int vchType, long partyCode, DateTime date, List<long> itemCodes) => Repo.getItemsDefaultPriceDiscForBranch(branchCode, vchType, partyCode, date, itemCodes);
        public XMLExportImportConfigDTO loadDataExportImportConfig(short configType) => Repo.loadDataExportImportConfig(configType);
        public void saveDataExportImportConfig(short configType, XMLExportImportConfigDTO config) => Repo.saveDataExportImportConfig(configType, config);
        public HolidaysDTO loadHolidays() => Repo.loadHolidays();
        public void saveHolidays(HolidaysDTO holidays) => Repo.saveHolidays(holidays);
        public EventNotiConfigDTO loadEventNotiConfig() => Repo.loadEventNotiConfig();
        public void saveEventNotiConfig(EventNotiConfigDTO config) => Repo.saveEventNotiConfig(config);

    }
}
