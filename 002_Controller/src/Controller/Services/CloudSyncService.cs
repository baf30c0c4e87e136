using System;
using System.Collections.Generic;

namespace Controller.Services
{
    public partial class CloudSyncService
    {
        /// <summary>State of a company's bulk upload on the cloud-sync server.</summary>
        public enum DataUploadStatus { Pending, Transferred, Live, TransferFailed, Processed }
    }
}
