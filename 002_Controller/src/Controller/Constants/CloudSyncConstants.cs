/*
 * Holds cloud sync values as constants in a static class: a service version, status sets for
 * mobile app data and downloads, error origins, action kinds, a character limit, and request codes
 * in the 1000s to 5000s. None of it has state or behaviour, and other code reads the values by
 * name and compares stored or received ints against them.
 */
namespace Controller.Constants
{
    public static class CloudSyncConstants
    {
        public const int CLOUD_SYNC_INCREMENTAL_SERVICE_VERSION = 2;

        public const int MOBILE_APP_DATA_PENDING = 0;
        public const int MOBILE_APP_DATA_SAVED = 1;
        public const int MOBILE_APP_DATA_FAILED = 2;
        /// <summary>
        /// Shares 2 with MOBILE_APP_DATA_FAILED, and DELETED and DOWNLOADED below share 3, so a
        /// stored 2 or 3 cannot show which of the pair was meant.
        /// </summary>
        public const int MOBILE_APP_DATA_SAVE_WITH_ERROR = 2;
        public const int MOBILE_APP_DATA_DELETED = 3;
        public const int MOBILE_APP_DATA_DOWNLOADED = 3;

        public const int CS_STATUS_DOWNLOAD_PENDING = 0;
        public const int CS_STATUS_DOWNLOAD_START = 1;
        public const int CS_STATUS_DOWNLOAD_COMPLETED = 2;
        public const int CS_STATUS_DOWNLOAD_ERROR = 3;

        public const int ERROR_ORIGIN_NONE = 0;
        public const int ERROR_ORIGIN_SERVICE = 1;
        public const int ERROR_ORIGIN_DESKTOP = 2;


        public const int ACTION_ADD = 1;
        public const int ACTION_MODIFY = 2;
        public const int ACTION_DELETE = 3;
        public const int ACTION_SAVE_OPEN = 4;
        public const int ACTION_SAVE_CLOSE = 5;
        public const int ACTION_CANCEL = 6;
        public const int ACTION_PRINT = 7;
        public const int ACTION_EXPORT = 8;
        public const int ACTION_IMPORT = 9;
        public const int ACTION_REFRESH = 10;
        public const int ACTION_SEARCH = 11;
        public const int AMT_MAX_CHAR = 16;
        public const int SC_GET_VOUCHERS = 2030;

        public const int SC_UPDATE_VCH_STATUS = 2036;

        public const int SC_GET_MASTERS = 4011;
        public const int SC_UPDATE_MASTER_STATUS = 4012;

        /// <summary>
        /// 5014 and 5015 are also BDEPConstants.SC_INCR_UPLOAD_AGEING_SLABS and
        /// SC_INCR_UPLOAD_BANK_RECO.
        /// </summary>
        public const int SC_UPDATE_DOWNLOAD_STATUS = 5014;
        public const int SC_HANDSHAKE_FOR_DOWNLOAD = 5015;

        public const int SC_UPDATE_VCH_RECON_FLAG = 5032;

        public const int SC_UPDATE_MANUAL_VCH_NO = 5034;
        public const int SC_UPDATE_VCH_REVIEW_FLAG = 5035;

        public const int SC_GET_VCH_REVIEW_FLAG = 5036;
        public const int SC_UPDATE_REF_NO = 5037;

        public const int SC_XMPP_USER_ONLINE = 1036;

        public const int Busy_Magic = 3;
    }
}
