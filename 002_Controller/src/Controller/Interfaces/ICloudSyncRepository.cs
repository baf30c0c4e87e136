using System.Collections.Generic;
using System.Windows.Forms;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Tracks cloud sync bulk upload and incremental change records.
    /// </summary>
    public interface ICloudSyncRepository
    {
        bool CheckIfBulkUploadCompleted();
        /// <summary>
        /// The out value is the code of the completed upload.
        /// </summary>
        bool CheckBulkUploadStatus(out int busyCompletedCode);
        void SaveEntryInCloudSyncIncr(int flag, int mGrpCode, int mCode, int msCode, string isMaster, int strCode, string sCenCode, bool payBillSMSSentFlag);
        /// <summary>
        /// Last code in the incremental table, used to number the next entry.
        /// </summary>
        int GetLastCodeFromCloudSyncIncr();
        void SaveXMLForCloudSyncIncr(int code, string xml);
        void UpdateBulkUploadStatusInBusy(int code, string filePath);

        /// <summary> Checks if there is any record in CloudSyncIncr Entity </summary>
        bool CheckIncrementalDataFound();

        /// <summary> Returns All CloudSyncIncr Entity Records </summary>
        List<CloudSyncIncrEntity> GetAllIncrRecords();

        /// <summary> Returns to filter CloudSyncIncrDet Entity Records </summary>
        List<CloudSyncIncrDetEntity> GetIncrDetailRecords(int intSyncCode);

        /// <summary> Delete incr entry in CloudSyncIncr table </summary>
        void DeleteIncrRecord(int syncCode);

        /// <summary>
        /// Empties the incremental sync tables.
        /// </summary>
        void CleanCloudSyncIncrTables();

        /// <summary>
        /// Clears the cloud sync tables.
        /// </summary>
        void CleanUpCloudSyncTables();

        /// <summary> to force Bulk Upload before incremental is enabled </summary>
        void EnforceCloudSyncBulkUpload();

        /// <summary>
        /// Counts of masters and vouchers.
        /// </summary>
        int CountMasterRecords();

        int CountVoucherRecords();
        /// <summary>
        /// Deletes voucher data held for the mobile app.
        /// </summary>
        bool DeleteVchDataMobileApp();
    }
}
