using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Import-Excel settings, one Config row per slot (the identification value the screen passes
    /// to both Read and Write), kept as JSON.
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

        /// <summary>
        /// The saved configuration of the slot, or null when none was saved.
        /// </summary>
        public ImportExcelConfigDTO Read(short identificationType, short identificationSubStyle)
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_IMPORT_EXCEL && c.Code == identificationSubStyle);
            if (row == null || string.IsNullOrEmpty(row.Value)) return null;
            return JsonConvert.DeserializeObject<ImportExcelConfigDTO>(row.Value);
        }

        public void Write(ImportExcelConfigDTO config, short identificationType)
        {
            string json = JsonConvert.SerializeObject(config);
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_IMPORT_EXCEL && c.Code == identificationType);
            if (row == null)
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_IMPORT_EXCEL, Code = identificationType, Value = json });
            else
                row.Value = json;
            oDbcontext.SaveChanges();
        }
    }
}
