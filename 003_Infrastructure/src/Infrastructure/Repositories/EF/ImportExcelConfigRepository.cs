using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Import-Excel settings, one Config row per master type and slot (the identification value the
    /// screen passes to both Read and Write), kept as JSON: Code = master type * 1000 + slot.
    /// </summary>
    public class ImportExcelConfigRepository : IImportExcelConfigRepository
    {
        /// <summary>
        /// Config.RecType of the import-Excel rows.
        /// </summary>
        public const short RECTYPE_IMPORT_EXCEL = 101;

        private readonly IMasterDbContext oDbcontext;

        public ImportExcelConfigRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static int code(int masterType, short slot) => masterType * 1000 + slot;

        /// <summary>
        /// The saved configuration of the master type (identificationType) in the slot, or null when none was saved.
        /// </summary>
        public ImportExcelConfigDTO Read(short identificationType, short identificationSubStyle)
        {
            int key = code(identificationType, identificationSubStyle);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_IMPORT_EXCEL && c.Code == key);
            if (row == null || string.IsNullOrEmpty(row.Value)) return null;
            return JsonConvert.DeserializeObject<ImportExcelConfigDTO>(row.Value);
        }

        /// <summary>
        /// Saves the configuration under its own master type (config.MasterType) in the slot.
        /// </summary>
        public void Write(ImportExcelConfigDTO config, short identificationType)
        {
            string json = JsonConvert.SerializeObject(config);
            int key = code(config?.MasterType ?? 0, identificationType);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_IMPORT_EXCEL && c.Code == key);
            if (row == null)
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_IMPORT_EXCEL, Code = key, Value = json });
            else
                row.Value = json;
            oDbcontext.SaveChanges();
        }
    }
}
