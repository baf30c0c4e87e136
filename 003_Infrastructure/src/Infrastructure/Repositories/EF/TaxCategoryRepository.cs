/*
 * Keeps tax categories as TAX_CATEGORY_MAST Master1 rows grouped by tax type in Option1, with
 * rates and options in the Value and Option columns. Extra details (GSType, stock account name,
 * branch entries) are stored as JSON in a RECTYPE_TAX_CATEGORY_DET Config row keyed by code.
 * categories filters to one tax type, and byName matches trimmed, case-insensitive names among
 * them in memory. saveTaxCategoryDTO creates or renames the master, then finds it by the saved
 * name and upserts the details row. GetTaxRateFromTaxCategoryCode reads by code alone, across tax
 * types, and yields zeros when nothing matches.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using System.Collections.Concurrent;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using JetEntityFrameworkProvider;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class TaxCategoryRepository : ITaxCategoryRepository
{
    #region Private Fields

    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    public TaxCategoryRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    /// <summary>
    /// Tax categories are TAX_CATEGORY_MAST masters; the tax type they belong to (taxCat) is kept
    /// in Option1, their rates in Value1..Value6 (input, output, purchase, sale, cess on excise,
    /// cess on value) and the calculation and applicability options in Option2 and Option3.
    /// </summary>
    private IQueryable<Master1Entity> categories(short taxCat)
    {
        // Copied to a local so the query filters on a plain value.
        short type = Controller.Constants.MasterConstants.TAX_CATEGORY_MAST;
        return oDbcontext.Master1Set.Where(m => m.MasterType == type && m.Option1 == taxCat);
    }

    private Master1Entity byName(short taxCat, string name)
    {
        string key = (name ?? string.Empty).Trim().ToUpperInvariant();
        // Loads the tax type's categories, then compares trimmed, upper-cased names in memory.
        return categories(taxCat).ToList().FirstOrDefault(m => (m.Name ?? string.Empty).Trim().ToUpperInvariant() == key);
    }

    public bool createTaxCategory(short taxCat, string taxName, ref string errorMessage)
    {
        lock (_saveSyncRoot)
        {
            // Duplicates are judged within this tax type only.
            if (byName(taxCat, taxName) != null)
            {
                errorMessage = "'" + taxName.Trim() + "' already exists.";
                return false;
            }
            // The code is taken from ShortMasterStore.NextCode; both Name and PrintName are the
            // trimmed name.
            var master = new Master1Entity
            {
                Code = ShortMasterStore.NextCode(oDbcontext),
                MasterType = Controller.Constants.MasterConstants.TAX_CATEGORY_MAST,
                Name = (taxName ?? string.Empty).Trim(),
                PrintName = (taxName ?? string.Empty).Trim(),
                Option1 = taxCat,
                CreatedOn = DateTime.Now
            };
            // A blank name is refused here, after the master object is built but before it is
            // added.
            if (string.IsNullOrEmpty(master.Name))
            {
                errorMessage = "Name cannot be blank.";
                return false;
            }
            oDbcontext.Master1Set.Add(master);
            Help1Store.Keep(oDbcontext, master);
            oDbcontext.SaveChanges();
            return true;
        }
    }

    public bool modifyTaxCategory(short taxCat, string oldName, string newName, ref string errorMessage)
    {
        lock (_saveSyncRoot)
        {
            var master = byName(taxCat, oldName);
            if (master == null)
            {
                errorMessage = "'" + oldName + "' not found.";
                return false;
            }
            var clash = byName(taxCat, newName);
            // Refuses a blank name or one used by another category of the tax type; a change of
            // case only passes, since the clash is the master itself.
            if (string.IsNullOrWhiteSpace(newName) || (clash != null && clash.Code != master.Code))
            {
                errorMessage = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName.Trim() + "' already exists.";
                return false;
            }
            // Only Name changes here; PrintName keeps its value.
            master.Name = newName.Trim();
            master.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, master);
            oDbcontext.SaveChanges();
            return true;
        }
    }

    public string getTaxCategoryByName(short taxCat, string name)
    {
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(byName(taxCat, name));
    }

    public string getTaxCategoryByCode(short taxCat, long masterCode)
    {
        // The code is matched within the tax type, so a code of another type returns the JSON of
        // no master.
        lock (_loadSyncRoot)
            return ShortMasterStore.ToJson(categories(taxCat).FirstOrDefault(m => m.Code == masterCode));
    }

    public void GetTaxRateFromTaxCategoryCode(long taxCategoryCode, out double inputRate, out double outputRate, out double purcRate, out double saleRate,
                        out double cessOnExcRate, out double cessOnValueRate, out int calcInExcOption, out int taxApplOn)
    {
        short type = Controller.Constants.MasterConstants.TAX_CATEGORY_MAST;
        // Looked up by code without the tax type; when nothing matches, each rate and option below
        // comes out 0.
        var m = oDbcontext.Master1Set.FirstOrDefault(x => x.MasterType == type && x.Code == taxCategoryCode);
        inputRate = m?.Value1 ?? 0;
        outputRate = m?.Value2 ?? 0;
        purcRate = m?.Value3 ?? 0;
        saleRate = m?.Value4 ?? 0;
        cessOnExcRate = m?.Value5 ?? 0;
        cessOnValueRate = m?.Value6 ?? 0;
        calcInExcOption = m?.Option2 ?? 0;
        taxApplOn = m?.Option3 ?? 0;
    }

    /// <summary>
    /// Config.RecType of a category's details beyond its name (Code = the category's master code,
    /// Value = JSON of TaxCategoryDetails).
    /// </summary>
    public const short RECTYPE_TAX_CATEGORY_DET = 131;

    /// <summary>
    /// Public fields, which Json.NET serializes by default, form the Config row's JSON.
    /// </summary>
    public sealed class TaxCategoryDetails
    {
        public int GSType;
        public string StockAccName;
        public List<TaxCategoryMastDTO.BranchTaxDetail> BranchEntries;
    }

    public TaxCategoryMastDTO getTaxCategoryDTOByName(short taxCat, string name)
    {
        lock (_loadSyncRoot)
        {
            var master = byName(taxCat, name);
            if (master == null) return null;
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_TAX_CATEGORY_DET && c.Code == master.Code);
            // A missing or empty row gives empty details, so a category saved only by name still
            // loads.
            var det = row == null || string.IsNullOrEmpty(row.Value) ? new TaxCategoryDetails() : JsonConvert.DeserializeObject<TaxCategoryDetails>(row.Value);
            // The master supplies code and name; null BranchEntries become an empty list.
            return new TaxCategoryMastDTO
            {
                tmpCode = master.Code,
                Name = master.Name,
                MasterType = taxCat,
                GSType = det.GSType,
                StockAccName = det.StockAccName,
                BranchEntries = det.BranchEntries ?? new List<TaxCategoryMastDTO.BranchTaxDetail>()
            };
        }
    }

    public bool saveTaxCategoryDTO(TaxCategoryMastDTO dto, string oldName, ref string errorMessage)
    {
        if (dto == null)
        {
            errorMessage = "No tax category data.";
            return false;
        }
        // A blank oldName creates the category; otherwise it renames it, each in its own save
        // lock.
        bool saved = string.IsNullOrWhiteSpace(oldName)
            ? createTaxCategory(dto.MasterType, dto.Name, ref errorMessage)
            : modifyTaxCategory(dto.MasterType, oldName, dto.Name, ref errorMessage);
        if (!saved) return false;
        lock (_saveSyncRoot)
        {
            // The master is found again by the name just saved to get its code, for both new and
            // renamed categories.
            int code = byName(dto.MasterType, dto.Name).Code;
            // The details row is rewritten whole; null BranchEntries are stored as null and read
            // back as an empty list.
            string json = JsonConvert.SerializeObject(new TaxCategoryDetails { GSType = dto.GSType, StockAccName = dto.StockAccName, BranchEntries = dto.BranchEntries });
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_TAX_CATEGORY_DET && c.Code == code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_TAX_CATEGORY_DET, Code = code, Value = json });
            else row.Value = json;
            oDbcontext.SaveChanges();
            return true;
        }
    }
}
