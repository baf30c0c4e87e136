/*
 * Saves and reads country masters, the Master1 rows of the country type. createCountry adds a row
 * under ShortMasterStore.NextCode or updates the country with the given code, refusing a name
 * another country already has. getCountryByName maps a row to CountryDTO, the alias becoming
 * TinDigit and Option1 AddInfo.
 */
using System;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Domain.Extensions;
using Domain.ViewModels;
using System.Data.Entity;
using Domain.Constants;
using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF
{
    public class CountryRepository : ICountryRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public CountryRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// Adds a country master under the next free master code; a name already used by another
        /// country is refused.
        /// </summary>
        public bool createCountry(Master1Entity inputEntity, out string message)
        {
            message = string.Empty;
            // A null entity or blank name fails before any query.
            if (inputEntity == null || string.IsNullOrWhiteSpace(inputEntity.Name))
            {
                message = "Country name cannot be blank.";
                return false;
            }
            try
            {
                // The name is trimmed before the duplicate check and the save; the check runs in
                // the database, so its case sensitivity follows the database's collation.
                string name = inputEntity.Name.Trim();
                short countryType = Controller.Constants.MasterConstants.COUNTRY_MAST;
                // The entity's own code is left out, so saving a country again under its own name
                // is allowed.
                bool duplicate = oDbcontext.Master1Set.Any(m => m.MasterType == countryType && m.Name == name && m.Code != inputEntity.Code);
                if (duplicate)
                {
                    message = "Country '" + name + "' already exists.";
                    return false;
                }
                inputEntity.Name = name;
                inputEntity.MasterType = countryType;
                // A code of zero or less, or one that is not a country, makes a new country rather
                // than an update.
                var existing = inputEntity.Code > 0 ? oDbcontext.Master1Set.FirstOrDefault(m => m.Code == inputEntity.Code && m.MasterType == countryType) : null;
                if (existing == null)
                {
                    // NextCode overwrites whatever Code the caller passed.
                    inputEntity.Code = ShortMasterStore.NextCode(oDbcontext);
                    inputEntity.CreatedOn = DateTime.Now;
                    oDbcontext.Master1Set.Add(inputEntity);
                    Help1Store.Keep(oDbcontext, inputEntity);
                }
                else
                {
                    // Only name, alias, print name and Option1 are copied; the passed entity is
                    // not attached.
                    existing.Name = name;
                    existing.Alias = inputEntity.Alias;
                    existing.PrintName = inputEntity.PrintName;
                    existing.Option1 = inputEntity.Option1;
                    existing.ModifiedOn = DateTime.Now;
                    Help1Store.Keep(oDbcontext, existing);
                }
                oDbcontext.SaveChanges();
                message = "Country saved.";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed save, comes back as the message instead of being
                // thrown.
                message = ex.Message;
                return false;
            }
        }

        public Controller.DTOs.CountryDTO getCountryByName(string strCountryName)
        {
            string name = (strCountryName ?? string.Empty).Trim();
            short countryType = Controller.Constants.MasterConstants.COUNTRY_MAST;
            // Exact match on the trimmed name; null when no country has it.
            var row = oDbcontext.Master1Set.FirstOrDefault(m => m.MasterType == countryType && m.Name == name);
            if (row == null) return null;
            return new Controller.DTOs.CountryDTO { COUNTRYID = row.Code, COUNTRYNAME = row.Name, TinDigit = row.Alias, AddInfo = row.Option1 ?? 0 };
        }
    }
}
