using System;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Warning settings and TDS settings, each one Config row (RecType below, Code 1) whose Value
    /// holds the settings text.
    /// </summary>
    public class WarningAlarmRepository : IWarningAlarmRepository
    {
        public const short RECTYPE_WARNING = 105;
        public const short RECTYPE_TDS = 106;

        private readonly IMasterDbContext oDbcontext;

        public WarningAlarmRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private ConfigEntity row(short recType)
            => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == 1);

        /// <summary>
        /// The stored warning row, or a new unsaved one when there is none.
        /// </summary>
        public ConfigEntity getWarningConfig() => row(RECTYPE_WARNING) ?? new ConfigEntity { RecType = RECTYPE_WARNING, Code = 1 };

        /// <summary>
        /// A copy of the warning settings, so changes to it never reach the database.
        /// </summary>
        public ConfigEntity getWarningConfigForRead()
        {
            var stored = row(RECTYPE_WARNING);
            return new ConfigEntity { RecType = RECTYPE_WARNING, Code = 1, Value = stored?.Value };
        }

        public ConfigEntity getTdsConfig() => row(RECTYPE_TDS) ?? new ConfigEntity { RecType = RECTYPE_TDS, Code = 1 };

        public bool save(ConfigEntity warningConfigEntity, ConfigEntity tdsConfigEntity, ref string errMess)
        {
            try
            {
                upsert(RECTYPE_WARNING, warningConfigEntity);
                upsert(RECTYPE_TDS, tdsConfigEntity);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errMess = ex.Message;
                return false;
            }
        }

        private void upsert(short recType, ConfigEntity given)
        {
            if (given == null) return;
            var stored = row(recType);
            if (stored == null)
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = 1, Value = given.Value });
            else
                stored.Value = given.Value;
        }
    }
}
