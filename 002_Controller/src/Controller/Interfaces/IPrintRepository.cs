using Controller.DTOs;
using Domain.DTOs;
using Domain.Entities;
using System;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for print formats, page settings, register columns and the voucher figures that
    /// printing reads.
    /// </summary>
    public interface IPrintRepository
    {
        PrinterRepsEntity getPageSettings(short repId, string formatName);

        bool savePageSettings(PrinterRepsEntity pr, bool isNewRecord);

        /// <summary>
        /// isDashboard is an int here, although getPageSettingRecord takes it as a bool.
        /// </summary>
        List<PrinterRepsEntity> readPrFormat(int repId, int isDashboard, string formatName, bool readOptionalAlso);

        List<PrinterRepsEntity> readFullPrFormat(int repId, string formatName);

        bool prFormatNameExists(int repId, string formatName);

        /// <summary>
        /// fieldsTitleList gives the field titles to write for the named format.
        /// </summary>
        bool writeFullPrFormat(int repId, string prFormat, List<string> fieldsTitleList);

        PrinterRepsEntity getPageSettingRecord(int repId, string prFormat, bool isDashboard);

        /// <summary>
        /// rfrRecordPosn is optional, and null leaves the record position out of the check.
        /// </summary>
        bool recordExists(int repId, int isDashboard, string prFormatName, int? rfrRecordPosn = null);

        bool getMultiTaxStatus(int repId);

        string getStptMastDto(int vchType, short stptSeqNo);

        string masterCode2Choice(long masterCode, int day);

        /// <summary>
        /// With fetchMrpOnly set, only the MRP part of the markup structure is asked for.
        /// </summary>
        string getMarkupStructDetails(string markupStructName, bool fetchMrpOnly = false);

        double GetVchSalePurcAmt(long vchCode);

        double GetItemNettAmtInVch(long vchCode, long itemCode);

        List<VchVATSumData> GetVchVATSumData(long vchCode);

        MasterSupportTaxData GetMasterSupportTaxData(long vchCode);

        List<Tran2ItemData> GetTran2ItemData(long vchCode, long itemCode);

        List<VchVatSumItemWiseData> GetVchVatSumItemWiseData(long vchCode, long itemCode);

        List<VchGstDistinctRateDto> GetVchGstSumDistinctRates(long vchCode);

        /// <summary>
        /// The two nullable amounts are optional inputs to the grouping by rate.
        /// </summary>
        List<VchVatSumDto> GetVchGstSumGroupedByRate(long vchCode, double normalRate, double? discNCrNTDSAmt, double? TCSAmt);

        AdditionalPrintingOptionsDto loadAdditionalPrintOptions();

        void deleteFormat(int repId, int configCat, string pFmt, bool isDashboard);

        void saveFormat(int repId, int configCat, string pFmt);

        /// <summary>
        /// psDto is optional, and a null value gives no page settings for the new format.
        /// </summary>
        bool createNewPRFormat(int repId, string formatName, PageSettingsDTO psDto = null);

        bool deleteAllFormatRecords(int repId, string formatName);

        bool renamePRFormat(int repId, string oldFormatName, string newFormatName);

        int getConfigCategory(int repId);

        /// <summary>
        /// The two lists are passed side by side, holding a title and a column width for each
        /// field.
        /// </summary>
        void savePrFormat(int configCat, int repId, string prFormat, List<string> fieldsTitleList, List<int> colWidthsList, bool isDashboard);

        List<AccRegFldDTO> getAccRegCols(int repId, int configCat, string formatName = "");

        /// <summary>
        /// isDelete selects between removing and updating the listed columns, and formatName and
        /// vchTypeCode both have defaults.
        /// </summary>
        void updateAccRegCols(List<AccRegFldDTO> dtoList, int repId, int configCat, bool isDelete, string formatName = "", int vchTypeCode = 0);

        /// <summary>
        /// Returns a dictionary of string lists, and hands the format name, file names and buttons
        /// to select back through the ref arguments.
        /// </summary>
        Dictionary<string, List<string>> createScript(int vchType, int series, string optField,
                                                       ref string prFormat, ref string pdfName, ref string excelFileName,
                                                       ref string buttonsToSelect);

        DateTime getCreationTIme(int vchCode);

        string getNarration1(int vchCode);

        string getInvoiceDescription(int vchCode);

        string getItemDetails(string itemsSummary);

        string getBSMastDet(string tagInvoiceCategory);

        double getDiscountPercent(int vchCode, int txnSrNo, int adjSrNo);

        /// <summary>
        /// Takes a voucher's account (master) codes and returns those that are parties.
        /// </summary>
        List<int> getPartyList(List<int> mcCodes);

        // BusyAddOn config methods

        bool saveHardwareConfig(UserPreferencesEntity up, UserPreferences1Entity userPreferences1Entity);

        PrinterConfigDTO getHardwareConfig();

        bool checkIfStdFormatExisits(int repId);

        bool checkIfAnyStdFormatExist();

        ConfigEntity getCopyTitleConfig(short category);

        void saveDocCopyConfiguration(ConfigEntity configEntity);

        ConfigEntity getPrintDetConfig(int vchCode);

        void savePrintDetConfig(ConfigEntity configEntity);

        

        bool checkForZeroQty(int vchCode, int itemCode);

        // Accounting invoice
        double getListPriceForItem(int vchCode, int itemCode);

        double getItemAmt(int vchCode, int itemCode);

        bool checkIfParty(int accCode);

        void deleteExistingScript(int repId);


        /// <summary>
        /// Checks for a new InstrumentDet method
        /// </summary>
        /// <param name="vchCode">VchCode of the voucher</param>
        /// <param name="isPickFirst"> Pass False if you want to retrieve InstrumentNo in case of multiple instruments 
        /// or True if you wish to pick the first InstrumentNo in case of multiple instruments</param>
        /// <returns></returns>
        string getInstrumentNo(int vchCode, bool isPickFirst = false, int instrumentType = 0);

        /// <summary>
        /// Mirrors getInstrumentNo, with the same rule for picking the first instrument.
        /// </summary>
        int getInstrumentType(int vchCode, bool isPickFirst = false, int instrumentNo = 0);

        int getVchtypeFromVchCode(int vchCode);

        /// <summary>
        /// Both values come back through the out parameters.
        /// </summary>
        void getVchTypeAndSeriesFromVchCode(int vchCode, out int vchType, out int series);

        List<string> getOptionalFieldNames(int repId);

        double getDiscAmt(int vchCode, int txnSrNo, int adjSrNo);

        /// <summary>
        /// The mode comes back through the ref argument, and the bool return is a separate result.
        /// </summary>
        bool getLandscapeMode(int vchCode, ref bool isLandscape);

        /// <summary>
        /// The two flags have defaults, so existing callers keep working.
        /// </summary>
        void saveLandscapeMode(bool isLandscape, int repId, bool isNewConfigSet = false, bool isReset = false);

        bool getOptionalFieldToPrintMode(int reprot, ref bool mode);

        double getSurchargeAmt(int vchCode, int txnSrNo);

        double getAccessAmt(int vchCode, int txnSrNo);

        MCDTO getMCDetailsForStkTransfer(int vchCode, bool fromdestination = false);

        string getMCName(int mcCode);

        string getEwayBillNo(int vchCode);

        string getBrokerName(int accCode);

        void saveDocPrintFlag(int flag);

        bool getDocPrintFlag(int flag);

        Dictionary<int, string> getItemOptionalFields(int vchCode);

        /// <summary>
        /// The three nullable values are optional, and null leaves them out.
        /// </summary>
        void saveAdditionalFldsForBusyMagic(int printingRepId,
            bool isPrintBarcode, bool isRejMemo,
            bool? hwDetFlag = null, double? hwChargeAmt = null, double? upgAmt = null);
        HeaderFooterDTO getAdditionalFldsForBusyMagic(int repId);

        /// <summary>
        /// The report's standard format settings as stored (JSON of the StdConfigDTO), of its large
        /// format with isLargeFormat; null when none is saved.
        /// </summary>
        string getStdConfigJson(int repId, bool isLargeFormat);
        void saveStdConfigJson(int repId, bool isLargeFormat, string json);
        /// <summary>
        /// Keeps the printer / hardware configuration of the company; getHardwareConfig gives it back.
        /// </summary>
        bool saveHardwareConfig(PrinterConfigDTO config);

        /// <summary>
        /// The page setup a print page-settings screen keeps for the report (its values as JSON); null when none is saved.
        /// </summary>
        string getPageSetupJson(int repId);
        void savePageSetupJson(int repId, string json);

        /// <summary>
        /// The bar code design the design screen keeps (JSON); null when none is saved.
        /// </summary>
        string getBarcodeDesignJson();
        void saveBarcodeDesignJson(string json);

        /// <summary>
        /// The header / footer settings the report header screen keeps for the report's formats (JSON); null when none is saved.
        /// </summary>
        string getReportHeaderJson(int repId);
        void saveReportHeaderJson(int repId, string json);

        /// <summary>
        /// The tax summary's columns the tax summary print configuration (Config_GSTSum) keeps (JSON); null when none is saved.
        /// </summary>
        string getTaxSummaryConfigJson();
        void saveTaxSummaryConfigJson(string json);

    }
}
