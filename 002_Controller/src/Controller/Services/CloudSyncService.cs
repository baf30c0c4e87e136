using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Cloud sync (mobile app data) bookkeeping in the company's own data: the bulk-upload
    /// status kept in the company, the incremental-change queue, and resetting both. Reaches the
    /// data through the registered ICloudSyncRepository.
    /// </summary>
    public partial class CloudSyncService
    {
        /// <summary>State of a company's bulk upload on the cloud-sync server.</summary>
        public enum DataUploadStatus { Pending, Transferred, Live, TransferFailed, Processed }

        /// <summary>State of the bulk upload as the company records it.</summary>
        public enum BulkUploadStatus { ToBeUploaded, Uploaded, ErrorBulkUpload }

        private ICloudSyncRepository repository;

        public CloudSyncService()
        {
        }

        public CloudSyncService(ICloudSyncRepository repository)
        {
            this.repository = repository;
        }

        private ICloudSyncRepository Repo =>
            repository ?? (repository = ServiceRegistry.Resolve<ICloudSyncRepository>());

        /// <summary>
        /// Reads the bulk-upload status the company records into <paramref name="status"/>;
        /// false when no status is recorded.
        /// </summary>
        public bool CheckBulkUploadStatus(ref int status)
        {
            bool found = Repo.CheckBulkUploadStatus(out int code);
            if (found) status = code;
            return found;
        }

        /// <summary>Records the bulk-upload status (and the machine / file it refers to).</summary>
        public void UpdateBulkUploadStatusInBusy(int status, string machineOrFile) =>
            Repo.UpdateBulkUploadStatusInBusy(status, machineOrFile ?? "");

        /// <summary>True when changes are queued for the incremental upload.</summary>
        public bool CheckIncrementalDataFound() => Repo.CheckIncrementalDataFound();

        /// <summary>Empties the incremental-change queue.</summary>
        public void CleanCloudSyncIncrTables() => Repo.CleanCloudSyncIncrTables();

        /// <summary>Empties all cloud-sync tables of the company.</summary>
        public void CleanUpCloudSyncTables() => Repo.CleanUpCloudSyncTables();

        /// <summary>Marks the company so that the next sync is a full bulk upload.</summary>
        public void EnforceCloudSyncBulkUpload() => Repo.EnforceCloudSyncBulkUpload();
    }
}
