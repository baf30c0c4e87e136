using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Configuration kept without a screen table: the silent configuration (RECTYPE_SILENT_CONFIG, Code =
/// the configuration type, Value = SilentConfigDTO as JSON) and the settings below under
/// RECTYPE_MASTER_SERVICE_SETTINGS (Code = the SETTING_* number): the report export type, the mobile
/// app notice opt-out, the demo copy's GSTIN/HSN validations used and the XML import screen's options.
/// Also the lookups the master and configuration screens make over stored data: temporary vouchers,
/// control masters of the voucher series, sale/purchase types by region and print formats.
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_SILENT_CONFIG = 183;

    private const int SETTING_SILENT_EXPORT_TYPE = 21;
    private const int SETTING_MOBILE_APP_POPUP_OFF = 22;
    private const int SETTING_GSTIN_HSN_DEMO_USED = 23;
    private const int SETTING_XML_IMPORT_CONFIG = 24;

    /// <summary>How many online GSTIN/HSN validations a demo copy may run.</summary>
    public const int DEMO_GSTIN_HSN_VALIDATIONS = 10;

    public SilentConfigDTO getSilentConfig(int configType = 0)
    {
        string json = setting(RECTYPE_SILENT_CONFIG, configType);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<SilentConfigDTO>(json)) ?? new SilentConfigDTO();
    }

    /// <summary>The approval screen's Include Rejected option (2 = include) in silent configuration 0.</summary>
    public void updateSilentConfigIncludeRejected(int includeRejected)
    {
        var config = getSilentConfig(0);
        config.IncludeRejectedOptForApproval = includeRejected;
        setSetting(RECTYPE_SILENT_CONFIG, 0, JsonConvert.SerializeObject(config));
    }

    public short getSilentConfigExportType()
        => short.TryParse(setting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_SILENT_EXPORT_TYPE), out short t) ? t : (short)0;

    public void updateSilentConfigExportType(short exportType)
        => setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_SILENT_EXPORT_TYPE, exportType.ToString());

    /// <summary>True once the user ticked Don't Show Again on the mobile app notice.</summary>
    public bool getShowMobileAppConfigPopup() => flag(SETTING_MOBILE_APP_POPUP_OFF);

    public void updateShowMobileAppConfigPopup(bool show) => setFlag(SETTING_MOBILE_APP_POPUP_OFF, show);

    private int demoValidationsUsed()
        => int.TryParse(setting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_GSTIN_HSN_DEMO_USED), out int n) ? n : 0;

    /// <summary>The online GSTIN/HSN validations a demo copy has left.</summary>
    public int chkToValidateGSTIN_HSNInDemoMode() => Math.Max(0, DEMO_GSTIN_HSN_VALIDATIONS - demoValidationsUsed());

    /// <summary>Counts one validation run by a demo copy.</summary>
    public void updateValidateGstinHsnDemoCtr()
        => setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_GSTIN_HSN_DEMO_USED, (demoValidationsUsed() + 1).ToString());

    /// <summary>
    /// The XML import screen's last file and options, in the order the screen passes them (its
    /// voucher modify mode, add vouchers, modify vouchers, opening balances of existing masters,
    /// other information, opening balances of new masters).
    /// </summary>
    private sealed class XmlImportConfig
    {
        public string FilePath = "";
        public short ImportType;
        public bool OverwriteExisting = true;
        public bool CreateMissingMasters;
        public bool SkipErrors;
        public bool AutoImport;
        public bool DeleteAfterImport = true;
    }

    /// <summary>The saved options; the screen's own defaults (add vouchers, opening balances of new masters) when none are saved.</summary>
    private XmlImportConfig xmlImportConfig()
    {
        string json = setting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_XML_IMPORT_CONFIG);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<XmlImportConfig>(json)) ?? new XmlImportConfig();
    }

    public bool saveXMLImportConfig(string filePath, short importType, bool overwriteExisting, bool createMissingMasters, bool skipErrors, bool autoImport, bool deleteAfterImport, out string errorMsg)
    {
        errorMsg = "";
        setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_XML_IMPORT_CONFIG, JsonConvert.SerializeObject(new XmlImportConfig
        {
            FilePath = filePath ?? "", ImportType = importType, OverwriteExisting = overwriteExisting, CreateMissingMasters = createMissingMasters,
            SkipErrors = skipErrors, AutoImport = autoImport, DeleteAfterImport = deleteAfterImport
        }));
        return true;
    }

    public string getXMLImportFilePath() => xmlImportConfig().FilePath ?? "";

    public void getXMLImportConfig(out short importType, out bool overwriteExisting, out bool createMissingMasters, out bool skipErrors, out bool autoImport, out bool deleteAfterImport)
    {
        var c = xmlImportConfig();
        importType = c.ImportType;
        overwriteExisting = c.OverwriteExisting;
        createMissingMasters = c.CreateMissingMasters;
        skipErrors = c.SkipErrors;
        autoImport = c.AutoImport;
        deleteAfterImport = c.DeleteAfterImport;
    }

    /// <summary>
    /// Takes the flag that vouchers are being renumbered after review (the reconcile flag): false
    /// when it is already taken.
    /// </summary>
    public bool tryAcquireVchReconcileLock()
    {
        lock (_syncRoot)
        {
            if (getVchReconcileFlag()) return false;
            updateVchReconcileFlag(true);
            return true;
        }
    }

    /// <summary>Whether the voucher was saved with a temporary number (as loadVchsToReview lists them).</summary>
    public bool isTempVoucher(long vchCode) => tempVchCodes().Contains((int)vchCode);

    /// <summary>
    /// True when a voucher series' control masters (VchSeriesConfigRepository.RECTYPE_CONTROL_MASTERS)
    /// restrict to the master; name is set to the master's name and message says which series.
    /// </summary>
    public bool checkControlMaster(int mastCode, ref string name, ref string message)
    {
        foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == VchSeriesConfigRepository.RECTYPE_CONTROL_MASTERS).ToList())
        {
            var dto = string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<ControlMastersInVchDTO>(row.Value);
            if (dto == null) continue;
            var controls = new[] { dto.AccControl, dto.ItemControl, dto.CcControl, dto.MCControl, dto.BSControl, dto.STPTControl };
            if (!controls.Any(c => c != null && c.Restriction && c.MastCode == mastCode)) continue;
            name = getMasterName(mastCode);
            message = "'" + name + "' is a control master of the voucher series '" + getMasterName(row.Code) + "'.";
            return true;
        }
        return false;
    }

    /// <summary>
    /// Names of the sale (13) or purchase (14) types of the region (0 local, 1 central, the Type of
    /// their saved STPTMastDTO). The mobile app configuration passes the region first and the master
    /// type second.
    /// </summary>
    public List<string> loadSTPTMast4CSUser(int taxType, int userCode)
    {
        var types = oDbcontext.ConfigSet.Where(c => c.RecType == STPTMastRepository.RECTYPE_STPT_DTO).ToList()
            .ToDictionary(c => c.Code, c => string.IsNullOrEmpty(c.Value) ? 0 : JsonConvert.DeserializeObject<STPTMastDTO>(c.Value).Type);
        return oDbcontext.Master1Set.Where(m => m.MasterType == userCode).OrderBy(m => m.Name).ToList()
            .Where(m => (types.TryGetValue(m.Code, out int t) ? t : 0) == taxType).Select(m => m.Name).ToList();
    }

    /// <summary>
    /// Names of the print formats saved for the print report id (PrinterReps rows of the report, as
    /// PrintRepository keeps them), in name order. The formats carry no SMS/e-mail kind, so the
    /// second argument narrows nothing.
    /// </summary>
    public List<string> GetAllPRFormats(int formatType, int vchType = 0)
        => oDbcontext.PrinterRepsSet.Where(p => p.ReportId == formatType).Select(p => p.ReportName).ToList()
            .Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
}
