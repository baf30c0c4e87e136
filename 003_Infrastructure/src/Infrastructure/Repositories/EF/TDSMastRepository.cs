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

    /// <summary>
    /// Load and save have their own locks per instance, so instances never block each other.
    /// </summary>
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
        string key = (name ?? string.Empty).Trim().ToUpperInvariant();
        return oDbcontext.Master1Set.Where(m => m.MasterType == tdsType && m.Option1 == tdsCatNo).ToList()
            .FirstOrDefault(m => (m.Name ?? string.Empty).Trim().ToUpperInvariant() == key);
    }

    public bool createTDSMast(short tdsCatNo, string name, ref string errorMessage)
    {
        lock (_saveSyncRoot)
        {
            if (byName(tdsCatNo, name) != null)
            {
                errorMessage = "'" + name.Trim() + "' already exists.";
                return false;
            }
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
            if (string.Equals(master.PrintName, master.Name, StringComparison.Ordinal)) master.PrintName = newName.Trim();
            master.Name = newName.Trim();
            master.ModifiedOn = DateTime.Now;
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
    /// the threshold and the surcharge).
    /// </summary>
    public List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, DateTime fromDate)
    {
        lock (_loadSyncRoot)
        {
            int code = (int)masterCode;
            int upTo = int.Parse(fromDate.ToString("yyyyMMdd"));
            var rows = oDbcontext.Tran6Set.Where(t => t.MasterCode1 == code && t.MasterCode2 <= upTo).ToList();
            if (rows.Count == 0) return new List<TDSCatDetDTO>();
            int wef = rows.Max(t => t.MasterCode2);
            return rows.Where(t => t.MasterCode2 == wef).OrderBy(t => t.SrNo).Select(t => new TDSCatDetDTO
            {
                TDSNormalRate = t.D1,
                ThresholdLimit = t.D2,
                TDSRateofSurcharg = t.D3
            }).ToList();
        }
    }
}
