using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Backup history: one Config row (RecType below) per backup run, holding the run as JSON.
    /// A run is written when it starts and completed by UpdateBackupLogStatus.
    /// </summary>
    public class BackupLogRepository : IBackupLogRepository
    {
        public const short RECTYPE_BACKUP_LOG = 104;

        private readonly IMasterDbContext oDbcontext;

        public BackupLogRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private sealed class BackupRun
        {
            public string Type { get; set; }
            public string BySite { get; set; }
            public string Version { get; set; }
            public string Company { get; set; }
            public bool Background { get; set; }
            public DateTime Start { get; set; }
            public DateTime? End { get; set; }
            public bool? Success { get; set; }
            public int LocCode { get; set; }
            public string UserNameMobileNo { get; set; }
            public long SizeInBytes { get; set; }
            public DateTime LoggedAt { get; set; }
        }

        private List<(ConfigEntity row, BackupRun run)> runsOf(string company)
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BACKUP_LOG).ToList()
                .Select(r => (r, JsonConvert.DeserializeObject<BackupRun>(r.Value ?? "{}")))
                .Where(x => string.Equals(x.Item2?.Company, company, StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => x.r.Code).ToList();

        public void InsertBackupLogStart(string strBakType, string strBakBySite, string strBakVersion, string strCompanyName, bool blnIsBackgroundBackup, DateTime dtBakStartTime)
        {
            int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BACKUP_LOG).Select(c => (int?)c.Code).Max() ?? 0) + 1;
            var run = new BackupRun
            {
                Type = strBakType, BySite = strBakBySite, Version = strBakVersion, Company = strCompanyName,
                Background = blnIsBackgroundBackup, Start = dtBakStartTime, LoggedAt = DateTime.Now
            };
            oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BACKUP_LOG, Code = code, Value = JsonConvert.SerializeObject(run) });
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Completes the company's latest run that has no end yet.
        /// </summary>
        public void UpdateBackupLogStatus(string strCompanyName, bool blnIsBackupSuccessfull, DateTime dtBakEndTime, int intBakLocCode, string strUserNameMobileNo, long lngBakSizeInBytes)
        {
            var open = runsOf(strCompanyName).LastOrDefault(x => x.run.End == null);
            if (open.row == null) return;
            open.run.End = dtBakEndTime;
            open.run.Success = blnIsBackupSuccessfull;
            open.run.LocCode = intBakLocCode;
            open.run.UserNameMobileNo = strUserNameMobileNo;
            open.run.SizeInBytes = lngBakSizeInBytes;
            open.row.Value = JsonConvert.SerializeObject(open.run);
            oDbcontext.SaveChanges();
        }

        public bool IsNewCompany(string strCompanyName) => runsOf(strCompanyName).Count == 0;

        /// <summary>
        /// As the start-up backup reminder reads it: the end of the company's last successful backup
        /// (DateTime.MinValue when there is none), whether its latest finished run failed, and when
        /// that run ended (now when none has finished).
        /// </summary>
        public (DateTime dtLastBackupDate, bool blnIsBackgroundBackup, DateTime dtBackLogDateAsNow) GetLastBackupInfo(string strCompanyName)
        {
            var finished = runsOf(strCompanyName).Where(x => x.run.End != null).OrderBy(x => x.run.End).ToList();
            var lastOk = finished.LastOrDefault(x => x.run.Success == true);
            var latest = finished.LastOrDefault();
            return (lastOk.run?.End ?? DateTime.MinValue, latest.run?.Success == false, latest.run?.End ?? DateTime.Now);
        }
    }
}
