using System;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class CloudSyncService
    {
        /// <summary>
        /// Whether a bulk upload for the cloud-sync user uid may start: this computer's date must be the
        /// cloud-sync login service's (behind it: DateIsBehind; otherwise different or unreadable: DateInvalid, with
        /// the service's text); an upload the service records as under process (status 4) started on this computer
        /// and not finished asks for a restart (ServerError), one on another computer refuses (AlreadyInProgress,
        /// with that computer's name); else Ok.
        /// </summary>
        public BulkUploadPreCheckResult PreCheckForBulkUpload(long uid)
        {
            var result = new BulkUploadPreCheckResult { Status = BulkUploadPreCheckStatus.Ok };
            string err = "";
            DateTime serverDate = default(DateTime);
            if (!CSLoginService.Instance.GetCSLoginServerDate(ref err, ref serverDate))
            {
                result.Status = serverDate != default(DateTime) && DateTime.Today < serverDate.Date
                    ? BulkUploadPreCheckStatus.DateIsBehind : BulkUploadPreCheckStatus.DateInvalid;
                result.ErrorMessage = err;
                return result;
            }
            int status = 0, provider = 0;
            string computer = "", csUser = "", bdepId = "", msg = "";
            bool migrated = false;
            DateTime lastBulk = default(DateTime), lastIncr = default(DateTime);
            if (CSLoginService.Instance.CheckBulkUploadStatusFromCSLoginServer(uid, ref status, ref computer, ref csUser, ref bdepId,
                    ref provider, ref migrated, ref msg, ref lastBulk, ref lastIncr) && status == 4)
            {
                result.BulkComputerName = computer;
                result.InProgressByLogin = csUser;
                result.Status = string.Equals(computer, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                    ? BulkUploadPreCheckStatus.ServerError : BulkUploadPreCheckStatus.AlreadyInProgress;
            }
            return result;
        }
    }
}

namespace Controller.DTOs
{
    public partial class BulkUploadPreCheckResult
    {
        /// <summary>The reason to show when the upload may not start.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>The computer an upload under process was started on.</summary>
        public string BulkComputerName { get; set; }
    }
}
