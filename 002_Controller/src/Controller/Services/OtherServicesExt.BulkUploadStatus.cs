namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>The company's recorded bulk-upload status into status (CloudSyncService.CheckBulkUploadStatus); false when none is recorded.</summary>
        public static bool CheckBulkUploadStatus_I(ref int status) => new CloudSyncService().CheckBulkUploadStatus(ref status);

        /// <summary>
        /// Checks the company's BDEP ID with the cloud-sync login service (CSLoginService.ValidateBDEPIDForCloudSync)
        /// and gives back its cloud-sync user id and service address; false (both left as they were) when it is refused.
        /// </summary>
        public static bool ValidateBDEPService_I(ref long uid, ref string serviceURL)
        {
            bool ok = CSLoginService.Instance.ValidateBDEPIDForCloudSync(out long id, out string url, out _, out _, out _, out _, out _, out _);
            if (ok)
            {
                uid = id;
                serviceURL = url;
            }
            return ok;
        }
    }
}
