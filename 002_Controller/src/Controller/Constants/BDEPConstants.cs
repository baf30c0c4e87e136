/*
 * Groups integer codes as compile-time constants: request codes for a BDEP service (the SC_BDEP_
 * names, mostly 1 to 63 plus 1001), cloud sync and incremental upload codes from 1025 up to 10002,
 * and a few plain settings such as mode and version numbers placed between them. The class has no
 * methods or state, and callers read each value through the type name. A const value is copied
 * into the calling code when that code is compiled, so changing a number here needs a rebuild of
 * every project that uses it. Numbers are unique within the SC_BDEP_ run but not across the whole
 * class.
 */
namespace Controller.Constants
{
    /// <summary>
    /// Not static, so it can be instantiated, but every member is const and is reached through the
    /// class name without an instance.
    /// </summary>
    public class BDEPConstants
    {
        //Service Codes
        public const int SC_BDEP_GEN_BDEP_ID = 1;
        public const int SC_BDEP_CHECK_LOGIN = 2;
        public const int SC_BDEP_EMAIL_FORGOT_PASSWORD = 3;
        public const int SC_BDEP_VALIDATE_BDEP_ID = 4;
        public const int SC_MODIFY_BDEP_DETAILS = 5;
        public const int SC_BDEP_CHANGE_PWD = 6;
        public const int SC_BDEP_GET_EMAILID = 7;

        public const int SC_BDEP_SAVE_TRAN_DATA = 8;
        public const int SC_BDEP_GET_LAST_IP = 9;
        public const int SC_BDEP_PUBLISH_IP = 10;
        /// <summary>
        /// No constant in this class holds 11, so the sequence goes from 10 to 12 here.
        /// </summary>
        public const int SC_BDEP_DELETE_PUBLISH_IP = 12;
        /// <summary>
        /// Sits outside the 1–63 run, so a new BDEP code has to be checked against 1001 as well as
        /// its neighbours.
        /// </summary>
        public const int SC_BDEP_TMP_PUBLISH_IP_ADDRESS = 1001;

        public const int SC_BDEP_GET_LIST_OF_DATA_AS_RECEIPIENT = 13;


        public const int SC_BDEP_LOAD_VCH_DATA = 14;


        public const int SC_BDEP_DELETE_ALL_DOWNLOADED_VCH = 15;

        public const int SC_BDEP_UPDATE_STATUS = 16;



        public const int SC_BDEP_GET_LIST_OF_DATA_AS_SENDER = 17;

        public const int SC_BDEP_GET_NAME_FROM_BDEPID = 18;

        public const int SC_BDEP_DELETE_VCH = 19;


        public const int SC_BDEP_GET_CURRENT_STATUS_OF_VCH = 20;


        public const int SC_BDEP_GET_BDEP_DETAILS = 21;


        public const int SC_BDEP_SAVE_BLOCK_CONFIG = 22;

        public const int SC_BDEP_LOAD_BLOCK_CONFIG = 23;



        public const int SC_BDEP_GET_MASTER_INFO_RECTYPE = 24;


        public const int SC_BDEP_UPDATE_COMP_USED_IN_CUSTREG = 25;



        public const int SC_BDEP_GET_COMP_DET_USED = 26;
        /// <summary>
        /// A version number rather than a request code; its value 1 equals SC_BDEP_GEN_BDEP_ID, and
        /// both are plain int, so only the name tells them apart.
        /// </summary>
        public const int BDEP_COMPATIBILITY_VER = 1;

        public const int SC_BDEP_CHECK_OLDER_DATA = 27;

        public const int SC_BDEP_DELETE_OLDER_DATA = 28;

        public const int SC_BDEP_AUTHENTICATE_BDEP_ID = 29;
        /// <summary>
        /// Another value that is not a request code; no service code in this class uses 0.
        /// </summary>
        public const int BDEP_SOURCE_BUSY = 0;

        /// <summary>
        /// Numbering continues at 31; no constant here holds 30.
        /// </summary>
        public const int SC_BDEP_ID_2_CODE = 31;

        public const int SC_BDEP_UPDATE_PDF_FILE_NAME = 32;


        public const int SC_BDEP_SEARCH_BDEPID = 33;

        public const int SC_BDEP_GET_FTP_DETAILS = 34;


        /// <summary>
        /// The four mode values run from 1 to 4 and match the numbers of service codes 1 to 4, so
        /// passing one where the other is expected is not caught by the compiler.
        /// </summary>
        public const int BDEP_MODE_DEMO = 1;

        public const int BDEP_MODE_BASIC = 2;

        public const int BDEP_MODE_REGULAR_WITH_SUBSCRIPTION = 3;

        public const int BDEP_MODE_REGULAR_WITHOUT_SUBSCRIPTION = 4;




        public const int SC_BDEP_UPDATE_MOBILE_CONNECTIVITY = 35;



        // Cloud syncronisation service codes
        public const int SC_CS_CHECK_UID_EXISTS = 5001;
        /// <summary>
        /// With SC_CS_CHECK_UID_EXISTS above, these take 5001–5003, the same values as
        /// SC_INCR_UPLOAD_COMP_CONFIG, SC_INCR_UPLOAD_USER and SC_INCR_UPLOAD_MASTER below, so one
        /// switch casing on both groups would not compile, and a receiver has to know which service
        /// a code was sent to.
        /// </summary>
        public const int SC_CS_GENERATE_UID = 5002;
        public const int SC_CS_VALIDATE_BDEP_ID = 5003;
        public const int SC_CS_CHECK_BULK_UPLOAD_STATUS = 5006;
        /// <summary>
        /// 5008 is also SC_INCR_UPLOAD_MAST_CONFIG.
        /// </summary>
        public const int SC_CS_HANDSHAKE = 5008;
        /// <summary>
        /// 5016 is also SC_INCR_UPLOAD_CLEAR_AUTO_ADJ_REF.
        /// </summary>
        public const int SC_CS_GET_SERVER_DATE = 5016;
        public const int SC_CS_UPLOAD_SIGNATURE = 5022;
        public const int SC_CS_REMOVE_SIGNATURE = 5023;

        /// <summary>
        /// These are not in ascending order: 10001 and 10002, then 6005 and 1025.
        /// </summary>
        public const int SC_CS_DELETE_DATA_BY_BDEPID = 10001;
        public const int SC_CS_DELETE_DATA_FOR_BULK_UPLOAD = 10002;
        public const int SC_CS_UPDATE_APP_CODE = 6005;
        /// <summary>
        /// Not a request code; its value 15 equals SC_BDEP_DELETE_ALL_DOWNLOADED_VCH, so it only
        /// has meaning where the name is used.
        /// </summary>
        public const int APP_CODE_BUSY_MAGIC = 15;
        public const int SC_CS_GET_PENDING_BULK_FY_LIST = 1025;

        /// <summary>
        /// Same value, 1036, as CloudSyncConstants.SC_XMPP_USER_ONLINE.
        /// </summary>
        public const int SC_CS_CHECK_XMPP_USER_ONLINE = 1036;
        /// <summary>
        /// The SC_BDEP_ sequence resumes here at 36 and continues from 40 to 63 further down.
        /// </summary>
        public const int SC_BDEP_UPLOAD_FILE_V1 = 36;

        public const int SC_BDEP_SAVE_CONNECTED_MASTERS = 37;


        public const int SC_BDEP_GET_LIST_OF_CONNECTED_MASTERS = 38;

        public const int SC_BDEP_LOAD_CONNECTED_MASTER_DATA_XML = 39;



        /* Increamental Upload Service */
        public const int SC_INCR_UPLOAD_COMP_CONFIG = 5001;
        public const int SC_INCR_UPLOAD_USER = 5002;
        public const int SC_INCR_UPLOAD_MASTER = 5003;
        public const int SC_INCR_UPLOAD_VCH_DATA = 5004;

        /// <summary>
        /// Within the incremental group, 5010 is also SC_INCR_UPLOAD_VCH_NUMBERING, and 5011
        /// (SC_CS_INCR_HANDSHAKE) is also SC_INCR_UPLOAD_STD_INV_PRINT_CONFIG.
        /// </summary>
        public const int SC_CS_INCR_UPDATE_UPLOAD_STATUS = 5010;
        public const int SC_CS_INCR_HANDSHAKE = 5011;

        public const int SC_INCR_UPLOAD_VCH_SERIES_CONFIG = 5007;

        public const int SC_INCR_UPLOAD_MAST_CONFIG = 5008;

        public const int SC_INCR_UPLOAD_CHANGE_FY = 5009;

        public const int SC_INCR_UPLOAD_VCH_NUMBERING = 5010;
        public const int SC_INCR_UPLOAD_STD_INV_PRINT_CONFIG = 5011;



        public const int SC_BDEP_DELETE_BDEP_ID = 40;


        /// <summary>
        /// 5014 and 5015 are also CloudSyncConstants.SC_UPDATE_DOWNLOAD_STATUS and
        /// SC_HANDSHAKE_FOR_DOWNLOAD. Values 5032 and 5034–5037 are taken in that class, between
        /// and after 5031 and 5033 here.
        /// </summary>
        public const int SC_INCR_UPLOAD_AGEING_SLABS = 5014;
        public const int SC_INCR_UPLOAD_BANK_RECO = 5015;
        public const int SC_INCR_UPLOAD_CLEAR_AUTO_ADJ_REF = 5016;
        public const int SC_INCR_UPLOAD_REJECTION_DETAILS = 5017;
        public const int SC_INCR_UPLOAD_OPENING_INFO = 5018;
        public const int SC_INCR_UPDATE_APPROVAL_INFO = 5019;
        public const int SC_INCR_UPLOAD_EWAY_BILL = 5025;
        public const int SC_INCR_UPLOAD_EINV = 5026;
        public const int SC_INCR_UPLOAD_BILLING_SHIPPING = 5027;
        public const int SC_INCR_UPLOAD_TRANSPORT_DETAILS = 5028;
        public const int SC_INCR_UPLOAD_TRANSPORT_MISC = 5029;
        public const int SC_INCR_SYNC_NAME_GROUP_CHANGE = 5030;
        public const int SC_INCR_UPDATE_FOLIO_SUMM = 5031;
        public const int SC_INCR_UPDATE_VCH_RENUM = 5033;
        public const int SC_BDEP_UPLOAD_FILE_V2 = 41;
        public const int SC_BDEP_UPLOAD_IMAGE = 42;

        public const int SC_BDEP_UPDATE_IMAGE_FILE_NAME = 43;
        public const int SC_BDEP_REMOVE_BDEP_IMAGE = 44;
        public const int SC_BDEP_GET_IMAGE_CTR = 45;
        public const int SC_BDEP_GET_IMAGE_LINK = 46;
        public const int SC_BDEP_GET_DELETE_BDEP_ID_SUMMARY = 47;
        public const int SC_BDEP_SAVE_MASTER_DATA = 48;
        public const int SC_BDEP_GET_LIST_OF_MASTERS_AS_RECEIPIENT = 49;
        public const int SC_BDEP_LOAD_MASTER_DATA_XML = 50;

        public const int SC_BDEP_VALIDATE_BDEP_ID_FOR_MASTERS_UPLOAD = 51;
        public const int SC_BDEP_GET_LIST_OF_MASTERS_AS_SENDER = 52;
        public const int SC_BDEP_DELETE_ALL_OLDER_DATA = 53;
        public const int SC_BDEP_GET_ALL_OLDER_DATA_CTR_BDEP_ID_WISE = 54;
        public const int SC_BDEP_DELETE_ALL_OLDER_DATA_BDEP_ID_WISE = 55;
        public const int SC_BDEP_DELETE_ALL_FILES_FROM_FOLDER_DATE_WISE = 56;
        public const int SC_BDEP_GET_ALL_FILES_LIST_FROM_FOLDER_DATE_WISE = 57;
        public const int SC_BDEP_GET_ALL_FILES_CTR_FROM_FOLDER_DATE_WISE = 58;
        public const int SC_BDEP_UPLOAD_FILE_FROM_BASE64 = 59;
        public const int SC_BDEP_UPLOAD_IMAGE_V2 = 60;
        public const int SC_BDEP_DELETE_ALL_OLDER_DATA_BULK = 61;
        public const int SC_BDEP_AVAILABLE = 62;
        /// <summary>
        /// 63 is the highest value in the main SC_BDEP_ run, so the next unused value after it is
        /// 64.
        /// </summary>
        public const int SC_BDEP_SERIAL_NO_DETAIL = 63;

    }
}
