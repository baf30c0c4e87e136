using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// Incremental cloud-sync upload: sends the change records kept in the CloudSyncIncr tables (one record per
    /// changed master/voucher, with its detail rows) to the cloud-sync service of the company's UID, oldest first,
    /// and deletes each record once the service has taken it. Used by the upload screens after a bulk upload.
    /// </summary>
    public class IncrementalSyncService
    {
        private readonly ICloudSyncRepository repository;

        /// <summary>Asked when a cancellation is requested; true = stop the upload.</summary>
        public Func<bool> OnAbortRequested { get; set; }

        /// <summary>Raised after each record: (records done, records in all, message).</summary>
        public event Action<int, int, string> UpdateCloudSyncProgress;

        public IncrementalSyncService() : this(null) { }

        public IncrementalSyncService(ICloudSyncRepository repository)
        {
            this.repository = repository ?? ServiceRegistry.Resolve<ICloudSyncRepository>();
        }

        /// <summary>
        /// Uploads all pending incremental records of <paramref name="uid"/> to <paramref name="serviceUrl"/>.
        /// Returns false with <paramref name="err"/> set when a record cannot be sent; records already sent are gone
        /// from the tables, so a retry continues with the rest. A stop confirmed through OnAbortRequested returns false
        /// and clears <paramref name="msgToBeShown"/> (the user chose it, nothing to report).
        /// </summary>
        public bool UploadMobileDataIncr(long uid, string serviceUrl, ref string err, ref bool msgToBeShown,
                                         CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(serviceUrl))
            {
                err = "Cloud sync service URL is not available.";
                return false;
            }

            List<CloudSyncIncrEntity> records = repository.GetAllIncrRecords() ?? new List<CloudSyncIncrEntity>();
            int total = records.Count;
            int done = 0;
            UpdateCloudSyncProgress?.Invoke(0, total, "Uploading...");

            foreach (var rec in records)
            {
                if (cancellationToken.IsCancellationRequested && (OnAbortRequested == null || OnAbortRequested()))
                {
                    err = "Syncing stopped by user.";
                    msgToBeShown = false;
                    return false;
                }

                var payload = new
                {
                    uid,
                    record = rec,
                    details = repository.GetIncrDetailRecords(rec.guid)
                };

                if (!post(serviceUrl, JsonConvert.SerializeObject(payload), ref err))
                    return false;

                repository.DeleteIncrRecord(rec.guid);
                done++;
                UpdateCloudSyncProgress?.Invoke(done, total, string.Format("Uploaded {0} of {1}", done, total));
            }
            return true;
        }

        private static bool post(string url, string json, ref string err)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/json";
                byte[] body = Encoding.UTF8.GetBytes(json);
                req.ContentLength = body.Length;
                using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    if ((int)resp.StatusCode >= 200 && (int)resp.StatusCode < 300) return true;
                    err = "Cloud sync service answered " + (int)resp.StatusCode + ".";
                    return false;
                }
            }
            catch (WebException ex)
            {
                err = ex.Message;
                return false;
            }
        }
    }
}
