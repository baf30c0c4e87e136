using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Company settings of IMasterServiceRepository kept as Config rows: RECTYPE_MASTER_SERVICE_SETTINGS
/// (Code = the SETTING_* number; Value = the setting, JSON for a DTO), the data export/import
/// configurations (RECTYPE_DATA_EXPORT_IMPORT, Code = the configuration type) and the interest slabs
/// (RECTYPE_INTEREST_SLABS, Code = the slab screen's record type: 24 days basis, 25 amount basis).
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_MASTER_SERVICE_SETTINGS = 148;
    public const short RECTYPE_DATA_EXPORT_IMPORT = 149;
    public const short RECTYPE_INTEREST_SLABS = 150;
    public const short RECTYPE_MASTER_MAPPING = 151;
    public const short RECTYPE_GSTIN_STATUS = 163;

    private const int SETTING_MAX_ELMT_IN_GRID = 1;
    private const int SETTING_VCH_REVIEW = 2;
    private const int SETTING_VCH_RECONCILE = 3;
    private const int SETTING_BARCODE_MULTI_ALIAS = 4;
    private const int SETTING_SILENT_SHARED_FOLDER = 5;

    private string setting(short recType, int code)
        => oDbcontext.ConfigSet.Where(c => c.RecType == recType && c.Code == code).Select(c => c.Value).FirstOrDefault();

    private void setSetting(short recType, int code, string value)
    {
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
        if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = value });
        else row.Value = value;
        oDbcontext.SaveChanges();
    }

    private bool flag(int code) => setting(RECTYPE_MASTER_SERVICE_SETTINGS, code) == "1";

    private void setFlag(int code, bool value) => setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, code, value ? "1" : "0");

    /// <summary>
    /// The saved grid limits, read once per company database (the static _maxElmtInGridDTO under
    /// _syncRoot, read anew when another company is open); a blank DTO when none is saved.
    /// </summary>
    public MaxElmtInGridDTO getMaxElmtInGrid()
    {
        lock (_syncRoot)
        {
            if (_maxElmtInGridDTO == null || _maxElmtInGridOf != oDbcontext)
            {
                string json = setting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_MAX_ELMT_IN_GRID);
                _maxElmtInGridDTO = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<MaxElmtInGridDTO>(json)) ?? new MaxElmtInGridDTO();
                _maxElmtInGridOf = oDbcontext;
            }
            return _maxElmtInGridDTO;
        }
    }

    public bool saveMaxElmtInGrid(MaxElmtInGridDTO config)
    {
        if (config == null) return false;
        lock (_syncRoot)
        {
            setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_MAX_ELMT_IN_GRID, JsonConvert.SerializeObject(config));
            _maxElmtInGridDTO = config;
            _maxElmtInGridOf = oDbcontext;
        }
        return true;
    }

    /// <summary>
    /// Voucher review is skipped unless the review flag is on.
    /// </summary>
    public bool isVchReviewSkipped() => !flag(SETTING_VCH_REVIEW);

    public bool updateVchReviewFlag(bool value)
    {
        setFlag(SETTING_VCH_REVIEW, value);
        return true;
    }

    public bool updateVchReconcileFlag(bool value)
    {
        setFlag(SETTING_VCH_RECONCILE, value);
        return true;
    }

    public bool getVchReconcileFlag() => flag(SETTING_VCH_RECONCILE);

    public void getVchReviewAndReconcileFlags(out bool reviewFlag, out bool reconcileFlag)
    {
        reviewFlag = flag(SETTING_VCH_REVIEW);
        reconcileFlag = flag(SETTING_VCH_RECONCILE);
    }

    public bool getEnableBarcodeReadingForMultipleAlias() => flag(SETTING_BARCODE_MULTI_ALIAS);

    public void updateEnableBarcodeReadingForMultipleAlias(bool enable) => setFlag(SETTING_BARCODE_MULTI_ALIAS, enable);

    public string getSilentConfigSharedFolderPath() => setting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_SILENT_SHARED_FOLDER) ?? "";

    public void updateSilentConfigSharedFolderPath(string path) => setSetting(RECTYPE_MASTER_SERVICE_SETTINGS, SETTING_SILENT_SHARED_FOLDER, path ?? "");

    /// <summary>
    /// The saved configuration of the type; a blank one when none is saved.
    /// </summary>
    public XMLExportImportConfigDTO loadDataExportImportConfig(short configType)
    {
        string json = setting(RECTYPE_DATA_EXPORT_IMPORT, configType);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<XMLExportImportConfigDTO>(json)) ?? new XMLExportImportConfigDTO();
    }

    public void saveDataExportImportConfig(short configType, XMLExportImportConfigDTO config)
    {
        if (config == null) return;
        setSetting(RECTYPE_DATA_EXPORT_IMPORT, configType, JsonConvert.SerializeObject(config));
    }

    public List<IntSlabDTO> loadInterestSlabs(int mastCode)
    {
        string json = setting(RECTYPE_INTEREST_SLABS, mastCode);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<IntSlabDTO>>(json)) ?? new List<IntSlabDTO>();
    }

    /// <summary>
    /// Replaces the slabs kept under the code (the slab screen's record type: 24 days basis, 25 amount basis).
    /// </summary>
    public bool saveInterestSlabs(List<IntSlabDTO> slabs, int mastCode, out string errorMsg)
    {
        errorMsg = "";
        setSetting(RECTYPE_INTEREST_SLABS, mastCode, JsonConvert.SerializeObject(slabs ?? new List<IntSlabDTO>()));
        return true;
    }

    /// <summary>
    /// The voucher series groups (VCH_SERIES_GRP_MAST masters), by code.
    /// </summary>
    public List<VchSeriesGroupDTO> getVchSeriesGroupList()
        => oDbcontext.Master1Set.Where(m => m.MasterType == MC.VCH_SERIES_GRP_MAST).OrderBy(m => m.Code).ToList()
            .Select(m => new VchSeriesGroupDTO { VchSerGrp = m.Code, VchSerGrpName = m.Name }).ToList();

    /// <summary>
    /// The external names mapped to masters of the type (Config RECTYPE_MASTER_MAPPING, Code = the
    /// master type), in serial order; the mapped name is read from the master when it still exists.
    /// </summary>
    public List<MasterMappingDTO> loadMappingDet(int mastType)
    {
        string json = setting(RECTYPE_MASTER_MAPPING, mastType);
        var rows = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<MasterMappingDTO>>(json)) ?? new List<MasterMappingDTO>();
        foreach (var r in rows)
        {
            var m = byCode(r.MappedWithCode);
            if (m != null) r.MappedWithName = m.Name;
            r.MasterType = mastType;
        }
        return rows.OrderBy(r => r.SrNo).ToList();
    }

    /// <summary>
    /// Replaces the type's mappings by the rows with an external name, numbered 1.. in the given order.
    /// </summary>
    public bool saveMappingDet(int mastType, IList<MasterMappingDTO> mappings)
    {
        var rows = (mappings ?? new List<MasterMappingDTO>()).Where(r => r != null && !string.IsNullOrWhiteSpace(r.Name)).ToList();
        int srNo = 0;
        foreach (var r in rows)
        {
            r.SrNo = ++srNo;
            r.MasterType = mastType;
        }
        setSetting(RECTYPE_MASTER_MAPPING, mastType, JsonConvert.SerializeObject(rows));
        return true;
    }

    /// <summary>
    /// The GSTIN statuses last fetched from the portal: one Config row (RECTYPE_GSTIN_STATUS) holding
    /// the JSON of a dictionary GSTIN (upper case) -> GSTStatusDetDTO.
    /// </summary>
    private Dictionary<string, GSTStatusDetDTO> gstinStatuses()
    {
        string json = setting(RECTYPE_GSTIN_STATUS, 0);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, GSTStatusDetDTO>>(json)) ?? new Dictionary<string, GSTStatusDetDTO>();
    }

    public void saveGSTINStatusDet(GSTStatusDetDTO statusDet)
    {
        if (statusDet == null || string.IsNullOrWhiteSpace(statusDet.GstinNo)) return;
        var all = gstinStatuses();
        all[statusDet.GstinNo.Trim().ToUpperInvariant()] = statusDet;
        setSetting(RECTYPE_GSTIN_STATUS, 0, JsonConvert.SerializeObject(all));
    }

    /// <summary>
    /// The status saved for the GSTIN; null when none is saved.
    /// </summary>
    public GSTStatusDetDTO getGSTStatusDet(string gstin)
        => string.IsNullOrWhiteSpace(gstin) ? null : gstinStatuses().TryGetValue(gstin.Trim().ToUpperInvariant(), out var d) ? d : null;

    #region Review of vouchers saved with temporary numbers

    /// <summary>The vouchers whose other info (Config 155) carries the temporary-number flag.</summary>
    private HashSet<int> tempVchCodes()
        => new HashSet<int>(new GSTRepository(oDbcontext).otherInfos().Where(x => x.Info.SameSeriesTempVchFlag).Select(x => x.Code));

    /// <summary>
    /// The voucher tables keep no creation time
    /// nor source device, so CreationDateTime and SourceDet are "".
    /// </summary>
    public List<VchReconDTO> loadVchsToReview(out string errorMsg)
    {
        errorMsg = "";
        var temp = tempVchCodes();
        var numbering = new VoucherNumberingRepository(oDbcontext);
        return oDbcontext.Tran1Set.ToList().Where(t => temp.Contains(t.VchCode)).OrderBy(t => t.VchCode).Select(t => new VchReconDTO
        {
            VchCode = t.VchCode, VchType = t.VchType ?? 0, VchSeriesCode = t.VchSeriesCode ?? 0, Vchno = t.VchNo, OldVchNo = t.VchNo,
            PartyCode = t.MasterCode1 ?? 0, TotalAmt = t.VchAmtBaseCur ?? 0, CreationDateTime = "", AutoVchNo = t.AutoVchNo,
            NumberingType = t.VchSeriesCode.HasValue ? numbering.GetVchNumberingType(t.VchSeriesCode.Value) : 0, SourceDet = ""
        }).ToList();
    }

    public long getLastPermanentAutoVchNo(long vchSeriesCode, int vchType)
    {
        var temp = tempVchCodes();
        int series = (int)vchSeriesCode;
        return oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == series && t.VchType == vchType).ToList()
            .Where(t => !temp.Contains(t.VchCode)).Select(t => (long)t.AutoVchNo).DefaultIfEmpty(0).Max();
    }

    public bool renumberReviewedVch(long vchCode, string newVchNo, long autoVchNo, out string errorMsg)
    {
        errorMsg = "";
        int code = (int)vchCode;
        var vch = oDbcontext.Tran1Set.FirstOrDefault(t => t.VchCode == code);
        if (vch == null)
        {
            errorMsg = "Voucher not found.";
            return false;
        }
        string no = (newVchNo ?? "").Trim();
        bool used = oDbcontext.Tran1Set.Where(t => t.VchCode != code && t.VchType == vch.VchType && t.VchSeriesCode == vch.VchSeriesCode).ToList()
            .Any(t => string.Equals((t.VchNo ?? "").Trim(), no, System.StringComparison.OrdinalIgnoreCase));
        if (used)
        {
            errorMsg = "Voucher No. '" + no + "' already exists in the series.";
            return false;
        }
        vch.VchNo = no;
        vch.AutoVchNo = (int)autoVchNo;
        oDbcontext.SaveChanges();
        var gst = new GSTRepository(oDbcontext);
        if (gst.loadVchOtherInfo(code).SameSeriesTempVchFlag) gst.saveOtherInfo(code, d => d.SameSeriesTempVchFlag = false);
        return true;
    }

    #endregion

    /// <summary>
    /// The voucher series group the branch is tagged with (HeadOfficeSyncConfigRepository.TagBranchVchSeriesGrp); 0 when none.
    /// </summary>
    public long getVchSeriesGrpCodeForBranch(long branchCode)
        => long.TryParse(setting(HeadOfficeSyncConfigRepository.RECTYPE_BRANCH_VCH_SERIES_GRP, (int)branchCode), out long g) ? g : 0;

    /// <summary>
    /// The series group's configuration as the series-group screen saved it (Config
    /// VchSeriesConfigRepository.RECTYPE_VCH_SERIES_GRP_CONFIG, Code = the group): its ticked series and
    /// GST accounts; unsaved, the series under the group. groupName is left as given (the screen
    /// passes its error text there).
    /// </summary>
    public VchSeriesGrpConfigDTO loadVchSeriesGrpConfig(int groupCode, ref string groupName)
    {
        string json = setting(VchSeriesConfigRepository.RECTYPE_VCH_SERIES_GRP_CONFIG, groupCode);
        var cfg = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<VchSeriesGrpConfigDTO>(json)) ?? new VchSeriesGrpConfigDTO();
        cfg.TmpVchSerGrpCode = groupCode;
        cfg.VchSeriesCodeCol = cfg.VchSeriesCodeCol ?? getVchSeriesCodesInGroup(groupCode).Cast<object>().ToList();
        cfg.VatAccCol = cfg.VatAccCol ?? new List<object>();
        return cfg;
    }
}
