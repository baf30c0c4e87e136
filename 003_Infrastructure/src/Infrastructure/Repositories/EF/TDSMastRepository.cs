/*
 * Keeps TDS category masters as TDS_MAST Master1 rows grouped by TDS category number in Option1,
 * with dated rates in Tran6 rows and a fuller copy in a Config JSON row. byName matches names
 * trimmed and case-insensitively within one category number, after loading that number's masters
 * into memory. saveTDSCatMast creates or renames the master through createTDSMast or
 * modifyTDSMast, then replaces the wef day's Tran6 rows and updates the CatStore Header and the
 * Rates entry for that day. Readers take the latest date on or before the asked date and prefer
 * CatStore's rows for it, falling back to the three values Tran6 holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class TDSMastRepository : ITDSMastRepository
{

    #region Private Fields

    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    public TDSMastRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    private static short tdsType => Controller.Constants.MasterConstants.TDS_MAST;

    /// <summary>
    /// TDS category masters are TDS_MAST masters; the TDS category number they belong to is kept in
    /// Option1.
    /// </summary>
    private Master1Entity byName(short tdsCatNo, string name)
    {
        // Both sides are trimmed and upper-cased, so " abc " matches "ABC"; a null name matches a
        // blank one.
        string key = (name ?? string.Empty).Trim().ToUpperInvariant();
        // The case-insensitive comparison runs in memory, after the category number's masters are
        // loaded.
        return oDbcontext.Master1Set.Where(m => m.MasterType == tdsType && m.Option1 == tdsCatNo).ToList()
            .FirstOrDefault(m => (m.Name ?? string.Empty).Trim().ToUpperInvariant() == key);
    }

    public bool createTDSMast(short tdsCatNo, string name, ref string errorMessage)
    {
        lock (_saveSyncRoot)
        {
            // Duplicates are checked within this category number before Create runs.
            if (byName(tdsCatNo, name) != null)
            {
                errorMessage = "'" + name.Trim() + "' already exists.";
                return false;
            }
            // The callback sets Option1, so the new master falls under tdsCatNo.
            return ShortMasterStore.Create(oDbcontext, tdsType, name, ref errorMessage, m => m.Option1 = tdsCatNo) != null;
        }
    }

    /// <summary>
    /// Renames the category. applicableDate is the date from which the screen's changed rate rows
    /// apply; those rows are saved apart from the name, so the rename does not use it.
    /// </summary>
    public bool modifyTDSMast(short tdsCatNo, string oldName, string newName, DateTime applicableDate, ref string errorMessage)
    {
        lock (_saveSyncRoot)
        {
            var master = byName(tdsCatNo, oldName);
            if (master == null)
            {
                errorMessage = "'" + oldName + "' not found.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(newName))
            {
                errorMessage = "Name cannot be blank.";
                return false;
            }
            var clash = byName(tdsCatNo, newName);
            if (clash != null && clash.Code != master.Code)
            {
                errorMessage = "'" + newName.Trim() + "' already exists.";
                return false;
            }
            // PrintName follows the rename only when it equalled the old name exactly; a distinct
            // print name is kept.
            if (string.Equals(master.PrintName, master.Name, StringComparison.Ordinal)) master.PrintName = newName.Trim();
            master.Name = newName.Trim();
            master.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, master);
            oDbcontext.SaveChanges();
            return true;
        }
    }

    public string getTDSMastByName(short tdsCatNo, string name)
    {
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(byName(tdsCatNo, name));
    }

    /// <summary>
    /// The category's rates per deductee category, as in force on fromDate: the rows of Tran6 under
    /// the master (MasterCode1) kept for the latest date on or before fromDate (MasterCode2 holds
    /// that date as yyyyMMdd, SrNo orders the deductee categories, D1..D3 hold the rate with PAN,
    /// the threshold and the surcharge); the whole rows saved for that date when the category's
    /// saved DTO keeps them.
    /// </summary>
    public List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, DateTime fromDate)
    {
        lock (_loadSyncRoot)
        {
            int code = (int)masterCode;
            // Dates are kept as yyyyMMdd integers; the fixed eight digits make integer order match
            // date order, so <= picks dates up to fromDate.
            int upTo = int.Parse(fromDate.ToString("yyyyMMdd"));
            var rows = oDbcontext.Tran6Set.Where(t => t.MasterCode1 == code && t.MasterCode2 <= upTo).ToList();
            if (rows.Count == 0) return new List<TDSCatDetDTO>();
            // The latest saved date not after fromDate is the one in force.
            int wef = rows.Max(t => t.MasterCode2);
            // When CatStore holds rows for that date, every field is returned, including
            // PayeeCatCode and the rates without PAN and the cess rates.
            if (catStore(code).Store.Rates.TryGetValue(wef, out var kept))
                return kept.Select(d => new TDSCatDetDTO { PayeeCatCode = d.PayeeCatCode, TDSNormalRate = d.TDSNormalRate, TDSNormalRateWithoutPAN = d.TDSNormalRateWithoutPAN,
                    ThresholdLimit = d.ThresholdLimit, TDSRateofSurcharg = d.TDSRateOfSurcharge, TDSRateofCess = d.TDSRateOfCess, TDSRateofSHECess = d.TDSRateofSHECess }).ToList();
            // Otherwise only the three values kept in D1..D3 are filled, in SrNo order, and the
            // other fields keep their defaults.
            return rows.Where(t => t.MasterCode2 == wef).OrderBy(t => t.SrNo).Select(t => new TDSCatDetDTO
            {
                TDSNormalRate = t.D1,
                ThresholdLimit = t.D2,
                TDSRateofSurcharg = t.D3
            }).ToList();
        }
    }

    /// <summary>
    /// Config RecType of a TDS category's saved DTO (Code = its master code): the header and, per date
    /// (yyyyMMdd), the full rate rows; the Tran6 rows keep rate with PAN, threshold and surcharge as
    /// loadDataFromMasterSupport reads them.
    /// </summary>
    public const short RECTYPE_TDS_CAT_DTO = 170;

    /// <summary>
    /// Header is the last DTO saved; Rates maps each yyyyMMdd day to the full rate rows saved for
    /// it.
    /// </summary>
    private sealed class CatStore
    {
        public TDSCatMastDTO Header;
        public Dictionary<int, List<TDSCatMastDTO.TDSCategoryDet>> Rates = new Dictionary<int, List<TDSCatMastDTO.TDSCategoryDet>>();
    }

    /// <summary>
    /// Returns the Config row (null when none) with its parsed store; a missing or empty row yields
    /// a new empty store that callers can fill and write.
    /// </summary>
    private (ConfigEntity Row, CatStore Store) catStore(int code)
    {
        var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_TDS_CAT_DTO && c.Code == code);
        var store = row == null || string.IsNullOrEmpty(row.Value) ? null : JsonConvert.DeserializeObject<CatStore>(row.Value);
        return (row, store ?? new CatStore());
    }

    private static int dateKey(DateTime d) => int.Parse(d.ToString("yyyyMMdd"));

    public TDSCatMastDTO getTDSCatMastDTO(short tdsCatNo, string name, DateTime asOn)
    {
        lock (_loadSyncRoot)
        {
            var m = byName(tdsCatNo, name);
            if (m == null) return null;
            var (_, store) = catStore(m.Code);
            // The stored header is reused, but its name and type are reset from the master, so a
            // rename shows.
            var dto = store.Header ?? new TDSCatMastDTO();
            dto.TDSCatName = m.Name;
            dto.MasterType = tdsCatNo;
            int upTo = dateKey(asOn);
            var dates = oDbcontext.Tran6Set.Where(t => t.MasterCode1 == m.Code && t.MasterCode2 <= upTo).Select(t => t.MasterCode2).Distinct().ToList();
            // With no dated rows up to asOn, the DTO comes back with an empty detail list and no
            // wefDate set.
            if (dates.Count == 0)
            {
                dto.TDSCategoryDetails = new List<TDSCatMastDTO.TDSCategoryDet>();
                return dto;
            }
            int wef = dates.Max();
            // The integer day key is parsed back into a date with the same yyyyMMdd pattern.
            dto.wefDate = DateTime.ParseExact(wef.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            dto.TDSCategoryDetails = store.Rates.TryGetValue(wef, out var kept) ? kept
                : oDbcontext.Tran6Set.Where(t => t.MasterCode1 == m.Code && t.MasterCode2 == wef).OrderBy(t => t.SrNo).ToList()
                    .Select(t => new TDSCatMastDTO.TDSCategoryDet { SrNo = t.SrNo, TDSNormalRate = t.D1, ThresholdLimit = t.D2, TDSRateOfSurcharge = t.D3, wefDate = dto.wefDate }).ToList();
            return dto;
        }
    }

    public bool saveTDSCatMast(TDSCatMastDTO dto, string oldName, DateTime wef, ref string err)
    {
        if (dto == null || string.IsNullOrWhiteSpace(dto.TDSCatName))
        {
            err = "Name cannot be blank.";
            return false;
        }
        short tdsCatNo = dto.MasterType;
        // A blank oldName creates the category; otherwise it renames it. Each of these takes and
        // releases the save lock itself before the lock below is taken.
        bool ok = string.IsNullOrWhiteSpace(oldName)
            ? createTDSMast(tdsCatNo, dto.TDSCatName, ref err)
            : modifyTDSMast(tdsCatNo, oldName, dto.TDSCatName, wef, ref err);
        if (!ok) return false;
        lock (_saveSyncRoot)
        {
            // Found by the new name, which serves both the create and the rename paths.
            var m = byName(tdsCatNo, dto.TDSCatName);
            int day = dateKey(wef);
            // Existing rows of the wef day are removed and the given rates re-added with SrNo
            // 1..n; for example, three rates become SrNo 1, 2 and 3.
            foreach (var t in oDbcontext.Tran6Set.Where(t => t.MasterCode1 == m.Code && t.MasterCode2 == day).ToList()) oDbcontext.Tran6Set.Remove(t);
            var rates = dto.TDSCategoryDetails ?? new List<TDSCatMastDTO.TDSCategoryDet>();
            for (int i = 0; i < rates.Count; i++)
                oDbcontext.Tran6Set.Add(new Tran6Entity { MasterCode1 = m.Code, MasterCode2 = day, SrNo = i + 1, D1 = rates[i].TDSNormalRate, D2 = rates[i].ThresholdLimit, D3 = rates[i].TDSRateOfSurcharge });
            var (row, store) = catStore(m.Code);
            dto.wefDate = wef;
            // The header always becomes the latest DTO saved, whatever its date.
            store.Header = dto;
            // The day's entry is overwritten; other days' entries stay.
            store.Rates[day] = rates;
            string json = JsonConvert.SerializeObject(store);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_TDS_CAT_DTO, Code = m.Code, Value = json });
            else row.Value = json;
            // One commit writes the Tran6 rows and the Config JSON together.
            oDbcontext.SaveChanges();
            return true;
        }
    }

    public bool multipleDateExistInTDSCatDet(long code)
    {
        int c = (int)code;
        // True when the category's Tran6 rows carry more than one distinct date.
        return oDbcontext.Tran6Set.Where(t => t.MasterCode1 == c).Select(t => t.MasterCode2).Distinct().Count() > 1;
    }

    public bool removeTDSCatDetForDate(long code, DateTime date)
    {
        int c = (int)code, day = dateKey(date);
        var rows = oDbcontext.Tran6Set.Where(t => t.MasterCode1 == c && t.MasterCode2 == day).ToList();
        // False when the day has no Tran6 rows; nothing else is touched then.
        if (rows.Count == 0) return false;
        foreach (var t in rows) oDbcontext.Tran6Set.Remove(t);
        var (row, store) = catStore(c);
        // The day's CatStore entry is removed too, and the JSON rewritten only when that entry
        // existed.
        if (row != null && store.Rates.Remove(day)) row.Value = JsonConvert.SerializeObject(store);
        oDbcontext.SaveChanges();
        return true;
    }
}
