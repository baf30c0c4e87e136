using Controller.Interfaces;
using Domain.Entities;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Domain.DTO;
using Domain.Extensions;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain;
using Domain.ViewModels;
using System.Data.SqlClient;
using System.Data.Common;

namespace Infrastructure.Repositories.EF
{
    public class CloudSyncRepository : ICloudSyncRepository
    {
        /// <summary>
        /// Upper limit on vouchers sent per sync batch; larger sets are split so that each request
        /// stays bounded.
        /// </summary>
        private const int MAX_VCH_PER_BATCH = 63000;

        // Where the sync records live:
        // CloudSyncIncr, one row per changed master or voucher waiting to be uploaded: Guid = sync code,
        //   Evntid = flag, Forms = 1 for a master / 2 for a voucher, Entryid = master group code,
        //   Masteridno = master or voucher code, Dbsite = MS code, Evntstr = ST code, Merge = service-centre
        //   code, Evntidcr = 1 when the pay-bill SMS was sent, Entrydate = when recorded, Updatequerystr = its XML.
        // CloudSyncIncrDet, detail rows of a sync code (Crid).
        // CloudSyncStatus, one row per finished bulk upload: Syncid = the engine's completed code,
        //   Dbname = the uploaded file, Updatedat = when.
        private const short FORM_MASTER = 1;
        private const short FORM_VOUCHER = 2;

        private readonly IMasterDbContext oDbcontext;

        public CloudSyncRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        public bool CheckIfBulkUploadCompleted() => oDbcontext.CloudSyncStatusSet.Any();

        /// <summary>
        /// busyCompletedCode is the code of the latest finished bulk upload (0 when none).
        /// </summary>
        public bool CheckBulkUploadStatus(out int busyCompletedCode)
        {
            var last = oDbcontext.CloudSyncStatusSet.OrderByDescending(s => s.Updatedat).ThenByDescending(s => s.Syncid).FirstOrDefault();
            busyCompletedCode = last?.Syncid ?? 0;
            return last != null;
        }

        public void SaveEntryInCloudSyncIncr(int flag, int mGrpCode, int mCode, int msCode, string isMaster, int strCode, string sCenCode, bool payBillSMSSentFlag)
        {
            bool master = isMaster == "1" || string.Equals(isMaster, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(isMaster, "Y", StringComparison.OrdinalIgnoreCase);
            oDbcontext.CloudSyncIncrSet.Add(new CloudSyncIncrEntity
            {
                Guid = GetLastCodeFromCloudSyncIncr() + 1,
                Evntid = (short)flag,
                Forms = master ? FORM_MASTER : FORM_VOUCHER,
                Entryid = (short)mGrpCode,
                Masteridno = mCode,
                Dbsite = (short)msCode,
                Evntstr = strCode.ToString(),
                Merge = sCenCode,
                Evntidcr = (short)(payBillSMSSentFlag ? 1 : 0),
                Entrydate = DateTime.Now
            });
            oDbcontext.SaveChanges();
        }

        public int GetLastCodeFromCloudSyncIncr() => oDbcontext.CloudSyncIncrSet.Select(i => (int?)i.Guid).Max() ?? 0;

        public void SaveXMLForCloudSyncIncr(int code, string xml)
        {
            var row = oDbcontext.CloudSyncIncrSet.FirstOrDefault(i => i.Guid == code);
            if (row == null) return;
            row.Updatequerystr = xml;
            oDbcontext.SaveChanges();
        }

        public void UpdateBulkUploadStatusInBusy(int code, string filePath)
        {
            var row = oDbcontext.CloudSyncStatusSet.FirstOrDefault(s => s.Syncid == code);
            if (row == null) oDbcontext.CloudSyncStatusSet.Add(row = new CloudSyncStatusEntity { Syncid = code, Attemptno = 0 });
            row.Attemptno = (short)((row.Attemptno ?? 0) + 1);
            row.Dbname = filePath;
            row.Updatedat = DateTime.Now;
            oDbcontext.SaveChanges();
        }

        public bool CheckIncrementalDataFound() => oDbcontext.CloudSyncIncrSet.Any();

        public List<CloudSyncIncrEntity> GetAllIncrRecords() => oDbcontext.CloudSyncIncrSet.OrderBy(i => i.Guid).ToList();

        public List<CloudSyncIncrDetEntity> GetIncrDetailRecords(int intSyncCode)
            => oDbcontext.CloudSyncIncrDetSet.Where(d => d.Crid == intSyncCode).OrderBy(d => d.Entrynofield).ToList();

        public void DeleteIncrRecord(int syncCode)
        {
            oDbcontext.CloudSyncIncrDetSet.RemoveRange(oDbcontext.CloudSyncIncrDetSet.Where(d => d.Crid == syncCode).ToList());
            oDbcontext.CloudSyncIncrSet.RemoveRange(oDbcontext.CloudSyncIncrSet.Where(i => i.Guid == syncCode).ToList());
            oDbcontext.SaveChanges();
        }

        public void CleanCloudSyncIncrTables()
        {
            oDbcontext.CloudSyncIncrDetSet.RemoveRange(oDbcontext.CloudSyncIncrDetSet.ToList());
            oDbcontext.CloudSyncIncrSet.RemoveRange(oDbcontext.CloudSyncIncrSet.ToList());
            oDbcontext.SaveChanges();
        }

        public void CleanUpCloudSyncTables()
        {
            oDbcontext.CloudSyncStatusSet.RemoveRange(oDbcontext.CloudSyncStatusSet.ToList());
            CleanCloudSyncIncrTables();
        }

        /// <summary>
        /// Forgets the finished bulk uploads, so the next sync uploads the whole data again.
        /// </summary>
        public void EnforceCloudSyncBulkUpload()
        {
            oDbcontext.CloudSyncStatusSet.RemoveRange(oDbcontext.CloudSyncStatusSet.ToList());
            oDbcontext.SaveChanges();
        }

        public int CountMasterRecords() => oDbcontext.CloudSyncIncrSet.Count(i => i.Forms == FORM_MASTER);

        public int CountVoucherRecords() => oDbcontext.CloudSyncIncrSet.Count(i => i.Forms == FORM_VOUCHER);

        public bool DeleteVchDataMobileApp()
        {
            oDbcontext.VchDataMobileAppSet.RemoveRange(oDbcontext.VchDataMobileAppSet.ToList());
            oDbcontext.SaveChanges();
            return true;
        }
    }
}
