/*
 * Lists integer request codes for a BWS service as constants, grouped into numeric bands: general
 * requests from 1 to 59, product, report and backup lookups from 101, bank reconciliation from
 * 156, tracking from 501, country and serial number lookups from 601, popup messages from 1001,
 * industry and nature-of-work lists from 2001, and location, validation, release and ecommerce
 * requests from 3001, with a last band from 3101. The class holds no state and no methods, and
 * each value is read through the class name. Every SC_ code is distinct within this class, but
 * BDEPConstants reuses many of the same numbers, so a code identifies a request only together with
 * the service it is sent to.
 */
namespace Controller.Constants
{
    /// <summary>
    /// Not static and has only const members, so an instance carries nothing; values are used as
    /// BWSConstants.NAME.
    /// </summary>
    public class BWSConstants
    {

        public const int SC_GET_BOL_USER_IP = 1;
        public const int SC_GET_HELP_VIDEO_LINK = 2;
        public const int SC_SAVE_COMP_CONFIG = 3;

        public const int SC_SAVE_REPORT_USAGE_DET = 4;
        public const int SC_SAVE_GSTIN_DET = 5;
        public const int SC_SAVE_PRODUCT_USAGE_DET = 6;

        /// <summary>
        /// Numbering skips 7; no constant in this class holds it.
        /// </summary>
        public const int SC_GET_URL_FOR_NEPAL_IRD = 8;
        public const int SC_ALLOW_LOCKDOWN_GRACE = 9;
        public const int SC_SAVE_COMPANY_USAGE_DET = 10;

        public const int SC_SAVE_ADD_ON_LIC_SN = 11;
        public const int SC_CHECK_ADD_ON_LIC_SN = 12;
        public const int SC_DELETE_ADD_ON_LIC_SN = 13;
        public const int SC_AUTHENTICATE_ADDON_LIC = 14;

        public const int SC_BWS_AVAILABLE = 15;

        public const int SC_SEND_OTP = 16;
        public const int SC_VERIFY_OTP = 17;

        public const int SC_GET_AWS_CREDENTIALS = 18;

        public const int SC_UPDATE_GMAIL_TOKEN = 19;
        public const int SC_GET_GMAIL_TOKEN = 20;

        public const int SC_SAVE_COMPANY_MONTH_WISE_DET = 21;

        public const int SC_GET_FORCED_CHECK_LIST_YEAR = 22;
        public const int SC_GET_GEN_EWAYBILL_EINVOICE_COUNT = 23;

        public const int SC_SAVE_REPORT_USAGE_SUMMARY = 24;
        public const int SC_SEND_OTP_ON_MAIL = 25;
        public const int SC_VERIFY_OTP_ON_MAIL = 26;

        public const int SC_SAVE_BUSY_USERS_DATA = 27;

        public const int SC_SAVE_COMPANY_USAGE_DAILY_DET = 28;

        public const int SC_VALIDATE_USER_FOR_BUSY_ONLINE_MODE = 29;

        public const int SC_SEND_SMS_BY_INFOBIP = 30;

        public const int SC_LIST_OF_EXTENSION = 31;

        public const int SC_IMPORT_CSDATA_SERVICE_LOG = 32;
        public const int SC_IMPORT_CSDATA_VOUCHER_LOG = 33;


        /// <summary>
        /// A second band starts at 51; no constant here holds a value from 34 to 50.
        /// </summary>
        public const int SC_SEARCH_GSTIN = 51;

        public const int SC_GST_PORTAL = 52;

        public const int SC_GET_GOOGLE_INPUT_TOOL_LINK = 53;

        public const int SC_GET_EWAY_BILL_LINK = 54;

        public const int SC_UPDATE_UID_NO_REPORT_API_USAGE_SUMMARY_DET = 55;

        public const int SC_GET_GSTIN_DET_FROM_SERIAL_NO = 56;
            
        
        public const int SC_VALIDATE_GSTIN_COUNT_FROM_SERIAL_NO = 57;
        public const int SC_WHITELIST_GSTIN_COUNT_FOR_SERIAL_NO = 58;

        public const int SC_RAISE_QUERY = 59;

        public const int SC_GET_PRODUCT_LIST = 101;
        public const int SC_GET_REPORT_FORMAT_LIST = 102;
        public const int SC_GET_REPORT_NAME_LIST = 103;
        public const int SC_GET_REPORT_USAGE_DET = 104;
        public const int SC_GET_MAXCOMPCOUNT = 105;

        public const int SC_GET_FREE_WHATSAPP_API = 106;

        public const int SC_UPDATE_GDRIVE_BACKUP_LOGS = 107;
        public const int SC_GET_GDRIVE_BACKUP_LOGS = 108;
        public const int SC_GET_GDRIVE_BACKUP_LOGS_SUMMARY = 109;

        public const int SC_GET_WHATSAPP_DOWNLOAD_LINK = 110;

        public const int SC_GET_TALLY_MARG_DOWNLOAD_DET = 111;


        /// <summary>
        /// Band from 151; 154 and 155 are unused, and bank reconciliation runs from 156 to 176
        /// without gaps.
        /// </summary>
        public const int SC_ALLOW_DATAREPEIR_TOOL_FOR_IP = 151;

        public const int SC_CHECK_SHAREDMODE_USER_PERMISSION = 152;
        public const int SC_OCR_VALIDATE = 153;
       
        public const int SC_BANK_RECO_REGISTER_APPLICATION = 156;
        public const int SC_BANK_RECO_REGISTER_SUBSCRIPTION = 157;
        public const int SC_BANK_RECO_REFRESH_TOKEN = 158;
        public const int SC_BANK_RECO_SYNC_VOUCHERS = 159;
        public const int SC_BANK_RECO_EXTRACT_IFSC = 160;
        public const int SC_BANK_RECO_BANK_HEADERS = 161;
        public const int SC_BANK_RECO_DRAFT_TXN = 162;

        public const int SC_BANK_RECO_SAVE_MAPPING = 163;
        public const int SC_BANK_RECO_EXTRACT_TXNS = 164;
        public const int SC_BANK_RECO_RECONCILE = 165;
        public const int SC_BANK_RECO_LIST_TXNS = 166;
        public const int SC_BANK_RECO_SAVE_CLEARED = 167;
        public const int SC_BANK_RECO_UNMATCH_ALL = 168;
        public const int SC_BANK_RECO_RECOMMENDED_VOUCHERS = 169;
        public const int SC_BANK_RECO_MATCH_VOUCHER = 170;
        public const int SC_BANK_RECO_LANDING = 171;
        public const int SC_BANK_RECO_DELETE_STATEMENT = 172;
        public const int SC_BANK_RECO_ALL_VOUCHERS = 173;
        public const int SC_BANK_RECO_ADD_VOUCHER = 174;
        public const int SC_BANK_RECO_SAVE_BANK_HEADERS = 175;
        public const int SC_BANK_RECO_BANK_NAMES = 176;

        public const int SC_TRACKING_UPDATE_CTR = 501;
        public const int SC_TRACKING_EVENT_LOG = 502;
        public const int SC_TRACKING_ERR_LOG = 503;
        public const int SC_TRACKING_GET_CTR = 504;

        public const int SC_GET_COUNTRY_FROM_IP = 601;
        public const int SC_DELETE_COUNTRY_FOR_IP = 602;
        public const int SC_GET_SRNO_DETAILS = 603;

        /// <summary>
        /// 1001 is also BDEPConstants.SC_BDEP_TMP_PUBLISH_IP_ADDRESS, so the class a code comes
        /// from decides its meaning.
        /// </summary>
        public const int SC_GET_BUSY_POPUP_MESSAGE = 1001;
        public const int SC_ADD_BUSY_POPUP_MESSAGE = 1002;
        public const int SC_GET_BUSY_POPUP_MESSAGE_LIST = 1003;


        /// <summary>
        /// Two list requests come first, then two saves, then four conversions between the type and
        /// string forms of industry type and nature of work, in pairs from 2005 to 2008.
        /// </summary>
        public const int SC_GET_INDUSTRY_TYPE_LIST = 2001;
        public const int SC_GET_NATURE_OF_WORK_LIST = 2002;

        public const int SC_SAVE_INDUSTRY_TYPE = 2003;
        public const int SC_SAVE_NATURE_OF_WORK = 2004;
        public const int SC_INDUSTRY_TYPE_2_STR = 2005;
        public const int SC_INDUSTRY_STR_2_TYPE = 2006;
        public const int SC_NATURE_OF_WORK_TYPE_2_STR = 2007;
        public const int SC_NATURE_OF_WORK_STR_2_TYPE = 2008;


        public const int SC_GET_COUNTRY_LIST = 3001;
        public const int SC_GET_STATE_LIST = 3002;
        public const int SC_GET_CITY_LIST = 3003;
        public const int SC_GET_PINCODE = 3004;
        public const int SC_GET_AREA_INFO = 3005;
        public const int SC_VALIDATE_MOBILENO = 3006;
        public const int SC_VALIDATE_EMAIL_ID = 3007;
        public const int SC_GET_INDUSTRY_CATEGORY_LIST = 3008;
        public const int SC_GET_INDUSTRY_CATEGORY_LIST_BY_SUBCATEGORY = 3009;
        public const int SC_GET_COMPANY_ACTIVATION_DATE = 3010;


        public const int SC_GET_BUSY_RELEASE_DETAILS = 3011;
        /// <summary>
        /// 3016 is declared ahead of 3012–3015, so the order in the file is not numeric order.
        /// SC_GET_ECOM_MP_DET below sits at 3017 next to 3015 because this line holds 3016. A new
        /// code in this band has to be checked against the whole list, not just the lines around
        /// it.
        /// </summary>
        public const int SC_SEND_EMAIL = 3016;
      

        public const int SC_SAVE_ECOM_ACC_DETAILS = 3012;
        public const int SC_GET_ECOM_ACC_DET = 3013;
        public const int SC_GET_ECOM_EMAIL_UID = 3014;

        public const int SC_SAVE_ECOM_MP_DETAILS = 3015;
        public const int SC_GET_ECOM_MP_DET = 3017;

        public const int SC_ECOM_VALIDATE_NICKNAME = 3018;
        public const int SC_ECOM_GET_AVAILABLE_EEMARKETPLACEID = 3019;

        public const int SC_ECOM_VALIDATE_MP_CREDENTIALS = 3020;

        public const int SC_ECOM_GET_SKIP_LICENSE_DATE = 3021;

        public const int SC_ECOM_VALIDATE_EMAILID = 3022;

        public const int SC_ECOM_GET_MP_DET_4_EEMARKETPLACEID = 3023;

        public const int SC_ECOM_VALIDATE_FORCE_UPGRADE = 3024;

        public const int SC_ECOM_SAVE_TRACKING_DET = 3025;

        public const int SC_ECOM_REMOVE_MP = 3026;

        /// <summary>
        /// Not a request code; its value 1 equals SC_GET_BOL_USER_IP, and both are plain int, so
        /// only the name tells them apart.
        /// </summary>
        public const int ADOON_MANDI = 1;

        /// <summary>
        /// This band follows the ecommerce codes, which end at 3026.
        /// </summary>
        public const int SC_GET_MIN_MANDI_ADDON_VER = 3101;

        public const int SC_GET_TUTORIAL_VIDEO_LINK = 3102;

        /// <summary>
        /// 3103 is the highest value in this class.
        /// </summary>
        public const int SC_GET_DASHBOARD_HEADERS = 3103;
    }
}
