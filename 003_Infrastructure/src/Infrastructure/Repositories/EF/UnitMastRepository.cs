/*
 * Manages unit masters (UNIT_MAST) through ShortMasterStore: created by name or from a whole
 * Master1Entity, renamed, and looked up. Writes run under one save lock and lookups under a load
 * lock. The OCR lookup loads every unit and compares Name, Alias and PrintName reduced to
 * upper-case letters and digits.
 */
using System.Linq;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class UnitMastRepository : IUnitMastRepository
{
    #region Private Fields

    private readonly object _unitMastLoadSyncRoot = new object();
    private object _unitMastSaveSyncRoot = new object();

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    public UnitMastRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    private static short unitType => Controller.Constants.MasterConstants.UNIT_MAST;

    public bool createUnitMaster(string unitName, ref string errorMessage)
    {
        lock (_unitMastSaveSyncRoot)
            return ShortMasterStore.Create(oDbcontext, unitType, unitName, ref errorMessage) != null;
    }

    public bool modifyUnitMaster(string oldName, string newName, ref string errorMessage)
    {
        lock (_unitMastSaveSyncRoot)
            return ShortMasterStore.Rename(oDbcontext, unitType, oldName, newName, ref errorMessage) != null;
    }

    /// <summary>
    /// Adds the unit as given (its other columns kept); refused when the name is blank or used.
    /// </summary>
    public bool createUnitMaster(Master1Entity entity)
    {
        lock (_unitMastSaveSyncRoot)
        {
            string error = null;
            // A null entity returns false without calling Create; the refusal message stays local.
            return entity != null && ShortMasterStore.Create(oDbcontext, unitType, entity.Name, ref error, m =>
            {
                // Name, PrintName and CreatedOn are first filled on entity from the new master m,
                // so the copy below carries them back.
                entity.Name = m.Name;
                entity.PrintName = string.IsNullOrEmpty(entity.PrintName) ? m.PrintName : entity.PrintName;
                entity.CreatedOn = entity.CreatedOn ?? m.CreatedOn;
                // Every property with both a getter and a setter is copied from entity onto m, so
                // entity's values override those Create set.
                foreach (var p in typeof(Master1Entity).GetProperties())
                    if (p.CanRead && p.CanWrite) p.SetValue(m, p.GetValue(entity));
            }) != null;
        }
    }

    public bool createUnitMaster(Master1Entity unit, ref string errorMessage)
    {
        lock (_unitMastSaveSyncRoot)
            return ShortMasterStore.CreateFromEntity(oDbcontext, unitType, unit, ref errorMessage) != null;
    }

    public bool modifyUnitMaster(string oldName, Master1Entity unit, ref string errorMessage)
    {
        lock (_unitMastSaveSyncRoot)
            return ShortMasterStore.ModifyFromEntity(oDbcontext, unitType, oldName, unit, ref errorMessage) != null;
    }

    public string getUnitMasterByName(string unitName)
    {
        lock (_unitMastLoadSyncRoot)
            return ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, unitType, unitName));
    }

    /// <summary>
    /// Unit read by OCR: matched on its letters and digits only, so "Pcs." finds "PCS".
    /// </summary>
    public string getUnitMasterByNameForOcr(string unitName)
    {
        lock (_unitMastLoadSyncRoot)
        {
            string key = ocrKey(unitName);
            // A name with no letters or digits, such as "...", finds nothing.
            if (key.Length == 0) return null;
            // All units are loaded and compared in memory; the first unit matching on Name, Alias
            // or PrintName is returned.
            var unit = oDbcontext.Master1Set.Where(m => m.MasterType == unitType).ToList()
                .FirstOrDefault(m => ocrKey(m.Name) == key || ocrKey(m.Alias) == key || ocrKey(m.PrintName) == key);
            return ShortMasterStore.ToJson(unit);
        }
    }

    /// <summary>
    /// Keeps only letters and digits, upper-cased; for example, "Sq. Mtr" becomes "SQMTR", and null
    /// becomes "".
    /// </summary>
    private static string ocrKey(string s) => new string((s ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

    public bool checkIfUnitMasterExists(string unitName)
    {
        lock (_unitMastLoadSyncRoot)
            return ShortMasterStore.FindByName(oDbcontext, unitType, unitName) != null;
    }
}

