using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF;

public class VchSeriesConfigRepository : IVchSeriesConfigRepository
{
    #region Private Fields

    /// <summary>
    /// This field is readonly, so the master-service repository is fixed once the object is
    /// constructed.
    /// </summary>
    private readonly IMasterServiceRepository _masterServiceRepository;
    /// <summary>
    /// These are compile-time constants, so a change needs a rebuild of every assembly that uses
    /// them.
    /// </summary>
    private const short _defaultVoucherBillTagRefNo = 1;
    private const short _fifteenCVBillcategoryType = 6;

    private readonly IMasterDbContext oDbcontext;
    #endregion Private Fields

    /// <summary>
    /// Config record types of the per-series (or per-group) records, stored as JSON.
    /// </summary>
    public const short RECTYPE_VCH_CONFIG = 118;
    public const short RECTYPE_VCH_SERIES_GRP_CONFIG = 119;
    public const short RECTYPE_CONTROL_MASTERS = 120;
    public const short RECTYPE_POS_GRID_CONFIG = 121;
    public const short RECTYPE_POS_VCH_CONFIG = 122;
    public const short RECTYPE_VCH_SERIES_GRP_TEXT = 123;

    private static short seriesType => Controller.Constants.MasterConstants.SERIES_MAST;
    private static short seriesGroupType => Controller.Constants.MasterConstants.VCH_SERIES_GRP_MAST;

    /// <summary>
    /// A voucher series is a Master1 row of SERIES_MAST: Name = the series' master name (the engine's
    /// MasterHelper.series2MasterName of its voucher type and series name), PrintName = display name,
    /// ParentGroupCode = series group, Option1 = voucher type, Text1 = prefix, LinkCode1 = starting number,
    /// LinkCode2 = destination number, LinkCode3 = source, LinkCode4 = temporary code, Flag1 = flip,
    /// Option2 = adjustment flag.
    /// </summary>
    public VchSeriesConfigRepository(IMasterDbContext dbContext, IMasterServiceRepository masterServiceRepository = null)
    {
        oDbcontext = dbContext;
        _masterServiceRepository = masterServiceRepository;
    }

    #region Config rows

    private ConfigEntity row(short recType, int code)
        => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);

    private T read<T>(short recType, int code) where T : class
    {
        var r = row(recType, code);
        return r == null || string.IsNullOrEmpty(r.Value) ? null : JsonConvert.DeserializeObject<T>(r.Value);
    }

    private void write(short recType, int code, object value)
    {
        string json = value as string ?? JsonConvert.SerializeObject(value);
        var r = row(recType, code);
        if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = json });
        else r.Value = json;
        oDbcontext.SaveChanges();
    }

    private bool remove(short recType, int code)
    {
        var r = row(recType, code);
        if (r == null) return false;
        oDbcontext.ConfigSet.Remove(r);
        oDbcontext.SaveChanges();
        return true;
    }

    #endregion

    #region Series and groups

    /// <summary>
    /// Adds the series (or updates it when dto.VchSeriesID names an existing one) for the voucher type
    /// under its master name and stores its group configuration text; gives back the series code, 0 when
    /// another series of the voucher type already has the name.
    /// </summary>
    public int saveVchSeries(VchSeriesIDDTO dto, int vchType, string vchGrpConfig, int compCode)
    {
        string name = (dto.SeriesName ?? dto.VchSeriesDisplayName ?? "").Trim();
        string masterName = MasterHelper.series2MasterName(vchType, name);
        var existing = dto.VchSeriesID > 0 ? ShortMasterStore.FindByCode(oDbcontext, seriesType, dto.VchSeriesID) : null;
        var sameName = oDbcontext.Master1Set.Where(m => m.MasterType == seriesType && m.Option1 == vchType).ToList()
            .FirstOrDefault(m => string.Equals((m.Name ?? "").Trim(), masterName, StringComparison.OrdinalIgnoreCase));
        if (name.Length == 0 || (sameName != null && sameName.Code != existing?.Code)) return 0;
        var m1 = existing ?? new Master1Entity { MasterType = seriesType, Code = ShortMasterStore.NextCode(oDbcontext), CreatedOn = DateTime.Now };
        m1.Name = masterName;
        m1.PrintName = string.IsNullOrWhiteSpace(dto.VchSeriesDisplayName) ? name : dto.VchSeriesDisplayName;
        m1.ParentGroupCode = dto.VchSeriesG;
        m1.Option1 = (short)vchType;
        m1.Text1 = dto.VchSeriesPrefix;
        m1.LinkCode1 = dto.VchStNo;
        m1.LinkCode2 = dto.VchDestNo;
        m1.LinkCode3 = dto.Source;
        m1.LinkCode4 = dto.TmpCode;
        m1.Flag1 = dto.VchFlip;
        m1.Option2 = (short)dto.VchAdjFlag;
        m1.ModifiedOn = DateTime.Now;
        Help1Store.Keep(oDbcontext, m1);
        if (existing == null) oDbcontext.Master1Set.Add(m1);
        oDbcontext.SaveChanges();
        if (vchGrpConfig != null) write(RECTYPE_VCH_SERIES_GRP_TEXT, m1.Code, vchGrpConfig);
        return m1.Code;
    }

    public VchSeriesIDDTO getVchSeriesByCode(int intVchSeriesCode)
    {
        var m = ShortMasterStore.FindByCode(oDbcontext, seriesType, intVchSeriesCode);
        if (m == null) return null;
        return new VchSeriesIDDTO
        {
            VchSeriesID = m.Code,
            SeriesName = m.Name,
            VchSeriesDisplayName = m.PrintName,
            VchSeriesG = m.ParentGroupCode ?? 0,
            VchType = m.Option1 ?? 0,
            VchSeriesPrefix = m.Text1,
            VchStNo = m.LinkCode1 ?? 0,
            VchDestNo = m.LinkCode2 ?? 0,
            Source = m.LinkCode3 ?? 0,
            TmpCode = m.Code,
            VchFlip = m.Flag1 == true,
            VchAdjFlag = m.Option2 ?? 0
        };
    }

    public void deleteVchSeries(int code)
    {
        var m = ShortMasterStore.FindByCode(oDbcontext, seriesType, code);
        if (m == null) return;
        oDbcontext.Master1Set.Remove(m);
        Help1Store.Drop(oDbcontext, m.Code);
        oDbcontext.SaveChanges();
        remove(RECTYPE_VCH_SERIES_GRP_TEXT, code);
    }

    /// <summary>
    /// Adds the series group (or updates it when dto.VchSerGrp names an existing one); gives back its
    /// code, 0 when another group has the name.
    /// </summary>
    public int saveGroupMaster(VchSeriesGroupDTO dto, int compCode)
    {
        var existing = dto.VchSerGrp > 0 ? ShortMasterStore.FindByCode(oDbcontext, seriesGroupType, dto.VchSerGrp) : null;
        var clash = ShortMasterStore.FindByName(oDbcontext, seriesGroupType, dto.VchSerGrpName);
        if (string.IsNullOrWhiteSpace(dto.VchSerGrpName) || (clash != null && clash.Code != existing?.Code)) return 0;
        var m = existing ?? new Master1Entity { MasterType = seriesGroupType, Code = ShortMasterStore.NextCode(oDbcontext), CreatedOn = DateTime.Now };
        m.Name = dto.VchSerGrpName.Trim();
        m.PrintName = string.IsNullOrWhiteSpace(dto.VchSerGrpDispName) ? m.Name : dto.VchSerGrpDispName;
        m.Text1 = dto.VchPrefix;
        m.LinkCode1 = dto.VchStNo;
        m.Option1 = (short)dto.VchType;
        m.ModifiedOn = DateTime.Now;
        Help1Store.Keep(oDbcontext, m);
        if (existing == null) oDbcontext.Master1Set.Add(m);
        oDbcontext.SaveChanges();
        return m.Code;
    }

    public short getMasterType(int masterCode)
        => oDbcontext.Master1Set.Where(m => m.Code == masterCode).Select(m => m.MasterType).FirstOrDefault();

    /// <summary>
    /// The group configuration is kept per series group (TmpVchSerGrpCode).
    /// </summary>
    public void saveVchSeriesGrpConfig(VchSeriesGrpConfigDTO dto) => write(RECTYPE_VCH_SERIES_GRP_CONFIG, dto.TmpVchSerGrpCode, dto);

    public void deleteVchSeriesGrpConfig(int vchSeriesCode) => remove(RECTYPE_VCH_SERIES_GRP_CONFIG, vchSeriesCode);

    /// <summary>
    /// The series codes the other groups' configurations hold (currentVchSeriesCode is the group being edited).
    /// </summary>
    public HashSet<int> getSeriesCodesTaggedInOtherGroups(int currentVchSeriesCode)
    {
        var codes = new HashSet<int>();
        foreach (var r in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_VCH_SERIES_GRP_CONFIG && c.Code != currentVchSeriesCode).ToList())
        {
            var cfg = JsonConvert.DeserializeObject<VchSeriesGrpConfigDTO>(r.Value);
            foreach (object o in cfg?.VchSeriesCodeCol ?? new List<object>())
                if (o != null && int.TryParse(Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture), out int code)) codes.Add(code);
        }
        return codes;
    }

    #endregion

    #region Voucher configuration, control masters, POS

    public bool saveConfig(VchConfigDTO dto, ref string errMess)
    {
        if (dto == null)
        {
            errMess = "No configuration to save.";
            return false;
        }
        write(RECTYPE_VCH_CONFIG, (int)dto.VsCode, dto);
        return true;
    }

    /// <summary>
    /// Like saveConfig, for a series that exists.
    /// </summary>
    public bool saveVoucherConfiguration(VchConfigDTO configDto, ref string errMess)
    {
        if (configDto != null && ShortMasterStore.FindByCode(oDbcontext, seriesType, configDto.VsCode) == null)
        {
            errMess = "Voucher series " + configDto.VsCode + " not found.";
            return false;
        }
        return saveConfig(configDto, ref errMess);
    }

    /// <summary>
    /// The stored configuration of the series, or a new one for it when none is stored, with the default
    /// quantity of its grid configuration.
    /// </summary>
    public VchConfigDTO loadConfig(int vchSeriesCode)
    {
        var cfg = read<VchConfigDTO>(RECTYPE_VCH_CONFIG, vchSeriesCode) ?? new VchConfigDTO { VsCode = vchSeriesCode };
        cfg.DefaultQty = read<POSGridConfigDTO>(RECTYPE_POS_GRID_CONFIG, vchSeriesCode)?.ValQuantity ?? 0;
        return cfg;
    }

    public void deleteVchConfiguration(int vchSeriesCode) => remove(RECTYPE_VCH_CONFIG, vchSeriesCode);

    public ControlMastersInVchDTO getControlMastersInVch(int intVchSeriesCode)
        => read<ControlMastersInVchDTO>(RECTYPE_CONTROL_MASTERS, intVchSeriesCode) ?? new ControlMastersInVchDTO { VchSeriesCode = intVchSeriesCode };

    public bool saveControlMastersInVch(ControlMastersInVchDTO dto)
    {
        if (dto == null) return false;
        write(RECTYPE_CONTROL_MASTERS, dto.VchSeriesCode, dto);
        return true;
    }

    public void savePOSGridConfig(long vchSeriesCode, POSGridConfigDTO configDTO) => write(RECTYPE_POS_GRID_CONFIG, (int)vchSeriesCode, configDTO);

    /// <summary>
    /// isDirty is true when a configuration is stored for the series (GridConfigPopup reads it as the data
    /// found); else a new configuration is handed out.
    /// </summary>
    public POSGridConfigDTO loadPOSGridConfig(long vchSeriesCode, out bool isDirty)
    {
        var cfg = read<POSGridConfigDTO>(RECTYPE_POS_GRID_CONFIG, (int)vchSeriesCode);
        isDirty = cfg != null;
        return cfg ?? new POSGridConfigDTO();
    }

    public void savePOSVchConfig(long vchSeriesCode, POSVchConfigDTO configDTO) => write(RECTYPE_POS_VCH_CONFIG, (int)vchSeriesCode, configDTO);

    /// <summary>
    /// The series' POS configuration, its default party, sale type, material centre and broker named as
    /// their masters are now.
    /// </summary>
    public POSVchConfigDTO loadPOSVchConfig(long vchSeriesCode)
    {
        var cfg = read<POSVchConfigDTO>(RECTYPE_POS_VCH_CONFIG, (int)vchSeriesCode) ?? new POSVchConfigDTO();
        cfg.tmpPartyName = masterName(cfg.ValParty);
        cfg.tmpStPtName = masterName(cfg.ValSaleType);
        cfg.tmpMCName = masterName(cfg.ValMC);
        cfg.tmpBrokerName = masterName(cfg.ValBroker);
        return cfg;
    }

    private string masterName(long code)
    {
        int c = (int)code;
        return c == 0 ? "" : oDbcontext.Master1Set.Where(m => m.Code == c).Select(m => m.Name).FirstOrDefault() ?? "";
    }

    public bool deletePOSConfig(int vchSeriesCode)
    {
        bool grid = remove(RECTYPE_POS_GRID_CONFIG, vchSeriesCode);
        bool vch = remove(RECTYPE_POS_VCH_CONFIG, vchSeriesCode);
        return grid || vch;
    }

    public bool deleteVchNumbering(int vchSeriesCode) => remove(VoucherNumberingRepository.RECTYPE_VCH_NUMBERING, vchSeriesCode);

    public void deleteFolio1Record(int vchSeriesCode)
    {
        oDbcontext.Folio1Set.RemoveRange(oDbcontext.Folio1Set.Where(f => f.Number == vchSeriesCode).ToList());
        oDbcontext.SaveChanges();
    }

    /// <summary>
    /// A change stamp of the series' stored record of the given Config record type: a 64-bit FNV-1a
    /// hash of it (0 when none is stored), so a caller sees whether it changed since it last looked.
    /// </summary>
    public long getStamp(int type, long vchSeriesCode)
    {
        string value = row((short)type, (int)vchSeriesCode)?.Value;
        if (value == null) return 0;
        ulong h = 14695981039346656037UL;
        foreach (char ch in value)
        {
            h ^= ch;
            h *= 1099511628211UL;
        }
        return (long)h;
    }

    /// <summary>
    /// Clears the values entered in optional field number masterCode of the vouchers of voucher type
    /// defaultMaster in series compCode (as 004 calls it when an optional field is removed or changes
    /// type). A voucher's optional field values are the OFValues of its other info (Config 155), field
    /// number masterCode at index masterCode - 1.
    /// </summary>
    public void initAllTablesContainingOFMast(int masterCode, int defaultMaster, int compCode)
    {
        if (masterCode < 1) return;
        var vchCodes = new HashSet<int>(oDbcontext.Tran1Set.Where(t => t.VchType == defaultMaster && t.VchSeriesCode == compCode).Select(t => t.VchCode).ToList());
        var gst = new GSTRepository(oDbcontext);
        foreach (var x in gst.otherInfos().Where(x => vchCodes.Contains(x.Code) && x.Info.OFValues != null && x.Info.OFValues.Count >= masterCode))
            gst.saveOtherInfo(x.Code, d => d.OFValues[masterCode - 1] = "");
    }

    /// <summary>
    /// Reloads the series and group masters this context holds, so later reads see current masters.
    /// </summary>
    public void refreshMasterContext()
    {
        foreach (var m in oDbcontext.Master1Set.Local.Where(m => m.MasterType == seriesType || m.MasterType == seriesGroupType).ToList())
            oDbcontext.Entry(m)?.Reload();
    }

    #endregion
}
