using Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Infrastructure.DBContext;


namespace Infrastructure.Repositories.EF;

public class VoucherNumberingRepository : IVoucherNumberingRepository
{

    #region Private Classes

    /// <summary>
    /// Nullable properties let callers leave out the date or rear part. RefNo is not nullable and
    /// defaults to 0.
    /// </summary>
    private class VoucherVchSeriesArgs
    {
        public DateTime? VchDate { get; set; }
        public int RefNo { get; set; }
        public short? RearPart { get; set; }
    }
    /// <summary>
    /// Both properties are nullable, so each can stay unset rather than default to 0.
    /// </summary>
    private class VoucherMaxVchNoArgs
    {
        public short? SeriesRefNo { get; set; }
        public short? BaseYrID { get; set; }
    }
    #endregion

    /// <summary>
    /// Config.RecType of the numbering rows: one per voucher series (Code), the VoucherNumberingDTO as JSON.
    /// </summary>
    public const short RECTYPE_VCH_NUMBERING = 128;

    private readonly Infrastructure.Database.DatabaseContext.IMasterDbContext oDbcontext;

    public VoucherNumberingRepository(Infrastructure.Database.DatabaseContext.IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    private sealed class StoredNumbering
    {
        public Controller.DTOs.VoucherNumberingDTO Numbering { get; set; }
        public long Stamp { get; set; }
    }

    private ConfigEntity row(int seriesCode)
        => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_VCH_NUMBERING && c.Code == seriesCode);

    private StoredNumbering stored(int seriesCode)
    {
        var r = row(seriesCode);
        return r == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<StoredNumbering>(r.Value ?? "{}");
    }

    public bool modify(Controller.DTOs.VoucherNumberingDTO dto, ref string errMess)
    {
        if (dto == null || dto.VSCode <= 0)
        {
            errMess = "Voucher series not specified.";
            return false;
        }
        if (dto.NoOfDigits < 0)
        {
            errMess = "Number of digits cannot be negative.";
            return false;
        }
        try
        {
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new StoredNumbering { Numbering = dto, Stamp = DateTime.Now.Ticks });
            var r = row(dto.VSCode);
            if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_VCH_NUMBERING, Code = dto.VSCode, Value = json });
            else r.Value = json;
            oDbcontext.SaveChanges();
            return true;
        }
        catch (Exception ex)
        {
            errMess = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// The series' numbering, or the defaults (automatic, from 1) when none was saved.
    /// </summary>
    public Controller.DTOs.VoucherNumberingDTO load(int seriesCode)
        => stored(seriesCode)?.Numbering ?? new Controller.DTOs.VoucherNumberingDTO { VSCode = seriesCode, StartingNo = 1 };

    public Controller.DTOs.VoucherNumberingDTO getVchNumInfoData(int vchSeriesCode)
    {
        var dto = load(vchSeriesCode);
        dto.VchSeries = vchSeriesCode;
        dto.VchPrefix = dto.Prefix;
        return dto;
    }

    /// <summary>
    /// When the series' numbering was last saved (ticks); 0 when never.
    /// </summary>
    public long getVchSeriesStampFromCode(int vchSeriesCode) => stored(vchSeriesCode)?.Stamp ?? 0;

    private IQueryable<Tran1Entity> vouchersOf(int seriesCode) => oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == seriesCode);

    /// <summary>
    /// The period within which the series' automatic numbers run: the month, or the day, of the date when
    /// the series renumbers monthly or daily (setNumber > 0); else the whole series.
    /// </summary>
    private static string period(Controller.DTOs.VoucherNumberingDTO cfg, int setNumber, DateTime? date)
    {
        if (setNumber <= 0 || !date.HasValue) return "";
        return date.Value.ToString(cfg.ReNumFrequency == (int)Controller.Services.enuNumFreqType.Daily ? "yyyyMMdd" : "yyyyMM");
    }

    /// <summary>
    /// Highest automatic number (Tran1.AutoVchNo) the series holds, whatever its voucher's date, so a
    /// back-dated voucher never takes a number already given; with a renumbering frequency (setNumber > 0)
    /// only vouchers of vchDate's month count (of its day where the series renumbers daily).
    /// </summary>
    public long getLastAutoVchNo(int vchSeriesCode, int setNumber, DateTime vchDate)
    {
        var cfg = load(vchSeriesCode);
        string wanted = period(cfg, setNumber, vchDate);
        return vouchersOf(vchSeriesCode).ToList().Where(t => period(cfg, setNumber, t.Date) == wanted)
            .Select(t => (long)t.AutoVchNo).DefaultIfEmpty(0).Max();
    }

    /// <summary>
    /// Gives the series' vouchers of vchType dated minDate..maxDate, from minVchCode on, new automatic
    /// numbers counting from the series' starting number in date order (isDatewise) or voucher order,
    /// again from it each month (each day) where the series renumbers monthly (daily), and their numbers
    /// as the series forms them with the prefix, digits and suffix given (VchHelper.FormatAutoVchNo).
    /// </summary>
    public bool renumVchNos(int vchSeriesCode, DateTime minDate, DateTime maxDate, long minVchCode, int vchType,
        string vchNoType, string prefix, bool isDatewise, int noOfDigits, string suffix,
        bool isFilter, int groupPos, int branch, string masterNameSalesman, bool isVchwise)
    {
        var vouchers = vouchersOf(vchSeriesCode)
            .Where(t => t.VchType == vchType && t.Date >= minDate && t.Date <= maxDate && t.VchCode >= minVchCode).ToList();
        vouchers = (isDatewise && !isVchwise ? vouchers.OrderBy(t => t.Date).ThenBy(t => t.VchCode) : vouchers.OrderBy(t => t.VchCode)).ToList();
        var cfg = load(vchSeriesCode);
        cfg.Prefix = prefix;
        cfg.NoOfDigits = noOfDigits;
        cfg.Suffix = suffix;
        int setNumber = cfg.ReNumFrequency == (int)Controller.Services.enuNumFreqType.Monthly || cfg.ReNumFrequency == (int)Controller.Services.enuNumFreqType.Daily ? 1 : 0;
        var last = new Dictionary<string, long>();
        foreach (var v in vouchers)
        {
            string p = period(cfg, setNumber, v.Date);
            long next = last.TryGetValue(p, out long n) ? n + 1 : Math.Max(1, cfg.StartingNo);
            last[p] = next;
            v.AutoVchNo = (int)next;
            v.VchNo = Controller.Helpers.VchHelper.FormatAutoVchNo(cfg, next, v.Date ?? DateTime.Today);
        }
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// False (with the reason in errMess) when the voucher is held for another mobile user than userId.
    /// </summary>
    public bool CheckCSUserTagging(long vchCode, ref string errMess, bool showMessage, int userId)
    {
        string trans = vchCode.ToString();
        var tagged = oDbcontext.VchDataMobileAppSet.Where(m => m.transID == trans && m.userID != null && m.userID != userId).ToList();
        if (tagged.Count == 0) return true;
        errMess = "The voucher is tagged to another user.";
        return false;
    }

    /// <summary>
    /// True when any voucher of the series is held for a mobile user.
    /// </summary>
    public bool CheckCSUserTagging4SameSeries(long vchSeriesCode)
    {
        var codes = new HashSet<string>(oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == vchSeriesCode).Select(t => t.VchCode).ToList().Select(c => c.ToString()));
        return oDbcontext.VchDataMobileAppSet.Where(m => m.userID != null).Select(m => m.transID).ToList().Any(codes.Contains);
    }

    public int GetVchNumberingType(long vchSeriesCode) => load((int)vchSeriesCode).NumberingType;

    public bool TryGetVchNumberingConfig(long vchSeriesCode, out int noOfDigits, out int setNo)
    {
        var s = stored((int)vchSeriesCode);
        noOfDigits = s?.Numbering?.NoOfDigits ?? 0;
        setNo = s?.Numbering?.ReNumFrequency ?? 0;
        return s?.Numbering != null;
    }

    public string GetSuperUserName()
        => oDbcontext.UserProfileSet.Where(u => u.isSuperUser).OrderBy(u => u.userId).Select(u => u.userName).FirstOrDefault() ?? string.Empty;

    /// <summary>
    /// Renumbers every voucher of the series by its saved numbering.
    /// </summary>
    public void renumVchNosBusy(int vchSeriesCode)
    {
        var cfg = load(vchSeriesCode);
        foreach (var type in vouchersOf(vchSeriesCode).Select(t => t.VchType).Distinct().ToList())
            renumVchNos(vchSeriesCode, DateTime.MinValue, DateTime.MaxValue, 0, type ?? 0, null, cfg.Prefix, true, cfg.NoOfDigits, cfg.Suffix, false, 0, 0, null, false);
    }

    public void clearVchNos(int vchSeriesCode)
    {
        foreach (var v in vouchersOf(vchSeriesCode).ToList()) v.VchNo = string.Empty;
        oDbcontext.SaveChanges();
    }

    public bool checkIfAnyVchExistForSeries(int aeVchSeriesType) => vouchersOf(aeVchSeriesType).Any();
}
