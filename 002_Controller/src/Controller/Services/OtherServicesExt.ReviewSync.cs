using Controller.BusyObjects;
using Controller.Constants;

namespace Controller.Services
{
    // The cloud-sync exchange around the review of vouchers saved with temporary numbers on mobile devices
    // (frmXMPPVchReview): the vouchers are fetched from the company's cloud-sync server before the review and
    // the renumbered vouchers are sent back after it, as the mobile app screens do (FrmConfigMobileApp's
    // download through the engine's fixed interface, IncrementalSyncService's upload).
    public partial class OtherServicesExt
    {
        /// <summary>Downloads the mobile vouchers waiting at the company's cloud-sync server; false when the
        /// company is not set up for cloud sync or the download fails.</summary>
        public bool DownloadMobileDataForReconcile()
        {
            long.TryParse(CompSettings.CloudSyncUID, out long uid);
            if (uid <= 0 || string.IsNullOrWhiteSpace(CompSettings.CloudSyncServiceURL)) return false;
            bool newDataFound = false, isLocalHostUrl = false;
            string err = "";
            return (bool)BusyObj.fi1.DownloadMobileData(BusyObj.cProcess, uid, CompSettings.CloudSyncServiceURL,
                ref newDataFound, ref err, ref isLocalHostUrl);
        }

        /// <summary>Uploads the changes made since the last sync (the renumbered vouchers) to the company's
        /// cloud-sync server; false when the company is not set up for cloud sync or the upload fails.</summary>
        public bool UploadMobileDataForReconcile()
        {
            long.TryParse(CompSettings.CloudSyncUID, out long uid);
            if (uid <= 0 || string.IsNullOrWhiteSpace(CompSettings.CloudSyncServiceURL)) return false;
            string err = "";
            bool msgToBeShown = false;
            return new IncrementalSyncService().UploadMobileDataIncr(uid, CompSettings.CloudSyncServiceURL, ref err, ref msgToBeShown);
        }
    }
}
