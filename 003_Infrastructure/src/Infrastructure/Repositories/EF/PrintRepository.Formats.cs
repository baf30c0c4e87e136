using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.DTOs;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Print formats as PrinterReps rows: ReportId = the print report id, ReportName = the format name,
/// RepSubID = the record's position: 0 is the format's page-settings record, 1.. its lines
/// (ScriptLine = the line or field title, Setting01 = the column width, Setting02 = the configuration
/// category, Option01 = a dashboard line). Print settings kept as Config rows: the copy titles
/// (COPY_TITLE_RECTYPE, Code = report id, as PrintingService writes them), the print-details layouts
/// (RECTYPE_PRINT_DET, Code = the print configuration mode) and the document print flags
/// (RECTYPE_DOC_PRINT_FLAG, Code = the flag).
/// </summary>
public partial class PrintRepository
{
    public const short COPY_TITLE_RECTYPE = 22;
    public const short RECTYPE_PRINT_DET = 153;
    public const short RECTYPE_DOC_PRINT_FLAG = 154;
    public const short RECTYPE_STD_CONFIG = 160;
    public const short RECTYPE_STD_CONFIG_LARGE = 161;
    public const short RECTYPE_ADDITIONAL_FIELDS = 162;
    public const short RECTYPE_HARDWARE_CONFIG = 165;

    private readonly IMasterDbContext oDbcontext;

    public PrintRepository(IMasterDbContext dbContext, MasterServiceRepository masterServiceRepository = null)
    {
        oDbcontext = dbContext;
        _masterServiceRepository = masterServiceRepository;
    }

    private static string fmtKey(string name) => (name ?? "").Trim().ToUpperInvariant();

    private List<PrinterRepsEntity> formatRows(int repId, string formatName)
    {
        string key = fmtKey(formatName);
        return oDbcontext.PrinterRepsSet.Where(p => p.ReportId == repId).ToList().Where(p => fmtKey(p.ReportName) == key)
            .OrderBy(p => p.RepSubID ?? 0).ToList();
    }

    private static bool isSettings(PrinterRepsEntity p) => (p.RepSubID ?? 0) == 0;

    public PrinterRepsEntity getPageSettings(short repId, string formatName) => formatRows(repId, formatName).FirstOrDefault(isSettings);

    /// <summary>
    /// Adds the page-settings record, or copies it over the format's saved one.
    /// </summary>
    public bool savePageSettings(PrinterRepsEntity pr, bool isNewRecord)
    {
        if (pr == null || pr.ReportId == null || string.IsNullOrWhiteSpace(pr.ReportName)) return false;
        pr.RepSubID = 0;
        var stored = getPageSettings(pr.ReportId.Value, pr.ReportName);
        if (stored == null) oDbcontext.PrinterRepsSet.Add(pr);
        else if (isNewRecord) return false;
        else if (!ReferenceEquals(stored, pr))
            foreach (var p in typeof(PrinterRepsEntity).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                p.SetValue(stored, p.GetValue(pr));
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// The format's lines; isDashboard 0 = the report's lines, 1 = the dashboard's, any other value both.
    /// </summary>
    public List<PrinterRepsEntity> readPrFormat(int repId, int isDashboard, string formatName, bool readOptionalAlso)
        => formatRows(repId, formatName).Where(p => !isSettings(p) && (isDashboard != 0 && isDashboard != 1 || (p.Option01 == true) == (isDashboard == 1))).ToList();

    public List<PrinterRepsEntity> readFullPrFormat(int repId, string formatName) => formatRows(repId, formatName);

    public bool prFormatNameExists(int repId, string formatName) => formatRows(repId, formatName).Count > 0;

    /// <summary>
    /// Replaces the format's lines by one per given text (the page settings stay).
    /// </summary>
    public bool writeFullPrFormat(int repId, string prFormat, List<string> fieldsTitleList)
    {
        if (string.IsNullOrWhiteSpace(prFormat)) return false;
        foreach (var p in formatRows(repId, prFormat).Where(p => !isSettings(p))) oDbcontext.PrinterRepsSet.Remove(p);
        short pos = 0;
        foreach (string line in fieldsTitleList ?? new List<string>())
            oDbcontext.PrinterRepsSet.Add(new PrinterRepsEntity { ReportId = (short)repId, ReportName = prFormat.Trim(), RepSubID = ++pos, ScriptLine = line });
        oDbcontext.SaveChanges();
        return true;
    }

    public PrinterRepsEntity getPageSettingRecord(int repId, string prFormat, bool isDashboard)
        => formatRows(repId, prFormat).FirstOrDefault(isSettings);

    public bool recordExists(int repId, int isDashboard, string prFormatName, int? rfrRecordPosn = null)
        => formatRows(repId, prFormatName).Any(p => rfrRecordPosn == null ? !isSettings(p) : (p.RepSubID ?? 0) == rfrRecordPosn);

    /// <summary>
    /// Adds the format with its page-settings record; refused when the name is blank or used.
    /// </summary>
    public bool createNewPRFormat(int repId, string formatName, PageSettingsDTO psDto = null)
    {
        if (string.IsNullOrWhiteSpace(formatName) || prFormatNameExists(repId, formatName)) return false;
        oDbcontext.PrinterRepsSet.Add(new PrinterRepsEntity { ReportId = (short)repId, ReportName = formatName.Trim(), RepSubID = 0 });
        oDbcontext.SaveChanges();
        return true;
    }

    public bool deleteAllFormatRecords(int repId, string formatName)
    {
        var rows = formatRows(repId, formatName);
        if (rows.Count == 0) return false;
        foreach (var p in rows) oDbcontext.PrinterRepsSet.Remove(p);
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// Refused when the old format is missing or another format of the report has the new name.
    /// </summary>
    public bool renamePRFormat(int repId, string oldFormatName, string newFormatName)
    {
        var rows = formatRows(repId, oldFormatName);
        if (rows.Count == 0 || string.IsNullOrWhiteSpace(newFormatName)) return false;
        if (fmtKey(oldFormatName) != fmtKey(newFormatName) && prFormatNameExists(repId, newFormatName)) return false;
        foreach (var p in rows) p.ReportName = newFormatName.Trim();
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// The configuration category the report's lines were saved under; 0 when none.
    /// </summary>
    public int getConfigCategory(int repId)
        => oDbcontext.PrinterRepsSet.Where(p => p.ReportId == repId && p.RepSubID > 0 && p.Setting02 != null).Select(p => p.Setting02).FirstOrDefault() ?? 0;

    /// <summary>
    /// Replaces the format's report (or dashboard) lines by the titles with their widths.
    /// </summary>
    public void savePrFormat(int configCat, int repId, string prFormat, List<string> fieldsTitleList, List<int> colWidthsList, bool isDashboard)
    {
        var rows = formatRows(repId, prFormat);
        foreach (var p in rows.Where(p => !isSettings(p) && (p.Option01 == true) == isDashboard)) oDbcontext.PrinterRepsSet.Remove(p);
        short pos = (short)rows.Where(p => !isSettings(p) && (p.Option01 == true) != isDashboard).Select(p => (int)(p.RepSubID ?? 0)).DefaultIfEmpty(0).Max();
        var titles = fieldsTitleList ?? new List<string>();
        for (int i = 0; i < titles.Count; i++)
            oDbcontext.PrinterRepsSet.Add(new PrinterRepsEntity
            {
                ReportId = (short)repId, ReportName = (prFormat ?? "").Trim(), RepSubID = ++pos, ScriptLine = titles[i],
                Setting01 = colWidthsList != null && i < colWidthsList.Count ? (short?)colWidthsList[i] : null,
                Setting02 = (short)configCat, Option01 = isDashboard
            });
        oDbcontext.SaveChanges();
    }

    public bool checkIfStdFormatExisits(int repId) => oDbcontext.PrinterRepsSet.Any(p => p.ReportId == repId);

    public bool checkIfAnyStdFormatExist() => oDbcontext.PrinterRepsSet.Any();

    #region Config rows

    private ConfigEntity config(short recType, int code) => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);

    private void upsert(short recType, int code, string value)
    {
        var row = config(recType, code);
        if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = value });
        else row.Value = value;
        oDbcontext.SaveChanges();
    }

    public ConfigEntity getCopyTitleConfig(short category) => config(COPY_TITLE_RECTYPE, category);

    public void saveDocCopyConfiguration(ConfigEntity configEntity)
    {
        if (configEntity == null) return;
        upsert(configEntity.RecType == 0 ? COPY_TITLE_RECTYPE : configEntity.RecType, configEntity.Code, configEntity.Value);
    }

    public ConfigEntity getPrintDetConfig(int vchCode) => config(RECTYPE_PRINT_DET, vchCode);

    public void savePrintDetConfig(ConfigEntity configEntity)
    {
        if (configEntity == null) return;
        upsert(RECTYPE_PRINT_DET, configEntity.Code, configEntity.Value);
    }

    public void saveDocPrintFlag(int flag) => upsert(RECTYPE_DOC_PRINT_FLAG, flag, "1");

    public bool getDocPrintFlag(int flag) => config(RECTYPE_DOC_PRINT_FLAG, flag)?.Value == "1";

    /// <summary>
    /// Config RECTYPE_STD_CONFIG (RECTYPE_STD_CONFIG_LARGE for the large format), Code = report id.
    /// </summary>
    public string getStdConfigJson(int repId, bool isLargeFormat) => config(isLargeFormat ? RECTYPE_STD_CONFIG_LARGE : RECTYPE_STD_CONFIG, repId)?.Value;

    public void saveStdConfigJson(int repId, bool isLargeFormat, string json) => upsert(isLargeFormat ? RECTYPE_STD_CONFIG_LARGE : RECTYPE_STD_CONFIG, repId, json);

    /// <summary>
    /// Keeps the report's additional fields (Config RECTYPE_ADDITIONAL_FIELDS, Code = report id): the
    /// two flags are header / footer on every page, hwDetFlag the party balance, the amounts as given.
    /// </summary>
    public void saveAdditionalFldsForBusyMagic(int printingRepId, bool isPrintBarcode, bool isRejMemo, bool? hwDetFlag = null, double? hwChargeAmt = null, double? upgAmt = null)
    {
        var dto = getAdditionalFldsForBusyMagic(printingRepId);
        dto.PrintHeaderOnEveryPage = isPrintBarcode;
        dto.PrintFooterOnEveryPage = isRejMemo;
        dto.PrintPartyBalance = hwDetFlag;
        dto.Amount1 = hwChargeAmt;
        dto.Amount2 = upgAmt;
        upsert(RECTYPE_ADDITIONAL_FIELDS, printingRepId, Newtonsoft.Json.JsonConvert.SerializeObject(dto));
    }

    /// <summary>
    /// The saved additional fields; all off when none are saved.
    /// </summary>
    public Controller.Interfaces.HeaderFooterDTO getAdditionalFldsForBusyMagic(int repId)
    {
        string json = config(RECTYPE_ADDITIONAL_FIELDS, repId)?.Value;
        return (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Controller.Interfaces.HeaderFooterDTO>(json)) ?? new Controller.Interfaces.HeaderFooterDTO();
    }

    #endregion

    #region Hardware configuration

    /// <summary>
    /// Config RECTYPE_HARDWARE_CONFIG, Code 0, the JSON of the PrinterConfigDTO. A configuration that carries no
    /// printer commands (the HardwareConfiguration screen's) keeps the ones saved by the Printer Commands page.
    /// </summary>
    public bool saveHardwareConfig(PrinterConfigDTO config)
    {
        if (config == null) return false;
        if (config.printerCommands == null) config.printerCommands = getHardwareConfig().printerCommands;
        upsert(RECTYPE_HARDWARE_CONFIG, 0, Newtonsoft.Json.JsonConvert.SerializeObject(config));
        return true;
    }

    /// <summary>
    /// The saved configuration; a new one when nothing is saved.
    /// </summary>
    public PrinterConfigDTO getHardwareConfig()
    {
        string json = config(RECTYPE_HARDWARE_CONFIG, 0)?.Value;
        return (string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<PrinterConfigDTO>(json)) ?? new PrinterConfigDTO();
    }

    #endregion

    #region Voucher lookups

    public int getVchtypeFromVchCode(int vchCode) => oDbcontext.Tran1Set.Where(t => t.VchCode == vchCode).Select(t => t.VchType).FirstOrDefault() ?? 0;

    public void getVchTypeAndSeriesFromVchCode(int vchCode, out int vchType, out int series)
    {
        var t = oDbcontext.Tran1Set.FirstOrDefault(v => v.VchCode == vchCode);
        vchType = t?.VchType ?? 0;
        series = t?.VchSeriesCode ?? 0;
    }

    public double GetVchSalePurcAmt(long vchCode)
    {
        int code = (int)vchCode;
        return oDbcontext.Tran1Set.Where(t => t.VchCode == code).Select(t => (double?)t.VchSalePurcAmt).FirstOrDefault() ?? 0;
    }

    /// <summary>
    /// The item's amount in the voucher: the sum of its item lines' amounts (Value3).
    /// </summary>
    public double getItemAmt(int vchCode, int itemCode)
        => oDbcontext.Tran2Set.Where(t => t.VchCode == vchCode && t.RecType == Controller.Constants.VoucherConstants.T2_ITEM_DATA && t.MasterCode1 == itemCode)
            .Select(t => (double?)t.Value3).Sum() ?? 0;

    public bool checkForZeroQty(int vchCode, int itemCode)
        => oDbcontext.Tran2Set.Where(t => t.VchCode == vchCode && t.RecType == Controller.Constants.VoucherConstants.T2_ITEM_DATA && t.MasterCode1 == itemCode)
            .Select(t => (double?)t.Value1).Sum().GetValueOrDefault() == 0;

    public string getMCName(int mcCode)
        => oDbcontext.Master1Set.Where(m => m.Code == mcCode && m.MasterType == Controller.Constants.MasterConstants.MC_MAST).Select(m => m.Name).FirstOrDefault() ?? "";

    /// <summary>
    /// The parties (accounts under Sundry Debtors or Sundry Creditors) among the voucher's account codes, in their order.
    /// </summary>
    public List<int> getPartyList(List<int> mcCodes)
    {
        var party = (_masterServiceRepository ?? new MasterServiceRepository(oDbcontext))
            .underAny(Controller.Helpers.MasterHelper.GRP_SUNDRY_DEBTORS, Controller.Helpers.MasterHelper.GRP_SUNDRY_CREDITORS);
        return (mcCodes ?? new List<int>()).Distinct().Where(party).ToList();
    }

    #endregion
}
