using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Named BCN auto-structure formats, one Config row each (the BCNAutoStructDTO as JSON), found
    /// by StructureName with case and surrounding spaces ignored.
    /// </summary>
    public class BCNAutoStructRepository : IBCNAutoStructRepository
    {
        public const short RECTYPE_BCN_AUTO_STRUCT = 110;

        private readonly IMasterDbContext oDbcontext;

        public BCNAutoStructRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static string key(string s) => (s ?? string.Empty).Trim().ToUpperInvariant();

        private List<(ConfigEntity row, BCNAutoStructDTO dto)> all()
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BCN_AUTO_STRUCT).ToList()
                .Select(r => (r, JsonConvert.DeserializeObject<BCNAutoStructDTO>(r.Value ?? "{}"))).ToList();

        private (ConfigEntity row, BCNAutoStructDTO dto) find(string name) => all().FirstOrDefault(x => key(x.dto?.StructureName) == key(name));

        /// <summary>
        /// Saves the format under its StructureName, replacing a saved one of that name.
        /// </summary>
        public bool saveBCNAutoStructConfig(BCNAutoStructDTO BCNAutoStruct, ref string message)
        {
            if (BCNAutoStruct == null || string.IsNullOrWhiteSpace(BCNAutoStruct.StructureName))
            {
                message = "Structure name cannot be blank.";
                return false;
            }
            try
            {
                BCNAutoStruct.StructureName = BCNAutoStruct.StructureName.Trim();
                string json = JsonConvert.SerializeObject(BCNAutoStruct);
                var existing = find(BCNAutoStruct.StructureName);
                if (existing.row != null) existing.row.Value = json;
                else
                {
                    int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BCN_AUTO_STRUCT).Select(c => (int?)c.Code).Max() ?? 0) + 1;
                    oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BCN_AUTO_STRUCT, Code = code, Value = json });
                }
                oDbcontext.SaveChanges();
                message = "Structure saved.";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public BCNAutoStructDTO loadBCNAutoStructConfig(string formatName) => find(formatName).dto;

        public bool deleteBCNAutoStructure(string formatName)
        {
            var existing = find(formatName);
            if (existing.row == null) return false;
            oDbcontext.ConfigSet.Remove(existing.row);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool isBCNAutoStructureExists(string formatName) => find(formatName).row != null;

        public List<string> getAllBCNAutoStructureFormats()
            => all().Select(x => x.dto?.StructureName).Where(n => !string.IsNullOrEmpty(n)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

        /// <summary>
        /// Renames formatName to txtNewName; false when formatName is missing or the new name is taken.
        /// </summary>
        public bool updateBCNAutoStructureName(string formatName, string txtNewName)
        {
            var existing = find(formatName);
            if (existing.row == null || string.IsNullOrWhiteSpace(txtNewName)) return false;
            var clash = find(txtNewName);
            if (clash.row != null && clash.row != existing.row) return false;
            existing.dto.StructureName = txtNewName.Trim();
            existing.row.Value = JsonConvert.SerializeObject(existing.dto);
            oDbcontext.SaveChanges();
            return true;
        }
    }
}
